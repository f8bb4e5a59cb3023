/*
 * Controls a camera through an out-of-process recorder reached by a RecordShellClient, and shows
 * its frames through a CameraPreviewReader. IPC mode is simply whether that client is connected,
 * so every IPC path depends on SetRecordShellClient having been called with a live client.
 * StartDirect switches preview or initialises the recorder under _cameraTaskLock, then starts the
 * preview reader. Stop requests are chained onto _cameraTask rather than sent inline, and
 * StartDirect waits on that chain first, so opens and closes reach the recorder in call order.
 * Pause accounting fields feed AdjustTimestamp100ns and are reset when encoding stops or restarts.
 */
using Core.Contracts;
using Core.Contracts.JsonContracts;
using Microsoft.Win32;
using Newtonsoft.Json;
using NamePipe.Core.IPC;
using Project.Structure.SModel;
using System.Collections.Concurrent;
using Utilities;
using System.Runtime.InteropServices;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Drawing;
using System.Windows.Media;
using Size = Core.Contracts.JsonContracts.Size;

namespace Service.CameraCapture
{
	/// <summary>
	/// Receives either a short code ("E_ACCESSDENIED", "E_NOFRAME", "E_UNKNOWN", "E_IPC_INIT",
	/// "E_IPC_PREVIEW") or an error message passed through from the recorder.
	/// </summary>
	public delegate void OpenCamErrorHandle(string errorStr);

	/// <summary>
	/// Interface for camera server implementations
	/// </summary>
	public interface ICameraServer : IDisposable
	{
		Action<Bitmap> CameraBitmapCallback { get; set; }
		event OpenCamErrorHandle OpenError;
		bool IsIpcMode { get; }
		ImageSource IpcPreviewBitmap { get; }
		List<CameraConfig> CameraList { get; }

		void Stop(string id);
		void Pause();
		void Resume();
		void RestartEncoding();
		bool StartDirect(string id, bool YUV420POrRGB32, int width, int height, double frameRate, Action<CameraCapbility> realSizeCallback);
		void StopDirect(string id);
		List<Camera> GetCamerasList();
		void StartEncoding(Action<FrameYuvModel> frameCallBack);
		void RegisterPreviewCallback(Action<FrameYuvModel> previewCallBack);
		void PauseRecord();
		void ResumeRecord();
		void StopEncoding();
	}

	public class CameraServer : ICameraServer
	{
		#region 字段
		public event OpenCamErrorHandle OpenError;

		ManualResetEvent _autoEvent = new ManualResetEvent(true);
		ManualResetEvent _StopEvent = new ManualResetEvent(true);

		private string pdtextPath = ".//selfie_segmentation_cpu.pbtxt";
		private int index;
		bool _stop;
		int _segRel;
		bool _self;
		CameraConfig selectCamera;

		nint _filterData;
		bool Encoding;
		bool _isPause;

		public Action<Bitmap> CameraBitmapCallback { get; set; }
		private Action<FrameYuvModel> _recordCallBack;
		private Action<FrameYuvModel> _previewCallBack;

		private ulong _lastElapsed;
		private ulong _baseStartMillisecond;

		private ulong recordStartPts;
		/// <summary>
		/// The lock guards reads and writes of _cameraTask; the task starts completed so the first
		/// StartDirect does not block.
		/// </summary>
		private readonly object _cameraTaskLock = new object();
		private Task _cameraTask = Task.CompletedTask;
		public List<CameraConfig> CameraList { get; set; }
		#endregion

		#region IPC模式相关

		/// <summary>
		/// RecordShellClient引用（由CoreServer注入）
		/// </summary>
		private RecordShellClient _recordShellClient;
		private CameraPreviewReader _previewReader;

		/// <summary>
		/// 是否已连接到RecordShell（IPC模式）
		/// </summary>
		public bool IsRecordShellConnected => _recordShellClient?.IsConnected == true;

		/// <summary>
		/// 是否使用IPC模式（RecordShellClient已连接时启用IPC模式）
		/// </summary>
		public bool IsIpcMode => IsRecordShellConnected;

		/// <summary>
		/// IPC预览Bitmap（从RecordShell接收的预览帧）
		/// </summary>
		public ImageSource IpcPreviewBitmap => _previewReader?.PreviewBitmap;
		/// <summary>
		/// False when no reader exists, as well as before the first frame.
		/// </summary>
		public bool HasReceivedIpcFrame => _previewReader?.HasReceivedFrame == true;

