/*
 * Attached property that, when set to true on a Border, keeps the Border's Clip equal to a
 * rounded-rectangle path built from its CornerRadius. Enabling subscribes to SizeChanged and
 * builds the clip at once, and each resize rebuilds it through UpdateClip. Disabling unsubscribes
 * and removes the clip. Objects that are not a Border are ignored.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace UI.Controls.Controls
{
    /// <summary>
    /// 通过附加属性将ClipToRadius行为附加到Border
    /// </summary>
    public class RClip
    {
        /// <summary>
        /// The default is false, and the callback runs only when the effective value changes, so
        /// repeated true assignments do not add duplicate SizeChanged handlers.
        /// </summary>
        public static readonly DependencyProperty EnableProperty =
            DependencyProperty.RegisterAttached("Enable", typeof(bool), typeof(RClip),
                new PropertyMetadata(false, OnEnableChanged));

        public static void SetEnable(DependencyObject obj, bool value)
        {
            obj.SetValue(EnableProperty, value);
        }

        public static bool GetEnable(DependencyObject obj)
        {
            return (bool)obj.GetValue(EnableProperty);
        }

        private static void OnEnableChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is not Border border)
                return;

            if ((bool)e.NewValue)
            {
                // 启用时：绑定尺寸变化事件
                border.SizeChanged += Border_SizeChanged;
                // Builds the clip right away so an already laid-out Border is clipped without
                // waiting for a resize.
                UpdateClip(border);
            }
            else
            {
                // 禁用时：移除事件并清空Clip
                border.SizeChanged -= Border_SizeChanged;
                border.Clip = null;
            }
        }

        private static void Border_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (sender is Border border)
                UpdateClip(border);
        }

        private static void UpdateClip(Border border)
        {
            var cornerRadius = border.CornerRadius;
            var width = border.ActualWidth;
            var height = border.ActualHeight;

            // Before layout the actual size is 0, so the clip is left as it is and the next
            // SizeChanged builds it.
            if (width == 0 || height == 0)
                return;

            // 构建裁剪路径（与附加的CornerRadius保持一致）
            var figure = new PathFigure
            {
                StartPoint = new Point(cornerRadius.TopLeft, 0),
                IsClosed = true
            };

            // The outline runs clockwise from the end of the top-left arc: top edge, top-right
            // arc, right edge, and so on. Each arc uses its corner radius on both axes. With width
            // 100 and TopRight 10, the line ends at (90,0) and the arc ends at (100,10).
            figure.Segments.Add(new LineSegment(new Point(width - cornerRadius.TopRight, 0), true));
            figure.Segments.Add(new ArcSegment(new Point(width, cornerRadius.TopRight),
                new Size(cornerRadius.TopRight, cornerRadius.TopRight), 0, false, SweepDirection.Clockwise, true));

            figure.Segments.Add(new LineSegment(new Point(width, height - cornerRadius.BottomRight), true));
            figure.Segments.Add(new ArcSegment(new Point(width - cornerRadius.BottomRight, height),
                new Size(cornerRadius.BottomRight, cornerRadius.BottomRight), 0, false, SweepDirection.Clockwise, true));

            figure.Segments.Add(new LineSegment(new Point(cornerRadius.BottomLeft, height), true));
            figure.Segments.Add(new ArcSegment(new Point(0, height - cornerRadius.BottomLeft),
                new Size(cornerRadius.BottomLeft, cornerRadius.BottomLeft), 0, false, SweepDirection.Clockwise, true));

            figure.Segments.Add(new LineSegment(new Point(0, cornerRadius.TopLeft), true));
            figure.Segments.Add(new ArcSegment(new Point(cornerRadius.TopLeft, 0),
                new Size(cornerRadius.TopLeft, cornerRadius.TopLeft), 0, false, SweepDirection.Clockwise, true));

            // Each call assigns a new geometry, replacing the previous clip.
            border.Clip = new PathGeometry { Figures = { figure } };
        }
    }
}
