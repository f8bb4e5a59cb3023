using System;
using System.Diagnostics;

namespace Core.Connection.Util
{
    internal static class ProcessTool
    {
        /// <summary>
        /// Runs the program, elevated when asked, waits for it and returns its exit code; -1 when it
        /// could not be started (for example when elevation was declined).
        /// </summary>
        public static int RunProcessWidthExitCode(string fileName, string arguments, bool isStartWidthAdministrator)
        {
            try
            {
                var info = new ProcessStartInfo(fileName, arguments) { UseShellExecute = isStartWidthAdministrator, CreateNoWindow = true };
                if (isStartWidthAdministrator)
                {
                    info.Verb = "runas";
                }
                using var process = Process.Start(info);
                process.WaitForExit();
                return process.ExitCode;
            }
            catch (Exception ex)
            {
                Trace.TraceWarning($"run <{fileName}> failed: {ex.Message}");
                return -1;
            }
        }
    }
}
