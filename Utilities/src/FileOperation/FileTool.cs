using System;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Utilities.AppTool;

namespace Utilities.FileOperation
{
    public static class FileTool
    {
        /// <summary>
        /// Copies over any existing target, creating its folder. 0 on success, -1 on failure.
        /// </summary>
        public static int CopyFile(string sourcePath, string targetPath)
        {
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(targetPath)));
                File.Copy(sourcePath, targetPath, true);
                return 0;
            }
            catch (Exception ex)
            {
                Trace.TraceWarning($"copy <{sourcePath}> to <{targetPath}> failed: {ex.Message}");
                return -1;
            }
        }

        /// <summary>
        /// True when the file is gone afterwards, including when there was none.
        /// </summary>
        public static bool DeleteFile(string path, Action<Exception> error = null)
        {
            try
            {
                if (File.Exists(path))
                {
                    File.SetAttributes(path, FileAttributes.Normal);
                    File.Delete(path);
                }
                return true;
            }
            catch (Exception ex)
            {
                error?.Invoke(ex);
                return false;
            }
        }

        public static byte[] ReadStream(Stream stream)
        {
            using var buffer = new MemoryStream();
            stream.CopyTo(buffer);
            return buffer.ToArray();
        }

        public static byte[] ReadFile(string path)
        {
            return File.Exists(path) ? File.ReadAllBytes(path) : null;
        }

        public static bool SaveFile(string path, byte[] data)
        {
            var result = false;
            CreateFile(path, stream =>
            {
                stream.Write(data, 0, data.Length);
                result = true;
            }, ex => Trace.TraceWarning($"save <{path}> failed: {ex.Message}"));
            return result;
        }

        /// <summary>
        /// Creates or truncates the file and hands its stream to write; a file that can't be
        /// opened hands write null and reports the error.
        /// </summary>
        public static void CreateFile(string path, Action<Stream> write, Action<Exception> error = null)
        {
            FileStream stream = null;
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
                stream = new FileStream(path, FileMode.Create, FileAccess.Write);
            }
            catch (Exception ex)
            {
                error?.Invoke(ex);
                write(null);
                return;
            }
            try
            {
                using (stream) write(stream);
            }
            catch (Exception ex)
            {
                error?.Invoke(ex);
            }
        }

        public static string GetAvailableFilePath(string path)
        {
            return ApplicationTool.GetAvailablePath(path);
        }

        public static string GetFileMD5(string path)
        {
            using var stream = File.OpenRead(path);
            return Convert.ToHexString(MD5.HashData(stream)).ToLowerInvariant();
        }

        public static string GetStringMD5(string text)
        {
            return Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(text))).ToLowerInvariant();
        }

        public static bool MatchFileMD5(string path, string md5)
        {
            return File.Exists(path) && GetFileMD5(path).Equals(md5, StringComparison.OrdinalIgnoreCase);
        }
    }
}
