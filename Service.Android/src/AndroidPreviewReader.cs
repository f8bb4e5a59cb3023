/*
 * Turns frames pushed by a native callback into a WPF preview and a raw-frame event.
 * OnFrameReceived copies each frame into a pooled buffer and publishes it through the single
 * _readyBuffer slot, replacing any frame not yet shown. UpdatePreview takes that slot, draws it
 * onto a D3DImageSource that is resized when the frame size changes, and returns the buffer to the
 * pool. Start must run before frames arrive, and Stop detaches the callback.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Collections.Concurrent;
using System.Windows.Interop;
using System.Windows.Threading;
using Renderer.Core;
using static NamePipe.Core.IPC.RecordShellNative;

namespace Service.Android
{
	public class AndroidPreviewReader : IDisposable
	{
		public event Action<byte[], int, int, int> RawFrameReady;
		public event Action<System.Windows.Media.ImageSource> PreviewFrameReady;
		public event System.Action<int> CameraErrorOccurred;

		private bool _disposed;

		public System.Windows.Media.ImageSource PreviewBitmap => _d3dImageSource;
		public bool IsRunning { get; private set; }

		private D3DImageSource _d3dImageSource;
		private readonly System.Windows.Threading.Dispatcher _uiDispatcher;
		private readonly string _instanceId;
		private int _frameWidth;
		private int _frameHeight;
		private ManualResetEvent _firstFrameEvent = new ManualResetEvent(false);

		// 回调方法：当 Native 层收到数据时触发
		private AppleFrameCallback _callbackDelegate;

		private ConcurrentQueue<FrameBuffer> _freeBuffers = new ConcurrentQueue<FrameBuffer>();
		private FrameBuffer _readyBuffer = null;

		private class FrameBuffer
		{
			public byte[] Data;
			public int Width;
			public int Height;
			public int YPitch;
			public int UPitch;
			public int VPitch;
			public bool IsYuv;
		}
		public AndroidPreviewReader(string instanceId, System.Windows.Threading.Dispatcher uiDispatcher = null)
		{
			_instanceId = instanceId;
			_uiDispatcher = uiDispatcher ?? System.Windows.Application.Current?.Dispatcher;
		}


		public bool Start()
		{
			try
			{
				_firstFrameEvent.Reset();
				// Keeping the delegate in a field stops the garbage collector from reclaiming it
				// while native code still holds the callback.
				_callbackDelegate = OnFrameReceived;

				RecordShell_SetAndroidCallback(_callbackDelegate);
				IsRunning = true;
				return true;
			}
			catch (Exception ex)
			{
				System.Diagnostics.Trace.TraceError($"[AndroidPreviewReader] Start failed: {ex.Message}");
				return false;
			}
		}

		public void Stop()
		{
			IsRunning = false;
			RecordShell_SetAndroidCallback(null);
		}

		public bool WaitForFirstFrame(int timeoutMs)
		{
			return _firstFrameEvent.WaitOne(timeoutMs);
		}

		private void OnFrameReceived(
			int width, int height,
			IntPtr yData, int yPitch,
			IntPtr uData, int uPitch,
			IntPtr vData, int vPitch,
			ulong timestamp)
		{
			// The first-frame signal is raised before the running check, so WaitForFirstFrame can
			// succeed even for a frame that is then ignored; after Dispose the event throws and
			// the frame is dropped.
			try { _firstFrameEvent.Set(); } catch (ObjectDisposedException) { return; }

			if (!IsRunning || _disposed) return;

			if (width <= 0 || height <= 0 || yPitch <= 0) return;

			bool isYuv = Core.MD.Render.RenderEntry.Instance.IsDecodeWidthYUV;
			int frameSize = 0;

			// Planes are treated as separate only when the global YUV setting is on and both
			// chroma pointers are set; for example, 1920x1080 with pitches 1920/960/960 gives
			// 2073600 + 518400 + 518400 bytes, and odd heights round the chroma rows up.
			if (isYuv && uData != IntPtr.Zero && vData != IntPtr.Zero)
			{
				// Android MediaCodec I420 输出使用带真实 rowStride 的 Y/U/V plane。
				int ySize = yPitch * height;
				int uSize = uPitch * ((height + 1) / 2);
				int vSize = vPitch * ((height + 1) / 2);
				frameSize = ySize + uSize + vSize;
			}
			else
			{
				frameSize = yPitch * height;
			}

			FrameBuffer buffer;
			if (!_freeBuffers.TryDequeue(out buffer))
			{
				buffer = new FrameBuffer();
			}

			if (buffer.Data == null || buffer.Data.Length < frameSize)
			{
				buffer.Data = new byte[frameSize];
			}

			buffer.Width = width;
			buffer.Height = height;
			buffer.YPitch = yPitch;
			buffer.UPitch = uPitch;
			buffer.VPitch = vPitch;

			buffer.IsYuv = isYuv && uData != IntPtr.Zero && vData != IntPtr.Zero;
			if (buffer.IsYuv)
			{
				int ySize = yPitch * height;
				int uvHeight = (height + 1) / 2;
				int vSize = vPitch * uvHeight;
				int uSize = uPitch * uvHeight;

				// The copy order is Y, then V, then U, which is the order UpdatePreview uses when
				// it computes its plane offsets.
				Marshal.Copy(yData, buffer.Data, 0, ySize);
				Marshal.Copy(vData, buffer.Data, ySize, vSize);
				Marshal.Copy(uData, buffer.Data, ySize + vSize, uSize);
			}
			else
			{
				Marshal.Copy(yData, buffer.Data, 0, frameSize);
			}

			// The atomic swap leaves at most one frame waiting; an older frame that was never
			// drawn goes back to the pool, so a slow UI skips frames and never queues them.
			FrameBuffer oldUnusedBuffer = Interlocked.Exchange(ref _readyBuffer, buffer);
			if (oldUnusedBuffer != null)
			{
				_freeBuffers.Enqueue(oldUnusedBuffer); // 回收未被渲染的旧帧
			}

			// 给录制组件的回调
			RawFrameReady?.Invoke(buffer.Data, width, height, yPitch);
		}

		public void UpdatePreview()
		{
			if (!IsRunning || _disposed) return;

			FrameBuffer buffer = Interlocked.Exchange(ref _readyBuffer, null);
			if (buffer == null) return;

			// The surface is rebuilt only when the width or height changes. Only the first
			// creation raises PreviewFrameReady; later resizes reuse the same instance the UI
			// already holds.
			if (_d3dImageSource == null || _d3dImageSource.PixelWidth != buffer.Width || _d3dImageSource.PixelHeight != buffer.Height)
			{
				FrameFormat format = buffer.IsYuv ? FrameFormat.I420P : FrameFormat.BGRX;

				if (_d3dImageSource == null)
				{
					// ★★★ 创建 D3DImage 实例
					_d3dImageSource = new D3DImageSource();
					_d3dImageSource.SetupSurface(buffer.Width, buffer.Height, format);

					// ★★★ 关键：第一次创建时，必须把图片源传给界面层
					PreviewFrameReady?.Invoke(_d3dImageSource);
				}
				else
				{
					_d3dImageSource.SetupSurface(buffer.Width, buffer.Height, format);
				}
			}

			if (_d3dImageSource != null)
			{
				// Pinning keeps the array from moving while Render reads it through a raw pointer;
				// the handle is freed even if Render throws.
				GCHandle handle = GCHandle.Alloc(buffer.Data, GCHandleType.Pinned);
				try
				{
					IntPtr ptr = handle.AddrOfPinnedObject();
					if (buffer.IsYuv)
					{
						int ySize = buffer.YPitch * buffer.Height;
						int vSize = buffer.VPitch * ((buffer.Height + 1) / 2);
						// With the Y, V, U layout, uvPtr addresses the V plane and vPtr the U
						// plane, so Render receives the planes in Y, U, V order with matching
						// pitches.
						IntPtr uvPtr = ptr + ySize;
						IntPtr vPtr = uvPtr + vSize;
						_d3dImageSource.Render(ptr, buffer.YPitch, vPtr, buffer.UPitch, uvPtr, buffer.VPitch);
					}
					else
					{
						_d3dImageSource.Render(ptr, buffer.YPitch);
					}
				}
				finally
				{
					handle.Free();
				}
			}

			_freeBuffers.Enqueue(buffer);
		}

		public void Dispose()
		{
			if (_disposed) return;
			_disposed = true;

			// Stop runs first so the native side stops calling in before the event and surface are
			// disposed.
			Stop();
			_firstFrameEvent.Dispose();
			_d3dImageSource?.Dispose();
			_d3dImageSource = null;

			_freeBuffers.Clear();
			_readyBuffer = null;
		}
	}
}
