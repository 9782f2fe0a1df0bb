/*
 * Drives a pair of charts sharing the same data: a wide content chart inside a scroll area, and a
 * fixed grid chart that shows the y-axis title and labels. FillChart clears both charts, loads the
 * same series and categories into each, sizes the content width by category count, picks a y
 * range, redraws, and re-runs PostChartGeneration on both. After the first fill, Update shifts the
 * scroll area every frame to line it up with the grid's plot area. On every frame it also
 * stretches the hider rect over the grid background. Awake caches the chart components only when
 * both charts are assigned.
 */
using ChartUtil;
using System.Collections.Generic;
using UnityEngine;

namespace Main.Reporting
{
    public class ScrollChart : MonoBehaviour
    {
        [SerializeField] private Chart _chartContent;
        [SerializeField] private Chart _chartGrid;

        /// <summary>
        /// Width given to each category in the content chart; the content is never narrower than
        /// the scroll viewport.
        /// </summary>
        [SerializeField] private float _chartSingleBarSetWidth = 100f;

        [SerializeField] private RectTransform _scrollRect;
        [SerializeField] private RectTransform _chartHiderRect;

        private ChartData _dynamicChartDataComponent;
        private ChartData _staticChartDataComponent;

        private ChartOptions _dynamicChartOptionsComponent;
        private ChartOptions _staticChartOptionsComponent;

        /// <summary>
        /// Turned on by the first UpdateCharts and never reset, so realignment then runs every
        /// frame.
        /// </summary>
        private bool _correctScrollSize = false;

        public void Awake()
        {
            if (_chartContent == null)
            {
                Debug.LogWarning("Chart Content missing");
                return;
            }

            if (_chartGrid == null)
            {
                Debug.LogWarning("Chart Grid missing");
                return;
            }

            _dynamicChartDataComponent = _chartContent.chartData;
            _staticChartDataComponent = _chartGrid.chartData;
            _dynamicChartOptionsComponent = _chartContent.chartOptions;
            _staticChartOptionsComponent = _chartGrid.chartOptions;
        }

        private void Update()
        {
            if (_correctScrollSize) ResizeScrollRect();
            ResizeChartHider();
        }

        /// <summary>
        /// Returns null when no content chart is assigned.
        /// </summary>
        public ChartPointerHandler GetChartPointerHandler()
        {
            return _chartContent?.GetComponentInChildren<ChartPointerHandler>();
        }

        /// <summary>
        /// Clears series and categories on both charts and blanks the grid's y-axis title, which is
        /// the only one this class sets.
        /// </summary>
        public void Clear()
        {
            _dynamicChartDataComponent.series?.Clear();
            _dynamicChartDataComponent.categories?.Clear();

            _staticChartOptionsComponent.yAxis.title = string.Empty;

            _staticChartDataComponent.series?.Clear();
            _staticChartDataComponent.categories?.Clear();
        }

        /// <summary>
        /// The same Series instances are added to both charts, so they share data. Bar charts are
        /// stacked and every other type is unstacked. Clear runs first, so repeated calls replace
        /// the data rather than append to it.
        /// </summary>
        public void FillChart(string yAxisTitle, Series[] dataSeries, List<string> categoryLabels, ChartType chartType = ChartType.Bar, bool beginAtZero = false)
        {
            Clear();

            _chartContent.chartType = chartType;
            _chartGrid.chartType = chartType;

            if (chartType == ChartType.Bar)
            {
                _dynamicChartOptionsComponent.plotOptions.columnStacking = ColumnStacking.Stacked;
                _staticChartOptionsComponent.plotOptions.columnStacking = ColumnStacking.Stacked;
            }
            else
            {
                _dynamicChartOptionsComponent.plotOptions.columnStacking = ColumnStacking.None;
                _staticChartOptionsComponent.plotOptions.columnStacking = ColumnStacking.None;
            }

            _staticChartOptionsComponent.yAxis.title = yAxisTitle;

            foreach (var series in dataSeries)
            {
                _dynamicChartDataComponent.series.Add(series);
                _staticChartDataComponent.series.Add(series);
            }

            foreach (var category in categoryLabels)
            {
                _dynamicChartDataComponent.categories.Add(category);
                _staticChartDataComponent.categories.Add(category);
            }

            AdjustChartWidth();
            UpdateCharts(beginAtZero);
        }

