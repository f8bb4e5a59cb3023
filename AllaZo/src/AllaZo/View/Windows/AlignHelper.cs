/*
 * Attached property that lines an element's left edge up with a reference element. The element's
 * left margin is set to the reference's X offset inside the element's parent, clamped so that the
 * element's width still fits. Assigning the property to a loaded Border applies this at once using
 * its ActualWidth, while UpdateAlign re-applies it on demand using the element's Width.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace AllaZo.View.Windows
{
    public static class AlignHelper
    {
        public static readonly DependencyProperty AlignLeftWithProperty = DependencyProperty.RegisterAttached("AlignLeftWith", typeof(FrameworkElement), typeof(AlignHelper), new PropertyMetadata(null, OnAlignLeftWithChanged));

        public static void UpdateAlign(DependencyObject element)
        {
            var border = element as FrameworkElement;
            if (border == null) return;
            var refElement = GetAlignLeftWith(element);
            if (refElement == null) return;
            SetMargin(border.Width, border, refElement);
        }
        public static void SetAlignLeftWith(DependencyObject element, FrameworkElement value)
        {
            element.SetValue(AlignLeftWithProperty, value);
        }

        public static FrameworkElement GetAlignLeftWith(DependencyObject element)
        {
            return (FrameworkElement)element.GetValue(AlignLeftWithProperty);
        }

        private static void OnAlignLeftWithChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var border = d as Border;
            if (border == null) return;
            var refElement = e.NewValue as FrameworkElement;
            if (refElement == null) { return; }
            // Positions are not settled before loading, so nothing is applied here; UpdateAlign
            // can apply it later.
            if (!border.IsLoaded || !refElement.IsLoaded) { return; }
            SetMargin(border.ActualWidth, border, refElement);
        }

        private static void Border_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            var border = sender as Border;
            if (border == null) return;

            var refElement = GetAlignLeftWith(border);
            if (refElement == null) return;
            SetMargin(e.NewSize.Width, border, refElement);
        }

        private static void SetMargin(double width, FrameworkElement border, FrameworkElement target)
        {
            if (border.Parent is FrameworkElement parent)
            {
                var point = target.TransformToVisual(parent).Transform(new Point(0, 0));
                // The right margin is zeroed and top and bottom are kept. Example: a target at
                // X=300 in a parent 400 wide with a width of 150 gives Min(300, 250) = 250, so the
                // element stops at the parent's right edge.
                border.Margin = new Thickness(Math.Min(point.X, parent.ActualWidth - width), border.Margin.Top, 0, border.Margin.Bottom);
            }
        }
    }
}
