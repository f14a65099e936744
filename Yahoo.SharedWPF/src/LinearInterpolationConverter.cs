/*
 * Maps a numeric binding value through a piecewise-linear curve of X,Y points for WPF binding.
 * Convert scans the points in order and interpolates on the first segment whose end X is at or
 * above the input, and with no points it passes the value through unchanged.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using System.Globalization;

namespace Yahoo.SharedWPF
{
    public class LinearInterpolationConverter : IValueConverter
    {
        public PointCollection Pairs { get { return _pairs; } set { _pairs = value; } }
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            double input = System.Convert.ToDouble(value);
            if (Pairs.Count > 0)
            {
                // With a single point the loop never runs, so its Y is returned for every input.
                double start_x, start_y, end_y = start_y = Pairs[0].Y;
                int i;
                for (i = 1; i < Pairs.Count; ++i)
                {
                    double end_x = Pairs[i].X;
                    double potential_end_y = Pairs[i].Y;
                    // With pairs (0,0),(10,100), input 5 gives 0+100*5/10=50, while input -5 also
                    // lands on this first segment and extrapolates to -50.
                    if (input <= end_x)
                    {
                        end_y = start_y + (potential_end_y - start_y) * (input - (start_x = Pairs[i - 1].X)) / (end_x - start_x);
                        break;
                    }
                    // Carrying the Y forward makes any input beyond the last X return the last Y.
                    end_y = potential_end_y;
                    start_x = end_x;
                    start_y = potential_end_y;
                }
                return end_y;
            }
            return value;
        }
        /// <summary>
        /// Only one-way binding is supported, so ConvertBack always yields null.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) { return null; }
        private PointCollection _pairs = new PointCollection();
    }
}
