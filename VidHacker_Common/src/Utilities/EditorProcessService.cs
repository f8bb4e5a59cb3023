/*
 * Launches AllaZoEditor.exe from the application folder and tracks at most one process per project
 * path, relaying its output and exit code through two events. StartEditor builds the command line
 * from the caller's arguments plus user details read from the analytics service, then stores the
 * process in a dictionary before starting it. Non-empty stdout lines are forwarded as
 * OutputDataReceived. When the process exits, the handler reports the exit code, unhooks and
 * disposes the process and drops its dictionary entry. A non-zero exit also starts a background
 * scan of the Windows Application event log, and matching error entries are written to the trace.
 */
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;

using Core.GA4Tracing;

using Project.Structure.SPrism;
using System;
using System.Text;
using System.Threading.Tasks;
using System.Linq;

namespace VidHacker_Common.Utilities
{
    /// <summary>
    /// Provides a process management service for the AllaZo Editor.
    /// </summary>
    public class EditorProcessService : IEditorProcessService
    {
        /// <summary>
        /// Supplies the user ID, plan, user type and config string appended to each editor command
        /// line.
        /// </summary>
        private readonly IGA4Service _gaService;
        public event EventHandler<string> OutputDataReceived;
        public event EventHandler<int> ExitReceived;
        /// <summary>
        /// Keys compare paths ignoring case, so "D:\A.proj" and "d:\a.proj" map to one editor
        /// process.
        /// </summary>
        private readonly ConcurrentDictionary<string, Process> _editorProcs = new ConcurrentDictionary<string, Process>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Initializes a new instance of the <see cref="EditorProcessService"/> class.
        /// </summary>
        public EditorProcessService()
        {
            _gaService = ServiceLocator.GetInstance<IGA4Service>();
        }
        /// <summary>
        /// Starts the editor process with the given file path and other arguments.
        /// </summary>
        /// <param name="filepath">The path to the project file to open.</param>
        /// <param name="otherArgs">Other arguments to pass to the editor.</param>
        public void StartEditor(string filepath, string otherArgs , string loadingPoint)
        {
            // A null, empty or whitespace path starts nothing.
            if (string.IsNullOrWhiteSpace(filepath))
            {
                return;
            }

            // 检查是否已有进程
            if (_editorProcs.TryGetValue(filepath, out var existingProc))
            {
                // Opening a project whose editor is still running does nothing, and the running
                // window is not brought forward either.
                if (!existingProc.HasExited)
                {
                    // 文件已打开且进程仍在运行，直接返回
                    return;
                }
                // An exited entry is dropped so a fresh process can take its key.
                _editorProcs.TryRemove(filepath, out _);
            }

            // 创建新的外部进程
            var proc = new Process();
            // Output redirection only works with UseShellExecute off; CreateNoWindow keeps a
            // console window from appearing.
            var startInfo = new ProcessStartInfo
            {
                FileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AllaZoEditor.exe"),
                RedirectStandardOutput = true,
                UseShellExecute = false,
                CreateNoWindow = true
            };

            // 构建启动参数
            string arguments = $"-p \"{filepath}\" ";
            if (!string.IsNullOrEmpty(otherArgs))
            {
                arguments += otherArgs + " ";
            }
            // For path D:\a.proj, otherArgs "-x" and loadingPoint "home" this gives -p "D:\a.proj"
            // -x -u <UserID> -up <Plan> -ut <UserType> -c "<ConfigStr>" -pos home.
            arguments += $"-u {_gaService.UserID} -up {_gaService.Plan} -ut {_gaService.UserType} -c \"{_gaService.ConfigStr}\" -pos {loadingPoint}";

            startInfo.Arguments = arguments;
            proc.StartInfo = startInfo;

            // Without this the Exited event is never raised and the cleanup in
            // Internal_ProcessExited never runs.
            proc.EnableRaisingEvents = true;
            proc.OutputDataReceived += Internal_OutputDataReceived;
            proc.Exited += Internal_ProcessExited;

            // If another call added the same path between the lookup above and here, this process
            // is disposed unstarted and the other one stays.
            if (_editorProcs.TryAdd(filepath, proc))
            {
                proc.Start();
                // Must come after Start; it begins the asynchronous reads that raise
                // OutputDataReceived.
                proc.BeginOutputReadLine();
            }
            else
            {
                proc.Dispose();
            }

            Trace.TraceInformation("Editor Process Started from MainProcess ");
        }

