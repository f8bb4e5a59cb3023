/*
 * Lets the mouse wheel scroll a ScrollViewer sideways while the attached
 * HorizontalMouseWheelScrolling property is true. It handles PreviewMouseWheel and moves the
 * horizontal offset instead of the vertical one.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using JetBrains.Annotations;

namespace Utilities.UI.AttachBehavior;

/*用于在 ScrollViewer 上启用鼠标滚轮横向滚动*/

[PublicAPI]
public static class ScrollViewerExtensions
{
	public static readonly DependencyProperty HorizontalMouseWheelScrollingProperty =
			DependencyProperty.RegisterAttached("HorizontalMouseWheelScrolling",
				typeof(bool), typeof(ScrollViewerExtensions),
				new PropertyMetadata(false, OnHorizontalMouseWheelScrollingChanged));

	public static bool GetHorizontalMouseWheelScrolling(DependencyObject obj)
	{
		return (bool)obj.GetValue(HorizontalMouseWheelScrollingProperty);
	}

	public static void SetHorizontalMouseWheelScrolling(DependencyObject obj,
		bool value)
	{
		obj.SetValue(HorizontalMouseWheelScrollingProperty, value);
	}

	private static void OnHorizontalMouseWheelScrollingChanged(DependencyObject d,
		DependencyPropertyChangedEventArgs e)
	{
		if (d is ScrollViewer scrollViewer)
		{
			if ((bool)e.NewValue)
			{
				// The change callback runs only on a real change, so this path attaches the
				// handler at most once per ScrollViewer.
				scrollViewer.PreviewMouseWheel += ScrollViewer_PreviewMouseWheel;
			}
			else
			{
				scrollViewer.PreviewMouseWheel -= ScrollViewer_PreviewMouseWheel;
			}
		}
	}

	private static void ScrollViewer_PreviewMouseWheel(object sender,
		MouseWheelEventArgs e)
	{
		if (sender is ScrollViewer scrollViewer)
		{
			// Rolling the wheel away from the user gives a positive Delta, which moves left: from
			// offset 300, a Delta of 120 scrolls to 180. Rolling toward the user moves right.
			scrollViewer.ScrollToHorizontalOffset(scrollViewer.HorizontalOffset
				- e.Delta);
			// Marking the preview event handled stops this ScrollViewer's usual vertical wheel
			// scrolling.
			e.Handled = true;
		}
	}
}
