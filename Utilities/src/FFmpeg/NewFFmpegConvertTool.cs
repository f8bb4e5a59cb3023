/*
 * Provides one shared runner for the bundled ffmpeg.exe that executes one command at a time under
 * _lockObj and reports progress through a single callback slot. A callback set with
 * RegisterCallback stays until replaced or removed, while RegisterCallbackWithExecute and
 * ExecuteCallback mark it for clearing after the next run. RunProcess routes standard output and
 * standard error to OutputDataReceived, which parses time= fields into seconds, and keeps the
 * running process in _process so Cancel can kill it from another thread.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;

namespace Utilities.FFmpeg {
	public class NewFFmpegConvertTool {
		private static readonly NewFFmpegConvertTool _instance = new NewFFmpegConvertTool();
		private Action<double> _ProgressCallback;
		private bool _CallbackWithExecute = false;
		/// <summary>
		/// volatile so the polling loop in ExecuteCallback and Cancel see changes made on the
		/// running thread without taking the lock.
		/// </summary>
		private volatile bool _Running = false;
		private Process _process;
		private readonly object _lockObj = new object();
		private NewFFmpegConvertTool() { }
		/// <summary>
		/// 单例
		/// </summary>
		public static NewFFmpegConvertTool Instance => _instance;


		#region 处理事件


		private void OutputDataReceived(object sender, DataReceivedEventArgs e) {
			if(String.IsNullOrEmpty(e.Data)) return;

			var line = e.Data;

			// Copied to a local first so an UnRegisterCallback on another thread between the check
			// and the call cannot leave a null delegate to invoke.
			var progressAction = _ProgressCallback;

			// Any line containing time= is parsed; a line without a four-part time, such as
			// time=N/A, reports 0 seconds.
			if(line.Contains("time=") && progressAction != null) {
				TimeSpan timeSpan;
				var seconds = ExtractCurrDateTime(line, out timeSpan);
				progressAction(timeSpan.TotalSeconds);
			}
		}
		#endregion
		/// <summary>
		/// 注册进度回调，注册后一直有效
		/// </summary>
		/// <param name="progressAction"></param>
		public void RegisterCallback(Action<double> progressAction) {
			_CallbackWithExecute = false;
			_ProgressCallback = progressAction;
		}
		/// <summary>
		/// 注册进度回调，使用后只有效一次然后自动释放
		/// </summary>
		/// <param name="progressAction"></param>
		public void RegisterCallbackWithExecute(Action<double> progressAction) {
			_CallbackWithExecute = true;
			_ProgressCallback = progressAction;
		}
		/// <summary>
		/// 执行ffmpeg命令
		/// </summary>
		/// <param name="argv"></param>
		/// <returns></returns>
		public int Execute(string[] argv) {
			var exitCode = 0;

			lock(_lockObj) {
				_Running = true;
				// Runs with whatever callback is registered; a one-shot callback is cleared after
				// the run, a persistent one survives.
				var arguments = BuildArguments(argv);
				exitCode = RunProcess(arguments);

				if(_CallbackWithExecute) {
					_CallbackWithExecute = false;
					_ProgressCallback = null;
				}
				_Running = false;
			}
			return exitCode;
		}

		/// <summary>
		/// 执行ffmpeg命令并处理进度回调
		/// </summary>
		/// <param name="argv">ffmpeg 参数数组</param>
		/// <param name="progressAction">进度回调，参数为已处理的秒数</param>
		/// <returns>ffmpeg 退出码，0 表示成功，非 0 表示失败</returns>
		public int ExecuteCallback(string[] argv, Action<double> progressAction) {
			// Polls every 100 ms, then takes _lockObj so only one run uses _process at a time.
			while(_Running) {
				Trace.TraceError("wait up task end!");
				System.Threading.Thread.Sleep(100);
			}
			lock(_lockObj) {
				// Always one-shot: this callback replaces any registered one and is cleared after
				// the run, so a persistent callback registered earlier is gone afterwards.
				RegisterCallbackWithExecute(progressAction);
				_Running = true;
				string arguments = BuildArguments(argv);
				int exitCode = RunProcess(arguments);
				if(_CallbackWithExecute) {
					_CallbackWithExecute = false;
					_ProgressCallback = null;
				}
				_Running = false;
				return exitCode;
			}
		}

		private int RunProcess(string arguments) {

			var ffmpegTool = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "FFmpeg", "ffmpeg.exe");
			// Assigned before Start so Cancel can see it during the run; the finally block closes
			// and nulls it, after which Cancel does nothing.
			_process = new Process {
				StartInfo = new ProcessStartInfo {
					FileName = ffmpegTool,
					Arguments = arguments,
					UseShellExecute = false,
					RedirectStandardError = true,
					RedirectStandardOutput = true,
					CreateNoWindow = true
				}
			};

			_process.ErrorDataReceived += new DataReceivedEventHandler(OutputDataReceived);
			_process.OutputDataReceived += new DataReceivedEventHandler(OutputDataReceived);

			try {
				_process.Start();

				_process.BeginErrorReadLine();
				_process.BeginOutputReadLine();

				// The parameterless WaitForExit also waits for the asynchronous readers of both
				// streams to finish, so progress callbacks have run when it returns.
				_process.WaitForExit();
				return _process.ExitCode;
			} catch(Exception ex) {
				Trace.TraceError("[ffmpeg] process start failed: " + ex.Message);
				return -1;
			} finally {
				_process?.Close();
				_process = null;
			}
		}

		/// <summary>
		/// Same joining rules as FFmpegExecutor's version: a leading ffmpeg.exe is dropped, one
		/// pair of outer quotes is stripped, and space-containing arguments are quoted again.
		/// </summary>
		private string BuildArguments(string[] argv) {
			var builder = new StringBuilder();
			int startIndex = 0;

			// 如果 argv[0] 是 "ffmpeg.exe"， 则跳过
			if(argv.Length > 0 && argv[0].Equals("ffmpeg.exe", StringComparison.OrdinalIgnoreCase)) {
				startIndex = 1;
			}

			for(int i = startIndex; i < argv.Length; i++) {
				var arg = argv[i];

				// 如果参数已经包含了多余的引号，必须先处理掉再重新拼接
				if(arg.StartsWith("\"") && arg.EndsWith("\"")) {
					arg = arg.Substring(1, arg.Length - 2); // 去除开头和结尾多余的引号
				}

				// 对参数进行必要的引号转义，防止 ffmpeg 无法正确解析
				// 例如参数中本身就包含引号（如路径中有空格）
				if(arg.Contains(" ")) {
					// 如果参数中有空格，需要用引号包裹
					builder.Append($"\"{arg}\" ");
				} else {
					// 没有空格的参数直接拼接
					builder.Append($"{arg} ");
				}
			}

			return builder.ToString().Trim();
		}

		#region 获取视频信息

		private long ExtractCurrDateTime(string line, out TimeSpan ts) {
			ts = new TimeSpan(0);
			var re = new System.Text.RegularExpressions.Regex(@"[T|t]ime=.((\d|:|\.)*)", System.Text.RegularExpressions.RegexOptions.Compiled);
			var rem = re.Match(line);
			if(rem.Success) {
				// For time=00:01:02.50 the dot after '=' consumes a digit and the parts 0, 01, 02,
				// 50 become 1 min 2 s 50 ms, returning 62; any other part count leaves zero.
				var nums = rem.Groups[1].Value.Split(':', '.');
				if(nums.Length == 4) {
					ts = new TimeSpan(0, Convert.ToInt32(nums[0]), Convert.ToInt16(nums[1]), Convert.ToInt16(nums[2]), Convert.ToInt16(nums[3]));
				}
			}
			return Convert.ToInt64(ts.TotalSeconds);
		}

		#endregion
		/// <summary>
		///  取消注册进度回调
		/// </summary>
		public void UnRegisterCallback() {
			_ProgressCallback = null;
		}
		/// <summary>
		/// 取消执行
		/// </summary>
		public void Cancel() {
			// Does not take _lockObj, which a running Execute holds; it relies on _Running and
			// _process, and any exception from HasExited or Kill is traced.
			if(_Running && _process != null) {
				try {
					if(!_process.HasExited) _process.Kill(); // 强制终止 FFmpeg
				} catch(Exception ex) {
					Trace.TraceError("[ffmpeg] Failed to kill process: " + ex.Message);
				}
			}
		}
	}
}
