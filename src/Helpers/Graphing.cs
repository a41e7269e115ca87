/*
 * Builds Syncfusion line charts with a shared dark style. CreateBaseGraph sets up a date x-axis
 * with weekly ticks, a numeric y-axis, a right-docked legend and no zooming or panning.
 * CreateLineGraph adds one line series per GraphData, taking each series' colour in turn from a
 * fixed palette. The single-series overload wraps its argument in a list and delegates to the list
 * version.
 */
using System.Collections.Generic;
using Syncfusion.SfChart.XForms;
using Xamarin.Forms;

namespace PrivoLia.Helpers
{
    public class GraphData
    {
        public string Label { get; set; }
        public List<ChartDataPoint> Data { get; set; }
    }

    public static class Graphing
    {
        /// <summary>
        /// This palette holds 17 entries. Series are coloured in order, and it wraps around after
        /// the last entry.
        /// </summary>
        static readonly List<Color> _graphColors = new List<Color>
        {
            AppSettings.PrettyGreenColor,
            Color.FromRgb(255, 105, 105),
            Color.FromRgb(105, 255, 105),
            Color.FromRgb(105, 105, 255),
            Color.FromRgb(255, 255, 105),
            Color.FromRgb(105, 255, 255),
            Color.FromRgb(255, 105, 255),
            Color.FromRgb(205, 175, 115),
            Color.FromRgb(255, 175, 175),
            Color.FromRgb(175, 255, 175),
            Color.FromRgb(175, 175, 255),
            Color.FromRgb(255, 255, 175),
            Color.FromRgb(175, 255, 255),
            Color.FromRgb(255, 175, 255),
            Color.FromRgb(228, 213, 181),
            Color.FromRgb(164, 176, 134),
            Color.FromRgb(129, 158, 193)
        };

        /// <summary>
        /// Creates a base SfChart.
        /// </summary>
        /// <returns>The base graph.</returns>
        /// <param name="yAxisLabel">Y axis label.</param>
        public static SfChart CreateBaseGraph(string yAxisLabel)
        {
            var graph = new SfChart();
            graph.BackgroundColor = Color.Black;

            // All zoom, selection-zoom and pan options are turned off, so the chart stays fixed.
            var zoomBehavior = new ChartZoomPanBehavior
            {
                EnableZooming = false,
                EnableSelectionZooming = false,
                EnablePanning = false
            };

            graph.ChartBehaviors.Add(zoomBehavior);

            graph.PrimaryAxis = new DateTimeAxis
            {
                Title = new ChartAxisTitle { Text = "Date", TextColor = AppSettings.PrettyBlueColor },
                IntervalType = DateTimeIntervalType.Days,
                Interval = 7,
                ShowMinorGridLines = false,
                RangePadding = DateTimeRangePadding.Round
            };

            // The grid and label styles are set after PrimaryAxis is assigned, because they belong
            // to that new axis object.
            graph.PrimaryAxis.MajorGridLineStyle.StrokeColor = AppSettings.PrettyBlueColor;
            graph.PrimaryAxis.LabelStyle.TextColor = Color.White;
            // Dates are labelled as month/day with no year.
            graph.PrimaryAxis.LabelStyle.LabelFormat = "MM/dd";

            graph.SecondaryAxis = new NumericalAxis
            {
                Title = new ChartAxisTitle { Text = yAxisLabel, TextColor = AppSettings.PrettyBlueColor },
                ShowMinorGridLines = false,
                RangePadding = NumericalPadding.Round
            };

            graph.SecondaryAxis.MajorGridLineStyle.StrokeColor = AppSettings.PrettyBlueColor;
            graph.SecondaryAxis.LabelStyle.TextColor = Color.White;

            graph.Legend = new ChartLegend();
            graph.Legend.LabelStyle.TextColor = Color.White;
            graph.Legend.DockPosition = LegendPlacement.Right;

            return graph;
        }

        /// <summary>
        /// Creates an SfChart with an added LineSeries.
        /// </summary>
        /// <returns>The line graph.</returns>
        /// <param name="data">Data.</param>
        /// <param name="yAxisLabel">Y axis label.</param>
        public static SfChart CreateLineGraph(List<GraphData> data, string yAxisLabel)
        {
            var graph = CreateBaseGraph(yAxisLabel);

            // The line and its marker take the same palette colour.
            var colorIdx = 0;
            // An empty list gives the base chart with no series.
            foreach (var series in data)
            {
                var line = new LineSeries();
                line.Color = _graphColors[colorIdx];
                line.StrokeWidth = 3;
                line.EnableTooltip = true;

                var dataMarker = new ChartDataMarker
                {
                    ShowMarker = true,
                    ShowLabel = false,
                    MarkerType = DataMarkerType.Ellipse,
                    MarkerHeight = 15,
                    MarkerWidth = 15,
                    MarkerColor = _graphColors[colorIdx],
                    MarkerBorderColor = Color.Black,
                    MarkerBorderWidth = 2
                };

                line.DataMarker = dataMarker;
                // The series is bound to the caller's list of ChartDataPoint.
                line.ItemsSource = series.Data;
                line.Label = series.Label;
                graph.Series.Add(line);

                colorIdx++;
                // For example, the 18th series gets index 17 before this reset, but the palette
                // has only indexes 0 to 16. The reset returns it to index 0, so it reuses the
                // first colour.
                if (colorIdx == _graphColors.Count)
                    colorIdx = 0;
            }

            return graph;
        }

        public static SfChart CreateLineGraph(GraphData data, string yAxisLabel)
        {
            return CreateLineGraph(new List<GraphData> { data }, yAxisLabel);
        }
    }
}
