// Stand-in of ChartUtil.Chart, ChartType, ChartLegend and ChartPointerHandler (the Unity chart asset) for running the scripts under plain .NET.
using UnityEngine;

namespace ChartUtil
{
    public enum ChartType
    {
        Bar,
        Column,
        Line
    }

    /// <summary>
    /// The chart component. It draws nothing; UpdateChart (also run on Start) rebuilds the generated
    /// children the scripts navigate:
    /// child(0) "ChartContent" { "Background", "DataRect" (with a ChartPointerHandler) } and
    /// child(1) "Legends" { one object per series, named after it, with a ChartLegend }.
    /// Any other children keep their place after these two.
    /// </summary>
    [RequireComponent(typeof(ChartOptions), typeof(ChartData))]
    public class Chart : MonoBehaviour
    {
        public ChartType chartType = ChartType.Bar;

        // Serialized so that Instantiate points the clone's references at the clone's own objects.
        [SerializeField] private ChartOptions options;
        [SerializeField] private ChartData data;
        [SerializeField] private RectTransform content;
        [SerializeField] private RectTransform legends;

        public ChartOptions chartOptions
        {
            get
            {
                if (options == null)
                {
                    options = GetComponent<ChartOptions>();
                }
                return options;
            }
        }

        public ChartData chartData
        {
            get
            {
                if (data == null)
                {
                    data = GetComponent<ChartData>();
                }
                return data;
            }
        }

        private void Start()
        {
            UpdateChart();
        }

        /// <summary>Replaces the generated children at once (no end-of-frame wait), so lookups made
        /// right after the call find the new ones.</summary>
        public void UpdateChart()
        {
            if (content != null)
            {
                DestroyImmediate(content.gameObject);
            }
            if (legends != null)
            {
                DestroyImmediate(legends.gameObject);
            }

            content = NewChild("ChartContent", transform);
            content.SetSiblingIndex(0);
            NewChild("Background", content);
            NewChild("DataRect", content).gameObject.AddComponent<ChartPointerHandler>();

            legends = NewChild("Legends", transform);
            legends.SetSiblingIndex(1);
            if (chartData != null && chartData.series != null)
            {
                foreach (Series series in chartData.series)
                {
                    if (series != null)
                    {
                        NewChild(series.name ?? "", legends).gameObject.AddComponent<ChartLegend>();
                    }
                }
            }
        }

        private static RectTransform NewChild(string name, Transform parent)
        {
            var rect = (RectTransform)new GameObject(name).transform;
            rect.SetParent(parent, false);
            rect.anchorMin = Vector2.zero;
            rect.anchorMax = Vector2.one;
            rect.sizeDelta = Vector2.zero;
            return rect;
        }
    }

    /// <summary>One legend entry; inert.</summary>
    public class ChartLegend : MonoBehaviour
    {
    }

    /// <summary>Pointer handling of the data area; inert.</summary>
    public class ChartPointerHandler : MonoBehaviour
    {
    }
}