		/// <summary>
		/// 设置RecordShellClient（由CoreServer在连接后注入）
		/// </summary>
		public void SetRecordShellClient(RecordShellClient client) => _recordShellClient = client;

		/// <summary>
		/// IPC模式：初始化相机（通过RecordShell.exe）
		/// </summary>
		public IPCResponse CameraIpcInit(
			string deviceId,
			string dirPath,
			string filename,
			int captureWidth,
			int captureHeight,
			int fps,
			int bitrate,
			bool enableM3u8,
			int segmentTime,
			int previewWidth,
			int previewHeight,
			bool isSupportYUV = true)
		{
			// A disconnected client yields a failed response instead of an exception.
			if (!IsRecordShellConnected)
			{
				return new IPCResponse { Success = false, ErrorMessage = "RecordShellClient not connected" };
			}

			return _recordShellClient.CameraInit(
				deviceId, dirPath, filename,
				captureWidth, captureHeight, fps, bitrate, enableM3u8, segmentTime,
				previewWidth, previewHeight, isSupportYUV);
		}

		/// <summary>
		/// IPC模式：停止录制
		/// </summary>
		public IPCResponse CameraIpcStopRecord()
		{
			if (!IsRecordShellConnected)
			{
				return new IPCResponse { Success = false, ErrorMessage = "RecordShellClient not connected" };
			}

			return new IPCResponse { Success = true };
		}

		/// <summary>
		/// IPC模式：获取相机列表（通过IPC调用RecordShell获取）
		/// </summary>
		public List<Camera> GetCamerasList()
		{
			var list = new List<Camera>();
			var response = _recordShellClient.CameraGetList();
			if (response != null && response.Success && response.Data != null)
			{
				// The response payload is turned into a string and parsed as JSON into
				// CameraConfig entries.
				var dataStr = response.Data.ToString();
				try
				{
					// CameraList is replaced on each call and becomes null if the payload is JSON
					// null.
					CameraList = Newtonsoft.Json.JsonConvert.DeserializeObject<List<CameraConfig>>(dataStr);
					if (CameraList != null)
					{
						foreach (var camera in CameraList)
						{
							Camera cam = new Camera();
							cam.ID = camera.deviceId;
							cam.IsVirtual = camera.isVirtual;
							cam.CameraName = camera.name;
							// A camera with no formats keeps whatever default SupportResolution
							// Camera has.
							if (camera.formats != null && camera.formats.Any())
							{
								// Each format becomes one capability; the int cast truncates the
								// frame rate, so 29.97 becomes 29.
								cam.SupportResolution = camera.formats
									.Select(p => new CameraCapbility
									{
										Resolution = new Size { height = p.Height, width = p.Width },
										frameRate = (int)p.MaxFrameRate
									})
									.ToList();
							}
							cam.hasPermission = camera.hasPermission;
							list.Add(cam);
						}
					}
				}
				catch (Exception ex)
				{
					// Cameras added before a failure stay in the returned list; if the response
					// fails, the list is empty.
					Trace.TraceError($"Failed to parse CameraList from IPC: {ex.Message}");
				}
			}
			Trace.TraceInformation("CameraServer.GetCameraList():Return cameras success");
			return list;
		}

		private bool FrameCome = false;
		private System.Timers.Timer _frameCheckTimer;
		private int _frameCount = 0;
		private DateTime _lastFrameTime = DateTime.MinValue;
		private const int FirstFrameTimeoutMs = 6000;
		private const int NormalFrameTimeoutMs = 6000;
		private const int TimerCheckIntervalMs = 500;
		private bool _isFirstFrameReceived;
		#endregion
		private DateTime updateTime = DateTime.Now;

		public CameraServer()
		{
		}


		//IPC 相关
		public ulong AdjustTimestamp100ns(ulong ts100ns)
		{
			// Subtracts the total paused time, read atomically because it is a long, and clamps at
			// zero. Example: ts 50,000,000 with 20,000,000 paused gives 30,000,000; ts 10,000,000
			// gives 0.
			var paused = (ulong)Interlocked.Read(ref _totalPaused100ns);
			if (ts100ns <= paused) return 0; // avoid negative
			return ts100ns - paused;
		}
		public static ulong Now100ns()
		{
			// Returns the current UTC time in Windows file-time units of 100 ns, the same unit
			// AdjustTimestamp100ns works in.
			return (ulong)DateTime.UtcNow.ToFileTimeUtc();
		}


