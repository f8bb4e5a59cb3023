/*
 * Draws a scrolling volume curve into a single DrawingVisual child. Each tick pushes the current
 * Value onto the front of a history list and redraws the visible part of that list as vertical
 * bars, with the newest bar at the right edge. On Loaded, a worker loop started through
 * FunctionInvoke.InvokeByThread runs that step on the main thread and then waits interval
 * milliseconds in SuperSleep, a waitable-timer wait; Unloaded sets the flag that ends the loop.
 * ApplyDash parses spacing, bar width, speed and height limits from Dashes into private fields,
 * and Loaded recomputes the interval and the number of bars that fit from those fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows;
using System.Transactions;
using System.Windows.Media.Media3D;
using System.Windows.Media.TextFormatting;
using UI.Controls.Controls.VolumnSamplingsManager;
using System.Windows.Markup;
using Utilities.Win32;
using System.Threading.Tasks.Dataflow;
using Utilities.ThreadInvoke;
using System.Collections.Concurrent;

namespace UI.Controls.Controls {
    /// <summary>
    /// 绘制音量曲线
    /// </summary>
    public class AudioPulseVisual : FrameworkElement {
        #region BaseLineStroke
        /// <summary>
        /// 基线画刷
        /// </summary>
        public Brush BaseLineStroke {
            get { return (Brush)GetValue(BaseLineStrokeProperty); }
            set { SetValue(BaseLineStrokeProperty, value); }
        }
        public static readonly DependencyProperty BaseLineStrokeProperty = DependencyProperty.Register("BaseLineStroke", typeof(Brush), typeof(AudioPulseVisual), new FrameworkPropertyMetadata(null));
        #endregion
        #region Value

        public double Value {
            get { return (double)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }
        /// <summary>
        /// There is no change callback; the worker loop samples Value once per tick, so only the
        /// value present when a tick runs is recorded.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(double), typeof(AudioPulseVisual), new FrameworkPropertyMetadata(0d, FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.SubPropertiesDoNotAffectRender, null));

        #endregion

        #region SampleStroke 采样画刷

        /// <summary>
        /// 采样画刷
        /// </summary>
        public Brush SampleStroke {
            get { return (Brush)GetValue(SampleStrokeProperty); }
            set { SetValue(SampleStrokeProperty, value); }
        }
        public static readonly DependencyProperty SampleStrokeProperty = DependencyProperty.Register("SampleStroke", typeof(Brush), typeof(AudioPulseVisual), new FrameworkPropertyMetadata(null));
        #endregion

        #region dashes
        /// <summary>
        /// 采样参数：间隔、宽度、速度、最小值、最大值
        /// </summary>
        public DoubleCollection Dashes {
            get { return (DoubleCollection)GetValue(DashesProperty); }
            set { SetValue(DashesProperty, value); }
        }

        /// <summary>
        /// Each change runs ApplyDash; a shorter collection updates only its leading fields, and
        /// entries past index 4 are ignored.
        /// </summary>
        public static readonly DependencyProperty DashesProperty = DependencyProperty.Register("Dashes", typeof(DoubleCollection), typeof(AudioPulseVisual),
new PropertyMetadata(DashesPropertyChanged));

        private static void DashesPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            if (d as AudioPulseVisual is AudioPulseVisual apV && e.NewValue is DoubleCollection nValue) {
                apV.ApplyDash(nValue);
            }
        }



        #endregion
        public FlowDirection FlowOrientation {
            get { return (FlowDirection)GetValue(FlowOrientationProperty); }
            set { SetValue(FlowOrientationProperty, value); }
        }
        public static readonly DependencyProperty FlowOrientationProperty = DependencyProperty.Register("FlowOrientation", typeof(FlowDirection), typeof(AudioPulseVisual),
new PropertyMetadata(FlowDirection.LeftToRight));
        /// <summary>
        /// The least bar height in units, applied after scaling.
        /// </summary>
        private double _minValue = 0;
        private double _sampleInterval = 2;
        private double _sampleWidth = 2;
        private double _speed = 24;
        /// <summary>
        /// -1 means bars scale by ActualHeight; any other value replaces ActualHeight as the scale.
        /// </summary>
        private double _maxValue = -1;

        bool _stop = false;
        /// <summary>
        /// Milliseconds between ticks, 1000 / speed truncated: 41 for the default speed of 24.
        /// </summary>
        double interval;
        public AudioPulseVisual() {
            Unloaded += AudioPulseVisual_Unloaded;
            Loaded += AudioPulseVisual_Loaded;
            // Registered as the only visual child, which VisualChildrenCount and GetVisualChild
            // report.
            _child = new DrawingVisual();
            base.AddVisualChild(_child);
        }

        /// <summary>
        /// Capacity is recomputed after both index 0 and index 1, so when both are given the second
        /// computation uses both new values. Example: ActualWidth 200 with interval 3 and width 2
        /// gives floor(200 / 5) + 1 = 41 bars. Before layout ActualWidth is 0 and capacity comes
        /// out as 1, but Loaded recomputes it. A speed of 50 at index 2 gives an interval of 20 ms.
        /// </summary>
        private void ApplyDash(DoubleCollection dC) {
            int dCount = dC.Count;
            if (dCount > 0) {
                for (int i = 0; i < dCount; i++) {
                    switch (i) {
                        case 0:
                            _sampleInterval = dC[i];
                            capacity = (int)Math.Floor(ActualWidth / (_sampleInterval + _sampleWidth)) + 1;
                            break;
                        case 1:
                            _sampleWidth = dC[i];
                            capacity = (int)Math.Floor(ActualWidth / (_sampleInterval + _sampleWidth)) + 1;
                            break;
                        case 2:
                            _speed = dC[i];
                            interval = (int)((1000) / _speed);
                            break;
                        case 3:
                            _minValue = dC[i];
                            break;
                        case 4:
                            _maxValue = dC[i];
                            break;
                    }
                }
            }
        }

        private void AudioPulseVisual_Loaded(object sender, RoutedEventArgs e) {
            // Clearing the flag lets a control that is loaded again after Unloaded start a new
            // loop; valueL is replaced, so earlier history is dropped.
            _stop = false;
            interval = (int)((1000) / _speed);
            // With the defaults and ActualWidth 200: floor(200 / 4) + 1 = 51.
            capacity = (int)Math.Floor(ActualWidth / (_sampleInterval + _sampleWidth)) + 1;
            valueL = new List<double>(capacity);

            // Only the waiting runs on the worker thread; the list insert and the redraw run
            // inside the main-thread callback, which is the only place valueL is read or changed
            // after this.
            FunctionInvoke.InvokeByThread(() => {
                while (!_stop) {//这个地方是多线程
                    FunctionInvoke.InvokeByMainThread(() => {
                        // The newest value goes to index 0, and DrawPulase places index 0 at the
                        // right edge.
                        valueL.Insert(0, Value);
                        DrawPulase();//跟随timer
                    });
                    // _stop is read only between waits, so the loop ends after its current wait.
                    SuperSleep(interval);
                }
            });
        }
        /// <summary>
        /// Times under 1 ms return at once. The due time is negative, which makes the timer
        /// relative, and is in 100 ns units, so 41 ms becomes -410,000. The loop waits again until
        /// MsgWaitForMultipleObjects returns WAIT_OBJECT_0 + iHand, the index of the single timer
        /// handle. Application.DoEvents then runs once before the handle is closed.
        /// </summary>
        public void SuperSleep(double time) {
            if (time < 1) {
                return;
            }
            const int WAIT_OBJECT_0 = 0;

            int iRet = -1;
            int nCount = 255;
            int iHand = 0;
            long liTime = (Int32)(-1 * 10 * 1000 * time);
            IntPtr waitableTimerHandle = Kernel32.CreateWaitableTimer(IntPtr.Zero, true, "WaitableTimer");
            Kernel32.SetWaitableTimer(waitableTimerHandle, ref liTime, 0, IntPtr.Zero, IntPtr.Zero, false);
            while (true) {
                if (NativeSharedMethods.MsgWaitForMultipleObjects(1, ref waitableTimerHandle, false, iRet, nCount) == WAIT_OBJECT_0 + iHand) {
                    System.Windows.Forms.Application.DoEvents();
                    break;
                }
            }
            Kernel32.CloseHandle(waitableTimerHandle);//销毁句柄;
        }
        /// <summary>
        /// Only ends the loop; the history and the last drawing stay.
        /// </summary>
        private void AudioPulseVisual_Unloaded(object sender, RoutedEventArgs e) {
            _stop = true;
        }

        DrawingVisual _child;
        // 提供外部访问 Visual 集合的入口点
        public DrawingVisual Child {
            get { return _child; }
            // Replacing the visual unregisters the old one and registers the new one, so the
            // visual tree matches _child and DrawPulase draws into the new one.
            set {
                if (_child != value) {
                    base.RemoveVisualChild(_child);
                    _child = value;
                    base.AddVisualChild(_child);
                }
            }
        }

        protected override int VisualChildrenCount => _child == null ? 0 : 1;


        protected override void OnInitialized(EventArgs e) {
            base.OnInitialized(e);
            _stop = false;
        }

        /// <summary>
        /// index is not checked because there is at most one child.
        /// </summary>
        protected override Visual GetVisualChild(int index) {
            if (_child == null) throw new ArgumentOutOfRangeException();
            return _child;
        }
        int capacity;
        List<double> valueL;
        /// <summary>
        /// RenderOpen replaces the visual's previous content, so each tick redraws every bar from
        /// the history. Bars are taken newest first and stop at capacity, at the end of the list,
        /// or when X reaches half a bar width from the left.
        /// </summary>
        private void DrawPulase() {
            if (valueL == null) {
                return;
            }
            var drawingContext = _child.RenderOpen();
            for (int i = 0; i < capacity; i++) {
                if (valueL.Count <= i) {
                    break;
                }

                double v = valueL[i];
                double vHeight = v * ActualHeight;
                // For example, v = 0.5 with ActualHeight 60 gives 30, unless _maxValue is set or
                // _minValue is larger.
                if (_maxValue != -1) {
                    vHeight = v * _maxValue;
                }
                vHeight = Math.Max(_minValue, vHeight);
                // X is the bar centre. With ActualWidth 200 and spacing 4, i = 0 gives 199, i = 49
                // gives 3, and i = 50 gives -1, which ends the loop.
                double X = ActualWidth - (i * (_sampleInterval + _sampleWidth)) - _sampleWidth / 2;
                if (X <= _sampleWidth / 2) {
                    break;
                }
                // The two points span vHeight centred on the vertical middle.
                Point lT = new Point(X, (ActualHeight - vHeight) / 2);
                Point rB = new Point(X, ActualHeight / 2 + vHeight / 2);
                // The pen thickness equals the sample width, so each bar covers X ± width / 2.
                drawingContext.DrawLine(new Pen(SampleStroke, _sampleWidth), lT, rB);
            }
            // Once the history exceeds three times capacity, RemoveRange from index 2 * capacity -
            // 1 leaves 2 * capacity entries. With capacity 51 and 154 entries it removes 52 items
            // from index 101 and leaves 102.
            if (valueL.Count > capacity * 3) {
                valueL.RemoveRange(capacity * 2 - 1, valueL.Count - capacity * 2);
            }
            // Close commits the drawing; until then the visual shows its previous content.
            drawingContext.Close();
        }
    }
}
