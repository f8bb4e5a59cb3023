using System;
using System.Linq;
using System.Diagnostics;
using LogLib;
using Utilities.AppTool;

namespace Utilities.Log
{
    public class LogListener : TraceListener
    {
        public LogListener()
        {
            LogMessager.Init(ApplicationTool.GetAPPDATAPath());
        }

        public override void TraceEvent(TraceEventCache eventCache, string source, TraceEventType eventType, int id, string format, params object[] args)
        {
            switch (eventType)
            {
                case TraceEventType.Error:
                    {
                        // 取Callstack级堆栈信息，注意Callstack等级（具体到底是几级有好像和环境相关）
                        string[] stackLevels = eventCache.Callstack.Split(new[] { "\r\n" }, StringSplitOptions.None);

                        // 一次性最多记录20级堆栈信息
                        Array.Resize(ref stackLevels, 20);

                        // Resize ran first, so indexes 0 to 4 exist even for a stack of fewer than
                        // five lines; a shorter stack is padded with nulls, which the Where below
                        // drops along with these blanks.
                        stackLevels[0] = string.Empty;
                        stackLevels[1] = string.Empty;
                        stackLevels[2] = string.Empty;
                        stackLevels[3] = string.Empty;
                        stackLevels[4] = string.Empty;
                        // Example: a 30-line stack is cut to indexes 0 to 19 and, after blanking,
                        // keeps 15 lines, indexes 5 to 19, joined with CRLF.
                        string callstack = string.Join("\r\n", stackLevels.Where(i => !string.IsNullOrEmpty(i)));

                        // string.Format throws FormatException when format has placeholders that
                        // args cannot fill; the entry is the formatted text, a space and newline,
                        // then " - " and the stack.
                        LogMessager.WriteError(string.Format(format +" \n", args) + " - " + callstack);
                    }
                    break;
                case TraceEventType.Warning:
                    {
                        LogMessager.WriteWarn(string.Format(format + " \n", args)??"");
                    }
                    break;
                case TraceEventType.Information:
                    {
                        LogMessager.WriteInfo(string.Format(format + " \n", args)??"");
                    }
                    break;
                default:
                    break;
            }
        }

        public override void TraceEvent(TraceEventCache eventCache, string source, TraceEventType eventType, int id, string message)
        {
            // The check comes before the level switch, so even an Error with no text writes
            // nothing, not even its stack.
            if (string.IsNullOrWhiteSpace(message)) return;
            switch (eventType)
            {
                case TraceEventType.Error:
                    {
                        // 取Callstack级堆栈信息，注意Callstack等级（具体到底是几级有好像和环境相关）
                        string[] stackLevels = eventCache.Callstack.Split(new[] { "\r\n" }, StringSplitOptions.None);

                        // 一次性最多记录20级堆栈信息
                        Array.Resize(ref stackLevels, 20);

                        //忽略日志非相关namespace的stack trace
                        stackLevels[0] = string.Empty;
                        stackLevels[1] = string.Empty;
                        stackLevels[2] = string.Empty;
                        stackLevels[3] = string.Empty;
                        stackLevels[4] = string.Empty;
                        string callstack = string.Join("\r\n", stackLevels.Where(i => !string.IsNullOrEmpty(i)));

                        // Each error entry ends with CRLF and a row of underscores, marking where
                        // one multi-line entry stops.
                        LogMessager.WriteError(message + "\r\n" + callstack + "\r\n_______________________________________________________________________________________________________\r\n");
                    }
                    break;
                case TraceEventType.Warning:
                    {
                        LogMessager.WriteWarn(message + "\r\n");
                    }
                    break;
                case TraceEventType.Information:
                    {
                        LogMessager.WriteInfo(message + "\r\n");
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Left empty, so Trace.Write and Trace.WriteLine produce no log output through this
        /// listener.
        /// </summary>
        public override void Write(string message)
        {

        }

        public override void WriteLine(string message)
        {

        }

        /// <summary>
        /// Kills every running process whose ProcessName equals processName exactly; the ==
        /// comparison is ordinal and case-sensitive, and ProcessName carries no .exe extension.
        /// </summary>
        private void KillProcess(string processName)
        {
            foreach (Process process in Process.GetProcesses())
            {
                if (process.ProcessName == processName)
                {
                    process.Kill();
                }
            }
        }
    }
}
