/*
 * Wraps System.Diagnostics.Process for four jobs: ending processes by name or id, starting
 * programs with or without elevation, reading the first output line of a started program, and
 * finding or switching to a running process by name. Each method is static and stands alone with
 * no shared state. The one cross-call is the id-based kill, which looks up its target through
 * GetProcessByID. Failures are mostly swallowed: kills return false, starts return false or an
 * empty string and hand a ProcessException to an optional callback, and the system start only
 * writes a trace warning.
 */
using System.Diagnostics;
using System.Management;
using System.Runtime.InteropServices;
using System.Windows;
using Utilities.Exceptions;
using Utilities.Extensions;

namespace Utilities.ProcessOperation
{
    /// <summary>
    /// 进程工具
    /// </summary>
    public static class ProcessTool
    {
        /// <summary>
        /// 根据进程名称结束进程
        /// </summary>
        /// <param name="name">进程名称</param>
        /// <param name="excludeID">忽略的进程ID</param>
        /// <returns></returns>
        public static bool KillProcess(string name, int excludeID = -1)
        {
            // Stays false on an empty name or on any exception, and becomes true once lookup and
            // kills finish, even when no process matched.
            bool result = false;
            if (name.IsNullOrEmpty())
                return result;
            try
            {
                // Strips any folder and extension, so a name like C:\Tools\app.exe looks up
                // processes named app.
                Process[]? processes = Process.GetProcessesByName(Path.GetFileNameWithoutExtension(name));
                int processCount;
                if (processes != null && (processCount = processes.Count()) > 0)
                {
                    foreach (var process in processes)
                    {
                        // The default excludeID of -1 matches no process id, so by default every
                        // match is killed; passing the caller's own id spares that process.
                        if (process.Id != excludeID)
                        {
                            // A failing Kill jumps to the catch, so later matches are not
                            // attempted and the method returns false while earlier kills stand.
                            process.Kill();
                        }
                    }

                }


                result = true;
            }
            catch
            {
                //杀死进程不影响正常功能
            }
            return result;
        }

        /// <summary>
        /// 杀死指定进程
        /// </summary>
        /// <param name="processID">进程ID</param>
        /// <param name="matchName">匹配模式</param>
        /// <returns></returns>
        public static bool KillProcess(int processID, string matchName = "")
        {
            // Scans all running processes; null means no process has this id.
            var process = GetProcessByID(processID);

            //未找到进程
            if (process is null) return false;

            // An empty pattern is contained in every name, so the default or a null matchName
            // kills whatever process has the id.
            matchName ??= "";

            var isSuccess = false;

            // Case-insensitive substring test: matchName note accepts a process named Notepad.
            if (process.ProcessName.ToLower().Contains(matchName.ToLower()))
            {
                try
                {
                    process.Kill();
                    isSuccess = true;
                }
                catch
                {
                    //杀死进程不影响正常功能
                }
            }

            return isSuccess;
        }

        /// <summary>
        /// 根据指定ID获取进程
        /// </summary>
        /// <param name="processID"></param>
        /// <returns></returns>
        public static Process GetProcessByID(int processID)
        {
            // Linear scan of every process on the machine; the first one with an equal Id is
            // returned.
            foreach (var process in Process.GetProcesses())
            {
                if (process.Id == processID)
                    return process;
            }

            return null;
        }

        /// <summary>
        /// 运行进程
        /// </summary>
        /// <param name="exePath">可执行文件路径</param>
        /// <param name="arguments">参数</param>
        /// <param name="isStartWidthAdministrator">是否使用管理员启动</param>
        /// <returns></returns>
        public static bool RunProgress(string exePath, string arguments, bool isStartWidthAdministrator, Action<ProcessException> errorCallBack = null)
        {
            // A missing file returns false without calling errorCallBack.
            if (!File.Exists(exePath)) return false;
            var result = false;
            try
            {
                if (isStartWidthAdministrator)//以管理员方式启动
                {
                    // Elevation is only requested when the current user is not already in the
                    // Administrators role; otherwise the program starts directly, as in the
                    // non-admin branch.
                    System.Security.Principal.WindowsIdentity identity = System.Security.Principal.WindowsIdentity.GetCurrent();
                    System.Security.Principal.WindowsPrincipal principal = new System.Security.Principal.WindowsPrincipal(identity);
                    //是管理员权限
                    if (principal.IsInRole(System.Security.Principal.WindowsBuiltInRole.Administrator))
                    {
                        var process = new Process
                        {
                            StartInfo = new ProcessStartInfo(exePath)
                            {
                                Arguments = arguments
                            }
                        };
                        process.Start();
                    }
                    else
                    {
                        // Shell execute with the runas verb asks Windows to start the program
                        // elevated; only this branch sets the working directory to the folder of
                        // the exe.
                        Process.Start(new ProcessStartInfo
                        {
                            UseShellExecute = true,
                            WorkingDirectory = new FileInfo(exePath).Directory.FullName,
                            FileName = exePath,
                            Verb = "runas",    //管理员权限打开
                            Arguments = arguments,

                        });
                    }
                }
                else
                {
                    //直接开启
                    var process = new Process
                    {
                        StartInfo = new ProcessStartInfo(exePath)
                        {
                            Arguments = arguments
                        }
                    };
                    process.Start();
                }

                // True means the start call returned without throwing; the method does not wait
                // for the program.
                result = true;
            }
            catch (Exception ex)
            {

                // Exceptions are wrapped and handed on, never rethrown; without a callback they
                // are dropped.
                var exception = new ProcessException() { Exception = ex, Message = ex.Message };
                if (errorCallBack is not null)
                    errorCallBack(exception);

            }
            return result;
        }

