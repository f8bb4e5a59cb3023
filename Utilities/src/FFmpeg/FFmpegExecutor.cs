/*
 * Runs the bundled ffmpeg.exe synchronously with arguments joined from a string array and returns
 * its exit code, or -1 when starting or waiting throws. When a progress callback is given,
 * standard error is redirected and each line is pushed into an FFmpegProgressDispatcher, which
 * calls ExtractTimeSeconds and the callback on its own thread. Disposing the dispatcher in finally
 * waits for that thread, so no callback runs after Execute returns.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Text.Json;
using ToolGood.Words;

namespace Utilities.FFmpeg {


	public static class FFmpegExecutor {
		public static int Execute(string[] argv, Action<double> progressAction = null) {
			string ffmpegPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "FFmpeg", "ffmpeg.exe");
			string arguments = BuildArguments(argv);

			using(var process = new Process()) {
				// Without a callback, standard error is not redirected, so ffmpeg's log stays on
				// the inherited stream and nothing is parsed.
				process.StartInfo = new ProcessStartInfo {
					FileName = ffmpegPath,
					Arguments = arguments,
					UseShellExecute = false,
					CreateNoWindow = true,
					RedirectStandardError = progressAction != null,
					RedirectStandardOutput = false
				};
				FFmpegProgressDispatcher progressDispatcher = null;
				if(progressAction != null) {
					progressDispatcher = new FFmpegProgressDispatcher(progressAction, ExtractTimeSeconds);
					process.ErrorDataReceived += (sender, e) => {
						if(e.Data == null)
							return;
						progressDispatcher.Push(e.Data);
					};
				}


				try {
					process.Start();
					if(progressAction != null) {
						process.BeginErrorReadLine();
					}

					process.WaitForExit();
					return process.ExitCode;
				} catch(Exception ex) {
					Trace.TraceError("[FFmpegExecutor] Process execution failed: " + ex.Message);
					return -1;
				} finally {

					progressDispatcher?.Dispose();

				}
			}
		}

		/// <summary>
		/// Example: {"ffmpeg.exe", "-i", "\"a b.mp4\"", "out.mp4"} becomes -i "a b.mp4" out.mp4:
		/// the program name is dropped, one pair of outer quotes is stripped, and only arguments
		/// containing a space are quoted again.
		/// </summary>
		private static string BuildArguments(string[] argv) {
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
		private static bool ExtractTimeSeconds(string line, out double totalSeconds) {
			totalSeconds = 0;

			// Example: for "time=00:05:23.45" the dot after '=' takes the first 0, group 1 is
			// "0:05:23.45", and TimeSpan.TryParse gives 323.45 seconds; a line with no digits
			// after time=, such as time=N/A, fails the match and reports nothing.
			var regex = new System.Text.RegularExpressions.Regex(
				@"[T|t]ime=.(((\d+):)?(\d+):(\d+)(\.(\d+))?)",
				System.Text.RegularExpressions.RegexOptions.Compiled
			);
			var match = regex.Match(line);
			if(match.Success) {
				var timeStr = match.Groups[1].Value; // 例如 "00:05:23.45" 或 "01:03:04"

				// 尝试解析完整时间段
				if(TimeSpan.TryParse(timeStr, out var timeSpan)) {
					totalSeconds = timeSpan.TotalSeconds;
					return true;
				}
			}
			return false;
		}
	}

}
