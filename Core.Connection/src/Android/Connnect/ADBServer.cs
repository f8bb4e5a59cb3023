/*
 * Runs one command line as a hidden child process and returns its standard output followed by its
 * standard error. A command that begins with "adb " starts adb.exe directly, with the rest of the
 * text as its arguments. Any other command is typed into cmd.exe through standard input, after the
 * console is switched to UTF-8. After launch, a threading timer kills the process tree and the
 * application folder's adb.exe processes if the timeout passes. The command, the timeout and the
 * timer sit in instance fields that the timer callback reads, and each call replaces them.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Threading;
using System.Text;

namespace Core.Connection.Android.Connnect
{
    internal class ADBServer
    {
        /// <summary>
        /// Kept only so the timeout callback can name the command and its timeout in its warning.
        /// </summary>
        private string _cmd;
        private int _timeOut;
        private DateTime startTime;
        /// <summary>
        /// Timer for the command now running; it is created in OpenTimer and disposed when
        /// ExcuteWidthResult returns normally.
        /// </summary>
        private Timer timer;

        /// <summary>
        /// Uses a 30 second timeout.
        /// </summary>
        public string ExcuteWidthResult(string cmd, bool writeLog)
        {
            return ExcuteWidthResult(cmd, writeLog, 30);
        }

        /// <summary>
        /// timeOut is in seconds. Example: "adb devices" starts adb.exe with Arguments "devices",
        /// and "dir" starts cmd.exe and is written to its stdin.
        /// </summary>
        public string ExcuteWidthResult(string cmd, bool writeLog, int timeOut)
        {
            _cmd = cmd;
            _timeOut = timeOut;
            Process process = new Process();
            // Leading whitespace is ignored for this test, so "  adb shell ls" still counts as an
            // adb command, while "adbx" does not.
            bool isADB = cmd.TrimStart().StartsWith("adb ", System.StringComparison.OrdinalIgnoreCase);
            if (isADB)
            {
                process.StartInfo.FileName = "adb.exe";
                // IndexOf finds the first "adb " ignoring case, and +4 skips those four
                // characters, so "adb shell ls" gives the arguments "shell ls".
                process.StartInfo.Arguments = cmd.Substring(cmd.IndexOf("adb ", System.StringComparison.OrdinalIgnoreCase) + 4);
            }
            else
            {
                process.StartInfo.FileName = "cmd.exe";
            }
            process.StartInfo.UseShellExecute = false;
            process.StartInfo.RedirectStandardInput = !isADB;  // ADB直接执行时不需要标准输入
            process.StartInfo.RedirectStandardOutput = true;
            process.StartInfo.RedirectStandardError = true;
            // UTF-8 decoding matches the chcp 65001 code page that is sent to cmd.exe.
            process.StartInfo.StandardOutputEncoding = Encoding.UTF8;
            process.StartInfo.StandardErrorEncoding = Encoding.UTF8;
            process.StartInfo.CreateNoWindow = true;
            // Relative paths inside the command resolve against the application folder.
            process.StartInfo.WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory;
            process.Start();
            if (!isADB)  // 只有cmd.exe需要stdin
            {
                // The code page switch makes cmd.exe print UTF-8. "&exit" makes the shell quit
                // after the command, which closes stdout so that ReadToEnd below can return.
                process.StandardInput.WriteLine("chcp 65001");
                process.StandardInput.WriteLine(cmd + "&exit");
                process.StandardInput.AutoFlush = true;
            }
            // The timer starts after launch, so the timeout covers both reading and waiting. If it
            // fires, killing the process closes its pipes and the blocked reads return.
            OpenTimer(process, timeOut);
            startTime = process.StartTime;
            var errorTask = process.StandardError.ReadToEndAsync();
            // Blocks until the child closes standard output, either by finishing or by being
            // killed.
            string result = process.StandardOutput.ReadToEnd();
            if (writeLog)
            {
                Trace.TraceInformation("\"" + cmd + "\" output: " + result);
            }
            // Standard error is read concurrently with standard output, so neither pipe can fill
            // and block the process.
            string errorOutput = errorTask.Result;
            if (!string.IsNullOrEmpty(errorOutput) && writeLog)
            {
                Trace.TraceInformation("\"" + cmd + "\" error: " + errorOutput);
            }
            process.WaitForExit();
            process.Close();
            // The timer is stopped only after the process has exited, so the callback can still
            // run if it fired during the reads.
            timer.Change(Timeout.Infinite, Timeout.Infinite);
            timer.Dispose();
            // No separator is added, so error text directly follows output text.
            return result + errorOutput;
        }

        /// <summary>
        /// Due time and period are both timeOutSeconds × 1000; for 30 that is 30000 ms. The
        /// callback's first step cancels any further ticks.
        /// </summary>
        private void OpenTimer(Process process, int timeOutSeconds)
        {
            timer = new Timer(new TimerCallback(OnTimeOut), process, Timeout.Infinite, Timeout.Infinite);
            timer.Change(timeOutSeconds * 1000, timeOutSeconds * 1000);
        }

        /// <summary>
        /// Runs on a thread-pool thread. Each kill step is wrapped in an empty catch, so a failure
        /// only skips the rest of that step.
        /// </summary>
        private void OnTimeOut(object state)
        {
            // On timeout the started process and its child processes are killed, as are adb.exe
            // processes from the application folder, including any started elsewhere.
            timer.Change(Timeout.Infinite, Timeout.Infinite);
            Trace.TraceWarning($"excute <{_cmd}> time out({_timeOut}s)");
            Process process = (Process)state;
            try
            {
                if (!process.HasExited)
                {
                    // Kill(true) ends the whole process tree, including any adb server the command
                    // started.
                    process.Kill(true);
                }
            }
            catch { }
            try
            {
                Process[] adbProcesses = Process.GetProcessesByName("adb");
                foreach (Process adbProcess in adbProcesses)
                {
                    // Reading MainModule can throw for some processes. The outer catch then ends
                    // the scan, and the remaining adb processes are not checked.
                    if (!adbProcess.HasExited && adbProcess.MainModule != null)
                    {
                        _ = Directory.GetParent(adbProcess.MainModule.FileName).FullName;
                        // Only an adb.exe whose full path equals the application folder's adb.exe,
                        // ignoring case, is killed.
                        if (adbProcess.MainModule.FileName.Equals(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "adb.exe"), System.StringComparison.OrdinalIgnoreCase))
                        {
                            adbProcess.Kill();
                        }
                    }
                }
            }
            catch { }
        }
    }
}
