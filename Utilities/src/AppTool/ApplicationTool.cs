/*
 * Computes the folders and files where the application keeps its per-user data, creating each
 * directory when it is asked for. It also offers small helpers for registry keys, file copies and
 * unique file names. Nearly every getter calls GetAPPDATAPath afresh and appends one folder name,
 * so the whole layout hangs off that method's result plus _inc. Temp and cache locations instead
 * come from DiskTool.GetMaxDiskSpace or the system temp folder. Only the two cache paths are
 * computed once and kept in static fields. The registry helpers swallow exceptions and report
 * failure through a false or null return.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Data.SqlTypes;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using Utilities.CMD;
using Utilities.Disk;
using Utilities.Extensions;
using Utilities.RegistryOperation;

namespace Utilities.AppTool
{
    /// <summary>
    /// 操作文件和路径工具类
    /// </summary>
    public static class ApplicationTool
    {
        public static bool _isQuickTransfer = false;
        public static bool _isFreeTrialVersion = false;
        public static int _limitCount = 5;
        /// <summary>
        /// The _inc segment sits between the base folder and "AllaZo" in the app data path, so
        /// changing it moves all existing data and config.
        /// </summary>
        public static string _inc = "calriVio";
        public static string SoftwareName = "AllaZo";
        public static string ExitedFlagFileName = "config";
        private static string _CrushInfoName = "crushinfo";
        private static string _configFolderName = "Config";
        private static string _tempFolderName = "Temp";
        private static string _webView2 = "webview2";
        private static string _cloudLogin = "CloudLogin";
        private static string _fonts = "Fonts";
        public static string Promote = "Promote";
        public static string TemplateModel = "TemplateModel";
        public static string SubtitleModel = "SubtitleModel";
        public static int VideoDataPort { get; set; } = 7100;

        public static int AudioDataPort { get; set; } = 7300;

        public static int AudioControlPort { get; set; } = 56000;

        public static int TimingPort { get; set; } = 53000;

        /// <summary>
        /// 缓存数据Path
        /// </summary>
        private static string _cachePath = null;

        /// <summary>
        /// 同步数据缓存Path
        /// </summary>
        private static string _syncMediaCachePath = null;

        /// <summary>
        /// 获取临时存储数据的Path
        /// </summary>
        /// <returns></returns>
        public static string GetLocalSaveTempPath()
        {
            // "Temp" is the same text as _tempFolderName, so this method and GetAppDataTempPath
            // resolve to the same folder. CreateDirectory does nothing when the folder exists and
            // creates any missing parents.
            var tempFilePath = Path.Combine(GetAPPDATAPath(), "Temp");
            Directory.CreateDirectory(tempFilePath);
            return tempFilePath;
        }

        /// <summary>
        /// 获取WebView2数据的Path
        /// </summary>
        /// <returns></returns>
        public static string GetWebView2Path()
        {
            // Directory.GetParent steps up from the product folder to the _inc folder, so
            // CloudLogin and its webview2 subfolder sit beside the product folder rather than
            // inside it.
            var tempFilePath = Path.Combine(Directory.GetParent(GetAPPDATAPath()).FullName, _cloudLogin, _webView2);
            Directory.CreateDirectory(tempFilePath);
            return tempFilePath;
        }

        /// <summary>
        /// 获取云登录数据的Path
        /// </summary>
        /// <returns></returns>
        public static string GetCloudLoginPath()
        {
            // This uses the same parent step as GetWebView2Path, so the webview2 folder lives
            // inside the folder returned here.
            var tempFilePath = Path.Combine(Directory.GetParent(GetAPPDATAPath()).FullName, _cloudLogin);
            Directory.CreateDirectory(tempFilePath);
            return tempFilePath;
        }

        /// <summary>
        /// Returns the Fonts folder inside the product data folder, created if missing.
        /// </summary>
        public static string GetFontsPath()
        {
            var tempFilePath = Path.Combine(GetAPPDATAPath(), _fonts);
            Directory.CreateDirectory(tempFilePath);
            return tempFilePath;
        }

        /// <summary>
        /// 获得APP Data 文件夹路径
        /// </summary>
        /// <returns></returns>
        public static string GetAPPDATAPath()
        {
            // Tries three sources in order and stops at the first non-empty one. First the
            // framework's ApplicationData special folder, then the AppData value under the current
            // user's Shell Folders registry key, then an AppData folder created inside My
            // Documents.
            string result = "";
            try
            {
                result = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            }
            catch (Exception ex)
            {
                Trace.TraceError("SHGetSpecialFolderPath Error," + ex.Message);
            }

            if (string.IsNullOrEmpty(result))
            {
                try
                {
                    Register regdit = new Register("Software\\Microsoft\\Windows\\CurrentVersion\\Explorer\\Shell Folders\\", RegDomain.CurrentUser);
                    if (regdit.IsSubKeyExist())
                    {
                        // Any exception here is caught below and leaves result empty, so the
                        // Documents fallback runs.
                        result = regdit.ReadRegeditKey("AppData").ToString();
                    }
                }
                catch (Exception ex)
                {
                    Trace.TraceInformation($"Register FolderPath Error," + ex.Message);
                }
            }

            if (string.IsNullOrEmpty(result))
            {
                var companingPath = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
                // If My Documents cannot be found, result stays empty.
                if (Directory.Exists(companingPath))
                {
                    companingPath = Path.Combine(companingPath, "AppData");
                    if (!Directory.Exists(companingPath))
                    {
                        Directory.CreateDirectory(companingPath);
                    }
                    result = companingPath;
                }
            }

            // The _inc segment and then the fixed product folder name are appended only when a
            // base was found. With no base the method returns an empty string, and callers that
            // combine it with a subfolder name get a path relative to the current directory.
            if (!string.IsNullOrEmpty(result))
            {
                result = Path.Combine(result, _inc);
                result = Path.Combine(result, "AllaZo");

                if (!Directory.Exists(result))
                {
                    Directory.CreateDirectory(result);
                }
            }
            return result;
        }

        /// <summary>
        /// 获得配置文件夹路径
        /// </summary>
        /// <returns></returns>
        public static string GetAppConfigSaveFolderPath()
        {
            // The crush-info path, the teleprompt config, the export-record files and the sync
            // file are all built on this Config folder.
            string tempFilePath = Path.Combine(GetAPPDATAPath(), _configFolderName);
            Directory.CreateDirectory(tempFilePath);
            return tempFilePath;
        }

        /// <summary>
        /// 获取Crush配置信息保存的路径
        /// </summary>
        /// <returns></returns>
        public static string GetAppCrushInfoSavePath()
        {
            // Only the path is built; the file itself is not created here.
            return Path.Combine(GetAppConfigSaveFolderPath(), _CrushInfoName);
        }

        /// <summary>
        /// 获取背景数据保存文件夹
        /// </summary>
        public static string GetAppBackgroundDataSaveFolderPath(string DicName = "")
        {
            // With the default empty DicName, Path.Combine skips the empty segment, so the
            // BackgroundData folder itself is returned and created.
            string tempFilePath = Path.Combine(GetAPPDATAPath(), "BackgroundData", DicName);
            Directory.CreateDirectory(tempFilePath);
            return tempFilePath;
        }

        public static string GetAppExportRecordTimeSpan()
        {
            // A fresh GUID is used on every call, so each call yields a different .data file name
            // in the Config folder. The file is not created.
            return Path.Combine(GetAppConfigSaveFolderPath(), Guid.NewGuid().ToString() + ".data");
        }

        /// <summary>
        /// 获取提词器配置文件路径
        /// </summary>
        /// <returns></returns>
        public static string GetAppTelepromptConfigPath()
        {
            // Builds the path only; the file is not created.
            return Path.Combine(GetAppConfigSaveFolderPath(), "teleprompt.config");
        }


        /// <summary>
        /// 获取提词器配置文件夹路径
        /// </summary>
        /// <returns></returns>
        public static string GetAppPromoteSaveFolderPath()
        {
            // The folder name is read from the public Promote field on each call, so assigning
            // that field changes where later calls point.
            string tempFilePath = Path.Combine(GetAPPDATAPath(), Promote);
            Directory.CreateDirectory(tempFilePath);
            return tempFilePath;
        }

        public static string GetAppTemplateSaveFolderPath()
        {
            // Same pattern, using the public TemplateModel field as the folder name.
            string tempFilePath = Path.Combine(GetAPPDATAPath(), TemplateModel);
            Directory.CreateDirectory(tempFilePath);
            return tempFilePath;
        }
        /// <summary>
        /// 获取字幕模板配置文件路径
        /// </summary>
        /// <returns></returns>
        public static string GetAppSubtielSaveFolderPath()
        {
            // Same pattern, using the public SubtitleModel field as the folder name.
            string tempFilePath = Path.Combine(GetAPPDATAPath(), SubtitleModel);
            Directory.CreateDirectory(tempFilePath);
            return tempFilePath;
        }

        /// <summary>
        /// 获取当前执行的exe名称
        /// </summary>
        /// <returns></returns>
        private static string GetProjectName()
        {
            string projectName = "";
            try
            {
                if (AppDomain.CurrentDomain != null && !string.IsNullOrEmpty(AppDomain.CurrentDomain.FriendlyName))
                {
                    // Takes the text before the first dot of the AppDomain friendly name, so
                    // "Tool.App.exe" gives "Tool".
                    string[] friendlyname = AppDomain.CurrentDomain.FriendlyName.Split('.');
                    if (friendlyname != null && friendlyname.Length > 0)
                    {
                        projectName = friendlyname[0];
                    }
                    else
                    {
                        projectName = Assembly.GetExecutingAssembly().ManifestModule.Name;
                        if (!string.IsNullOrEmpty(projectName))
                        {
                            projectName = projectName.Replace(".", "").Replace("exe", "").Replace("EXE", "");
                        }
                    }
                }
                else
                {
                    projectName = Assembly.GetExecutingAssembly().ManifestModule.Name;
                    if (!string.IsNullOrEmpty(projectName))
                    {
                        projectName = projectName.Replace(".", "").Replace("exe", "");
                    }
                }
            }
            catch
            {
                // If anything throws, the current local time formatted down to the second is used
                // as the name.
                projectName = DateTime.Now.ToString("yyyyMMddHHmmss");
            }
            return projectName;
        }

        /// <summary>
        /// 获得临时文件夹路径
        /// </summary>
        /// <returns></returns>
        public static string GetAppDataTempPath()
        {
            // This is the same folder as GetLocalSaveTempPath, since both append "Temp" to the
            // product data folder.
            string tempFilePath = Path.Combine(GetAPPDATAPath(), _tempFolderName);
            Directory.CreateDirectory(tempFilePath);
            return tempFilePath;
        }

        /// <summary>
        /// 获取铃音设置配置文件路径
        /// </summary>
        /// <returns></returns>
        public static string GetRingtoneSettingConfig()
        {
            // "Configue" is a separate folder from the Config folder used by
            // GetAppConfigSaveFolderPath. Only the folder is created; the plist file is just
            // named.
            string path = Path.Combine(GetAPPDATAPath(), "Configue");
            if (!Directory.Exists(path))
                Directory.CreateDirectory(path);
            path = Path.Combine(path, "RingtoneSettings.plist");
            return path;
        }

        /// <summary>
        /// 获取导出配置
        /// </summary>
        public static Dictionary<string, object> ReadExportSettingConfig(string settingPath)
        {
            // Returns null when the path is null or empty, when the file is missing, when the
            // plist reader throws, or when the parsed root is not a string-keyed dictionary.
            // Callers must check for null.
            Dictionary<string, object> result = null;
            if (string.IsNullOrEmpty(settingPath))
            {
                Trace.TraceInformation("Setting Path Is Null.");
                return null;
            }
            if (!File.Exists(settingPath))
            {
                Trace.TraceInformation("Setting Path Not Exist.");
                return null;
            }
            object plist = null;
            try
            {
                plist = Utilities.Plist.PlistReadWrite.readPlist(settingPath);
            }
            catch
            {
                Trace.TraceInformation("Read Setting Config Is Error");
            }

            if (plist != null && plist is Dictionary<string, object>)
            {
                result = plist as Dictionary<string, object>;
            }
            return result;
        }

        /// <summary>
        /// 获取壁纸临时文件路径
        /// </summary>
        /// <returns></returns>
        public static string GetWallPaperTempPath()
        {
            // Only the folder is created; wallpaper.png is just named, so every caller receives
            // the same fixed file path.
            string path = Path.Combine(GetAPPDATAPath(), "WallPaper");
            if (!Directory.Exists(path))
                Directory.CreateDirectory(path);
            path = Path.Combine(path, "wallpaper.png");
            return path;
        }

        public static string GetAttachmentTempFolder(string category = "")
        {
            // GetAttachmentTempPath returns an empty string when DiskTool throws. In that case the
            // folders below are created relative to the current directory.
            string path = GetAttachmentTempPath();
            // The hard-coded "calriVio" matches _inc's current value but does not follow it if _inc
            // changes.
            path = Path.Combine(path, "calriVio");
            if (!Directory.Exists(path))
                Directory.CreateDirectory(path);

            path = Path.Combine(path, SoftwareName);
            if (!Directory.Exists(path))
                Directory.CreateDirectory(path);

            // An empty category returns the SoftwareName folder itself.
            if (!string.IsNullOrEmpty(category))
            {
                path = Path.Combine(path, category);
                if (!Directory.Exists(path))
                    Directory.CreateDirectory(path);
            }
            return path;
        }
        /// <summary>
        /// 获取临时文件数据保存目录
        /// </summary>
        /// <param name="isRootFolder"></param>
        /// <returns></returns>
        public static string GetAttachmentTempPath(bool isRootFolder = false)
        {
            var tempFolder = "";

            try
            {
                // isRootFolder chooses the relative folder passed to DiskTool: "calriVio Temp"
                // itself, or its tempExport\Temp subfolder.
                tempFolder = DiskTool.GetMaxDiskSpace(isRootFolder ? "calriVio Temp" : @"calriVio Temp\tempExport\Temp");
            }
            catch (Exception e)
            {
                Trace.TraceInformation("Path Get Temp Path Exception:" + e.Message);
            }

            // Returns an empty string on any exception.
            return tempFolder;
        }

        /// <summary>
        /// 获取app程序的临时文件夹
        /// </summary>
        /// <param name="serialNumber"></param>
        /// <returns></returns>
        public static string GetProgramTempPath(string serialNumber)
        {
            var tempFolder = "";
            string tarStorePath = "";
            try
            {
                // Path.GetTempPath gives the current user's temp folder.
                tempFolder = Path.GetTempPath();
            }
            catch (Exception e)
            {
                Trace.TraceInformation("Path Get Temp Path Exception:" + e.Message);
            }

            if (!string.IsNullOrEmpty(tempFolder))
            {
                // 创建暂存文件夹
                try
                {
                    // A serial "ABC" gives <temp>\calriVioTemp\Sessions\ABC, while a null
                    // serialNumber makes Path.Combine throw.
                    tarStorePath = Path.Combine(tempFolder, "calriVioTemp", "Sessions", serialNumber);
                    Directory.CreateDirectory(tarStorePath);
                }
                catch (Exception e)
                {
                    Trace.TraceInformation("Create temp sessions exception:" + e.Message);
                }

                // tarStorePath is assigned before CreateDirectory runs, so this fallback is taken
                // only when Path.Combine itself throws. A failed CreateDirectory still returns the
                // combined path.
                if (string.IsNullOrEmpty(tarStorePath))
                {
                    tarStorePath = GetLocalSaveTempPath();
                    tarStorePath = Path.Combine(tarStorePath, "TempFiles");

                    if (!Directory.Exists(tarStorePath))
                    {
                        Directory.CreateDirectory(tarStorePath);
                    }
                }
            }
            else
            {
                // With no system temp folder, the result is Temp\SyncFiles under the product data
                // folder, a different subfolder from the TempFiles fallback above.
                tarStorePath = GetLocalSaveTempPath();
                tarStorePath = Path.Combine(tarStorePath, "SyncFiles");
                if (!Directory.Exists(tarStorePath))
                {
                    Directory.CreateDirectory(tarStorePath);
                }
            }

            return tarStorePath;
        }

        /// <summary>
        /// 拷贝一个文件到错误日志文件夹
        /// </summary>
        /// <param name="copyFilePath"></param>
        public static void TryCopyFileToErrorLogFolder(string copyFilePath)
        {
            // A missing source file is only traced. Exceptions from CopyTo, such as for a locked
            // source, are not caught and reach the caller.
            if (File.Exists(copyFilePath))
            {
                string folderPath = GetAPPDATAPath();
                if (!Directory.Exists(folderPath))
                {
                    Directory.CreateDirectory(folderPath);
                }
                string tempFileFolder = Path.Combine(folderPath, "ErrorLog");
                if (!Directory.Exists(tempFileFolder))
                {
                    Directory.CreateDirectory(tempFileFolder);
                }

                string fileName = "";

                try
                {
                    // A GUID without dashes, upper-cased, gives a 32-character hex name with no
                    // extension. The copy therefore keeps the content but not the original name or
                    // extension.
                    fileName = Guid.NewGuid().ToString().Replace("-", "");
                    fileName = fileName.ToUpper();
                }
                catch (Exception e)
                {
                    Trace.TraceInformation("Create file name exception:" + e.Message);
                    fileName = DateTime.Now.Ticks.ToString();
                }

                if (!string.IsNullOrEmpty(fileName))
                {
                    var copySavePath = Path.Combine(tempFileFolder, fileName);

                    FileInfo copyFileInfo = new FileInfo(copyFilePath);
                    // CopyTo without the overwrite flag throws if the destination name already
                    // exists.
                    copyFileInfo.CopyTo(copySavePath);
                }
            }
            else
            {
                Trace.TraceInformation("Copy file not exist! File Path:" + copyFilePath);
            }
        }

        /// <summary>
        /// 备份数据库文件到一个特定目录
        /// </summary>
        /// <param name="dbPath"></param>
        /// <param name="fileName"></param>
        /// <param name="backupType"></param>
        public static void BackupDataBaseToFolder(string dbPath, string fileName, string backupType)
        {
            // Nothing happens when dbPath does not exist.
            if (File.Exists(dbPath))
            {
                string folderPath = GetAPPDATAPath();
                if (!Directory.Exists(folderPath))
                {
                    Directory.CreateDirectory(folderPath);
                }
                string tempFileFolder = Path.Combine(folderPath, "BackupDataBase");
                if (!Directory.Exists(tempFileFolder))
                {
                    Directory.CreateDirectory(tempFileFolder);
                }

                // Check folder by date
                var date = DateTime.Now;
                // Month and day are not zero-padded, so a single-digit month or day gives a
                // shorter name, and the folder names do not sort in date order.
                string directoryName = date.Year.ToString() + "-" + date.Month.ToString() + "-" + date.Day.ToString();

                string tempFileFolderDate = Path.Combine(tempFileFolder, directoryName);
                if (!Directory.Exists(tempFileFolderDate))
                {
                    Directory.CreateDirectory(tempFileFolderDate);
                }

                // The layout is BackupDataBase\<date>\<backupType>\<fileName> under the product
                // data folder.
                tempFileFolderDate = Path.Combine(tempFileFolderDate, backupType);
                if (!Directory.Exists(tempFileFolderDate))
                {
                    Directory.CreateDirectory(tempFileFolderDate);
                }

                // Check file by names
                var destFilePath = Path.Combine(tempFileFolderDate, fileName);

                // An existing file of the same name is kept. Only the first backup of each name
                // per day and backupType is stored, and later calls that day are skipped silently.
                if (!File.Exists(destFilePath))
                {
                    FileInfo copyFileInfo = new FileInfo(dbPath);
                    copyFileInfo.CopyTo(destFilePath);
                }
            }
        }

        /// <summary>
        /// 获取插画存储路径
        /// </summary>
        /// <returns></returns>
        public static string CreateLocalSaveArtPath()
        {
            var tempFilePath = "";
            // Artwork lives under the Temp folder from GetLocalSaveTempPath, not directly in the
            // product data folder.
            tempFilePath = Path.Combine(GetLocalSaveTempPath(), "Artwork");

            if (!Directory.Exists(tempFilePath))
                Directory.CreateDirectory(tempFilePath);

            return tempFilePath;
        }

        /// <summary>
        /// 获取日志存储路径
        /// </summary>
        /// <returns></returns>
        public static string GetErrorLogPath()
        {
            // Unlike the other getters, this returns the empty string unchanged when
            // GetAPPDATAPath finds no base, instead of building a relative path. It is the same
            // ErrorLog folder that TryCopyFileToErrorLogFolder writes into.
            string errorLogFolderPath = GetAPPDATAPath();
            if (!string.IsNullOrEmpty(errorLogFolderPath))
            {
                errorLogFolderPath = Path.Combine(errorLogFolderPath, "ErrorLog");
                if (!Directory.Exists(errorLogFolderPath))
                {
                    Directory.CreateDirectory(errorLogFolderPath);
                }
            }
            return errorLogFolderPath;
        }

        /// <summary>
        /// 获取可用的文件存储路径
        /// </summary>
        /// <param name="DestFilePath"></param>
        /// <returns></returns>
        public static string GetAvailablePath(string DestFilePath)
        {
            // Finds the first name in the destination folder that no existing file uses, by
            // appending or renumbering a "(n)" suffix before the extension. Only files are
            // checked, not directories.
            string filePath = DestFilePath;
            int index = 0;
            string directory = Path.GetDirectoryName(DestFilePath);
            string destFileName = Path.GetFileNameWithoutExtension(DestFilePath);
            string destFileExtension = Path.GetExtension(DestFilePath);
            // The pattern matches a parenthesised run of digits at the end of the base name.
            Regex re = new Regex(@"\(\d*\)$");
            while (true)
            {
                filePath = Path.Combine(directory, string.Format("{0}{1}", destFileName, destFileExtension));
                if (!File.Exists(filePath))
                {
                    break;
                }
                index++;
                // Match.Index is 0 both when there is no match and when the whole name is "(n)",
                // so such names take the append branch. If "a.txt" exists, index 1 gives "a(1)".
                // If "a(1).txt" also exists, index 2 and the match at position 1 renumber it to
                // "a(2)".
                if (re.Match(destFileName).Index > 0)
                {
                    // Because index counts attempts from 1, a taken name already ending in "(5)"
                    // is renumbered to "(1)" first, then "(2)", and so on.
                    destFileName = Regex.Replace(destFileName, @"(?<=\()(\d*)(?=\)$)", index.ToString());
                    // This value is replaced at the top of the loop, where the full path is
                    // rebuilt with the directory.
                    filePath = string.Format("{0}{1}", destFileName, destFileExtension);
                }
                else
                {
                    destFileName = string.Format("{0}({1})", destFileName, index);
                    filePath = string.Format("{0}{1}", destFileName, destFileExtension);
                }
            }
            return filePath;
        }

        /// <summary>
        /// 获取缓存文件夹路径
        /// </summary>
        /// <returns></returns>
        public static string GetApplicationCachePath()
        {
            // The path is computed on the first call and kept in _cachePath for later calls. The
            // folder name passed to DiskTool is "Allazo", with SoftwareName appended beneath it.
            if (_cachePath.IsNullOrEmpty())
            {
                _cachePath = Path.Combine(DiskTool.GetMaxDiskSpace("Allazo"), SoftwareName);
                Directory.CreateDirectory(_cachePath);
            }
            return _cachePath;
        }

        /// <summary>
        /// 获取剩余磁盘空间路径
        /// </summary>
        public static string GetMaxDisSpaceDataSavePath()
        {
            var tempFolder = "";
            try
            {
                // The second argument false is passed to DiskTool; an exception leaves the result
                // empty.
                tempFolder = DiskTool.GetMaxDiskSpace(SoftwareName, false);
            }
            catch (Exception e)
            {
                Trace.TraceInformation("Path Get Temp Path Exception:" + e.Message);
            }

            return tempFolder;
        }
        /// <summary>
        /// 获取同步数据缓存文件夹
        /// </summary>
        /// <returns></returns>
        public static string GetApplicationSyncMediaCachePath()
        {
            if (_syncMediaCachePath.IsNullOrEmpty())
            {
                // Like _cachePath, this is computed once. It shares the same DiskTool base folder
                // but uses SynchronousDataCache instead of SoftwareName.
                _syncMediaCachePath = Path.Combine(DiskTool.GetMaxDiskSpace("Allazo"), "SynchronousDataCache");
                Directory.CreateDirectory(_syncMediaCachePath);
            }
            return _syncMediaCachePath;
        }

        public static void ClearCachePath()
        {
        }

        /// <summary>
        /// 获取软件启动路径
        /// </summary>
        /// <param name="softwareName"></param>
        /// <returns></returns>
        public static string GetSoftwareStatupPath(string softwareName)
        {
            // Looks for a program registered to open .html files whose ApplicationIcon value
            // contains softwareName. Every ProgID under OpenWithProgIds in HKLM is checked first,
            // and HKCU only if HKLM yields nothing.
            string spath = "";
            RegistryKey hklmRegistryKey = null;
            RegistryKey hkcuRegistryKey = null;
            try
            {
                hklmRegistryKey = Registry.LocalMachine.OpenSubKey(@"Software\Classes\.html\OpenWithProgIds", false);
                hkcuRegistryKey = Registry.CurrentUser.OpenSubKey(@"Software\Classes\.html\OpenWithProgIds", false);
            }
            catch (Exception) { }
            if (hklmRegistryKey != null)
            {
                // The ProgIDs are the value names of OpenWithProgIds, not its subkeys.
                string[] keyStrs = hklmRegistryKey.GetValueNames();
                foreach (string keyStr in keyStrs)
                {
                    RegistryKey iconPathKey = null;
                    try
                    {
                        iconPathKey = Registry.LocalMachine.OpenSubKey(@"Software\Classes\" + keyStr + @"\Application", false);
                    }
                    catch
                    {
                        iconPathKey = null;
                    }
                    if (iconPathKey != null)
                    {
                        // The default "" means a missing value gives an empty string, never null.
                        // Contains is case-sensitive, and an empty softwareName matches the first
                        // readable entry.
                        object path = iconPathKey.GetValue("ApplicationIcon", "");
                        if (path != null)
                        {
                            var str = path.ToString();
                            if (str.Contains(softwareName))
                            {
                                // An icon string of the form path,index is cut at the first comma,
                                // so "app.exe,0" yields "app.exe". A string without a comma is
                                // returned whole.
                                int commaIndex = str.IndexOf(',');
                                spath = commaIndex >= 0 ? str.Substring(0, commaIndex) : str;
                                iconPathKey.Close();
                                break;
                            }
                        }
                        iconPathKey.Close();
                    }
                }
                hklmRegistryKey.Close();
            }
            if (string.IsNullOrEmpty(spath) && hkcuRegistryKey != null)
            {
                string[] keyStrs = hkcuRegistryKey.GetValueNames();
                foreach (string keyStr in keyStrs)
                {
                    RegistryKey iconPathKey = null;
                    try
                    {
                        iconPathKey = Registry.CurrentUser.OpenSubKey(@"Software\Classes\" + keyStr + @"\Application", false);
                    }
                    catch
                    {
                        iconPathKey = null;
                    }
                    if (iconPathKey != null)
                    {
                        object path = iconPathKey.GetValue("ApplicationIcon", "");
                        if (path != null)
                        {
                            var str = path.ToString();
                            if (str.Contains(softwareName))
                            {
                                int commaIndex = str.IndexOf(',');
                                spath = commaIndex >= 0 ? str.Substring(0, commaIndex) : str;
                                iconPathKey.Close();
                                break;
                            }
                        }
                        iconPathKey.Close();
                    }
                }
                hkcuRegistryKey.Close();
            }
            // Returns an empty string when neither hive has a matching entry.
            return spath;

        }

        public static bool CheckRegisterKey(RegistryKey rootKey, string subKeyPath)
        {
            try
            {
                // Returns true only if the subkey can be opened for reading. A null rootKey or an
                // access error is caught and gives false.
                var key = rootKey.OpenSubKey(subKeyPath, false);
                return key != null;
            }
            catch (Exception)
            {
            }
            return false;
        }

        public static RegistryKey CreateSubKey(RegistryKey rootKey, string subKeyPath, object defaultValue, Dictionary<string, object> keyValues = null)
        {
            try
            {
                // CreateSubKey opens the key if it exists or creates it, writable. The unnamed
                // default value is set first, then each pair from keyValues. Any exception,
                // including one from a null defaultValue, makes the method return null. The
                // returned key is still open, and the caller must close it.
                RegistryKey pythonKey = rootKey.CreateSubKey(subKeyPath);
                pythonKey.SetValue("", defaultValue);
                if (keyValues != null)
                {
                    foreach (var iterator in keyValues)
                    {
                        pythonKey.SetValue(iterator.Key, iterator.Value);
                    }
                }
                return pythonKey;
            }
            catch (Exception)
            {
            }
            return null;
        }

        public static bool CheckRegisterPathValue(RegistryKey rootKey, string subKeyPath, string keyName, object value)
        {
            try
            {
                RegistryKey iconPathKey = rootKey.OpenSubKey(subKeyPath, false);
                if (iconPathKey != null)
                {
                    var str = iconPathKey.GetValue(keyName);
                    iconPathKey.Close();
                    // If the value is missing, GetValue returns null and this call throws, which
                    // the catch turns into false. Equals also compares types, so a DWORD read back
                    // as the int 1 does not equal the string "1".
                    if (str.Equals(value))
                    {
                        return true;
                    }
                }
            }
            catch (Exception)
            {
            }
            return false;
        }

        public static bool SetSubKey(RegistryKey rootKey, string subKeyPath, string keyName, string value)
        {
            try
            {
                RegistryKey iconPathKey = rootKey.OpenSubKey(subKeyPath, true);
                if (iconPathKey != null)
                {
                    iconPathKey.SetValue(keyName, value, RegistryValueKind.String);
                    iconPathKey.Close();
                }
                // Also returns true when the subkey does not exist and nothing was written. It
                // returns false only when opening or writing throws, for example without write
                // access.
                return true;
            }
            catch (Exception)
            {
            }
            return false;
        }

        public static void DeleteRegister(RegistryKey rootKey, string subKeyPath, string key)
        {
            try
            {
                // Removes a single named value, not the subkey, and only if that value is present.
                // All errors are swallowed.
                RegistryKey iconPathKey = rootKey.OpenSubKey(subKeyPath, true);
                if (iconPathKey != null)
                {
                    if (iconPathKey.GetValue(key) != null)
                    {
                        iconPathKey.DeleteValue(key);
                    }
                    iconPathKey.Close();
                }
            }
            catch (Exception)
            {
            }
        }

        public static bool CheckVC2015()
        {
            try
            {
                RegistryKey pythonKey;
                // IntPtr.Size is 8 in a 64-bit process, so x64 is checked there and x86 otherwise;
                // both lookups go under WOW6432Node.
                if (IntPtr.Size == 8)//64位
                {
                    pythonKey = Registry.LocalMachine.OpenSubKey(@"Software\WOW6432Node\Microsoft\VisualStudio\14.0\VC\Runtimes\x64", false);
                }
                else//32位
                {
                    pythonKey = Registry.LocalMachine.OpenSubKey(@"Software\WOW6432Node\Microsoft\VisualStudio\14.0\VC\Runtimes\x86", false);
                }
                if (pythonKey != null)
                {
                    // A missing or non-integer Installed value makes this cast throw, and the
                    // catch then falls through to return true. So false comes only from an absent
                    // Runtimes key or an Installed value other than 1.
                    var INSTALLED = (int)pythonKey.GetValue("Installed");
                    return (1).Equals(INSTALLED);
                }
                else
                {
                    return false;
                }
            }
            catch (Exception)
            {
            }
            return true;
        }

        /// <summary>
        /// 获取同步版本文件
        /// </summary>
        /// <returns></returns>
        public static string GetProjectSyncFile()
        {
            // Builds the path in the Config folder only; the file is not created.
            return Path.Combine(GetAppConfigSaveFolderPath(), "processinifo.json");
        }
    }
}
