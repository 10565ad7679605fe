/*
 * Smooths a ProgressBar through an attached SmoothValue property. Setting or binding SmoothValue
 * runs OnAnimatedProgressChanged, which animates the bar's Value toward the new number instead of
 * setting it. Because the finished animation keeps holding Value, the bar should be driven only
 * through SmoothValue.
 */
using System;
using System.Windows.Controls;//ProgressBar
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Controls.Primitives;

namespace DriverEasyWPF.Utils
{
    class download_header_progressbar_smoother
    {
        /// <summary>
        /// Defaults to 0, so the first nonzero value takes the from-zero branch below.
        /// </summary>
        public static readonly DependencyProperty SmoothValueProperty =
    DependencyProperty.RegisterAttached("SmoothValue", typeof(double), typeof(download_header_progressbar_smoother),
        new PropertyMetadata((double)0.0, OnAnimatedProgressChanged));

        public static double GetSmoothValue(DependencyObject dependencyObject)
        {
            return (double)dependencyObject.GetValue(SmoothValueProperty);
        }

        public static void SetSmoothValue(DependencyObject dependencyObject, double value)
        {
            dependencyObject.SetValue(SmoothValueProperty, value);
        }

        /// <summary>
        /// Attaching the property to anything other than a ProgressBar makes the as-casts null and
        /// throws NullReferenceException.
        /// </summary>
        static void OnAnimatedProgressChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            // Moving backward, for example after a reset, snaps straight to the new value: from
            // and to are equal, so the 500 ms animation only holds it. An equal value, or any
            // value the bar has not yet passed, triggers no animation.
            if ((dependencyObject as System.Windows.Controls.ProgressBar).Value > (double)e.NewValue)
            {
                var animation = new DoubleAnimation((double)e.NewValue, (double)e.NewValue, new TimeSpan(0, 0, 0, 0, 500));
                (dependencyObject as System.Windows.Controls.ProgressBar).BeginAnimation(System.Windows.Controls.ProgressBar.ValueProperty, animation, HandoffBehavior.SnapshotAndReplace);
            }
            else if ((double)e.OldValue < (double)e.NewValue)
            {
                // Starting from zero animates from 0 to the new value in 250 ms.
                if ((double)e.OldValue == 0.0 && (double)e.NewValue != 0.0)
                {
                    var animation = new DoubleAnimation((double)e.OldValue, (double)e.NewValue, new TimeSpan(0, 0, 0, 0, 250));
                    (dependencyObject as System.Windows.Controls.ProgressBar).BeginAnimation(System.Windows.Controls.ProgressBar.ValueProperty, animation, HandoffBehavior.SnapshotAndReplace);
                }
                else
                {
                    // Otherwise the animation starts from the bar's displayed Value, which may be
                    // mid-animation. For example, with old 40, new 60 and a displayed 45, the bar
                    // animates from 45 to 60. SnapshotAndReplace swaps out the running animation
                    // without a jump.
                    var animation = new DoubleAnimation((dependencyObject as System.Windows.Controls.ProgressBar).Value, (double)e.NewValue, new TimeSpan(0, 0, 0, 0, 250));
                    (dependencyObject as System.Windows.Controls.ProgressBar).BeginAnimation(System.Windows.Controls.ProgressBar.ValueProperty, animation, HandoffBehavior.SnapshotAndReplace);
                }
            }
        }
    }
}
