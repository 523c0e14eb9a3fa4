// Plain stand-in for the LiveCharts 0.9 chart library: holds the values and draws nothing.
using System;

namespace LiveCharts.Configurations
{
    /// <summary>
    /// Creates point mappers.
    /// </summary>
    public static class Mappers
    {
        public static CartesianMapper<T> Xy<T>()
        {
            return new CartesianMapper<T>();
        }
    }

    /// <summary>
    /// Holds the functions that give a point's x and y values.
    /// </summary>
    public class CartesianMapper<T>
    {
        private Func<T, double> xMapper;
        private Func<T, double> yMapper;

        public CartesianMapper<T> X(Func<T, double> mapper)
        {
            xMapper = mapper;
            return this;
        }

        public CartesianMapper<T> Y(Func<T, double> mapper)
        {
            yMapper = mapper;
            return this;
        }
    }
}