		#region API
		//IPC
		public void Stop(string id)
		{
			// _stop is true only for the duration of this call; the lasting effect is dropping the
			// preview callback.
			_stop = true;

			_previewCallBack = null;

			_stop = false;
		}
		public void Pause()
		{

		}
		public void Resume()
		{

		}
		public void StopEncoding()
		{
			if (IsIpcMode)
			{
				//IPC 模式：通过RecordShell.exe 操作
			}

			// Clearing pause totals keeps the next session's timestamps from being shifted by this
			// session's pauses.
			_pauseStarted100ns = 0;
			_totalPaused100ns = 0;
			Encoding = false;
			_isPause = false;
			_recordCallBack = null;
		}
		public void RestartEncoding()// restart recording
		{
			if (IsIpcMode)
			{
				//IPC 模式：通过RecordShell.exe 操作
			}

			// Resets pause accounting like StopEncoding, but leaves Encoding and the record
			// callback in place.
			_pauseStarted100ns = 0;
			_totalPaused100ns = 0;
			_isPause = false;
		}
		private long _pauseStarted100ns;
		private long _totalPaused100ns;
		public void StartEncoding(Action<FrameYuvModel> frameCallBack)
		{
			if (IsIpcMode)
			{
				//IPC 模式：通过RecordShell.exe 处理
				//StartEncoding 在IPC 模式下只需要启动预览Reader
				StartIpcPreviewReader();
				Encoding = true;
				_isPause = false;
				return;
			}
		}
		public void StartRecord()
		{
			if (IsIpcMode)
			{
				//IPC 模式：通过RecordShell.exe 处理
			}
		}
		public void PauseRecord()
		{
			if (IsIpcMode)
			{
				//IPC 模式：通过RecordShell.exe 处理
			}
		}
		public void ResumeRecord()
		{
			if (IsIpcMode)
			{
				//IPC 模式：通过RecordShell.exe 处理
			}
		}
		public void Dispose()//dispose all
		{
			// Only the local reader is released; no stop command is sent to the recorder.
			StopIpcPreviewReader();
			GC.SuppressFinalize(this);
		}
		public bool StartDirect(string id, bool YUV420POrRGB32, int width, int height, double frameRate, Action<CameraCapbility> realSizeCallback)
		{
			Trace.TraceInformation($"[CameraServer] StartDirect IPC mode: deviceId={id}, {width}x{height}@{frameRate}");
			lock (_cameraTaskLock)
			{
				// Blocks until every queued CameraStopPreview has finished, so a new open never
				// overtakes an earlier close.
				Task.WaitAny(_cameraTask);
				// Fast path for a recorder that is already initialised; a null id is sent as an
				// empty string.
				var switchResponse = _recordShellClient.CameraSwitchPreview(id ?? "", width, height, (int)frameRate);

				if (switchResponse?.Success == true)
				{
					Trace.TraceInformation("[CameraServer] StartDirect IPC: SwitchPreview succeeded (fast path)");
					StartIpcPreviewReader();

					// Reports the requested size and rate back, not values measured from frames.
					realSizeCallback?.Invoke(new CameraCapbility
					{
						Resolution = new Size { width = width, height = height },
						frameRate = (int)frameRate
					});
					return true;
				}

				// An exact match on this message is the only failure that falls through to full
				// initialisation.
				if (switchResponse?.ErrorMessage == "CameraRecord not initialized")
				{
					Trace.TraceInformation("[CameraServer] StartDirect IPC: CameraRecord not initialized, using Init+StartPreview");

					// Preview-only init writes to "preview-only.mp4" in the current directory,
					// with bitrate width*height*4 (1280x720 gives 3,686,400), no m3u8, segment
					// time 5 and preview size equal to capture size.
					var initResponse = _recordShellClient.CameraInit(
						id ?? "",
						".",
						"preview-only.mp4",
						width,
						height,
						(int)frameRate,
						width * height * 4,
						false,
						5,
						width,
						height,
						YUV420POrRGB32);

					if (initResponse == null || !initResponse.Success)
					{
						Trace.TraceWarning($"[CameraServer] StartDirect IPC CameraInit failed: {initResponse?.ErrorMessage}");
						OnOpenError(initResponse?.ErrorMessage ?? "E_IPC_INIT");
						return false;
					}

					var previewResponse = _recordShellClient.CameraStartPreview();
					if (previewResponse == null || !previewResponse.Success)
					{
						Trace.TraceWarning($"[CameraServer] StartDirect IPC StartPreview failed: {previewResponse?.ErrorMessage}");
						OnOpenError(previewResponse?.ErrorMessage ?? "E_IPC_PREVIEW");
						return false;
					}

					StartIpcPreviewReader();

					realSizeCallback?.Invoke(new CameraCapbility
					{
						Resolution = new Size { width = width, height = height },
						frameRate = (int)frameRate
					});
					return true;
				}

				Trace.TraceWarning($"[CameraServer] StartDirect IPC SwitchPreview failed hardware: {switchResponse?.ErrorMessage}");
				// Every other failure, including a null response, is reported as E_NOFRAME unless
				// the recorder said E_ACCESSDENIED.
				OnOpenError(switchResponse?.ErrorMessage == "E_ACCESSDENIED" ? "E_ACCESSDENIED" : "E_NOFRAME");
				return false;
			}
		}
		private void OnOpenError(string obj)
		{
			OpenError?.Invoke(obj);
		}
		public void StopDirect(string id)//stop preview(preview,record)
		{
			if (IsIpcMode)
			{
				// The reader stops at once, while the stop command is queued behind any pending
				// camera task and the method returns without waiting for it.
				StopIpcPreviewReader();
				lock (_cameraTaskLock)
				{
					_cameraTask = _cameraTask.ContinueWith(_ => _recordShellClient?.CameraStopPreview());
				}
				return;
			}
			// Outside IPC mode, only the _stop flag is reset.
			_stop = false;
		}

