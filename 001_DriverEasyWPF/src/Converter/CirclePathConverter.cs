/*
 * Builds a half-circle arc geometry sized from a bound double, for use as a Path's Data. An
 * optional "bool;bool" parameter chooses the sweep direction and a reduced variant. With a null or
 * unset value it falls back to a fixed 50-unit shape.
 */
using System;
using System.Windows.Data;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Effects;

namespace DriverEasyWPF.Converter
{
    public class CirclePathConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The amount taken off the arc's end Y in the reduced variant.
            double blurRadius = 3;
            SweepDirection direction = SweepDirection.Clockwise;
            if (value != null && !value.Equals(DependencyProperty.UnsetValue))
            {
                // The value must be a boxed double. The arc runs from top centre to bottom centre
                // of a square of that size; for example, 50 gives start (25,0), end (25,50) and
                // radii 25.
                double horizontal = (double)value;
                double x = horizontal / 2;
                double startPointX = x;
                double startPointY = x;
                double arcY = horizontal;
                double arcX = x;
                double arcRadiu = x;
                if (parameter != null)
                {
                    // The parameter must hold two booleans separated by ';', for example
                    // "false;true". A first part of false switches to counterclockwise. A second
                    // part of true ends the arc 3 units higher and halves both radii.
                    string[] strarray = parameter.ToString().Split(';');
                    bool bl = bool.Parse(strarray[0]);
                    if (!bl)
                        direction = SweepDirection.Counterclockwise;
                    if (bool.Parse(strarray[1]))
                    {
                        arcY -= blurRadius;
                        arcX /= 2;
                        arcRadiu /= 2;
                    }
                }

                PathGeometry pathGeometry = new PathGeometry();
                PathFigure pathFigure = new PathFigure();
                pathFigure.StartPoint = new Point(startPointX, 0);
                pathFigure.Segments.Add(new ArcSegment(new Point(startPointY, arcY),
                    new Size(arcX, arcRadiu), 0, true, direction, false));
                pathGeometry.Figures.Add(pathFigure);
                return pathGeometry;
            }
            // Fallback when the value is null or unset: a closed half-circle of radius 25 from
            // (25,0) to (25,50).
            return Geometry.Parse("M 25,0 A 25,25 0 1 0 25,50 Z");
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
