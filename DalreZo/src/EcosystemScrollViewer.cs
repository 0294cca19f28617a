/*
 * ScrollViewer that exposes two read-only dependency properties telling a template whether content
 * lies past the left or right edge of the horizontal viewport. The scroll-changed handler and each
 * measure pass both recompute the pair from HorizontalOffset and ScrollableWidth. They store the
 * pair in the protected fields that the CLR getters return, then push it into the dependency
 * properties so bindings update.
 */
using System.Windows;
using System.Windows.Controls;

namespace DalreZo
{
    public class EcoSystemScrollViewer : ScrollViewer
    {
        /// <summary>
        /// Public identifiers for binding. Only the matching keys declared below can set their
        /// values.
        /// </summary>
        public static readonly DependencyProperty ComputedHorizontalScrollBarLeftThumbVisibilityProperty;
        public static readonly DependencyProperty ComputedHorizontalScrollBarRightThumbVisibilityProperty;
        public static readonly DependencyPropertyKey ComputedHorizontalScrollBarLeftThumbVisibilityPropertyKey;
        public static readonly DependencyPropertyKey ComputedHorizontalScrollBarRightThumbVisibilityPropertyKey;

        /// <summary>
        /// Backing values returned by the CLR properties. Each assignment to them is followed by
        /// SetValue with the same values, so the two sources stay equal.
        /// </summary>
        protected Visibility _thumbVisibilityLeft;
        protected Visibility _thumbVisibilityRight;

        static EcoSystemScrollViewer()
        {
            // Makes the control use a default style keyed by its own type instead of
            // ScrollViewer's.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(EcoSystemScrollViewer), new FrameworkPropertyMetadata(typeof(EcoSystemScrollViewer)));

            // Each key must be registered before its DependencyProperty member is read at the end
            // of this constructor.
            ComputedHorizontalScrollBarLeftThumbVisibilityPropertyKey =
                DependencyProperty.RegisterReadOnly("ComputedHorizontalScrollBarLeftThumbVisibility",
                typeof(Visibility),
                typeof(EcoSystemScrollViewer),
                new FrameworkPropertyMetadata(Visibility.Visible));

            ComputedHorizontalScrollBarRightThumbVisibilityPropertyKey =
                DependencyProperty.RegisterReadOnly("ComputedHorizontalScrollBarRightThumbVisibility",
                typeof(Visibility),
                typeof(EcoSystemScrollViewer),
                new FrameworkPropertyMetadata(Visibility.Visible));

            ComputedHorizontalScrollBarLeftThumbVisibilityProperty = ComputedHorizontalScrollBarLeftThumbVisibilityPropertyKey.DependencyProperty;
            ComputedHorizontalScrollBarRightThumbVisibilityProperty = ComputedHorizontalScrollBarRightThumbVisibilityPropertyKey.DependencyProperty;
        }

        public EcoSystemScrollViewer()
        {
            ScrollChanged += OnScrollChanged;
        }

        private void OnScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // When the horizontal bar is not visible, this handler leaves the fields unchanged and
            // only re-pushes the last values. Hiding both indicators in that case is done by
            // MeasureOverride.
            if (ComputedHorizontalScrollBarVisibility == Visibility.Visible)
            {
                // Example: with ScrollableWidth 300, offset 0 hides the left indicator and shows
                // the right one. Offset 300 shows the left and hides the right, and offset 120
                // shows both.
                _thumbVisibilityLeft = 0 == HorizontalOffset ? Visibility.Hidden : Visibility.Visible;
                _thumbVisibilityRight = HorizontalOffset < ScrollableWidth ? Visibility.Visible : Visibility.Hidden;
            }
            SetValue(ComputedHorizontalScrollBarLeftThumbVisibilityPropertyKey, _thumbVisibilityLeft);
            SetValue(ComputedHorizontalScrollBarRightThumbVisibilityPropertyKey, _thumbVisibilityRight);
        }

        public Visibility ComputedHorizontalScrollBarLeftThumbVisibility
        {
            get { return _thumbVisibilityLeft; }
        }

        public Visibility ComputedHorizontalScrollBarRightThumbVisibility
        {
            get { return _thumbVisibilityRight; }
        }

        protected override Size MeasureOverride(Size constraint)
        {
            // With no visual child the viewer measures as zero size and the indicators are not
            // recomputed.
            UIElement child = VisualChildrenCount > 0 ? GetVisualChild(0) as UIElement : null;
            if (child == null)
            {
                return new Size();
            }
            try
            {
                // The base measure updates ComputedHorizontalScrollBarVisibility, so it runs
                // before the indicators are derived from it.
                Size size = base.MeasureOverride(constraint);
                
                if (ComputedHorizontalScrollBarVisibility == Visibility.Visible)
                {
                    _thumbVisibilityLeft = 0 == HorizontalOffset ? Visibility.Hidden : Visibility.Visible;
                    _thumbVisibilityRight = HorizontalOffset < ScrollableWidth ? Visibility.Visible : Visibility.Hidden;
                }
                else
                {
                    _thumbVisibilityLeft = Visibility.Hidden;
                    _thumbVisibilityRight = Visibility.Hidden;
                }
                SetValue(ComputedHorizontalScrollBarLeftThumbVisibilityPropertyKey, _thumbVisibilityLeft);
                SetValue(ComputedHorizontalScrollBarRightThumbVisibilityPropertyKey, _thumbVisibilityRight);

                return size;
            }
            catch
            {
                return new Size();
            }
        }
    }
}
