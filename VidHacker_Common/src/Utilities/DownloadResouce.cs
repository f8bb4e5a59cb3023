/*
 * Fetches a zip into a "welcome" folder under the app-data temp path and unpacks it there,
 * reporting success as a bool. A static flag, checked before and again inside a static lock, makes
 * every call after the first success return true at once for the rest of the process. When a
 * non-empty zip is already on disk, the download is skipped and the zip is unpacked again only if
 * the extracted folder holds no files.
 */
using System;
using System.Diagnostics;
using System.IO;

using Core.Downloader.Business;

using Utilities.UI;

using Utilities.AppTool;
using Utilities.Extensions;
using Utilities.ZIP;

namespace VidHacker_Common.Utilities
{
    public class DownloadResouce
    {
        /// <summary>
        /// Static, so concurrent callers from any instance wait on the same lock and share one
        /// download.
        /// </summary>
        private static object locker = new object();
        private static bool IsSuccess = false;
        public static string welcome = "welcome";

        public bool DownLoadFile(string resouceUrl)
        {
            if (IsSuccess)
            {
                return true;
            }
            lock (locker)
            {
                if (IsSuccess)
                {
                    return true;
                }
                var targetPath = Path.Combine(ApplicationTool.GetAppDataTempPath(), welcome);
                var fileName = Path.GetFileName(resouceUrl);
                // Folder the zip is expected to unpack into, named after the zip; for a URL ending
                // in "intro.zip" it is welcome\intro under the temp path.
                var welcomepath = Path.Combine(ApplicationTool.GetAppDataTempPath(), welcome, Path.GetFileNameWithoutExtension(fileName));
                if (!Directory.Exists(targetPath))
                {
                    Directory.CreateDirectory(targetPath);
                }

                var filePath = Path.Combine(targetPath, fileName);
                // A zero-length file counts as missing, so an empty leftover is downloaded again.
                if (!File.Exists(filePath) || new FileInfo(filePath).Length == 0)
                {
                    try
                    {
                        var myDownloader = new Downloader();
                        bool isDownLoadSuccess = myDownloader.Download(resouceUrl, filePath);

                        // Success needs both a successful download and an unpack result of 0.
                        IsSuccess = isDownLoadSuccess && ZipClass.UnMakeZipFolder(filePath, targetPath) == 0;
                    }
                    catch (Exception ex)
                    {
                        // The error is only traced; the caller sees false.
                        Trace.TraceInformation(ex.Message);
                        IsSuccess = false;
                    }
                }
                else
                {
                    IsSuccess = true;
                    if (!IsHaveFile(welcomepath))
                    {
                        IsSuccess = ZipClass.UnMakeZipFolder(filePath, targetPath) == 0;
                    }
                    // A failed unpack removes the zip, so the next call downloads it again.
                    if (!IsSuccess)
                    {
                        File.Delete(filePath);
                    }
                }
                return IsSuccess;
            }

        }

        /// <summary>
        /// Returns false when the folder is missing, because GetFiles throws and the catch maps
        /// that to false; only files directly in the folder count, not subfolders.
        /// </summary>
        private bool IsHaveFile(string path)
        {
            try
            {
                return Directory.GetFiles(path).Length != 0;
            }
            catch (Exception ex)
            {
                Trace.TraceError("IsHaveFile StackTrace: " + ex.ToString());

                return false;
            }

        }
    }
}
