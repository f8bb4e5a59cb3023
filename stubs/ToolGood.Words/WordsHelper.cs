// Stand-in for the ToolGood.Words library (not served): the two conversions ChineseWordTool calls,
// handed on to Windows' own Simplified/Traditional Chinese mapping (LCMapStringEx). Where that OS
// call does not exist it throws, and ChineseWordTool keeps the text as it was.
using System.Runtime.InteropServices;

namespace ToolGood.Words
{
    public static class WordsHelper
    {
        private const uint LCMAP_SIMPLIFIED_CHINESE = 0x02000000;
        private const uint LCMAP_TRADITIONAL_CHINESE = 0x04000000;

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern int LCMapStringEx(string lpLocaleName, uint dwMapFlags, string lpSrcStr, int cchSrc,
            [Out] char[] lpDestStr, int cchDest, System.IntPtr lpVersionInformation, System.IntPtr lpReserved, System.IntPtr sortHandle);

        public static string ToTraditionalChinese(string text) => Map(text, LCMAP_TRADITIONAL_CHINESE);

        public static string ToSimplifiedChinese(string text) => Map(text, LCMAP_SIMPLIFIED_CHINESE);

        private static string Map(string text, uint flags)
        {
            if (string.IsNullOrEmpty(text)) return text;
            var buffer = new char[text.Length * 2];
            var length = LCMapStringEx("zh-CN", flags, text, text.Length, buffer, buffer.Length, System.IntPtr.Zero, System.IntPtr.Zero, System.IntPtr.Zero);
            if (length == 0) throw new System.ComponentModel.Win32Exception(Marshal.GetLastWin32Error());
            return new string(buffer, 0, length);
        }
    }
}
