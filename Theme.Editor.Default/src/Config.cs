using System.Windows;
using System.Windows.Controls;

namespace Theme.Editor.Default
{
	/// <summary>
	/// All members are mutable public statics, so any assignment changes these defaults for the
	/// whole process.
	/// </summary>
	public class Config
	{
		/// <summary>
		/// Creating an instance neither resets nor copies the static values.
		/// </summary>
		public Config() { }

		/// <summary>
		/// 皮肤索引
		/// </summary>
		public static int SkinIndex = 0;

		/// <summary>
		/// 皮肤键名
		/// </summary>
		public static string SkinKey = "White";

		/// <summary>
		/// 皮肤缩略图名称
		/// </summary>
		public static string SkinImageName = "Skin.png";

		/// <summary>
		/// 配色资源文件名
		/// </summary>
		public static string SkinResourceName = "Resource.xaml";

	}

} // end of namespace Theme.Editor.Default;
