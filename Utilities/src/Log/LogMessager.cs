using System;
using System.IO;

namespace LogLib
{
    /// <summary>
    /// The program's log writer: one file a day in the ErrorLog folder under the folder given to
    /// Init, which is where the feedback log collection looks.
    /// </summary>
    public static class LogMessager
    {
        private static readonly object _lock = new object();
        private static string _folder;

        public static void Init(string folder)
        {
            _folder = string.IsNullOrEmpty(folder) ? null : Path.Combine(folder, "ErrorLog");
        }

        public static void WriteError(string message) => Write("ERROR", message);

        public static void WriteWarn(string message) => Write("WARN", message);

        public static void WriteInfo(string message) => Write("INFO", message);

        private static void Write(string level, string message)
        {
            if (_folder == null) return;
            var now = DateTime.Now;
            lock (_lock)
            {
                try
                {
                    Directory.CreateDirectory(_folder);
                    File.AppendAllText(Path.Combine(_folder, now.ToString("yyyy-MM-dd") + ".log"),
                        $"{now:HH:mm:ss.fff} [{level}] {message?.TrimEnd()}{Environment.NewLine}");
                }
                catch (IOException)
                {
                }
            }
        }
    }
}
