// Stand-in helper for the Unity chart asset (ChartUtil): the stand-in's own surface, not part of the asset's API.
using ChartUtil;
using UnityEngine;

namespace UnityStandIn
{
    public static class ChartColors
    {
        /// <summary>The series colour for a colorIndex, wrapped into plotOptions.dataColor
        /// (-1 is the last colour, dataColor.Length the first); white when there are no colours.</summary>
        public static Color Of(ChartOptions options, int colorIndex)
        {
            Color[] colors = options?.plotOptions?.dataColor;
            if (colors == null || colors.Length == 0)
            {
                return Color.white;
            }
            int i = colorIndex % colors.Length;
            return colors[i < 0 ? i + colors.Length : i];
        }
    }
}
