// Plain stand-in for the LiveCharts 0.9 Geared add-on: holds the values and draws nothing.
using System.Collections.Generic;
using System.Windows.Media;
using LiveCharts.Wpf;

namespace LiveCharts.Geared
{
    /// <summary>
    /// Points of a geared series.
    /// </summary>
    public class GearedValues<T> : List<T>
    {
        public Quality Quality { get; private set; }

        public GearedValues<T> WithQuality(Quality quality)
        {
            Quality = quality;
            return this;
        }
    }

    /// <summary>
    /// How many points a geared series keeps for drawing.
    /// </summary>
    public enum Quality
    {
        Highest
    }

    /// <summary>
    /// Line series. A null PointGeometry draws no point markers.
    /// </summary>
    public class GLineSeries : Series
    {
        public double LineSmoothness { get; set; }
        public Geometry PointGeometry { get; set; }
        public double PointGeometrySize { get; set; }
    }
}
