/*
 * Hides an element a set number of seconds after its visibility changes, and can pause that
 * countdown while the mouse is over it. Setting Interval subscribes the element's IsVisibleChanged
 * event, and every later change restarts a DispatcherTimer and a Stopwatch. These live in the
 * element's own instance, which is looked up in the weak table. When the timer ticks, a bound
 * Visibility is hidden by writing to its source object, and an unbound one is hidden by setting
 * the element directly. HoverStay adds mouse enter and leave handlers that pause the countdown and
 * then resume it with the time left.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Data;
using System.Windows.Threading;

namespace Utilities.UI.AttachBehavior;

/// <summary>
/// <see cref="UIElement.Visibility"/> Attachment behavior
/// It is mainly used to take effect for <see cref="Visibility.Hidden"/>
/// It also needs to be set when setting to hover entry and exit refresh cancellation
/// </summary>
public class AutoHiddenAttachBehavior:DependencyObject{
    /// <summary>
    /// One instance per element, so each element has its own timer, stopwatch and hover handlers.
    /// </summary>
    private static readonly ConditionalWeakTable<DependencyObject, AutoHiddenAttachBehavior> _instances = new();
    /// <summary>
    /// Counts the seconds the current countdown has run. It is paused while hovered so that
    /// OnMouseLeave can work out the time left.
    /// </summary>
    private Stopwatch _stopwatch;
    private System.Timers.Timer _timer1;
    /// <summary>
    /// This is the pending hide countdown, and it is null when none is running. The hover handlers
    /// check for null before they use it.
    /// </summary>
    private DispatcherTimer _timer;
    /// <summary>
    /// The value is in seconds. The change callback only subscribes the event. The value itself is
    /// read again on each visibility change, so a new Interval applies from the next change.
    /// </summary>
    public static readonly DependencyProperty IntervalProperty = DependencyProperty.RegisterAttached("Interval", typeof(double), typeof(AutoHiddenAttachBehavior),
        new UIPropertyMetadata(OnIntervalChanged));

    public static double GetInterval(DependencyObject obj)
    {
        return (double)obj.GetValue(IntervalProperty);
    }
    public static void SetInterval(DependencyObject obj, object value)
    {
        obj.SetValue(IntervalProperty, value);
    }


    public static readonly DependencyProperty HoverStayProperty = DependencyProperty.RegisterAttached("HoverStay", typeof(bool), typeof(AutoHiddenAttachBehavior),
        new UIPropertyMetadata(OnHoverStayChanged));

    public static bool GetHoverStay(DependencyObject obj)
    {
        return (bool)obj.GetValue(HoverStayProperty);
    }

    public static void SetHoverStay(DependencyObject obj, object value)
    {
        obj.SetValue(HoverStayProperty, value);
    }

    private static void OnHoverStayChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var newValue = e.NewValue;
        if (newValue is not true and not false) return;
        var rel=(bool)newValue;
        _instances.GetOrCreateValue(d).AttachHoverStay(d as UIElement,rel);
    }

    private static void OnIntervalChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var newValue = e.NewValue;
        if (newValue is not double target) return;
        _instances.GetOrCreateValue(d).AttachInterval(d as UIElement,target);
    }

    private void AttachInterval(UIElement uIElement, double rel)
    {
       // Removing the handler before adding it keeps a single subscription when Interval is set
       // more than once.
       uIElement.IsVisibleChanged-=UIElement_IsVisibleChanged;
       uIElement.IsVisibleChanged += UIElement_IsVisibleChanged;
    }

    private void UIElement_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        var isVisibleChanged = bool.TryParse(e.NewValue.ToString(), out var result);
        if (!isVisibleChanged) return;
        // Stops any running countdown before it is replaced, so each element has only one pending
        // hide.
        if (_timer!=null)
        {
            _timer.Stop();
            _timer = null;
        }
        _timer = new DispatcherTimer();
        var value = (double)((DependencyObject)sender).GetValue(IntervalProperty);
        _timer.Interval = TimeSpan.FromSeconds(value);
        _timer.Tick +=(s, e1)=> {
            if (sender is UIElement uIElement)
            {
                var bindingExpression = BindingOperations.GetBindingExpression(uIElement,UIElement.VisibilityProperty);

                // A non-null DataItem means Visibility is bound to a source object, so the
                // property named by the binding path is written by reflection. A nested path such
                // as "A.B" finds no property, and then nothing is hidden.
                if (bindingExpression?.DataItem != null)
                {
                    // When binding data sources, through binding settings
                    // 当资源绑定是绑定的数据源时
                    var dataContext = bindingExpression.DataItem;
                    var property = bindingExpression.ParentBinding.Path.Path;
                    var propertyInfo = dataContext.GetType().GetProperty(property);
                    if (propertyInfo!=null)
                    {
                        if (propertyInfo.CanWrite)
                        {
                            propertyInfo.SetValue(dataContext, Visibility.Hidden);
                        }
                    }
                }
                else
                {
                    uIElement.SetValue(UIElement.VisibilityProperty, Visibility.Hidden);
                }

            }
            // The timer runs only once: it stops and clears itself after the first tick.
            _timer.Stop();
            _timer = null;
        };
        _timer.Start();
        _stopwatch = Stopwatch.StartNew();
    }

    private void AttachHoverStay(UIElement uIElement, bool rel)
    {
        if (rel)
        {
            // Keeps the delegates so the same ones can be removed when HoverStay is set to false.
            mouseEnterHandle=OnMouseEnter;
            mouseLeaveHandle=OnMouseLeave;
            uIElement.AddHandler(UIElement.MouseEnterEvent,mouseEnterHandle);
            uIElement.AddHandler(UIElement.MouseLeaveEvent,mouseLeaveHandle);
        }
        else
        {
            uIElement.RemoveHandler(UIElement.MouseEnterEvent,mouseEnterHandle);
            uIElement.RemoveHandler(UIElement.MouseLeaveEvent,mouseLeaveHandle);
        }
    }

    private RoutedEventHandler mouseEnterHandle;
    private RoutedEventHandler mouseLeaveHandle;
    private void OnMouseLeave(object sender, RoutedEventArgs e)
    {
        if (_timer!=null)
        {
            var dependencyObject = sender as DependencyObject;
            var value = (double)dependencyObject.GetValue(IntervalProperty);
            // For example, with Interval 5, entering after 2 s and leaving gives a 3 s restart.
            // The stopwatch resumes, so later hovers subtract the total time that has passed.
            var spanValue = value  - _stopwatch.Elapsed.TotalSeconds;
            _timer.Interval = TimeSpan.FromSeconds(spanValue);
            _timer.Start();
            _stopwatch.Start();
        }
    }

    private void OnMouseEnter(object sender, RoutedEventArgs e)
    {
        // A pause only happens while a countdown is pending.
        if (_timer!=null)
        {
            _timer.Stop();
            _stopwatch.Stop();
        }
    }
}
