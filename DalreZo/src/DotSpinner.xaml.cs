/*
 * Spinner control of dots on a circle that turns in 36-degree steps. Becoming visible starts a
 * one-shot timer for the begin delay. Its tick swaps itself for the animation handler on the same
 * DispatcherTimer and shows the control. Becoming hidden or unloading stops the timer, detaches
 * both handlers and sets the opacity to zero.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Windows.Threading;

namespace DalreZo
{
    /// <summary>
    /// Interaction logic for DotSpinner.xaml
    /// </summary>
    public partial class DotSpinner : UserControl
    {
        /// <summary>
        /// Delay in milliseconds between becoming visible and the first rotation step.
        /// </summary>
        private int _beginDelay;
        public int BeginDelayProperty
        {
            get { return _beginDelay; }
            set { _beginDelay = value; } 
        }

        private double _rotationsPerMin = 60;
        public double RotationsPerMinProperty 
        {
            get { return _rotationsPerMin; }
            set { _rotationsPerMin = value; }
        }

        private readonly DispatcherTimer _timer;

        public DotSpinner()
        {
            InitializeComponent();
            _timer = new DispatcherTimer(DispatcherPriority.Normal, Dispatcher);
        }

        private void StartWithDelay()
        {
            _timer.Interval = new TimeSpan(0, 0, 0, 0, BeginDelayProperty);
            _timer.Tick += BeginSpinning;
            _timer.Start();
        }

        private void BeginSpinning(object sender, EventArgs e)
        {
            _timer.Stop();
            // Detaching the delay handler makes it fire once, and the same timer is then reused
            // for the animation ticks.
            _timer.Tick -= BeginSpinning;
            _timer.Interval = new TimeSpan(0, 0, 0, 0, Interval_ms());
            _timer.Tick += AnimationTickHandler;
            _timer.Start();
            Opacity = 1;
        }

        /// <summary>
        /// Milliseconds per 36-degree step. Ten steps make one turn, so at the default 60 rotations
        /// per minute this is 6000 / 60 = 100 ms, and a full turn takes 1000 ms.
        /// </summary>
        private int Interval_ms()
        {
            return (int)(6000 / RotationsPerMinProperty);
        }

        private void EndSpinning()
        {
            _timer.Stop();
            // Both handlers are removed so the next StartWithDelay leaves only one handler
            // attached. Removing a handler that is not attached has no effect.
            _timer.Tick -= BeginSpinning;
            _timer.Tick -= AnimationTickHandler;
            Opacity = 0;
        }

        private void SetPosition(Ellipse ellipse,double sequence)
        {
            // Dot n sits at angle π(0.2n + 1) on a circle of radius 50 around (50, 50), so the
            // dots are 36 degrees apart. For n = 0, sin π = 0 and cos π = −1, which gives Left 50
            // and Top 0.
            ellipse.SetValue(Canvas.LeftProperty, 50 + Math.Sin(Math.PI * (0.2 * sequence + 1)) * 50);
            ellipse.SetValue(Canvas.TopProperty, 50 + Math.Cos(Math.PI * (0.2 * sequence + 1)) * 50);
        }

        private DateTime lastTime;
        private void AnimationTickHandler(object sender, EventArgs e)
        {
            DateTime nowTime = DateTime.Now;
            TimeSpan timeDiff = nowTime - lastTime;
            lastTime = nowTime;
            // lastTime starts at DateTime.MinValue, so the first tick always rotates. A later tick
            // whose gap, truncated to whole milliseconds, is under the interval does not rotate.
            if ((int)timeDiff.TotalMilliseconds >= Interval_ms())
            {
                RotateDotSpinner.Angle = (RotateDotSpinner.Angle + 36) % 360;
            }
        }

        private void OnLoadHandler(object sender, RoutedEventArgs e)
        {
            // Nine dots fill positions 0 to 8 of the ten around the ring, which leaves one gap.
            SetPosition(EL0, 0);
            SetPosition(EL1, 1);
            SetPosition(EL2, 2);
            SetPosition(EL3, 3);
            SetPosition(EL4, 4);
            SetPosition(EL5, 5);
            SetPosition(EL6, 6);
            SetPosition(EL7, 7);
            SetPosition(EL8, 8);
        }

        private void OnUnloadHandler(object sender, RoutedEventArgs e)
        {
            EndSpinning();
        }

        private void VisibleChangedHandler(object sender, DependencyPropertyChangedEventArgs e)
        {
            // In the designer the timer is neither started nor stopped.
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                if ((bool)e.NewValue)
                {
                    StartWithDelay();
                }
                else
                {
                    EndSpinning();
                }
            }
        }
    }
}