        private void Internal_OutputDataReceived(object sender, DataReceivedEventArgs e)
        {
            // Null Data marks the end of the stream; empty lines are dropped as well.
            if (!string.IsNullOrEmpty(e.Data))
            {
                OutputDataReceived?.Invoke(this, e.Data);
            }
        }
        private void Internal_ProcessExited(object? sender, EventArgs e)
        {
            var editorProc = sender as Process;
            if (editorProc != null)
            {
                // Read before the Dispose below, after which the process object can no longer
                // report it.
                int exitCode = editorProc.ExitCode;

                // 门卫拦截:如果是崩溃(非0),去系统日志里捞真相
                if (exitCode != 0)
                {
                    // CaptureCrashLog returns as soon as its work is queued, so this catch covers
                    // only the queuing, not the log read itself.
                    try
                    {
                        // 直接遍历系统事件日志，精准匹配，不依赖 Where
                        CaptureCrashLog(editorProc.StartTime, editorProc.ExitTime, "AllaZoEditor.exe");
                    }
                    catch (Exception)
                    {
                        // 日志查询被系统拦截或权限不足，静默忽略，避免影响主程序退出
                    }
                }

                // Subscribers receive only the exit code; the process is disposed right after.
                ExitReceived?.Invoke(this, exitCode);

                editorProc.OutputDataReceived -= Internal_OutputDataReceived;
                editorProc.Exited -= Internal_ProcessExited;
                editorProc.Dispose();

                // 清理字典
                var pair = _editorProcs.FirstOrDefault(kvp => kvp.Value == editorProc);
                // The entry is found by process rather than by key; Key is null when no entry
                // holds this process, for example after StartEditor already removed it.
                if (pair.Key != null)
                {
                    _editorProcs.TryRemove(pair.Key, out _);
                }
            }
        }
        /// <summary>
        /// 抓取操作系统级别的崩溃日志 (Windows Event Log)
        /// </summary>
        private void CaptureCrashLog(DateTime startTime, DateTime crashTime, string targetExeName)
        {
            // Runs on the thread pool so the exit handler does not wait on the event log.
            Task.Run(() =>
            {
                var sb = new StringBuilder();

                using (var log = new EventLog("Application"))
                {
                    var entries = log.Entries;

                    // 从日志最末尾(最新的)开始向前倒查
                    for (int i = entries.Count - 1; i >= 0; i--)
                    {
                        // Walks from newest to oldest and stops at the first entry written more
                        // than a minute before start. For a run from 10:00:00 to 10:05:00 it stops
                        // below 09:59:00 and keeps Error entries from 10:00:00 through 10:05:10
                        // that name the exe or come from ".NET Runtime".
                        var entry = entries[i];

                        // 优化:如果这条日志的时间比进程启动时间还早,没必要查了，直接 break 退出循环
                        if (entry.TimeWritten < startTime.AddMinutes(-1))
                            break;

                        // 条件：是错误级别 && 在进程存活时间大致重合 && (包含exe名字 || 是.NET引擎报错)
                        if (entry.EntryType == EventLogEntryType.Error &&
                            entry.TimeWritten >= startTime &&
                            entry.TimeWritten <= crashTime.AddSeconds(10) &&
                            (entry.Message.Contains(targetExeName) || entry.Source == ".NET Runtime"))
                        {
                            sb.AppendLine($"[发生时间]: {entry.TimeWritten}");
                            sb.AppendLine($"[错误来源]: {entry.Source}");
                            sb.AppendLine($"[详细信息]: \n{entry.Message}");
                            sb.AppendLine(new string('-', 50));
                        }
                    }
                }

                // An empty builder means no entry matched.
                if (sb.Length > 0)
                {
                    // 打印抓到的核心真相到访主进程的后台 Trace 日志里
                    Trace.TraceWarning($"精准捕获到 {targetExeName} 的系统崩溃日志:\n" + sb.ToString());
                }
                else
                {
                    Trace.TraceInformation($"未能从系统日志中匹配到 {targetExeName} 的崩溃信息。");
                }

            });
        }
    }
}
