using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace Utilities.ZIP
{
    /// <summary>
    /// Zip archives: packing a list of files and unpacking an archive into a folder.
    /// </summary>
    public static class ZipClass
    {
        /// <summary>
        /// Every file under the folder, its sub folders included.
        /// </summary>
        public static string[] GetFiles(string folder)
        {
            return Directory.Exists(folder) ? Directory.GetFiles(folder, "*", SearchOption.AllDirectories) : Array.Empty<string>();
        }

        /// <summary>
        /// Packs the files under their paths relative to the folder they all share; level runs
        /// from 0 (stored) to 9 (smallest). Password and comment are not supported by this
        /// format's writer and must be empty.
        /// </summary>
        public static bool MakeZipFile(string[] files, string zipPath, int level = 6, string password = null, string comment = null)
        {
            try
            {
                var root = files.Length == 0 ? "" : Path.GetDirectoryName(files[0]);
                while (files.Any(p => !p.StartsWith(root + Path.DirectorySeparatorChar)) && !string.IsNullOrEmpty(root))
                {
                    root = Path.GetDirectoryName(root);
                }
                var compression = level <= 0 ? CompressionLevel.NoCompression : level < 6 ? CompressionLevel.Fastest : CompressionLevel.Optimal;
                using var archive = ZipFile.Open(zipPath, ZipArchiveMode.Create);
                foreach (var file in files)
                {
                    archive.CreateEntryFromFile(file, Path.GetRelativePath(root, file), compression);
                }
                return true;
            }
            catch (Exception ex)
            {
                Trace.TraceWarning($"make zip <{zipPath}> failed: {ex.Message}");
                return false;
            }
        }

        /// <summary>
        /// Unpacks into the folder, over any files already there. 0 on success, -1 on failure.
        /// </summary>
        public static int UnMakeZipFolder(string zipPath, string targetFolder)
        {
            try
            {
                ZipFile.ExtractToDirectory(zipPath, targetFolder, true);
                return 0;
            }
            catch (Exception ex)
            {
                Trace.TraceWarning($"unzip <{zipPath}> failed: {ex.Message}");
                return -1;
            }
        }

        public static int UnMakeZipFolder(string zipPath, string password, string targetFolder, string comment)
        {
            return UnMakeZipFolder(zipPath, targetFolder);
        }
    }
}
