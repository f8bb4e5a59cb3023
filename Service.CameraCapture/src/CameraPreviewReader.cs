using NamePipe.Core.IPC;
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace Service.CameraCapture
{
	/// <summary>
	/// Takes the camera preview frames the recording helper hands over through its native side, in
	/// the way the iPhone and Android preview readers do. The preview is opened as RGB32, so frames
	/// are packed BGRA. Only the newest frame is kept; UpdatePreview (UI thread) writes it into a
	/// WriteableBitmap. No frame for 6 s raises CameraErrorOccurred(-99) once until frames return.
	/// </summary>
	public class CameraPreviewReader : IDisposable
	{
		private const int NoFrameTimeoutMs = 6000;

		[DllImport("RecordShellNative.dll", CallingConvention = CallingConvention.Cdecl)]
		private static extern void RecordShell_SetCameraCallback(RecordShellNative.AppleFrameCallback callback);

		private class Frame
		{
			public byte[] Data;
			public int Width, Height, Pitch;
		}

		private readonly string _instanceId;
		private RecordShellNative.AppleFrameCallback _callbackDelegate;
		private Timer _watchdog;
		private Frame _readyFrame, _freeFrame;
		private WriteableBitmap _bitmap;
		private int _lastFrameTick;
		private bool _noFrameReported, _disposed;

		public event Action<byte[], int, int, int> RawFrameReady;
		public event Action<ImageSource> PreviewFrameReady;
		public event Action<int> CameraErrorOccurred;

		public ImageSource PreviewBitmap => _bitmap;
		public bool IsRunning { get; private set; }
		public bool HasReceivedFrame { get; private set; }

		/// <param name="uiDispatcher">Unused: UpdatePreview is called on the UI thread.</param>
		public CameraPreviewReader(string instanceId, Dispatcher uiDispatcher = null)
		{
			_instanceId = instanceId;
		}

		public bool Start()
		{
			try
			{
				// Held in a field: native code keeps only the function pointer.
				_callbackDelegate = OnFrameReceived;
				RecordShell_SetCameraCallback(_callbackDelegate);
			}
			catch (Exception ex)
			{
				Trace.TraceError($"[CameraPreviewReader] {_instanceId} start failed: {ex.Message}");
				return false;
			}
			_lastFrameTick = Environment.TickCount;
			_watchdog = new Timer(_ => CheckFrames(), null, 500, 500);
			IsRunning = true;
			return true;
		}

		private void CheckFrames()
		{
			if (IsRunning && !_noFrameReported && Environment.TickCount - _lastFrameTick > NoFrameTimeoutMs)
			{
				_noFrameReported = true;
				CameraErrorOccurred?.Invoke(-99);
			}
		}

		private void OnFrameReceived(int width, int height, IntPtr yData, int yPitch, IntPtr uData, int uPitch, IntPtr vData, int vPitch, ulong timestamp)
		{
			if (!IsRunning || _disposed || width <= 0 || height <= 0 || yPitch < width * 4)
			{
				return;
			}
			var frame = Interlocked.Exchange(ref _freeFrame, null) ?? new Frame();
			int size = yPitch * height;
			if (frame.Data == null || frame.Data.Length < size)
			{
				frame.Data = new byte[size];
			}
			Marshal.Copy(yData, frame.Data, 0, size);
			frame.Width = width;
			frame.Height = height;
			frame.Pitch = yPitch;
			_lastFrameTick = Environment.TickCount;
			_noFrameReported = false;
			HasReceivedFrame = true;
			// A frame the UI has not shown yet is dropped for the newer one.
			var old = Interlocked.Exchange(ref _readyFrame, frame);
			if (old != null)
			{
				_freeFrame = old;
			}
			RawFrameReady?.Invoke(frame.Data, width, height, yPitch);
		}

		public void UpdatePreview()
		{
			if (!IsRunning || _disposed)
			{
				return;
			}
			var frame = Interlocked.Exchange(ref _readyFrame, null);
			if (frame == null)
			{
				return;
			}
			if (_bitmap == null || _bitmap.PixelWidth != frame.Width || _bitmap.PixelHeight != frame.Height)
			{
				_bitmap = new WriteableBitmap(frame.Width, frame.Height, 96, 96, PixelFormats.Bgra32, null);
				PreviewFrameReady?.Invoke(_bitmap);
			}
			_bitmap.WritePixels(new Int32Rect(0, 0, frame.Width, frame.Height), frame.Data, frame.Pitch, 0);
			Interlocked.CompareExchange(ref _freeFrame, frame, null);
		}

		public void Dispose()
		{
			if (_disposed)
			{
				return;
			}
			_disposed = true;
			_watchdog?.Dispose();
			if (IsRunning)
			{
				IsRunning = false;
				RecordShell_SetCameraCallback(null);
			}
			_readyFrame = _freeFrame = null;
		}
	}
}
