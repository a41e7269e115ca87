// Stand-in for the Syncfusion SfChart control, which is paid and not served here, and which is a
// renderer. It keeps what the app sets on a chart (axes, legend, behaviours, series and their
// points) so a host can show it as text; it draws nothing. Only the members the app calls.
using System.Collections;
using System.Collections.Generic;
using Xamarin.Forms;

namespace Syncfusion.SfChart.XForms
{
    /// <summary>
    /// Keeps what the app sets on a chart as plain properties and lists for a text host to read
    /// back; unlike the Syncfusion control, nothing here draws or reacts when a value changes.
    /// </summary>
    public class SfChart : View
    {
        public List<ChartBehavior> ChartBehaviors { get; } = new List<ChartBehavior>();
        public ChartAxis PrimaryAxis { get; set; }
        public ChartAxis SecondaryAxis { get; set; }
        public ChartLegend Legend { get; set; }
        public List<ChartSeries> Series { get; } = new List<ChartSeries>();
    }

    public class ChartDataPoint
    {
        public ChartDataPoint(object xValue, double yValue)
        {
            XValue = xValue;
            YValue = yValue;
        }

        public object XValue { get; set; }
        public double YValue { get; set; }
    }

    public abstract class ChartBehavior
    {
    }

    public class ChartZoomPanBehavior : ChartBehavior
    {
        public bool EnableZooming { get; set; }
        public bool EnableSelectionZooming { get; set; }
        public bool EnablePanning { get; set; }
    }

    public abstract class ChartAxis
    {
        public ChartAxisTitle Title { get; set; }
        public bool ShowMinorGridLines { get; set; }
        public ChartLineStyle MajorGridLineStyle { get; } = new ChartLineStyle();
        public ChartAxisLabelStyle LabelStyle { get; } = new ChartAxisLabelStyle();
    }

    public class DateTimeAxis : ChartAxis
    {
        public DateTimeIntervalType IntervalType { get; set; }
        public double Interval { get; set; }
        public DateTimeRangePadding RangePadding { get; set; }
    }

    public class NumericalAxis : ChartAxis
    {
        public NumericalPadding RangePadding { get; set; }
    }

    public class ChartAxisTitle
    {
        public string Text { get; set; }
        public Color TextColor { get; set; }
    }

    public class ChartLineStyle
    {
        public Color StrokeColor { get; set; }
    }

    public class ChartAxisLabelStyle
    {
        public Color TextColor { get; set; }
        public string LabelFormat { get; set; }
    }

    public enum DateTimeIntervalType { Days }

    public enum DateTimeRangePadding { Round }

    public enum NumericalPadding { Round }

    public class ChartLegend
    {
        public ChartLegendLabelStyle LabelStyle { get; } = new ChartLegendLabelStyle();
        public LegendPlacement DockPosition { get; set; }
    }

    public class ChartLegendLabelStyle
    {
        public Color TextColor { get; set; }
    }

    public enum LegendPlacement { Right }

    public abstract class ChartSeries
    {
        public IEnumerable ItemsSource { get; set; }
        public string Label { get; set; }
        public bool EnableTooltip { get; set; }
        public Color Color { get; set; }
    }

    public class LineSeries : ChartSeries
    {
        public double StrokeWidth { get; set; }
        public ChartDataMarker DataMarker { get; set; }
    }

    public class ChartDataMarker
    {
        public bool ShowMarker { get; set; }
        public bool ShowLabel { get; set; }
        public DataMarkerType MarkerType { get; set; }
        public double MarkerHeight { get; set; }
        public double MarkerWidth { get; set; }
        public Color MarkerColor { get; set; }
        public Color MarkerBorderColor { get; set; }
        public double MarkerBorderWidth { get; set; }
    }

    public enum DataMarkerType { Ellipse }
}
