using Microsoft.Win32;

namespace AllaZo.Uitilities
{
    /// <summary>What the shell needs to open files of one extension with this program.</summary>
    public class FileTypeRegInfo
    {
        public FileTypeRegInfo(string extendName)
        {
            ExtendName = extendName;
        }

        public string ExtendName { get; set; }
        public string Description { get; set; }
        public string ExePath { get; set; }
        public string IconPath { get; set; }
    }

    /// <summary>
    /// Registers a file type for the current user, so double-clicking such a file starts the
    /// recorder with "-f path" (App.Application_Startup).
    /// </summary>
    public class FileTypeRegister
    {
        public static void RegisterFileType(FileTypeRegInfo info)
        {
            string progId = "AllaZo" + info.ExtendName;
            using (var classes = Registry.CurrentUser.CreateSubKey(@"Software\Classes"))
            {
                using (var ext = classes.CreateSubKey(info.ExtendName))
                {
                    ext.SetValue("", progId);
                }
                using (var type = classes.CreateSubKey(progId))
                {
                    type.SetValue("", info.Description);
                    using (var icon = type.CreateSubKey("DefaultIcon"))
                    {
                        icon.SetValue("", $"\"{info.IconPath}\",0");
                    }
                    using (var command = type.CreateSubKey(@"shell\open\command"))
                    {
                        command.SetValue("", $"\"{info.ExePath}\" -f \"%1\"");
                    }
                }
            }
        }

        /// <summary>Tells the shell that file associations changed, so new icons show at once.</summary>
        public static void RefreshIconCache()
        {
            WindowIconHelper.SHChangeNotify(WindowIconHelper.SHCNE_ASSOCCHANGED, WindowIconHelper.SHCNF_IDLIST, System.IntPtr.Zero, System.IntPtr.Zero);
        }
    }
}
