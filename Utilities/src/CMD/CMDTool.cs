/*
 * Starts external processes without a visible window and reports only whether starting, and any
 * requested wait, succeeded. Each command is logged through Trace. One overload runs a command
 * line through cmd.exe, optionally elevated; the other runs an executable directly and always
 * waits for it to exit.
 */
using System;
using System.Diagnostics;
using System.Security.Principal;
using System.Windows.Forms;

namespace Utilities.CMD
{
    public static class CMDTool
    {
        public static bool Run(string argument, bool isStartWidthAdministrator = false, bool isWait = false, int milliseconds = -1)
        {
            bool result = false;
            Trace.TraceInformation("run cmd: " + argument);
            try
            {
                ProcessStartInfo cmd = new ProcessStartInfo();
                cmd.FileName = "cmd.exe";
                // The /c switch makes cmd.exe run argument and then exit.
                cmd.Arguments = "/c " + argument;
                cmd.UseShellExecute = false;
                cmd.CreateNoWindow = true;
                cmd.WindowStyle = ProcessWindowStyle.Hidden;

                Process p;
                if (isStartWidthAdministrator)
                {
                    bool isAdmin = (new WindowsPrincipal(WindowsIdentity.GetCurrent())).IsInRole(WindowsBuiltInRole.Administrator);
                    if (isAdmin)
                    {
                        p = new Process();
                        p.StartInfo = cmd;
                    }
                    else
                    {
                        // The runas verb needs UseShellExecute true, under which CreateNoWindow is
                        // ignored and the hidden WindowStyle applies instead. Declining the
                        // elevation prompt makes Start throw, so the method returns false.
                        cmd.UseShellExecute = true;
                        cmd.Verb = "runas";
                        p = new Process();
                        p.StartInfo = cmd;
                    }
                }
                else
                {
                    p = new Process();
                    p.StartInfo = cmd;
                }
                p.Start();

                if (isWait)
                {
                    if (milliseconds > 0)
                        p.WaitForExit(milliseconds);
                    else
                        p.WaitForExit();
                }
                // True means the process started. The exit code is not read, and a
                // WaitForExit(milliseconds) that times out still counts as success.
                result = true;
            }
            catch (Exception ex)
            {
                Trace.TraceWarning("run cmd width <" + argument + "> failed: " + ex.Message);
            }
            Trace.TraceInformation($"run cmd: {argument}, result: {result}");
            return result;
        }

        public static bool Run(string exePath, string argument)
        {
            return Run(exePath, argument, null);
        }

        /// <summary>
        /// Waits with no timeout. progressStarted runs on the calling thread after the start and
        /// before the wait, so it can read the process id or kill the process.
        /// </summary>
        public static bool Run(string exePath, string argument, Action<Process> progressStarted)
        {
            bool result = false;
            Trace.TraceInformation("run cmd: " + argument);
            try
            {
                using (System.Diagnostics.Process oProcess = new System.Diagnostics.Process())
                {
                    oProcess.StartInfo.FileName = exePath;
                    oProcess.StartInfo.Arguments = argument;
                    oProcess.StartInfo.UseShellExecute = false;
                    oProcess.StartInfo.RedirectStandardError = true;
                    oProcess.StartInfo.CreateNoWindow = true;
                    try
                    {
                        oProcess.Start();
                        // With no ErrorDataReceived handler, stderr lines are read and discarded.
                        // Draining the redirected pipe keeps a child that writes a lot of error
                        // output from blocking.
                        oProcess.BeginErrorReadLine();
                        if (progressStarted != null)
                        {
                            progressStarted(oProcess);
                        }
                        oProcess.WaitForExit();
                        result = true;
                    }
                    catch (Exception ex)
                    {
                        Trace.TraceWarning("run cmd width <" + argument + "> failed: " + ex.Message);
                    }
                }

            }
            catch (Exception ex)
            {
                Trace.TraceWarning("run cmd width <" + argument + "> failed: " + ex.Message);
            }
            Trace.TraceInformation($"run cmd: {argument}, result: {result}");
            return result;
        }
    }
}
