/*
 * Collapses an element a set number of seconds after its visibility changes. Setting the Interval
 * attached property to a double makes one shared instance subscribe to that element's
 * IsVisibleChanged. Each change, to shown or hidden, stops the element's pending DispatcherTimer,
 * stores a new one in the private Timer attached property and starts it. When the timer ticks, it
 * collapses the element, stops itself and clears the stored timer unless a newer one has replaced
 * it.
 */
using System;
using System.Windows;
using System.Windows.Threading;

namespace VidHacker_Common.AttachBehavior
{
    public class AutoHiddenAttachBehavior : DependencyObject
    {

        /// <summary>
        /// Setting this double, in XAML or through SetInterval, is the only path that connects an
        /// element to the behavior.
        /// </summary>
        public static readonly DependencyProperty IntervalProperty =
            DependencyProperty.RegisterAttached("Interval", typeof(double), typeof(AutoHiddenAttachBehavior), new UIPropertyMetadata(new PropertyChangedCallback(OnIntervalChanged)));

        /// <summary>
        /// One shared instance serves every element; each element keeps its own timer.
        /// </summary>
        private static AutoHiddenAttachBehavior _instance;

        private DispatcherTimer _timer;

        /// <summary>
        /// Holds each element's pending timer so that a later visibility change can find it and
        /// stop it.
        /// </summary>
        private static readonly DependencyProperty TimerProperty =
            DependencyProperty.RegisterAttached("Timer", typeof(DispatcherTimer), typeof(AutoHiddenAttachBehavior), new UIPropertyMetadata(null));

        private static void OnIntervalChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var rel = e.NewValue;
            if (rel is double)
            {
                double rel_ = (double)rel;
                if (_instance == null)
                {
                    _instance = new AutoHiddenAttachBehavior();
                }

                _instance.AttachInterval(d as UIElement, rel_);
            }
        }

        private void AttachInterval(UIElement uIElement, double rel)
        {
            // Removing the handler before adding it keeps one handler per element when Interval is
            // set again, for example 3 and then 5.
            uIElement.IsVisibleChanged -= UIElement_IsVisibleChanged;
            uIElement.IsVisibleChanged += UIElement_IsVisibleChanged;
        }

        private void UIElement_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            bool isVisbility;
            if (bool.TryParse(e.NewValue.ToString(), out isVisbility))
            {
                // Stopping the element's previous timer means a newer visibility change
                // restarts only that element's pending collapse.
                var element = sender as DependencyObject;
                var timer = element.GetValue(TimerProperty) as DispatcherTimer;
                if (timer != null)
                {
                    timer.Stop();
                }
                timer = new DispatcherTimer();
                element.SetValue(TimerProperty, timer);
                // Interval is read at each change, so the latest value applies; a value of 2.5
                // gives a delay of 2.5 seconds.
                var time = (double)(sender as DependencyObject).GetValue(IntervalProperty);
                timer.Interval = TimeSpan.FromSeconds(time);
                timer.Tick += new EventHandler((s, e1) =>
                {
                    ((sender as UIElement) as DependencyObject).SetValue(UIElement.VisibilityProperty, System.Windows.Visibility.Collapsed);
                    // A DispatcherTimer repeats until it is stopped, so stopping it here makes
                    // each collapse happen only once.
                    timer.Stop();
                    // The identity check leaves in place any newer timer stored by a later
                    // visibility change.
                    if (element.GetValue(TimerProperty) == timer)
                    {
                        element.ClearValue(TimerProperty);
                    }
                });
                timer.Start();
            }
        }
        public static double GetInterval(DependencyObject obj)
        {
            return (double)obj.GetValue(IntervalProperty);
        }

        public static void SetInterval(DependencyObject obj, object value)
        {
            obj.SetValue(IntervalProperty, value);
        }
    }
}
