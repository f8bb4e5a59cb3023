using System.Windows.Controls;

namespace Utilities.UI.Adorners.ListViewSort
{
	/// <summary>
	/// 保存排序相关数据的类
	/// </summary>
	public class SortInfo
	{
		/// <summary>
		/// 最后一次被排序的列
		/// </summary>
		public GridViewColumnHeader LastSortColumn
		{
			// Both properties stay null until a column has been sorted.
			get; set;
		}

		/// <summary>
		/// 保存当前使用的Adorner，用于移除
		/// </summary>
		public UIElementAdorner CurrentAdorner
		{
			get; set;
		}
	}
}
