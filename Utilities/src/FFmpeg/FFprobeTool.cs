/*
 * Queries ffprobe.exe from the application's FFmpeg folder for audio facts: a bare duration, or a
 * JSON report of the first audio stream and the container that is mapped into an AudioMediaInfo.
 * Process and parse failures are written to Trace and leave zeros or defaults, which IsValid
 * exposes. ParseJsonOutput fills the object from the stream section first, lets the format section
 * override duration and title, and falls back to stream tags and then the file name for the title.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Text.Json;
using Utilities.FFmpeg;

namespace Utilities.FFmpeg {
	public class AudioMediaInfo {
		public double DurationMs { get; set; }   //MS
		public int SampleRate { get; set; }      //采样率
		public int Channels { get; set; }        //通道
		public string Title { get; set; }        //标题
		public long BitRate { get; set; }//码率
		public long NbReadPackets { get; set; }//流大小
		/// <summary>
		/// A result counts as valid only when packets were counted and both duration and sample
		/// rate are positive, so a default object from a failed probe is invalid.
		/// </summary>
		public bool IsValid {
			get { return NbReadPackets > 0 && DurationMs > 0 && SampleRate > 0; }

		}

	}

	public class FFprobeTool {
		/// <summary>
		/// 获取音频时长
		/// </summary>
		/// <param name="audioPath"></param>
		/// <returns></returns>
		public static double GetAudioDuration(string audioPath) {
			// Stays 0 when ffprobe prints nothing or any step throws; both cases are only traced.
			double _durationMs = 0;
			var ffprobeTool = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "FFmpeg", "ffprobe.exe");
			if(!File.Exists(ffprobeTool)) {
				throw new FileNotFoundException("ffprobe.exe not found");
			}

			Process p = new Process();
			p.StartInfo.FileName = ffprobeTool;

			// 只输出当前音频的时长，以 >>> Double <<< 返回，例如返回 137.7 为2分17.7秒， 单位秒
			p.StartInfo.ArgumentList.Add("-v");
			p.StartInfo.ArgumentList.Add("error");
			p.StartInfo.ArgumentList.Add("-select_streams");
			p.StartInfo.ArgumentList.Add("a");
			p.StartInfo.ArgumentList.Add("-show_entries");
			p.StartInfo.ArgumentList.Add("format=duration");
			p.StartInfo.ArgumentList.Add("-of");
			p.StartInfo.ArgumentList.Add("default=noprint_wrappers=1:nokey=1");
			p.StartInfo.ArgumentList.Add(audioPath);

			p.StartInfo.UseShellExecute = false;
			p.StartInfo.RedirectStandardOutput = true;
			p.StartInfo.CreateNoWindow = true;

			try {
				p.Start();
				string output = p.StandardOutput.ReadToEnd();
				p.WaitForExit();

				var values = output.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
				// Only the first line is used; invariant parsing keeps "137.7" meaning 137.7 under
				// cultures with a comma decimal, giving 137700.0.
				if(values.Length >= 1) {
					// ffprobe 输出单位为秒，转换为毫秒
					_durationMs = Math.Round(double.Parse(values[0], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture) * 1000, 1);
				} else {
					Trace.TraceError("无法解析音频信息");
				}


			} catch(Exception ex) {
				Trace.TraceError($"获取音频信息失败: {ex.Message}");
			} finally {
				p.Close();
				p.Dispose();
			}

			return _durationMs;
		}
		/// <summary>
		/// 获取音频信息
		/// </summary>
		/// <param name="audioPath"></param>
		/// <returns></returns>
		public static AudioMediaInfo GetAudioInfo(string audioPath) {
			var info = new AudioMediaInfo();
			var ffprobeTool = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "FFmpeg", "ffprobe.exe");
			if(!File.Exists(ffprobeTool))
				throw new FileNotFoundException("ffprobe.exe not found");

			using Process p = new Process();
			p.StartInfo.FileName = ffprobeTool;
			p.StartInfo.ArgumentList.Add("-v");
			p.StartInfo.ArgumentList.Add("error");
			// Makes ffprobe read the whole stream so nb_read_packets is present; IsValid depends
			// on it.
			p.StartInfo.ArgumentList.Add("-count_packets");
			p.StartInfo.ArgumentList.Add("-select_streams");
			p.StartInfo.ArgumentList.Add("a:0");
			p.StartInfo.ArgumentList.Add("-show_entries");
			// Requests stream fields and tags plus format duration and tags in one JSON object.
			p.StartInfo.ArgumentList.Add("stream=sample_rate,channels,duration,bit_rate,nb_read_packets,tags:format=duration,tags");
			p.StartInfo.ArgumentList.Add("-of");
			p.StartInfo.ArgumentList.Add("json");
			p.StartInfo.ArgumentList.Add(audioPath);
			// 音频封面一般为第一视频流，不需要那么大编码量，所以只选择 a:0 音频流 
			p.StartInfo.UseShellExecute = false;
			p.StartInfo.RedirectStandardOutput = true;
			p.StartInfo.CreateNoWindow = true;
			p.StartInfo.StandardOutputEncoding = Encoding.UTF8;   //JSON字符串设置，包含中文正常解析
			try {
				p.Start();
				string output = p.StandardOutput.ReadToEnd();
				p.WaitForExit();

				if(!string.IsNullOrWhiteSpace(output)) {
					ParseJsonOutput(output, info);
				} else {
					Trace.TraceError("ffprobe 返回结果为空");

				}

			} catch(Exception ex) {
				Trace.TraceError("获取音频信息失败: " + ex.Message);
			} finally {
				p.Close();
				p.Dispose();
			}
			// Also runs after a failed probe, so a missing or blank tag title falls back to the
			// file name, e.g. C:\a\song.mp3 gives song.
			if(string.IsNullOrWhiteSpace(info.Title)) {
				info.Title = Path.GetFileNameWithoutExtension(audioPath);
			}
			return info;
		}
		/// <summary>
		/// ffprobe输出信息 解析为AudioMediaInfo
		/// </summary>
		/// <param name="jsonStr"></param>
		/// <param name="info"></param>
		private static void ParseJsonOutput(string jsonStr, AudioMediaInfo info) {
			// Only JsonException is caught here; an InvalidOperationException from GetString or
			// GetInt32 on a value of another JSON kind rises to GetAudioInfo's catch, keeping the
			// fields set before it.
			try {
				using var doc = JsonDocument.Parse(jsonStr);
				var root = doc.RootElement;
				JsonElement? streamElement = null;

				// 解析流信息 (Stream Info)
				if(root.TryGetProperty("streams", out var streams) && streams.GetArrayLength() > 0) {
					var stream = streams[0];
					streamElement = stream;
					// These numbers are read as JSON strings with GetString and TryParse, while
					// channels is read as a JSON number; a value that does not parse leaves its
					// property at the default.
					if(stream.TryGetProperty("nb_read_packets", out var nb_read_packets) && long.TryParse(nb_read_packets.GetString(), out long nb)) {
						info.NbReadPackets = nb;

					}
					if(stream.TryGetProperty("sample_rate", out var sampleRateProp) && int.TryParse(sampleRateProp.GetString(), out int sampleRate)) {
						info.SampleRate = sampleRate;
					}

					if(stream.TryGetProperty("channels", out var channelsProp)) {
						info.Channels = channelsProp.GetInt32();
					}
					if(stream.TryGetProperty("bit_rate", out var BitRate) && long.TryParse(BitRate.GetString(), out long bitrate)) {
						info.BitRate = bitrate;
					}

					if(stream.TryGetProperty("duration", out var durationProp) && double.TryParse(durationProp.GetString(), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out double duration)) {
						info.DurationMs = Math.Round(duration * 1000, 1);
					}

				}

				// 解析文件格式信息 (Format Info)
				if(root.TryGetProperty("format", out var formatElement)) {
					// 格式中有时长时，以格式中的时长为准
					if(formatElement.TryGetProperty("duration", out var durationProp) && double.TryParse(durationProp.GetString(), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out double duration)) {
						info.DurationMs = Math.Round(duration * 1000, 1);
					}
					// Assigned even when null, which the stream-tag fallback below then covers.
					info.Title = TryGetTitleIgnoreCase(formatElement);
				}

				// 格式中没有标题时，从流元数据中获取
				if(string.IsNullOrWhiteSpace(info.Title) && streamElement.HasValue) {
					info.Title = TryGetTitleIgnoreCase(streamElement.Value);
				}
			} catch(JsonException ex) {
				Trace.TraceError($"ffprobe JSON 解析失败: {ex.Message}");
			}
		}

		/// <summary>
		/// Tag names are compared ignoring case, so "title" and "TITLE" both match; the first match
		/// wins, and null means there is no tags object or no title.
		/// </summary>
		private static string TryGetTitleIgnoreCase(JsonElement parentElement) {
			if(parentElement.TryGetProperty("tags", out var tagsElement)) {
				foreach(var property in tagsElement.EnumerateObject()) {
					if(string.Equals(property.Name, "title", StringComparison.OrdinalIgnoreCase)) {
						return property.Value.GetString();
					}
				}
			}
			return null;
		}

	}
}
