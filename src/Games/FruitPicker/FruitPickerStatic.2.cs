using UnityEngine;

namespace Games.FruitPicker
{
    public static class FruitPickerStatic
    {
        /// <summary>
        /// Null until assigned; it holds one FruitPickerMain at a time.
        /// </summary>
        public static FruitPickerMain appleMain;
    }
}
