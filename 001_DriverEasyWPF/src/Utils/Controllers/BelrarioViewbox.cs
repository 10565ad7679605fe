/*
 * Stacks its children vertically and scales them all by one factor so that their combined natural
 * height fills the available height. MeasureOverride stores that factor in the scale field and
 * ArrangeOverride reads it, so measure must run before arrange, as WPF layout does.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace DriverEasyWPF.Utils.Controllers
{
    public class BelrarioViewbox : Panel
    {
        double scale;

        protected override Size MeasureOverride(Size availableSize)
        {
            double TargetHeight = 0;
            Size InfiniteSize = new Size(Double.PositiveInfinity, Double.PositiveInfinity);
            foreach (UIElement child in Children)
            {
                child.Measure(InfiniteSize);
                TargetHeight += child.DesiredSize.Height;
            }
            // Example: 300 available over children of 200 and 400 gives scale 0.5, and with
            // unbounded height or zero content height the scale stays 1.
            scale = (TargetHeight > 0 && !double.IsInfinity(availableSize.Height))
                ? availableSize.Height / TargetHeight : 1;
            return new Size(availableSize.Width,
                            double.IsInfinity(availableSize.Height) ? TargetHeight : availableSize.Height);
        }
        protected override Size ArrangeOverride(Size finalSize)
        {
            Transform ScaleTransform = new ScaleTransform(scale, scale);

            double TargetHeight = 0;
            foreach (UIElement child in Children)
            {
                child.RenderTransform = ScaleTransform;
                // Offsets are multiplied by scale because RenderTransform does not affect layout.
                // Width is divided by scale so the scaled child spans the full width, e.g. 400
                // wide at 0.5 arranges at 800.
                child.Arrange(new Rect(new Point(0, scale * TargetHeight),
                              new Size(finalSize.Width / scale,
                                       child.DesiredSize.Height)));
                TargetHeight += child.DesiredSize.Height;
            }
            return finalSize;
        }
    }
}
