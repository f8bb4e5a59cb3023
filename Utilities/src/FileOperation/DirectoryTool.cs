using System;
using System.Diagnostics;
using System.IO;
using Utilities.Disk;

namespace Utilities.FileOperation
{
    public static class DirectoryTool
    {
        public static bool CreateFolder(string path)
        {
            try
            {
                Directory.CreateDirectory(path);
                return true;
            }
            catch (Exception ex)
            {
                Trace.TraceWarning($"create folder <{path}> failed: {ex.Message}");
                return false;
            }
        }

        /// <summary>
        /// True when the folder is gone afterwards, including when there was none.
        /// </summary>
        public static bool DeleteFolder(string path, Action<Exception> error = null)
        {
            try
            {
                if (Directory.Exists(path)) Directory.Delete(path, true);
                return true;
            }
            catch (Exception ex)
            {
                error?.Invoke(ex);
                return false;
            }
        }

        public static bool CopyFolder(string sourcePath, string targetPath, bool overwrite, Action<Exception> error = null)
        {
            try
            {
                Directory.CreateDirectory(targetPath);
                foreach (var file in Directory.GetFiles(sourcePath))
                {
                    File.Copy(file, Path.Combine(targetPath, Path.GetFileName(file)), overwrite);
                }
                foreach (var folder in Directory.GetDirectories(sourcePath))
                {
                    if (!CopyFolder(folder, Path.Combine(targetPath, Path.GetFileName(folder)), overwrite, error)) return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                error?.Invoke(ex);
                return false;
            }
        }

        /// <summary>
        /// Opens the folder in Explorer; for a file, its folder with the file selected.
        /// </summary>
        public static void OpenFolder(string path)
        {
            try
            {
                Process.Start("explorer.exe", File.Exists(path) ? $"/select,\"{path}\"" : $"\"{path}\"");
            }
            catch (Exception ex)
            {
                Trace.TraceWarning($"open folder <{path}> failed: {ex.Message}");
            }
        }

        /// <summary>
        /// The folder the user picks, or null when the dialog is cancelled.
        /// </summary>
        public static string OpenSelectFolderDialog(string initialPath)
        {
            using var dialog = new System.Windows.Forms.FolderBrowserDialog { SelectedPath = initialPath ?? "" };
            return dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK ? dialog.SelectedPath : null;
        }

        public static bool CheckFolderWrite(string path)
        {
            var probe = Path.Combine(path, Guid.NewGuid().ToString("N") + ".tmp");
            try
            {
                File.WriteAllBytes(probe, Array.Empty<byte>());
                File.Delete(probe);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// The folder of that name on the disk with the most free space.
        /// </summary>
        public static string GetMaximumDiskSpaceBackupPath(string folderName)
        {
            return DiskTool.GetMaxDiskSpace(folderName);
        }

        /// <summary>
        /// A folder path for the name under the parent that no file or folder takes yet: characters
        /// a file name can't hold are dropped and " (n)" is added while the name is taken. The flag
        /// tells whether the parent folder exists or could be created.
        /// </summary>
        public static (string, bool) ValidateAndAdjustPath(string parentPath, string folderName)
        {
            var name = string.Concat((folderName ?? "").Split(Path.GetInvalidFileNameChars())).Trim();
            var path = Path.Combine(parentPath, name);
            for (var i = 1; Directory.Exists(path) || File.Exists(path); i++)
            {
                path = Path.Combine(parentPath, $"{name} ({i})");
            }
            return (path, CreateFolder(parentPath));
        }
    }
}
