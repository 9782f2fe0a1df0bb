// Stand-in of ChartUtil.ChartOptions and ColumnStacking (the Unity chart asset) for running the scripts under plain .NET.
using System;
using UnityEngine;

namespace ChartUtil
{
    public enum ColumnStacking
    {
        None,
        normal,
        Stacked
    }

    public class ChartOptions : MonoBehaviour
    {
        public PlotOptions plotOptions = new PlotOptions();
        public AxisOptions xAxis = new AxisOptions();
        public AxisOptions yAxis = new AxisOptions();
        public TitleOptions title = new TitleOptions();

        [Serializable]
        public class PlotOptions
        {
            public ColumnStacking columnStacking = ColumnStacking.None;
            /// <summary>Locale code used for number formatting; empty means the invariant culture.</summary>
            public string cultureInfoName = "";
            public Color[] dataColor =
            {
                new Color(0.16f, 0.47f, 0.71f),
                new Color(1.00f, 0.50f, 0.05f),
                new Color(0.17f, 0.63f, 0.17f),
                new Color(0.84f, 0.15f, 0.16f),
                new Color(0.58f, 0.40f, 0.74f),
                new Color(0.55f, 0.34f, 0.29f),
                new Color(0.89f, 0.47f, 0.76f),
                new Color(0.50f, 0.50f, 0.50f)
            };
        }

        [Serializable]
        public class AxisOptions
        {
            public string title = "";
            public bool enableTitle = true;
            public bool enableLabel = true;
            public bool autoAxisValues = true;
            public float min;
            public float max;
            public int axisDivision = 5;
        }

        [Serializable]
        public class TitleOptions
        {
            public string mainTitle = "";
        }
    }
}