        /// <summary>
        /// 运行进程
        /// </summary>
        /// <param name="exePath">可执行文件路径</param>
        /// <param name="arguments">参数</param>
        /// <param name="isStartWidthAdministrator">是否使用管理员启动</param>
        /// <returns></returns>
        public static string RunProgress(string exePath, string arguments, bool isStartWidthAdministrator, DataReceivedEventHandler outPutCallBack, Action<ProcessException> errorCallBack = null)
        {
            // A missing file gives an empty string and no callback.
            if (!File.Exists(exePath)) return "";
            var outPut = "";
            try
            {
                ProcessStartInfo start = new ProcessStartInfo();
                start.FileName = exePath;
                start.Arguments = arguments;
                start.CreateNoWindow = true;
                // Output redirection needs UseShellExecute to be false, which the next line sets.
                start.RedirectStandardOutput = true;
                start.UseShellExecute = false;
                //是否需要管理员运行,并且当前不是管理员权限运行
                if (isStartWidthAdministrator && !new System.Security.Principal.WindowsPrincipal(System.Security.Principal.WindowsIdentity.GetCurrent()).IsInRole(System.Security.Principal.WindowsBuiltInRole.Administrator))
                {
                    start.WorkingDirectory = new FileInfo(exePath).Directory.FullName;
                    // Elevation through runas needs shell execute, which rules out redirection, so
                    // in this case nothing is read and the caller's output handler never fires.
                    start.UseShellExecute = true;
                    start.RedirectStandardOutput = false;
                    start.FileName = exePath;
                    start.Verb = "runas";    //管理员权限打开
                }
                Process process = new Process { StartInfo = start };
                // Each output line goes to two handlers: first the caller's callback, then a local
                // one that keeps only the first non-null line.
                process.OutputDataReceived += outPutCallBack;
                string? firstLine = null;
                bool hasFirstLine = false;
                process.OutputDataReceived += (s, e) =>
                {
                    if (!hasFirstLine && e.Data != null)
                    {
                        firstLine = e.Data;
                        hasFirstLine = true;
                    }
                };
                process.Start();
                if (start.RedirectStandardOutput)
                    process.BeginOutputReadLine();
                // Blocks the calling thread until the program exits.
                process.WaitForExit();
                // Returns the first output line, null if the program wrote none, or an empty
                // string when output was not redirected.
                if (start.RedirectStandardOutput)
                    outPut = firstLine;
            }
            catch (Exception ex)
            {
                var exception = new ProcessException() { Exception = ex, Message = ex.Message };
                if (errorCallBack is not null)
                    errorCallBack(exception);

            }
            return outPut;
        }

        /// <summary>
        /// 打开系统进程
        /// </summary>
        /// <param name="processName">进程名称</param>
        /// <param name="arguments">进程需要传递的参数</param>
        public static void RunSystemProcess(string processName, string arguments = "")
        {
            try
            {
                // Unlike RunProgress, there is no File.Exists check, so a bare name is passed
                // straight to Process.Start.
                Process.Start(processName, arguments);
            }
            catch (Exception ex)
            {
                // A failure only writes a trace warning; the caller gets no signal.
                Trace.TraceWarning($"open <{processName} ({arguments})> faile: {ex.Message}");
            }


        }

        /// <summary>
        /// Native user32 function that ActivateProcess uses to switch to a window by its handle.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern void SwitchToThisWindow(IntPtr hWnd, bool fAltTab);
        /// <summary>
        /// 激活进程
        /// </summary>
        /// <param name="processName"></param>
        /// <returns></returns>
        public static bool ActivateProcess(string processName)
        {
            var isSuccess = false;
            // Expects a name without .exe, because Process.GetProcessesByName matches on the bare
            // process name.
            var processes = Process.GetProcessesByName(processName);
            var count = processes.Count();
            if (count > 0)
            {
                // Only the first match is switched to, and the result is true whenever any process
                // has the name, without checking whether the switch worked.
                SwitchToThisWindow( processes[0].MainWindowHandle, true);
                isSuccess = true;
            }
            return isSuccess;
        }

        /// <summary>
        /// 获取进程ID
        /// </summary>
        /// <param name="processName"></param>
        /// <returns></returns>
        public static string GetProcessID(string processName)
        {
            // Looks on the local machine by name and returns the Id of the first match as text, or
            // null when nothing matches.
            var processes = Process.GetProcessesByName(processName, System.Environment.MachineName);
            if (processes is null) return null;
            var process = processes.ToList().FirstOrDefault();
            return process is null ? null : process.Id.ToString();
        }   
    }
}
