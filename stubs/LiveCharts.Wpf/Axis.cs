// Plain stand-in for the LiveCharts 0.9 chart library: holds the values and draws nothing.
using System;
using System.Windows;

namespace LiveCharts.Wpf
{
    /// <summary>
    /// One chart axis. NaN limits mean automatic scaling.
    /// </summary>
    public class Axis : FrameworkElement
    {
        public Axis()
        {
            ShowLabels = true;
            Separator = new Separator();
            MinValue = double.NaN;
            MaxValue = double.NaN;
            MaxRange = double.MaxValue;
        }

        public bool ShowLabels { get; set; }
        public Separator Separator { get; set; }
        public Func<double, string> LabelFormatter { get; set; }
        public double MinValue { get; set; }
        public double MaxValue { get; set; }
        /// <summary>
        /// Widest range the user can zoom out to.
        /// </summary>
        public double MaxRange { get; set; }
    }

    /// <summary>
    /// Grid lines of an axis. A NaN step means automatic spacing.
    /// </summary>
    public class Separator : FrameworkElement
    {
        public Separator()
        {
            Step = double.NaN;
        }

        public double Step { get; set; }
    }
}
