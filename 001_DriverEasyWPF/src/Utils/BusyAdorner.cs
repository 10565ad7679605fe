/*
 * Covers an element with a single BusyChrome visual whose DataContext is the adorned element, so
 * the chrome can bind to that element's properties. The adorner stays hit-test visible, so input
 * over the covered area reaches it and not the element below. FireCancel raises Cancel for any
 * subscribed handlers.
 */
using System;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace DriverEasyWPF.Utils
{
    public class BusyAdorner : Adorner
    {
        private BusyChrome busyChrome;

        public event EventHandler Cancel;

        protected override int VisualChildrenCount
        {
            get
            {
                return 1;
            }
        }

        public BusyAdorner(UIElement adornedElement)
            : base(adornedElement)
        {
            this.IsHitTestVisible = true;

            this.busyChrome = new BusyChrome();

            this.busyChrome.DataContext = adornedElement;

            this.AddVisualChild(this.busyChrome);
        }

        public void FireCancel()
        {
            if (this.Cancel != null)
            {
                this.Cancel(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// The index is not checked because VisualChildrenCount is fixed at one, so the chrome is
        /// the only valid child.
        /// </summary>
        protected override Visual GetVisualChild(int index)
        {
            return this.busyChrome;
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            this.busyChrome.Arrange(new Rect(arrangeBounds));
            return arrangeBounds;
        }
    }
}
