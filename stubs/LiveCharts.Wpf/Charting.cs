// Plain stand-in for the LiveCharts 0.9 chart library: holds the values and draws nothing.
using System;
using System.Collections.Generic;

namespace LiveCharts
{
    /// <summary>
    /// Global mapper registry: the mapper given for a type is kept for every chart in the process.
    /// </summary>
    public static class Charting
    {
        private static readonly Dictionary<Type, object> mappers = new Dictionary<Type, object>();

        public static void For<T>(Configurations.CartesianMapper<T> config)
        {
            mappers[typeof(T)] = config;
        }
    }

    /// <summary>
    /// Axes the user may zoom and pan.
    /// </summary>
    public enum ZoomingOptions
    {
        Xy
    }
}

// The program imports these namespaces; each holds only a marker so the using lines resolve.
namespace LiveCharts.Charts { internal static class NamespaceMarker { } }
namespace LiveCharts.Defaults { internal static class NamespaceMarker { } }
namespace LiveCharts.Helpers { internal static class NamespaceMarker { } }
