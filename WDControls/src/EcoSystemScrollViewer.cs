/*
 * Extends the ScrollViewer with two read-only dependency properties that tell a template whether
 * to show left and right scroll indicators. Both values are recomputed from the horizontal offset
 * after each measure pass and on each scroll change. They are written through their private keys,
 * so only this class can set them. The left indicator is hidden at the start of the content and
 * the right one at its end. Measure hides both when no horizontal scroll bar is shown.
 */
using System.Windows;
using System.Windows.Controls;

namespace WDControls
{
   public class EcoSystemScrollViewer:ScrollViewer
   {
      public static readonly DependencyProperty ComputedHorizontalScrollBarLeftThumbVisibilityProperty;
      public static readonly DependencyProperty ComputedHorizontalScrollBarRightThumbVisibilityProperty;

      public static readonly DependencyPropertyKey ComputedHorizontalScrollBarLeftThumbVisibilityPropertyKey;
      public static readonly DependencyPropertyKey ComputedHorizontalScrollBarRightThumbVisibilityPropertyKey;

      /// <summary>
      /// These hold the last computed values, and the CLR getters return them. When the horizontal
      /// bar is not visible, OnScrollChanged publishes them again unchanged.
      /// </summary>
      protected Visibility _thumbVisibilityLeft;
      protected Visibility _thumbVisibilityRight;

      static EcoSystemScrollViewer()
      {
         // Makes the control look up its template in a theme style keyed by this type rather than
         // by ScrollViewer.
         FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(EcoSystemScrollViewer), new FrameworkPropertyMetadata(typeof(EcoSystemScrollViewer)));

         // The keys are registered first, and the public properties are taken from them, so
         // outside code can read and bind the values but not set them.
         ComputedHorizontalScrollBarLeftThumbVisibilityPropertyKey = DependencyProperty.RegisterReadOnly("ComputedHorizontalScrollBarLeftThumbVisibility", typeof(Visibility), typeof(EcoSystemScrollViewer), new FrameworkPropertyMetadata(System.Windows.Visibility.Visible));
         ComputedHorizontalScrollBarRightThumbVisibilityPropertyKey = DependencyProperty.RegisterReadOnly("ComputedHorizontalScrollBarRightThumbVisibility", typeof(Visibility), typeof(EcoSystemScrollViewer), new FrameworkPropertyMetadata(System.Windows.Visibility.Visible));

         ComputedHorizontalScrollBarLeftThumbVisibilityProperty = ComputedHorizontalScrollBarLeftThumbVisibilityPropertyKey.DependencyProperty;
         ComputedHorizontalScrollBarRightThumbVisibilityProperty = ComputedHorizontalScrollBarRightThumbVisibilityPropertyKey.DependencyProperty;

      }

      public EcoSystemScrollViewer()
      {
         ScrollChanged += OnScrollChanged;
      }

      private void OnScrollChanged(object sender, ScrollChangedEventArgs e)
      {
         if(ComputedHorizontalScrollBarVisibility == Visibility.Visible)
         {
            // Example with ScrollableWidth 200: offset 0 gives left Hidden and right Visible;
            // offset 80 makes both Visible; offset 200 gives left Visible and right Hidden.
            _thumbVisibilityLeft = (0f==HorizontalOffset)?Visibility.Hidden:Visibility.Visible;
            _thumbVisibilityRight = (HorizontalOffset < ScrollableWidth)?Visibility.Visible:Visibility.Hidden;
         }

         SetValue(ComputedHorizontalScrollBarLeftThumbVisibilityPropertyKey,_thumbVisibilityLeft);
         SetValue(ComputedHorizontalScrollBarRightThumbVisibilityPropertyKey,_thumbVisibilityRight);

      }
      public Visibility ComputedHorizontalScrollBarLeftThumbVisibility
      {
         get { return _thumbVisibilityLeft;}
      }

      public Visibility ComputedHorizontalScrollBarRightThumbVisibility
      {
         get { return _thumbVisibilityRight; }
      }
      protected override Size MeasureOverride(Size constraint)
      {
         // With no visual child (no template applied yet), measure returns a zero size and leaves
         // the indicator values untouched.
         UIElement element = (VisualChildrenCount>0)?GetVisualChild(0) as UIElement:null;
         if(null==element)
         {
            return new Size();
         }
         Size size=base.MeasureOverride(constraint);
         if(ComputedHorizontalScrollBarVisibility == Visibility.Visible)
         {
            _thumbVisibilityLeft = (0f==HorizontalOffset)?Visibility.Hidden:Visibility.Visible;
            _thumbVisibilityRight = (HorizontalOffset < ScrollableWidth)?Visibility.Visible:Visibility.Hidden;
         }
         else
         {
            _thumbVisibilityLeft = Visibility.Hidden;
            _thumbVisibilityRight = Visibility.Hidden;
         }

         SetValue(ComputedHorizontalScrollBarLeftThumbVisibilityPropertyKey,_thumbVisibilityLeft);
         SetValue(ComputedHorizontalScrollBarRightThumbVisibilityPropertyKey,_thumbVisibilityRight);

         return size;

      }
   }
}
