/*
 * Lets a Slider publish its value to a bound LazyValue only when the user commits it, on drag end
 * or after a click, instead of on every tick while the thumb moves. Setting IsLazyUpdate to true
 * ties setup to Loaded and teardown to Unloaded. Setup adds Thumb drag handlers and a mouse-up
 * handler, and these keep a per-slider dragging flag in a static dictionary. While that flag is
 * set, values pushed from the binding are not written back into the slider. LazyValue binds
 * two-way by default, so it carries values in both directions.
 */
using System;
using System.Collections.Concurrent;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Utilities.UI.AttachBehavior
{
    public static class SliderAttached
    {
        /// <summary>
        /// 是否开启滑块滑动滞后更新
        /// </summary>
        public static readonly DependencyProperty IsLazyUpdateProperty
            = DependencyProperty.RegisterAttached("IsLazyUpdate", typeof(bool), typeof(SliderAttached), new PropertyMetadata(false, OnIsLazyUpdateChanged));

        public static bool GetIsLazyUpdate(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsLazyUpdateProperty);
        }

        public static void SetIsLazyUpdate(DependencyObject obj, bool value)
        {
            obj.SetValue(IsLazyUpdateProperty, value);
        }

        /// <summary>
        /// Non-Slider targets are ignored, so the property can be set anywhere without effect.
        /// </summary>
        private static void OnIsLazyUpdateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if(d is not Slider slider)
            {
                return;
            }  

            if ((bool)e.NewValue)
            {
                slider.Loaded += Slider_Loaded;
                slider.Unloaded += Slider_Unloaded;

                // If the slider is already loaded, Loaded will not fire again for this attach, so
                // setup has to run now.
                if (slider.IsLoaded)
                {
                    InitializeSlider(slider);
                }
            }
            else
            {
                // Turning the behavior off undoes everything: it drops the lifecycle handlers and
                // the drag handlers and removes the slider's cached state.
                slider.Loaded -= Slider_Loaded;
                slider.Unloaded -= Slider_Unloaded;
                UninitializeSlider(slider);
            }
        }

        /// <summary>
        /// 延迟设置的值的触发的命令
        /// </summary>
        public static readonly DependencyProperty LazyValueChangedCommandProperty =
            DependencyProperty.RegisterAttached("LazyValueChangedCommand", typeof(ICommand), typeof(SliderAttached), new PropertyMetadata(null));

        /// <summary>
        /// 获取延迟设置的值的触发的命令
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static ICommand GetLazyValueChangedCommand(DependencyObject obj)
        {
            return (ICommand)obj.GetValue(LazyValueChangedCommandProperty);
        }

        /// <summary>
        /// 设置延迟设置的值的触发的命令
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="value"></param>
        public static void SetLazyValueChangedCommand(DependencyObject obj, ICommand value)
        {
            obj.SetValue(LazyValueChangedCommandProperty, value);
        }

        /// <summary>
        /// 设置转发出来的值
        /// </summary>
        public static readonly DependencyProperty LazyValueProperty
            = DependencyProperty.RegisterAttached("LazyValue", typeof(double), typeof(SliderAttached), new FrameworkPropertyMetadata(0D, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnLazyValueChanged));

        /// <summary>
        /// 获取转发出来的值
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static double GetLazyValue(DependencyObject obj)
        {
            return (double)obj.GetValue(LazyValueProperty);
        }

        /// <summary>
        /// 设置转发出来的值
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="value"></param>
        public static void SetLazyValue(DependencyObject obj, double value)
        {
            obj.SetValue(LazyValueProperty, value);
        }

        /// <summary>
        /// Incoming LazyValue changes, usually from the binding, are copied into Slider.Value, but
        /// only while lazy update is on.
        /// </summary>
        private static void OnLazyValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is not Slider slider)
            {
                return;
            }

            if (!GetIsLazyUpdate(slider))
            {
                return;
            }

            var sliderState = GetSliderCache(slider);
            // A missing state entry, as before the first load, counts as not dragging, so the
            // bound value still reaches the slider. During a drag the bound value is ignored and
            // the user's thumb position wins.
            if (sliderState == null || !sliderState.IsDragging)
            {
                var newValue = (double)e.NewValue;
                // When SafeUpdateLazyValue sets LazyValue from slider.Value, this check sees no
                // difference and skips the write, which stops the two properties from feeding each
                // other.
                if (Math.Abs(slider.Value - newValue) > Epsilon)
                {
                    slider.Value = newValue;
                }
            }
        }

        /// <summary>
        /// Holds per-slider drag state, keyed by the Slider instance. An entry stays until
        /// UninitializeSlider removes it.
        /// </summary>
        private static readonly ConcurrentDictionary<Slider, SliderState> InternalCacheDict = new();

        public static readonly DependencyProperty SliderCacheProperty
            = DependencyProperty.RegisterAttached("SliderCache", typeof(ConcurrentDictionary<Slider, SliderState>),
                typeof(SliderAttached), new(InternalCacheDict));

        /// <summary>
        /// 获取或创建滑块状态
        /// </summary>
        private static SliderState GetOrCreateState(Slider slider)
        {
            // Drag and click handlers call this, so a state entry exists even if an event arrives
            // before setup has run.
            return InternalCacheDict.GetOrAdd(slider, _ => new SliderState());
        }

        /// <summary>
        /// 获取滑块状态
        /// </summary>
        private static SliderState GetSliderCache(Slider slider)
        {
            // Returns null when the slider has no entry, and callers must handle that.
            InternalCacheDict.TryGetValue(slider, out SliderState sliderState);
            return sliderState;
        }

        private static void Slider_Loaded(object sender, RoutedEventArgs e)
        {
            if (sender is Slider slider)
            {
                InitializeSlider(slider);
            }
        }

        private static void Slider_Unloaded(object sender, RoutedEventArgs e)
        {
            if (sender is Slider slider)
            {
                UninitializeSlider(slider);
            }
        }

        /// <summary>
        /// Syncing LazyValue to slider.Value at load time means the bound source starts from the
        /// slider's current position.
        /// </summary>
        private static void InitializeSlider(Slider slider)
        {
            // 初始化状态
            GetOrCreateState(slider);

            // 初始化LazyValue
            SafeUpdateLazyValue(slider, slider.Value);

            // 订阅拖动事件
            slider.AddHandler(Thumb.DragStartedEvent, new DragStartedEventHandler(OnDragStarted));
            slider.AddHandler(Thumb.DragCompletedEvent, new DragCompletedEventHandler(OnDragCompleted));

            // 处理点击跳转
            slider.PreviewMouseLeftButtonUp += Slider_PreviewMouseLeftButtonUp;
        }

        /// <summary>
        /// RemoveHandler matches on the same static method, so the newly built delegates detach the
        /// ones that setup added.
        /// </summary>
        private static void UninitializeSlider(Slider slider)
        {
            slider.RemoveHandler(Thumb.DragStartedEvent, new DragStartedEventHandler(OnDragStarted));
            slider.RemoveHandler(Thumb.DragCompletedEvent, new DragCompletedEventHandler(OnDragCompleted));
            slider.PreviewMouseLeftButtonUp -= Slider_PreviewMouseLeftButtonUp;
            InternalCacheDict.TryRemove(slider, out SliderState _);
        }

        /// <summary>
        /// The Thumb's routed drag events bubble up to the slider, so one handler on the slider
        /// sees drags of its internal thumb.
        /// </summary>
        private static void OnDragStarted(object sender, DragStartedEventArgs e)
        {
            if (sender is Slider slider)
            {
                var state = GetOrCreateState(slider);
                state.IsDragging = true;
            }
        }

        private static void OnDragCompleted(object sender, DragCompletedEventArgs e)
        {
            if (sender is Slider slider)
            {
                var state = GetOrCreateState(slider);
                state.IsDragging = false;
                // The value is published once, when the drag ends, and this is the lazy update
                // itself.
                SafeUpdateLazyValue(slider, slider.Value);
            }
        }

        /// <summary>
        /// Handles clicks on the track that move the value without any drag.
        /// </summary>
        private static void Slider_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // 处理点击跳转（非拖动情况）
            if (sender is Slider slider)
            {
                var state = GetOrCreateState(slider);
                // A mouse-up that ends a drag is left to OnDragCompleted, so the value is not
                // published twice.
                if (state.IsDragging)
                {
                    return;
                }

                // The update is queued on the dispatcher rather than run at once, so slider.Value
                // is read after the current input event has been handled, including any value
                // change the click causes.
                slider.Dispatcher.BeginInvoke(
                    System.Windows.Threading.DispatcherPriority.Input,
                    new Action(() =>
                    {
                        SafeUpdateLazyValue(slider, slider.Value);
                    }));
            }
        }

        /// <summary>
        /// 安全地更新LazyValue（避免重复触发）
        /// </summary>
        private static void SafeUpdateLazyValue(Slider slider, double targetValue)
        {
            // Writes only on a real change. For example, with LazyValue at 5.0 and slider.Value at
            // 5.0000005, the difference of 5e-7 is below Epsilon and nothing is set.
            if (Math.Abs(GetLazyValue(slider) - targetValue) > Epsilon)
            {
                SetLazyValue(slider, targetValue);
            }
        }

        /// <summary>
        /// Tolerance used in every value comparison in this class.
        /// </summary>
        const double Epsilon = 0.000001;

        /// <summary>
        /// Per-slider mutable state. IsDragging is true between the DragStarted and DragCompleted
        /// events.
        /// </summary>
        private class SliderState
        {
            public bool IsDragging { get ; set ; }
        }
    }
}