		public void ForceStopIpcCamera()
		{
			if (IsIpcMode)
			{
				lock (_cameraTaskLock)
				{
					// Same queued stop as StopDirect, but the preview reader is left running.
					_cameraTask = _cameraTask.ContinueWith(_ => _recordShellClient?.CameraStopPreview());
				}
			}
		}

		public void RegisterPreviewCallback(Action<FrameYuvModel> previewCallBack)//register callback
		{
			_previewCallBack = previewCallBack;
		}

		#region IPC Preview Reader

		public void StartIpcPreviewReader()
		{
			if (!IsIpcMode)
				return;

			// Calling again while a reader runs does nothing, so StartDirect and StartEncoding can
			// both call this.
			if (_previewReader != null && _previewReader.IsRunning)
				return;

			// Disposes a reader that exists but is not running before a new one is created.
			StopIpcPreviewReader();

			// The reader is keyed by the client's InstanceId, so it must be created after the
			// client is set.
			_previewReader = new CameraPreviewReader(_recordShellClient.InstanceId, null);
			_previewReader.PreviewFrameReady += OnIpcPreviewFrameReady;
			_previewReader.RawFrameReady += OnIpcRawFrameReady;
			_previewReader.CameraErrorOccurred += (errorCode) =>
			{
				// Error code -99 maps to E_NOFRAME, and any other code maps to E_UNKNOWN.
				OnOpenError(errorCode == -99 ? "E_NOFRAME" : "E_UNKNOWN");
			};

			if (!_previewReader.Start())
			{
				Trace.TraceWarning("[CameraServer] IPC preview reader failed to start, will retry");
				// Don't stop - retry in background
				System.Threading.ThreadPool.QueueUserWorkItem(_ =>
				{
					// One retry after a second; it reads the field at that moment, so it may act
					// on a reader created later, and it skips the retry once IPC mode is gone.
					System.Threading.Thread.Sleep(1000);
					if (IsIpcMode && _previewReader != null && !_previewReader.IsRunning)
					{
						if (_previewReader.Start())
						{
							Trace.TraceInformation("[CameraServer] IPC preview reader started on retry");
						}
					}
				});
			}
		}

		public void StopIpcPreviewReader()
		{
			if (_previewReader != null)
			{
				// Handlers are detached before disposal so a late frame cannot reach this
				// instance.
				_previewReader.PreviewFrameReady -= OnIpcPreviewFrameReady;
				_previewReader.RawFrameReady -= OnIpcRawFrameReady;
				_previewReader.Dispose();
				_previewReader = null;
			}
		}

		public void UpdateIpcPreview()
		{
			// Does nothing when no reader exists.
			_previewReader?.UpdatePreview();
		}

		private void OnIpcPreviewFrameReady(ImageSource bitmap)
		{
		}

		private void OnIpcRawFrameReady(byte[] rawData, int width, int height, int pitch)
		{
		}
		#endregion
		#endregion
	}
}
