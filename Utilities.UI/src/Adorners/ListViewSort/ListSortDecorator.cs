/*
 * A Control that only carries a sort direction for its template to show; the static constructor
 * points default style lookup at this type, so its look comes from a theme style keyed by
 * ListSortDecorator.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Utilities.UI.Adorners.ListViewSort
{
	/// <summary>
	/// 排序箭头修饰
	/// </summary>
	public class ListSortDecorator : Control
	{
		/// <summary>
		/// Registered without metadata, so the default is the first ListSortDirection value,
		/// Ascending.
		/// </summary>
		public static readonly DependencyProperty SortDirectionProperty = DependencyProperty.Register("SortDirection", typeof(ListSortDirection), typeof(ListSortDecorator));

		static ListSortDecorator()
		{
			FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(ListSortDecorator), new FrameworkPropertyMetadata(typeof(ListSortDecorator)));
		}

		/// <summary>
		/// 排序方式
		/// </summary>
		public ListSortDirection SortDirection
		{
			get { return (ListSortDirection)GetValue(SortDirectionProperty); }
			set { SetValue(SortDirectionProperty, value); }
		}
	}
}
