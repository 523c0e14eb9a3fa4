// Plain stand-in for the LiveCharts 0.9 chart library: holds the values and draws nothing.
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows.Controls;

namespace LiveCharts.Wpf.Charts.Base
{
    /// <summary>
    /// Base of the chart controls. Holds the series and the chart options.
    /// </summary>
    public abstract class Chart : Control
    {
        protected Chart()
        {
            Series = new ObservableCollection<Series>();
            // The series become logical children, so their bindings see the chart's DataContext.
            Series.CollectionChanged += Series_CollectionChanged;
        }

        public ObservableCollection<Series> Series { get; }
        public bool DisableAnimations { get; set; }
        public bool Hoverable { get; set; }
        public UserControl DataTooltip { get; set; }
        public TimeSpan AnimationsSpeed { get; set; }

        /// <summary>
        /// Redraws the chart; nothing is drawn here.
        /// </summary>
        public void Update(bool restartView, bool force)
        {
        }

        protected override IEnumerator LogicalChildren
        {
            get { return Series.GetEnumerator(); }
        }

        private void Series_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
                foreach (object item in e.OldItems)
                    RemoveLogicalChild(item);
            if (e.NewItems != null)
                foreach (object item in e.NewItems)
                    AddLogicalChild(item);
        }
    }
}

namespace LiveCharts.Wpf
{
    /// <summary>
    /// Chart with x and y axes.
    /// </summary>
    public class CartesianChart : Charts.Base.Chart
    {
        public CartesianChart()
        {
            AxisX = new ObservableCollection<Axis>();
            AxisY = new ObservableCollection<Axis>();
        }

        public ObservableCollection<Axis> AxisX { get; }
        public ObservableCollection<Axis> AxisY { get; }
        public ZoomingOptions Zoom { get; set; }
    }
}
