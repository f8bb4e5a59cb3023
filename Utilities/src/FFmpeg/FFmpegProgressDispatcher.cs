/*
 * Moves progress parsing and callbacks off the thread that delivers ffmpeg output. Push writes
 * lines into an unbounded channel from any thread, and one background thread drains it, passing
 * each line to the extractor and calling the progress action only when the extractor returns true.
 * Dispose cancels the loop, completes the channel and joins the thread.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Channels;

namespace Utilities.FFmpeg {
	public sealed class FFmpegProgressDispatcher :IDisposable {
		private readonly Channel<string> _channel;
		private readonly CancellationTokenSource _cts;
		private readonly Thread _consumerThread;
		private readonly Action<double> _progressAction;
		private readonly ExtractFFmpegTime _timeExtractor;

		public FFmpegProgressDispatcher(Action<double> progressAction, ExtractFFmpegTime timeExtractor) {
			_progressAction = progressAction;
			_timeExtractor = timeExtractor;

			_cts = new CancellationTokenSource();
			_channel = Channel.CreateUnbounded<string>(new UnboundedChannelOptions {
				SingleReader = true,
				SingleWriter = false
			});

			_consumerThread = new Thread(ConsumeLoop) {
				IsBackground = true,
				Name = "FFmpegProgressConsumer"
			};
			_consumerThread.Start();
		}

		public void Push(string value) {
			// Never blocks on an unbounded channel; once Dispose has completed the writer, the
			// write fails and the line is dropped.
			_channel.Writer.TryWrite(value);
		}

		private void ConsumeLoop() {
			var reader = _channel.Reader;

			try {
				while(!_cts.IsCancellationRequested) {
					// 等待有数据（同步等待）
					if(!reader.WaitToReadAsync(_cts.Token).AsTask().GetAwaiter().GetResult()) {
						break;
					}

					while(reader.TryRead(out string frame)) {
						if(_timeExtractor(frame, out double seconds)) {
							_progressAction(seconds);
						}
					}
				}
			} catch(OperationCanceledException) {
				// 正常退出
			}
		}

		public void Dispose() {
			_cts.Cancel();
			_channel.Writer.Complete();
			_consumerThread.Join();
			_cts.Dispose();
		}
	}
}
