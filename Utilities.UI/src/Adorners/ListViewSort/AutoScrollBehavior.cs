/*
 * Keeps a ListView's selected item visible by scrolling after each selection change. The work is
 * queued on the dispatcher, then the item index is compared against the ScrollViewer's offset and
 * viewport. When no ScrollViewer or viewport is available it falls back to ScrollIntoView, and the
 * ScrollViewer it finds is cached until detaching.
 */
using Microsoft.Xaml.Behaviors;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Utilities.UI.Adorners.ListViewSort
{
	/// <summary>
	/// 自动滚动到可见区域的行为
	/// </summary>
	public class AutoScrollBehavior : Behavior<ListView>
	{
		private ScrollViewer _scrollViewer;

		protected override void OnAttached()
		{
			base.OnAttached();
			AssociatedObject.SelectionChanged += AssociatedObject_SelectionChanged;
		}

		private void AssociatedObject_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			var lv = sender as ListView;
			if (lv != null && lv.SelectedItem != null)
			{
				// ContextIdle runs after pending layout and render work, and UpdateLayout forces
				// any remaining measure so the offset and viewport read below are current.
				lv.Dispatcher.BeginInvoke(new System.Action(() =>
				{
					lv.UpdateLayout();
					// 获取选中项索引
					var index = lv.Items.IndexOf(lv.SelectedItem);
					if (index < 0) return;

					// 获取滚动状态
					if (_scrollViewer == null)
						_scrollViewer = FindVisualChild<ScrollViewer>(lv);

					if (_scrollViewer != null)
					{
						var offset = _scrollViewer.VerticalOffset;
						var viewport = _scrollViewer.ViewportHeight;
						if (viewport > 0)
						{
							// Offset and viewport are treated as item counts, as with item-based
							// scrolling. Example: offset 10 and viewport 5 show items 10 to 14;
							// index 3 scrolls to 3 (top row), and index 20 scrolls to 16 so it
							// sits on the last row.
							if (index < offset)
							{
								_scrollViewer.ScrollToVerticalOffset(index);
							}
							else if (index >= offset + viewport)
							{
								_scrollViewer.ScrollToVerticalOffset(index - viewport + 1);
							}
						}
						else
						{
							lv.ScrollIntoView(lv.SelectedItem);
						}
					}
					else
					{
						lv.ScrollIntoView(lv.SelectedItem);
					}
				}), System.Windows.Threading.DispatcherPriority.ContextIdle);
			}
		}

		protected override void OnDetaching()
		{
			base.OnDetaching();
			AssociatedObject.SelectionChanged -= AssociatedObject_SelectionChanged;
			_scrollViewer = null;
		}

		/// <summary>
		/// Depth-first search that returns the first descendant of type T, checking each child
		/// before descending into it; a null parent yields null.
		/// </summary>
		private static T FindVisualChild<T>(DependencyObject parent) where T : DependencyObject
		{
			if (parent == null) return null;
			for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
			{
				var child = VisualTreeHelper.GetChild(parent, i);
				if (child != null && child is T typed)
					return typed;
				var result = FindVisualChild<T>(child);
				if (result != null)
					return result;
			}
			return null;
		}
	}
}
