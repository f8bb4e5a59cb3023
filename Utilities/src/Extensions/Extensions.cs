using System;
using System.Windows;
using System.Windows.Media;
using Utilities.MonitorTool;

namespace Utilities.Extensions
{
    public static class Extensions
    {
        /// <summary>
        /// Runs the handlers of a property change on its owner: onOld with the value that goes, then
        /// onNew with the value that comes, each only when it is of the property's type.
        /// </summary>
        public static void UpdateDependencyProperty<TOwner, TValue>(this DependencyObject d, DependencyPropertyChangedEventArgs e,
            Action<TOwner, TValue> onNew, Action<TOwner, TValue> onOld = null) where TOwner : DependencyObject
        {
            if (d is not TOwner owner) return;
            if (onOld != null && e.OldValue is TValue oldValue) onOld(owner, oldValue);
            if (e.NewValue is TValue newValue) onNew?.Invoke(owner, newValue);
        }

        /// <summary>
        /// Replaces the visual's drawing with what draw renders.
        /// </summary>
        public static void Using(this DrawingVisual visual, Action<DrawingContext> draw)
        {
            using var dc = visual.RenderOpen();
            draw(dc);
        }

        /// <summary>
        /// The rectangle scaled by the point's factors: x, y, width and height.
        /// </summary>
        public static (double, double, double, double) ScaleEX1(this RectFProxy rect, Point scale)
        {
            return (rect.X * scale.X, rect.Y * scale.Y, rect.Width * scale.X, rect.Height * scale.Y);
        }

        public static Point ToPoint(this PointProxy point)
        {
            return new Point(point.X, point.Y);
        }
    }
}
