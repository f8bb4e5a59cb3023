/*
 * Drives the Apple driver install screen through three states: prompt, installing and failed. The
 * click handler pins the animation area where the main panel sat, then starts a rotating gear and
 * three floating dots. SkiptoFailed and SkiptoSuccess stop both animations. The dots run as
 * independent async loops that share one cancellation source. Each loop waits a random delay, then
 * plays one rise-and-fade on the UI thread and waits for it to finish or be cancelled.
 * StartIndependentDots and StopIndependentDots must be paired, because a live source blocks any
 * new start.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Project.Structure.SModel;
using Utilities.TWeb;

namespace AllaZo.View.Windows.Device
{

    /// <summary>
    /// AppleDriverView.xaml 的交互逻辑
    /// </summary>
    public partial class AppleDriverView : UserControl
    {
        /// <summary>
        /// Built once in the constructor and reused by the start and pause calls; it is
        /// controllable because it is begun with isControllable.
        /// </summary>
        private Storyboard _rotationStoryboard; // 动画引用
        /// <summary>
        /// Written by StartRotation and PauseRotation but not read anywhere shown here.
        /// </summary>
        private bool _isRotating = false;
        public AppleDriverView()
        {
            InitializeComponent();
            InitializeRotationAnimation();
        }
        private void InitializeRotationAnimation()
        {
            // 通过代码创建旋转360度的动画
            var rotationAnimation = new DoubleAnimation
            {
                From = 0,
                To = 360,
                Duration = TimeSpan.FromSeconds(3),
                RepeatBehavior = RepeatBehavior.Forever // 无限重复
            };


            _rotationStoryboard = new Storyboard();
            _rotationStoryboard.Children.Add(rotationAnimation);
            Storyboard.SetTarget(rotationAnimation, BoxGearImage);
            // The path points at the first child of a TransformGroup, so BoxGearImage's
            // RenderTransform must be a TransformGroup whose first child is a RotateTransform, or
            // the animation finds no target.
            Storyboard.SetTargetProperty(rotationAnimation, new PropertyPath("(UIElement.RenderTransform).(TransformGroup.Children)[0].(RotateTransform.Angle)"));
        }
        // 公共方法：开始旋转
        public void StartRotation()
        {
            // Begin restarts from 0 degrees, while Pause keeps the current angle and clock, so
            // pausing then starting again does not resume.
            _rotationStoryboard.Begin(BoxGearImage, isControllable: true);
            _isRotating = true;
        }

        // 公共方法：暂停旋转
        public void PauseRotation()
        {
            _rotationStoryboard.Pause(BoxGearImage);
            _isRotating = false;
        }
        /// <summary>
        /// Switches to the failed state: stops the gear and dots, builds the help hyperlink text,
        /// and collapses the animation area. It also puts MainPanel back to centred alignment and
        /// clears the margin that SetAnimationPosition applied.
        /// </summary>
        internal void SkiptoFailed()
        {
            PauseRotation();
            StopIndependentDots();

            Failed_Desc.Content = global::Utilities.UI.UI.UITool.CreateClickTextBlockHyperlink(Resource.Utilities.ResourceManager.GetResourceValue("Device_IOS_Drive_Help"), Resource.Utilities.ResourceManager.GetBrushValue("Brush_C"), "{0}", Resource.Utilities.ResourceManager.GetResourceValue("Device_IOS_Drive_Help_Desc"), new RelayCommand(OnHelp), "HyperLinkRun");

            AnimationBorder.Visibility = Visibility.Collapsed;
            MainPanel.TranslatePoint(new System.Windows.Point(0, 0), this);
            MainPanel.VerticalAlignment = VerticalAlignment.Center;
            AnimationBorder.Margin = new Thickness(0, 0,0 ,0);

            InstallFailedPanel.Visibility = Visibility.Visible;
            InstallingPanel.Visibility = Visibility.Collapsed;
        }

        private void OnHelp()
        {
            WebTool.OpenWebPage(Resource.Utilities.ResourceManager.GetResourceValue("Link_Help"));
        }

        /// <summary>
        /// Ends the gear animation and drops the storyboard reference, then cancels the dot loops;
        /// switching panels is not done here.
        /// </summary>
        internal void SkiptoSuccess()
        {
            _rotationStoryboard.Stop(BoxGearImage);
            _rotationStoryboard = null;
            StopIndependentDots();
        }
        internal void Init()
        {
            AnimationBorder.Visibility = Visibility.Collapsed;
            InstallFailedPanel.Visibility = Visibility.Visible;
            InstallingPanel.Visibility = Visibility.Collapsed;
        }
        /// <summary>
        /// Cached vertical offset of MainPanel inside this control; -1 means not yet measured, so
        /// the position is taken from the first layout only.
        /// </summary>
        private double top = -1;

        /// <summary>
        /// The order matters: panels and margins are set first, then the gear starts, then the dot
        /// loops; repeated clicks do not add loops because StartIndependentDots returns while a
        /// source exists.
        /// </summary>
        public void IButtonBase_Click(object sender, RoutedEventArgs e)
        {
            SetAnimationPosition();
            StartRotation();
            StartIndependentDots();
        }

        private void SetAnimationPosition()
        {
            if (top < 0)
            {
                var s = MainPanel.TranslatePoint(new System.Windows.Point(0, 0), this);
                top = s.Y;
            }
            MainPanel.VerticalAlignment = VerticalAlignment.Top;
            AnimationBorder.Margin = new Thickness(0, top, 0, 0);
            AnimationBorder.Visibility = Visibility.Visible;
            Install_Tip_Panel.Visibility = Visibility.Collapsed;
            InstallFailedPanel.Visibility = Visibility.Collapsed;
            InstallingPanel.Visibility = Visibility.Visible;


        }
        private CancellationTokenSource _cts; // 取消令牌
        private Random _rand = new Random();

        // 开始循环（可单独控制）
        public void StartIndependentDots()
        {
            // A non-null source means loops are already running; StopIndependentDots clears it so
            // a later start creates a fresh source.
            if (_cts != null) return;
            _cts = new CancellationTokenSource();
            var token = _cts.Token;

            // The three loops are fire-and-forget async void calls; each returns at its first
            // await and then runs on its own random timing.
            RunDotLoop(Dot2x2, token);
            RunDotLoop(Dot5x5, token);
            RunDotLoop(Dot7x7, token);
        }

        // 停止循环并尽量停止在途动画
        public void StopIndependentDots()
        {
            // Cancelling fires the registrations made in AnimateSingleDot, which stop in-flight
            // animations and cancel their tasks; the field is then nulled to allow a restart.
            _cts?.Cancel();
            _cts = null;

            // 清理 UI 上当前正在运行的动画
            var dots = new FrameworkElement[] { Dot2x2, Dot5x5, Dot7x7 };
            // Removing an animation by passing null lets the property return to its base value, so
            // the dots do not stay frozen mid-fade.
            Action cleanAction = () =>
            {
                foreach (var d in dots)
                {
                    // 停止可能的透明度动画与位置动画
                    d.Visibility = Visibility.Collapsed;
                    d.BeginAnimation(UIElement.OpacityProperty, null);
                    var tt = d.RenderTransform as TranslateTransform;
                    if (tt != null)
                    {
                        tt.BeginAnimation(TranslateTransform.YProperty, null);
                    }
                }
            };

            // Dispatcher.Invoke is used only when called off the UI thread, because the dots are
            // UI elements.
            if (!this.Dispatcher.CheckAccess())
                this.Dispatcher.Invoke(cleanAction);
            else
                cleanAction();
        }


        /// <summary>
        /// Repeats wait-then-animate until the token is cancelled. A cancelled animation task
        /// surfaces as TaskCanceledException at the await, and the catches turn that into a quiet
        /// exit.
        /// </summary>
        private async void RunDotLoop(FrameworkElement dot, CancellationToken token)
        {
            try
            {
                while (!token.IsCancellationRequested)
                {
                    // Upper bound is exclusive, so the pause is 200 to 1599 ms; the token is not
                    // passed to Delay, hence the recheck right after.
                    int wait = _rand.Next(200, 1600);
                    await Task.Delay(wait);
                    if (token.IsCancellationRequested) break;
                    // 在 UI 线程播放一次动画，并等待动画完成
                    await await Dispatcher.InvokeAsync(() => AnimateSingleDot(dot, token));
                }
            }
            catch (TaskCanceledException)
            {
                // 被 Cancel 时也安全退出
            }
            catch (OperationCanceledException)
            {
                // 保险：捕获 OperationCanceledException（有时 Delay 会抛出）
            }
        }

        /// <summary>
        /// Plays one rise-and-fade on a dot and returns a task that completes when the fade ends,
        /// or is cancelled if the token fires first. The caller waits on this task before choosing
        /// the next delay.
        /// </summary>
        private Task AnimateSingleDot(FrameworkElement dot, CancellationToken token)
        {
            var tcs = new TaskCompletionSource<bool>();

            // Horizontal start is 67 plus a random share of the width that is left; a dot with no
            // set width counts as 8 wide. Example: width 5 gives 67 + r × 118, so 67 to 185.
            double left = 67 + (_rand.NextDouble() * Math.Max(1, 123 - (dot.Width > 0 ? dot.Width : 8)));
            double ctrlTop = 54;

            // Rise is 40 to 99 px, and duration is 0.9 to 1.5 s, shared by move and fade so both
            // end together.
            double moveUp = _rand.Next(40, 100);
            double duration = _rand.NextDouble() * 0.6 + 0.9;

            // 取得或创建 TranslateTransform
            var tt = dot.RenderTransform as TranslateTransform;
            if (tt == null)
            {
                tt = new TranslateTransform();
                dot.RenderTransform = tt;
            }
            else
            {
                // 确保没有残留动画
                tt.BeginAnimation(TranslateTransform.YProperty, null);
            }

            // 重置状态
            dot.Opacity = 1;
            // Canvas.SetLeft and Canvas.SetTop only take effect if the dot's parent is a Canvas.
            Canvas.SetLeft(dot, left);
            Canvas.SetTop(dot, ctrlTop);
            dot.Visibility = Visibility.Visible;

            // 创建动画
            var move = new DoubleAnimation
            {
                From = 0,
                To = -moveUp,
                Duration = TimeSpan.FromSeconds(duration),
                EasingFunction = new QuadraticEase { EasingMode = EasingMode.EaseOut }
            };

            var fade = new DoubleAnimation
            {
                From = 1,
                To = 0,
                Duration = TimeSpan.FromSeconds(duration),
                EasingFunction = new QuadraticEase { EasingMode = EasingMode.EaseOut }
            };

            // Declared before assignment so the handler can unsubscribe itself; completion is
            // hooked only on fade, since move has the same duration.
            EventHandler onComplete = null;
            onComplete = (s, e) =>
            {
                // 将 dot 重置
                int value = (_rand.Next(0, 2) == 0) ? 1 : 3;
                // A random z-index of 1 or 3 places the dot in front of or behind whatever sits at
                // the levels between, changing for the next run.
                Panel.SetZIndex(dot, value);
                dot.Visibility = Visibility.Collapsed;

                // 解绑完成事件（防止重复处理）
                fade.Completed -= onComplete;

                tcs.TrySetResult(true);
            };

            // 订阅完成事件
            fade.Completed += onComplete;

            tt.BeginAnimation(TranslateTransform.YProperty, move);
            dot.BeginAnimation(UIElement.OpacityProperty, fade);

            // 如果外部 token 被取消，需要尽快停止动画（注册回调）
            if (token.CanBeCanceled)
            {
                // Cancellation stops both animations before Completed can fire; TrySetCanceled
                // makes the awaiting loop exit through its catch. TrySet is used on both paths, so
                // whichever comes second is ignored.
                token.Register(() =>
                {
                    // 必须在 UI 线程停止动画
                    Dispatcher.Invoke(() =>
                    {
                        tt.BeginAnimation(TranslateTransform.YProperty, null);
                        dot.BeginAnimation(UIElement.OpacityProperty, null);
                        dot.Visibility = Visibility.Collapsed;
                        tcs.TrySetCanceled();
                    });
                });
            }

            return tcs.Task;
        }



    }
}
