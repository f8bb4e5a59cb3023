/*
 * Collects the files of the ErrorLog folder under the application-data path into a zip and shows
 * it in Explorer. PrepareFile creates a FeedBack folder under the system temp path, or passes an
 * existing one to DirectoryTool.DeleteFolder, then copies each log file of at most 4 MiB into
 * FeedBack\LogFile\ErrorLog while summing their sizes. Only when that sum is above zero does it
 * call ZipFileOutPut, which zips the copied tree to logfile.zip in FeedBack, copies the zip into a
 * subfolder of the path GetCacheFolderPath picks and opens Explorer on the copy. Failures end in
 * trace messages instead of exceptions.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Collections.Generic;
using Utilities.ZIP;
using Utilities.AppTool;
using Utilities.Extensions;
using Utilities.FileOperation;

namespace Utilities.Log
{
    public class LogFileHelper
    {
        public static void PrepareFile()
        {
            string userTempPath = ApplicationTool.GetAPPDATAPath();

            if (string.IsNullOrEmpty(userTempPath) || !Directory.Exists(userTempPath))
            {
                Trace.TraceError("Log file temp path is null.");
                return;
            }

            // The staging folder is shared by every call, so an existing one goes through
            // DirectoryTool.DeleteFolder before new copies are made.
            string tempFolder = Path.Combine(Path.GetTempPath(), "FeedBack");
            if (!Directory.Exists(tempFolder))
                Directory.CreateDirectory(tempFolder);
            else
                DirectoryTool.DeleteFolder(tempFolder);
            var textPath = Path.Combine(tempFolder, "LogFile");
            try
            {
                var sources = new List<string> { "ErrorLog" };
                long fileSize = 0;
                foreach (var source in sources)
                {
                    var userTempFolder = Path.Combine(userTempPath, source);
                    var textTempFolder = Path.Combine(textPath, source);
                    CopyFile(userTempFolder, textTempFolder, ref fileSize);
                }
                // A zero total means no zip and no Explorer window. This happens when the ErrorLog
                // folder is missing or empty, or when it holds only oversized or empty files.
                if (fileSize > 0)
                {
                    ZipFileOutPut(tempFolder, textPath);
                }
            }
            catch (Exception ex)
            {
                Trace.TraceInformation("Create log file failed:" + ex.Message);
            }
        }

        private static void CopyFile(string source, string target, ref long fileSize)
        {
            if (!Directory.Exists(source))
                return;
            // CreateDirectory also creates the missing LogFile parent, so no separate step is
            // needed for it.
            Directory.CreateDirectory(target);
            var filePaths = Directory.GetFiles(source);
            foreach (var filePath in filePaths)
            {
                var fileInfo = new FileInfo(filePath);
                // 4 * 1024 * 1024 is 4,194,304 bytes; a larger file is neither copied nor counted
                // in fileSize.
                if (fileInfo.Length > 4 * 1024 * 1024)
                    continue;
                fileSize += fileInfo.Length;
                File.Copy(filePath, Path.Combine(target, fileInfo.Name));
            }
        }

        private static void ZipFileOutPut(string saveFolder, string fileFolder)
        {
            try
            {
                var logZipFile = Path.Combine(saveFolder, "logfile.zip");
                if (File.Exists(logZipFile))
                    FileTool.DeleteFile(logZipFile);
                ZipClass.MakeZipFile(ZipClass.GetFiles(fileFolder), logZipFile);
                var tempFolder = Path.Combine(GetCacheFolderPath("Allazo"));
                if (!Directory.Exists(tempFolder))
                    Directory.CreateDirectory(tempFolder);
                var tempFile = Path.Combine(tempFolder, "LogFile.zip");
                if (File.Exists(tempFile))
                    File.Delete(tempFile);
                File.Copy(logZipFile, tempFile);
                // The "/select," argument makes Explorer open the containing folder with
                // LogFile.zip highlighted.
                Process.Start("Explorer", "/select," + tempFile);
            }
            catch (Exception ex)
            {
                Trace.TraceInformation("Zip file failed:" + ex.Message);
            }
        }

        private static string GetCacheFolderPath(string folderName = "")
        {
            string tempPath = string.Empty;
            try
            {
                // Tried in order: My Documents, then Public Documents, then the application's base
                // directory when neither exists or the lookup threw.
                tempPath = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
                if (!tempPath.IsExistsFolder())
                {
                    tempPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments);
                }
            }
            catch (Exception ex)
            {
                Trace.TraceWarning("get cache folder path faile: " + ex.Message);
            }

            if (!tempPath.IsExistsFolder())
            {
                tempPath = AppDomain.CurrentDomain.BaseDirectory;
            }
            if (!string.IsNullOrEmpty(folderName))
            {
                tempPath = Path.Combine(tempPath, folderName);
            }
            return tempPath;
        }
    }
}
