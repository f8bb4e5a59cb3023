/*
 * Runs the ffmpeg.exe and ffprobe.exe placed in an FFmpeg folder beside the application, either
 * blocking on the child process or awaiting it. Progress-reporting methods store their callback in
 * ProgressEvent and hook Output to the redirected standard error; Output picks lines beginning
 * with "frame", ExtractCurrDateTime turns their time= field into a TimeSpan, and its seconds go to
 * the callback. ProgressEvent and ffmpegProcess belong to the instance, so overlapping conversions
 * on one instance replace each other's callback. WaitForExitAsync supplies the awaitable exit for
 * the async variants, and ConvertB keeps its process in a field under processLock so Cancel can
 * kill it from another thread.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using System.Windows;
using Utilities.Extensions;

namespace Utilities.FFmpeg {
	public class FFmpegCovertTool {
		/// <summary>
		/// ffmpeg.exe路径
		/// </summary>
		public static string ffmpegtool { get { return System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "FFmpeg", "ffmpeg.exe"); } }
		/// <summary>
		/// 合并.ts为.mp4   
		/// </summary>
		/// <param name="args">利用“|”链接多个文件,示例:args="1.ts|2.ts"</param>
		/// <param name="targetpath">输出路径</param>
		public void ConvertTsToMp4(string args, string targetpath, Action<Double> Event) {
			// Builds a concat: input from the pipe-joined list and copies streams without
			// re-encoding, e.g. args "1.ts|2.ts" becomes -i concat:1.ts|2.ts -c copy out.mp4;
			// ArgumentList quotes each item, and the call blocks until ffmpeg exits.
			var p = new Process();
			p.StartInfo.FileName = ffmpegtool;
			// Assigning the event from inside the class replaces every previously attached handler
			// with Event.
			ProgressEvent = Event;
			p.StartInfo.ArgumentList.Add("-i");
			p.StartInfo.ArgumentList.Add("concat:" + args);
			p.StartInfo.ArgumentList.Add("-c");
			p.StartInfo.ArgumentList.Add("copy");
			p.StartInfo.ArgumentList.Add(targetpath);
			p.StartInfo.UseShellExecute = false;
			p.StartInfo.RedirectStandardError = true;
			p.StartInfo.CreateNoWindow = true;
			p.ErrorDataReceived += new DataReceivedEventHandler(Output);
			p.Start();
			p.BeginErrorReadLine();
			p.WaitForExit();
			p.Close();
			p.Dispose();
		}

		public void ConvertMp4ToTs(string args, Action<string> outPut) {
			System.Diagnostics.Process p = new System.Diagnostics.Process { StartInfo = { FileName = ffmpegtool } };

			// args is passed as one raw command line, so the caller must quote paths that contain
			// spaces.
			p.StartInfo.Arguments = args;
			p.StartInfo.UseShellExecute = false;
			p.StartInfo.RedirectStandardError = true;   //重定向标准错误输出
			p.StartInfo.CreateNoWindow = true;
			// Every non-null standard error line, including ffmpeg's normal log and progress text,
			// reaches outPut; null marks the end of the stream.
			p.ErrorDataReceived += (sender, e) => {

				if(e.Data != null) {
					outPut?.Invoke(e.Data);//用于打印运行出错原因
				}
			};
			p.Start();
			p.BeginErrorReadLine();//开始读取错误输出

			// Reading has already begun, so the redirected pipe keeps draining while this call
			// blocks and ffmpeg cannot stall on a full buffer.
			p.WaitForExit();


			p.Close();
			p.Dispose();

		}
		public async Task ConvertMp4ToTsAsync(string args, Action<string> outPut) {
			Process p = new Process();

			p.StartInfo.FileName = ffmpegtool;

			p.StartInfo.Arguments = args;
			p.StartInfo.UseShellExecute = false;
			p.StartInfo.RedirectStandardError = true;   //重定向标准错误输出
			p.StartInfo.CreateNoWindow = true;
			p.ErrorDataReceived += (sender, e) => {
				if(e.Data != null) {
					outPut?.Invoke(e.Data);//用于打印运行出错原因

				}

			};
			p.Start();
			p.BeginErrorReadLine();//开始读取错误输出

			// Awaits the Exited-based task from WaitForExitAsync instead of blocking the calling
			// thread.
			await WaitForExitAsync(p);


			p.Close();
			p.Dispose();

		}
		public async Task<bool> ConvertMp4ToTsAsync1(string args, Action<string> outPut) {
			// The missing-tool check sits outside the try, so FileNotFoundException reaches the
			// caller while later failures are traced and turned into false.
			if(!File.Exists(ffmpegtool)) {
				throw new FileNotFoundException("ffmpeg.exe not found.", ffmpegtool);
			}

			try {
				using(Process p = new Process()) {
					p.StartInfo.FileName = ffmpegtool;
					p.StartInfo.Arguments = args;
					p.StartInfo.UseShellExecute = false;
					p.StartInfo.RedirectStandardError = true;  // 保持 Error
					p.StartInfo.CreateNoWindow = true;

					bool startOutput = false;
					// Completed on the null that ends standard error, or on the first empty line
					// after any text; it is awaited after the exit so the method does not return
					// before standard error has reported its end in one of these forms.
					TaskCompletionSource<bool> errorWaitHandle = new TaskCompletionSource<bool>();

					p.ErrorDataReceived += (sender, e) => {
						if(!string.IsNullOrEmpty(e.Data)) {
							startOutput = true;
							outPut?.Invoke(e.Data);
						} else {
							if(startOutput || e.Data == null) {
								errorWaitHandle.TrySetResult(true);
							}
						}
					};

					if(!p.Start()) {
						return false;
					}

					p.BeginErrorReadLine();  // 只读取 StandardError
					await WaitForExitAsync(p);
					await errorWaitHandle.Task;

					// Success means exit code 0; a Start that returns false also gives false.
					return p.ExitCode == 0;  // 返回是否成功
				}
			} catch(Exception ex) {
				Console.Error.WriteLine($"[FFmpeg] 执行失败: {ex.Message}");
				return false;
			}
		}

		/// <summary>
		/// Turns the Exited event into a task that completes once the process has exited, or ends
		/// canceled through the token, in which case awaiting it throws OperationCanceledException.
		/// </summary>
		public static Task WaitForExitAsync(Process process, CancellationToken cancellationToken = default(CancellationToken)) {
			// ↓ 关键：Exited 事件不保证触发，此时必须要 set EnableRaisingEvents  
			process.EnableRaisingEvents = true;
			TaskCompletionSource<object> tcs = new TaskCompletionSource<object>();

			EventHandler exitedHandler = null;
			exitedHandler = (sender, e) => {
				process.Exited -= exitedHandler;  // 清理
				tcs.TrySetResult(null);
			};

			process.Exited += exitedHandler;

			// 如果进程已经退出且 EnableRaisingEvents 设置太晚（竞态条件），兜底处理
			if(process.HasExited) {
				process.Exited -= exitedHandler;
				tcs.TrySetResult(null);
			}

			// A default token equals CancellationToken.None, so nothing is registered when the
			// caller passes none; on cancellation the Exited handler is detached and the task ends
			// canceled.
			if(cancellationToken != default) {
				cancellationToken.Register(() => {
					process.Exited -= exitedHandler;
					tcs.TrySetCanceled();
				});
			}

			return tcs.Task;
		}
		public async Task<bool> ConvertBAsync(string args, Action<Double> progressCallback, CancellationToken cancellationToken = default) {
			if(!File.Exists(ffmpegtool)) {
				throw new FileNotFoundException("FFmpeg 工具未找到", ffmpegtool);
			}

			using(var p = new Process()) {
				p.StartInfo = new ProcessStartInfo {
					FileName = ffmpegtool,
					Arguments = args,
					UseShellExecute = false,
					RedirectStandardError = true,
					CreateNoWindow = true
				};

				// 注册进度回调
				this.ProgressEvent = progressCallback;
				// Output parses each line and forwards seconds through ProgressEvent; the finally
				// block removes both the handler and the callback so a reused instance stops
				// reporting to this caller.
				p.ErrorDataReceived += new DataReceivedEventHandler(Output);

				try {
					if(!p.Start()) {
						throw new InvalidOperationException("无法启动 FFmpeg 进程");
					}

					p.BeginErrorReadLine();

					// 异步等待进程退出
					try {
						// Cancellation arrives as OperationCanceledException from the awaited
						// task; it is swallowed here and handled by the IsCancellationRequested
						// check below.
						await WaitForExitAsync(p, cancellationToken);
					} catch(OperationCanceledException) {
					}

					// 检查是否被取消
					if(cancellationToken.IsCancellationRequested) {
						try {
							// Any exception from Kill is absorbed, and a canceled run reports
							// false rather than an exit code.
							p.Kill();
						} catch {
							/* 忽略已退出的进程 */
						}
						return false;
					}

					return p.ExitCode == 0;
				} finally {
					// 清理资源和事件处理程序
					p.ErrorDataReceived -= Output;
					this.ProgressEvent = null;
				}
			}
		}

		#region
		public void ConvertB(string args, Action<double> Event) {
			// Passes null, so no process-started callback is made.
			ConvertB(args, Event, null);
		}

		public void ConvertB(string args, Action<double> Event, Action<Process> processStarted) {
			// Kept in a field so Cancel can reach the running process from another thread.
			ffmpegProcess = new Process();
			ffmpegProcess.StartInfo.FileName = ffmpegtool;
			this.ProgressEvent = Event;
			ffmpegProcess.StartInfo.Arguments = args;
			ffmpegProcess.StartInfo.UseShellExecute = false;
			ffmpegProcess.StartInfo.RedirectStandardError = true;
			ffmpegProcess.StartInfo.CreateNoWindow = true;
			ffmpegProcess.ErrorDataReceived += new DataReceivedEventHandler(Output);
			ffmpegProcess.Start();
			ffmpegProcess.BeginErrorReadLine();
			// processStarted runs on the calling thread after output reading begins and before the
			// blocking wait.
			if (processStarted != null)
				processStarted(ffmpegProcess);
			ffmpegProcess.WaitForExit();
			// Closing, disposing and clearing happen under processLock, and Cancel checks for null
			// under the same lock, so it never calls HasExited or Kill on a disposed process.
			lock(processLock) {
				ffmpegProcess.Close();
				ffmpegProcess.Dispose();
				ffmpegProcess = null;
			}
		}
		public void Cancel() {
			// The field is cleared once ConvertB disposes the process, so Cancel only acts while
			// ConvertB is still waiting.
			lock(processLock) {
				if(ffmpegProcess != null) {
					try {
						if(!ffmpegProcess.HasExited)
							ffmpegProcess.Kill();
					} catch {
						/* 忽略已退出的进程异常 */
					}
				}
			}
		}
		/// <summary>
		/// Guards ffmpegProcess between ConvertB's cleanup and Cancel.
		/// </summary>
		private readonly object processLock = new object();
		static public TimeSpan timeSpan;
		/// <summary>
		/// Shared by every progress-reporting method of the instance; each run overwrites it.
		/// </summary>
		public event Action<Double> ProgressEvent;
		private Process ffmpegProcess;      // ffmpeg进程     


		/// <summary>
		/// Every line, including the null at end of stream, is written to Trace; only lines
		/// starting with "frame" are treated as progress.
		/// </summary>
		private void Output(object sendProcess, DataReceivedEventArgs output) {

			Trace.TraceInformation("Export:  " + output.Data);
			if(output.Data != null) {
				if(output.Data.StartsWith("frame")) {
					TimeSpan _timeSpan;
					ExtractCurrDateTime(output.Data, out _timeSpan);//得到已转换时长
					ProgressEvent?.Invoke(_timeSpan.TotalSeconds);
				}
			}
		}
		#endregion

		/// <summary>
		/// 从ffmepg的控制台输出字符串中获取当前已经转换时间
		/// </summary>
		/// <param name="progressStr"></param>
		/// <param name="ts"></param>
		/// <returns>总共消耗多少秒</returns>
		private long ExtractCurrDateTime(string progressStr, out TimeSpan ts) {
			// Worked case: for "time=00:01:02.50" the dot after '=' consumes the first 0, group 1
			// is "0:01:02.50", and splitting on ':' and '.' gives 0, 01, 02, 50 as hours, minutes,
			// seconds and milliseconds, so ts is 62.05 seconds and the return is 62. Any other
			// part count, as with no fraction or time=N/A, leaves ts at zero.
			ts = new TimeSpan(0);
			Regex re = new Regex(@"[T|t]ime=.((\d|:|\.)*)", RegexOptions.Compiled);
			Match rem = re.Match(progressStr);
			if(rem.Success) {
				var nums = rem.Groups[1].Value.Split(':', '.');
				if(nums.Length == 4) {
					ts = new TimeSpan(0, Convert.ToInt32(nums[0]), Convert.ToInt16(nums[1]), Convert.ToInt16(nums[2]), Convert.ToInt16(nums[3]));
				}
			}
			return Convert.ToInt64(ts.TotalSeconds);
		}

		#region 获取视频信息
		// 视频信息结构体
		public class VideoInfo {
			public int Width { get; set; }
			public int Height { get; set; }
			/// <summary>
			/// Duration is in seconds as printed by ffprobe; FrameRate is rounded to one decimal.
			/// </summary>
			public double Duration { get; set; }
			public double FrameRate { get; set; }
		}
		/// <summary>
		/// Runs ffprobe on the first video stream and reads four plain values by position from its
		/// standard output.
		/// </summary>
		public static VideoInfo GetVideoInfo(string videoPath) {
			VideoInfo info = new VideoInfo();
			var ffprobeTool = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "FFmpeg", "ffprobe.exe");
			if(!File.Exists(ffprobeTool)) {
				throw new FileNotFoundException("ffprobe.exe not found");
			}

			Process p = new Process();
			p.StartInfo.FileName = ffprobeTool;

			// ffprobe参数：
			// -v error: 只显示错误
			// -select_streams v:0: 选择第一个视频流
			// -show_entries stream=width,height,avg_frame_rate: 获取宽度、高度和帧率
			// -show_entries format=duration: 获取视频时长
			// -of default=noprint_wrappers=1:nokey=1: 输出格式
			p.StartInfo.ArgumentList.Add("-v");
			p.StartInfo.ArgumentList.Add("error");
			p.StartInfo.ArgumentList.Add("-select_streams");
			p.StartInfo.ArgumentList.Add("v:0");
			p.StartInfo.ArgumentList.Add("-show_entries");
			p.StartInfo.ArgumentList.Add("stream=width,height,avg_frame_rate");
			p.StartInfo.ArgumentList.Add("-show_entries");
			p.StartInfo.ArgumentList.Add("format=duration");
			p.StartInfo.ArgumentList.Add("-of");
			p.StartInfo.ArgumentList.Add("default=noprint_wrappers=1:nokey=1");
			p.StartInfo.ArgumentList.Add(videoPath);

			p.StartInfo.UseShellExecute = false;
			p.StartInfo.RedirectStandardOutput = true;
			p.StartInfo.CreateNoWindow = true;

			try {
				p.Start();
				// Reading all output before WaitForExit keeps a full pipe from stalling ffprobe.
				string output = p.StandardOutput.ReadToEnd();
				p.WaitForExit();

				// 解析输出
				var values = output.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
				// Position is the only key, so the code relies on width, height and frame rate
				// coming before the format duration; fewer than four lines, as for a file with no
				// video stream, throws and is rethrown after tracing.
				if(values.Length >= 4) {
					info.Width = int.Parse(values[0]);
					info.Height = int.Parse(values[1]);

					// 解析帧率，格式为 "num/den" 例如 "24/1"
					var frameRateParts = values[2].Split('/');
					// Example: "30000/1001" gives 29.97 and is stored as 30.0; a zero denominator
					// gives infinity or NaN rather than an exception.
					if(frameRateParts.Length == 2) {
						double num = double.Parse(frameRateParts[0], CultureInfo.InvariantCulture);
						double den = double.Parse(frameRateParts[1], CultureInfo.InvariantCulture);
						info.FrameRate = Math.Round(num / den, 1);
					}

					// ffprobe prints a dot decimal, so the invariant culture is used for parsing.
					info.Duration = double.Parse(values[3], CultureInfo.InvariantCulture);
				} else {
					throw new Exception("无法解析视频信息");
				}
			} catch(Exception ex) {
				Trace.TraceError($"获取视频信息失败: {ex.Message}");
				throw;
			} finally {
				p.Close();
				p.Dispose();
			}

			return info;
		}
		/// <summary>
		/// 从视频获取指定时间的一帧作为封面
		/// </summary>
		/// <param name="video"></param>
		/// <param name="durition"></param>
		/// <param name="imageSavePath"></param>
		/// <returns></returns>
		public static bool GetVideoCover(string video, TimeSpan durition, string imageSavePath) {
			// Placing -ss before -i seeks the input before decoding, so one frame is written as
			// JPEG. The result is judged only by whether the file exists; -y replaces any older
			// file at that path.
			Process p = new Process { StartInfo = { FileName = ffmpegtool, ArgumentList = { "-y", "-ss", durition.ToString(@"hh\:mm\:ss\.fff"), "-i", video, "-vframes", "1", "-f", "mjpeg", imageSavePath }, UseShellExecute = false, CreateNoWindow = true } };
			// The seek value uses hh:mm:ss.fff, so 1 h 2 min 3.5 s is written as 01:02:03.500;
			// days are not part of the format, so 25 hours is written as 01:00:00.000.
			p.Start();
			p.WaitForExit();
			return File.Exists(imageSavePath);
		}
		#endregion

	}
}
