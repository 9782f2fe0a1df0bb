/*
 * Holds the FruitPickerMain registered in its Awake, for the crow and fruit scripts.
 */
using UnityEngine;

namespace Games.FruitPicker
{
	public static class FruitPickerStatic
	{
		public static FruitPickerMain appleMain;
	}
}