        /// <summary>
        /// For example, 12 categories at 100 give 1200, so the content outgrows an 800-wide
        /// viewport and scrolls; 5 categories give 500, which is raised to 800 so the chart still
        /// fills the view.
        /// </summary>
        private void AdjustChartWidth()
        {
            float requiredWidth = _dynamicChartDataComponent.categories.Count * _chartSingleBarSetWidth;
            float scrollRectWidth = _scrollRect.rect.width;
            float finalWidth = Mathf.Max(requiredWidth, scrollRectWidth);
            _chartContent.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, finalWidth);
        }

        private void UpdateCharts(bool beginAtZero)
        {
            // max and min value of the chart, show == false entries will not be counted
            float maxVal = float.MaxValue;
            // The starting values are placeholders; the first visible point overwrites both.
            float minVal = float.MinValue;

            bool valueFoundInChart = false;

            if (_dynamicChartDataComponent.series != null)
            {
                foreach (Series series in _dynamicChartDataComponent.series)
                {
                    if (series.show && series.data != null)
                    {
                        foreach (Data data in series.data)
                        {
                            if (data.show)
                            {
                                if (!valueFoundInChart)
                                {
                                    maxVal = data.value;
                                    minVal = data.value;
                                    valueFoundInChart = true;
                                }
                                else
                                {
                                    if (data.value < minVal) minVal = data.value;
                                    if (data.value > maxVal) maxVal = data.value;
                                }
                            }
                        }
                    }
                }
            }

            // Y range rules: no visible points gives 0..1; all points equal gives 0..value+0.1 (5
            // gives 0..5.1) so the range is never zero-height; beginAtZero gives 0..max; otherwise
            // the chart picks its own range.
            if (!valueFoundInChart)
            {
                ConfigureAxisValues(_dynamicChartOptionsComponent, _dynamicChartDataComponent, false, 0, 1);
                ConfigureAxisValues(_staticChartOptionsComponent, _staticChartDataComponent, false, 0, 1);
            }
            else if (maxVal == minVal)
            {
                ConfigureAxisValues(_dynamicChartOptionsComponent, _dynamicChartDataComponent, false, 0, maxVal + 0.1f);
                ConfigureAxisValues(_staticChartOptionsComponent, _staticChartDataComponent, false, 0, maxVal + 0.1f);

            }
            else if (beginAtZero)
            {
                ConfigureAxisValues(_dynamicChartOptionsComponent, _dynamicChartDataComponent, false, 0, maxVal);
                ConfigureAxisValues(_staticChartOptionsComponent, _staticChartDataComponent, false, 0, maxVal);
            }
            else
            {
                ConfigureAxisValues(_dynamicChartOptionsComponent, _dynamicChartDataComponent, true, 0, 0);
                ConfigureAxisValues(_staticChartOptionsComponent, _staticChartDataComponent, true, 0, 0);
            }

            // X labels appear only on the content chart and y labels only on the grid chart, so
            // the y axis stays fixed while the content scrolls beneath it.
            _dynamicChartOptionsComponent.xAxis.enableLabel = true;
            _staticChartOptionsComponent.yAxis.enableLabel = true;

            _chartContent.UpdateChart();
            _chartGrid.UpdateChart();

            // The post-generation hooks are re-run so DataRect hiding and scroll-to-end apply to
            // the rebuilt chart; both chart objects need a PostChartGeneration component.
            _correctScrollSize = true;
            _chartContent.GetComponent<PostChartGeneration>().PostGenerationDelay();
            _chartGrid.GetComponent<PostChartGeneration>().PostGenerationDelay();
        }

