// Plain stand-in for the LiveCharts 0.9 chart library: holds the values and draws nothing.
using System.Collections;
using System.Windows;
using System.Windows.Media;

namespace LiveCharts.Wpf
{
    /// <summary>
    /// Base of the chart series. Values is a dependency property so markup can bind it.
    /// </summary>
    public abstract class Series : FrameworkElement
    {
        public static readonly DependencyProperty ValuesProperty =
            DependencyProperty.Register("Values", typeof(IEnumerable), typeof(Series));

        public string Title { get; set; }
        public IEnumerable Values
        {
            get { return (IEnumerable)GetValue(ValuesProperty); }
            set { SetValue(ValuesProperty, value); }
        }
        public Brush Stroke { get; set; }
        public Brush Fill { get; set; }
    }

    /// <summary>
    /// Shapes for the point markers of a series.
    /// </summary>
    public static class DefaultGeometries
    {
        public static readonly Geometry Circle = new EllipseGeometry(new Rect(0, 0, 1, 1));
        public static readonly Geometry Square = new RectangleGeometry(new Rect(0, 0, 1, 1));
    }
}
