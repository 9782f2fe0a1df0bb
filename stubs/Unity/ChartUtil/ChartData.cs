// Stand-in of ChartUtil.ChartData, Series and Data (the Unity chart asset) for running the scripts under plain .NET.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ChartUtil
{
    public class ChartData : MonoBehaviour
    {
        public List<Series> series = new List<Series>();
        public List<string> categories = new List<string>();
    }

    /// <summary>
    /// One series. Public fields only: stored tremor sessions are this class written by Newtonsoft.Json,
    /// so the field names are the stored JSON's keys.
    /// </summary>
    [Serializable]
    public class Series
    {
        public string name;
        public bool show = true;
        /// <summary>Index into ChartOptions.plotOptions.dataColor.</summary>
        public int colorIndex;
        public List<Data> data = new List<Data>();
    }

    /// <summary>One point: x position (for example Hz), its value, and whether it is shown.</summary>
    [Serializable]
    public class Data
    {
        public float x;
        public float value;
        public bool show = true;
    }
}