        /// <summary>
        /// The y axis is always split into 10 divisions. The x-axis range is touched only when
        /// there are no categories, and then it is pinned to 0..0.
        /// </summary>
        private void ConfigureAxisValues(ChartOptions chartOptions, ChartData chartData, bool autoAxis, float minY, float maxY)
        {
            chartOptions.yAxis.autoAxisValues = autoAxis;
            chartOptions.yAxis.min = minY;
            chartOptions.yAxis.max = maxY;
            chartOptions.yAxis.axisDivision = 10;

            if (chartData.categories.Count == 0)
            {
                chartOptions.xAxis.min = 0;
                chartOptions.xAxis.max = 0;
                chartOptions.xAxis.autoAxisValues = autoAxis;
            }
        }

        /// <summary>
        /// Fixes bug where visible DataRect was rendered in y direction if split into two lines
        /// </summary>
        private void ResizeScrollRect()
        {
            // Measures the horizontal gap between the left edge of the grid's first child and the
            // scroll area's left edge, both in the scroll area's parent space. It then moves the
            // scroll area's left offset by that gap. A zero gap returns early, so repeated frames
            // settle once the edges line up.
            RectTransform _DataRect = _chartGrid.transform.GetChild(0).GetComponent<RectTransform>();
            Vector3[] _DataRectCorners = new Vector3[4];
            _DataRect.GetWorldCorners(_DataRectCorners);
            Vector3 _DataRectBottomLeftRelativeToParentOfScrollRect = _scrollRect.parent.InverseTransformPoint(new Vector3(_DataRectCorners[0].x, 0, 0));

            Vector3[] _ScrollRectLocalRectCorners = new Vector3[4];
            _scrollRect.GetWorldCorners(_ScrollRectLocalRectCorners);
            Vector3 _ScrollRectLocalRectBottomLeftRelativeToParentOfScrollRect = _scrollRect.parent.InverseTransformPoint(new Vector3(_ScrollRectLocalRectCorners[0].x, 0, 0));

            float _xOffeset = (_DataRectBottomLeftRelativeToParentOfScrollRect.x - _ScrollRectLocalRectBottomLeftRelativeToParentOfScrollRect.x);
            if (_xOffeset == 0) return;
            _scrollRect.offsetMin = new Vector2(_scrollRect.offsetMin.x + _xOffeset, _scrollRect.offsetMin.y);
        }

        /// <summary>
        /// Hide old elemets from previous result selection
        /// </summary>
        private void ResizeChartHider()
        {
            // Skipped until the grid chart has generated its first child.
            if (_chartGrid.transform.childCount <= 0) return;

            RectTransform _backgroundRect = _chartGrid.transform.GetChild(0).Find("Background").GetComponent<RectTransform>();
            Vector3[] _backgroundRectCorners = new Vector3[4];
            _backgroundRect.GetWorldCorners(_backgroundRectCorners);

            RectTransform target = _chartHiderRect.parent as RectTransform;

            if (target == null)
            {
                Debug.LogError("Target must have a RectTransform parent.");
                return;
            }

            // The background corners (0 is bottom-left, 2 is top-right) are mapped into the hider
            // parent's local space. The anchor positions are then subtracted to turn them into
            // offsets, so the hider covers the background; the bottom-left edge is inset by one
            // unit.
            Vector2 localPosmin = target.InverseTransformPoint(_backgroundRectCorners[0]);
            Vector2 localPosmax = target.InverseTransformPoint(_backgroundRectCorners[2]);

            Rect parentRect = target.rect;
            Vector2 parentMin = new Vector2(parentRect.xMin + _chartHiderRect.anchorMin.x * parentRect.width, parentRect.yMin + _chartHiderRect.anchorMin.y * parentRect.height);
            Vector2 parentMax = new Vector2(parentRect.xMin + _chartHiderRect.anchorMax.x * parentRect.width, parentRect.yMin + _chartHiderRect.anchorMax.y * parentRect.height);

            _chartHiderRect.offsetMin = localPosmin - parentMin + new Vector2(1.0f, 1.0f);
            _chartHiderRect.offsetMax = localPosmax - parentMax;
        }
    }
}
