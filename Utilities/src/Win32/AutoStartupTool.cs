using System.Diagnostics;
using System.IO;
using Microsoft.Win32;

namespace Utilities.Win32
{
    /// <summary>
    /// 开机自启动
    /// </summary>
    public static class AutoStartupTool
    {
        private const string RunKey = @"Software\Microsoft\Windows\CurrentVersion\Run";

        /// <summary>
        /// 在当前用户的 Run 项中写入或删除本程序
        /// </summary>
        public static void SetMeAutoStart(bool isAutoStart)
        {
            try
            {
                string exePath = Environment.ProcessPath;
                string name = Path.GetFileNameWithoutExtension(exePath);
                using RegistryKey key = Registry.CurrentUser.CreateSubKey(RunKey);
                if (isAutoStart)
                {
                    // "auto" makes Application_Startup start in the tray, with the window hidden.
                    key.SetValue(name, "\"" + exePath + "\" auto");
                }
                else
                {
                    key.DeleteValue(name, false);
                }
            }
            catch (Exception ex)
            {
                Trace.TraceWarning("SetMeAutoStart Exception:" + ex.ToString());
            }
        }
    }
}
