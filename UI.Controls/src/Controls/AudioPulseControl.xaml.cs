/*
 * Shows audio level as vertical bars that slide across the Main_P panel. Each pulse is a Line
 * whose height follows Value; it is animated across the control's width at Speed units per second
 * and removed from the panel when its storyboard completes. On Loaded the control derives a tick
 * interval from SampleInterval, SampleWitdh and Speed, then starts a TimeBar on Main_P. On
 * Unloaded it sets the stop flag and stops that TimeBar. Changes to Value reach TimeBar.AddLine
 * through AddValue, scaled by the bar's height, and BegainSB is a timing loop that paces
 * CreatePulse calls on the main thread until the stop flag is set.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using UI.Controls.Properties;
using Utilities.ThreadInvoke;
using System.Diagnostics;
using System.Threading;

namespace UI.Controls.Controls {
    /// <summary>
    /// AudioPulseControl.xaml 的交互逻辑
    /// </summary>
    public partial class AudioPulseControl : UserControl {
        public static readonly DependencyProperty BaseLineStrokeProperty = DependencyProperty.Register("BaseLineStroke", typeof(Brush), typeof(AudioPulseControl), new FrameworkPropertyMetadata(null));
        /// <summary>
        /// Value changes mark the control for re-render and also call ValueChanged, which passes
        /// the new number to AddValue.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(double), typeof(AudioPulseControl), new FrameworkPropertyMetadata(0d, FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.SubPropertiesDoNotAffectRender, ValueChanged));
        public static readonly DependencyProperty SampleStrokeProperty = DependencyProperty.Register("SampleStroke", typeof(Brush), typeof(AudioPulseControl), new FrameworkPropertyMetadata(null));
        public static readonly DependencyProperty SampleWitdhProperty = DependencyProperty.Register("SampleWitdh", typeof(double), typeof(AudioPulseControl), new FrameworkPropertyMetadata(2d));
        public static readonly DependencyProperty SampleIntervalProperty = DependencyProperty.Register("SampleInterval", typeof(double), typeof(AudioPulseControl), new FrameworkPropertyMetadata(2d));
        public static readonly DependencyProperty MinValueProperty = DependencyProperty.Register("MinValue", typeof(float), typeof(AudioPulseControl), new FrameworkPropertyMetadata(0f));
        /// <summary>
        /// Speed is the travel rate in units per second: a pulse crosses ActualWidth in ActualWidth
        /// / Speed seconds, and pulses are spaced (SampleInterval + SampleWitdh) / Speed seconds
        /// apart.
        /// </summary>
        public static readonly DependencyProperty SpeedProperty = DependencyProperty.Register("Speed", typeof(double), typeof(AudioPulseControl), new FrameworkPropertyMetadata(24d));
        /// <summary>
        /// Only RightToLeft is tested in CreatePulse; every other value takes the left-to-right
        /// path.
        /// </summary>
        public static readonly DependencyProperty FlowOrientationProperty = DependencyProperty.Register("FlowOrientation", typeof(FlowDirection), typeof(AudioPulseControl),
new PropertyMetadata(FlowDirection.LeftToRight));

        private TimeBar timeBar;
        private Stopwatch stopwatch;
        /// <summary>
        /// Set only by Unloaded and read by BegainSB at the top of each pass.
        /// </summary>
        bool _stop = false;
        /// <summary>
        /// Pulse period in TimeSpan ticks, filled on Loaded.
        /// </summary>
        int interval;
        public AudioPulseControl() {
            InitializeComponent();

            Loaded += AudioPulseControl_Loaded;
            Unloaded += AudioPulseControl_UnLoaded;
        }

        /// <summary>
        /// Stops the TimeBar if Loaded ever created one; the null check covers a control unloaded
        /// before it was loaded.
        /// </summary>
        private void AudioPulseControl_UnLoaded(object sender, RoutedEventArgs e) {
            _stop = true;
            timeBar?.Stop();
        }

        private void AudioPulseControl_Loaded(object sender, RoutedEventArgs e) {
            // With the defaults, (2 + 2) / 24 s = 1/6 s, which becomes 1,666,666 ticks after the
            // int cast.
            interval = (int)((SampleInterval + SampleWitdh) / Speed * TimeSpan.TicksPerSecond);
            // The TimeBar is created only here, so AddValue drops values set before Loaded; each
            // Loaded replaces the previous instance.
            timeBar = new TimeBar(Main_P, BaseLineStroke);
            timeBar.BegionSlide();
        }

        /// <summary>
        /// Blocks its calling thread. _elapsedTicks is an absolute due mark that advances by
        /// interval on each pass, so a late pass gets a zero sleep and the schedule catches up
        /// instead of drifting. Example: with the mark at 1,666,666 and the stopwatch at 1,000,000,
        /// interval_s is -666,666 and the thread sleeps TimeSpan.FromTicks(666,666); at 2,000,000
        /// it does not sleep.
        /// </summary>
        private void BegainSB() {
                stopwatch = new Stopwatch();
                stopwatch.Start();
                long _elapsedTicks = 0;
                while (true) {
                    // The flag is checked only before the sleep, so one more pulse can be queued
                    // after Unloaded.
                    if (_stop) {
                        break;
                    }
                    long interval_s = stopwatch.ElapsedTicks - _elapsedTicks;
                    Thread.Sleep(TimeSpan.FromTicks(Math.Max(0, -interval_s)));
                    // CreatePulse reads dependency properties and changes Main_P's children, so it
                    // is marshalled to the main thread.
                    FunctionInvoke.InvokeByMainThread(() => {
                        CreatePulse();
                    });
                    _elapsedTicks += interval;
                }
        }

        public Brush BaseLineStroke {
            get { return (Brush)GetValue(BaseLineStrokeProperty); }
            set { SetValue(BaseLineStrokeProperty, value); }
        }
        public double Value {
            get { return (double)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public Brush SampleStroke {
            get { return (Brush)GetValue(SampleStrokeProperty); }
            set { SetValue(SampleStrokeProperty, value); }
        }

        /// <summary>
        /// 采样宽度
        /// </summary>
        public double SampleWitdh {
            get { return (double)GetValue(SampleWitdhProperty); }
            set { SetValue(SampleWitdhProperty, value); }
        }
        public double SampleInterval {
            get { return (double)GetValue(SampleIntervalProperty); }
            set { SetValue(SampleIntervalProperty, value); }
        }
        public float MinValue {
            get { return (float)GetValue(MinValueProperty); }
            set { SetValue(MinValueProperty, value); }
        }
        public double Speed {
            get { return (double)GetValue(SpeedProperty); }
            set { SetValue(SpeedProperty, value); }
        }
        public FlowDirection FlowOrientation {
            get { return (FlowDirection)GetValue(FlowOrientationProperty); }
            set { SetValue(FlowOrientationProperty, value); }
        }
        /// <summary>
        /// Static callback required by the property metadata; it casts the owner and forwards the
        /// new value.
        /// </summary>
        private static void ValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            (d as AudioPulseControl).AddValue((double)e.NewValue);
        }

        protected override void OnInitialized(EventArgs e) {
            base.OnInitialized(e);
        }

        /// <summary>
        /// Zero or negative values are dropped. The value is multiplied by the bar's ActualHeight,
        /// so 0.5 on a bar 60 units high passes 30 to the static TimeBar.AddLine.
        /// </summary>
        private void AddValue(double newValue) {
            if (newValue > 0 && timeBar != null) {
                TimeBar.AddLine(newValue * 1 * timeBar.Bar.ActualHeight);
            }
        }


        private void CreatePulse() {
            // The height is Value times 90% of the control height, at least 4 and at most
            // ActualHeight - 20. With ActualHeight 100, Value 0.5 gives 45, Value 0 gives 4, and
            // Value 1 gives 90 capped to 80. The cap is applied last, so below 24 units of height
            // it wins over the minimum of 4.
            double h = Math.Min(ActualHeight - 20, Math.Max(Value * this.ActualHeight * 0.9, 4));
            Storyboard storyboard = new Storyboard();
            if (FlowOrientation == FlowDirection.RightToLeft) {
                // The line is right-aligned and starts shifted one sample width past the right
                // edge. X1 = X2 = half the width centres the stroke in the line's own box.
                Line line = new Line {
                    X1 = SampleWitdh / 2,
                    X2 = SampleWitdh / 2,
                    Y1 = 0,
                    Y2 = h,
                    StrokeThickness = SampleWitdh,
                    Stroke = SampleStroke,
                    HorizontalAlignment = HorizontalAlignment.Right,
                    VerticalAlignment = VerticalAlignment.Center,
                    RenderTransform = new TranslateTransform() { X = SampleWitdh }
                };
                Main_P.Children.Add(line);

                DoubleAnimationUsingKeyFrames anx = new DoubleAnimationUsingKeyFrames();
                LinearDoubleKeyFrame ldkf = new LinearDoubleKeyFrame();
                // A KeyTime of ActualWidth / Speed keeps the rate at Speed units per second
                // whatever the width, e.g. 240 / 24 = 10 s to reach -ActualWidth.
                ldkf.KeyTime = TimeSpan.FromSeconds(ActualWidth / Speed);
                ldkf.Value = -ActualWidth;
                anx.KeyFrames.Add(ldkf);
                Storyboard.SetTarget(anx, line);
                Storyboard.SetTargetProperty(anx, new PropertyPath(Line.RenderTransformProperty.Name + ".X"));
                // Removing the line on completion stops Main_P from growing by one child per
                // pulse.
                storyboard.Completed += (object s, EventArgs e) => {
                    Main_P.Children.Remove(line);
                };
                storyboard.Children.Add(anx);
            } else {
                // Mirror of the branch above: the line is left-aligned, starts one sample width
                // before the left edge and moves to +ActualWidth.
                Line line = new Line {
                    X1 = SampleWitdh / 2,
                    X2 = SampleWitdh / 2,
                    Y1 = 0,
                    Y2 = h,
                    StrokeThickness = SampleWitdh,
                    Stroke = SampleStroke,
                    HorizontalAlignment = HorizontalAlignment.Left,
                    VerticalAlignment = VerticalAlignment.Center,
                    RenderTransform = new TranslateTransform() { X = -SampleWitdh }
                };
                Main_P.Children.Add(line);
                DoubleAnimationUsingKeyFrames anx = new DoubleAnimationUsingKeyFrames();
                LinearDoubleKeyFrame ldkf = new LinearDoubleKeyFrame();
                ldkf.KeyTime = TimeSpan.FromSeconds(ActualWidth / Speed);
                ldkf.Value = ActualWidth;
                anx.KeyFrames.Add(ldkf);
                Storyboard.SetTarget(anx, line);
                Storyboard.SetTargetProperty(anx, new PropertyPath(Line.RenderTransformProperty.Name + ".X"));
                storyboard.Completed += (object s, EventArgs e) => {
                    Main_P.Children.Remove(line);
                };
                storyboard.Children.Add(anx);
            }
            // HoldEnd keeps the line at its final offset until the Completed handler removes it.
            storyboard.FillBehavior = FillBehavior.HoldEnd;
            storyboard.Begin();

        }
    }
}
