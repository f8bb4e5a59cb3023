/*
 * Receives audio frames that another process writes into shared memory. The process uses a named
 * shared-memory block, a named mutex and a named ready event, each name ending with the instance
 * id. Start opens these objects and starts a background thread. Each time the event fires, that
 * thread locks the mutex, reads a fixed header and then the payload, and raises AudioFrameReady on
 * that same thread. Dispose calls Stop before releasing the handles the thread still uses.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.IO.MemoryMappedFiles;

namespace Service.Android
{
	/// <summary>
	/// Pack = 1 keeps the header at 20 bytes (8 + 4 + 4 + 4) with no padding, so the payload always
	/// starts at offset 20 of the view.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	internal struct AudioSharedMemHeader
	{
		public long pts;
		public int length;
		public int flags;
		public int reserved;
	}

	// ================= Android Audio Reader =================
	public class AndroidAudioReader : IDisposable
	{
		public event Action<long, byte[], int, int> AudioFrameReady;
		private MemoryMappedFile _audioMmf;
		private MemoryMappedViewAccessor _audioAccessor;
		private EventWaitHandle _audioReadyEvent;
		private Mutex _audioMutex;
		private byte[] _audioBuffer;
		private Thread _readThread;
		private volatile bool _running;
		private bool _disposed;
		private readonly string _instanceId;

		public AndroidAudioReader(string instanceId)
		{
			_instanceId = instanceId;
		}

		public bool Start()
		{
			try
			{
				string audioSharedName = "RecordShell_AndroidAudio_" + _instanceId;
				string audioMutexName = "RecordShell_AndroidAudioMutex_" + _instanceId;
				string audioEventName = "RecordShell_AndroidAudioReady_" + _instanceId;

				// The mutex is opened or created, but the mapping and the event must already
				// exist; otherwise OpenExisting throws and Start returns false, leaving Dispose to
				// release whatever was opened.
				_audioMutex = new Mutex(false, audioMutexName);
				_audioMmf = MemoryMappedFile.OpenExisting(audioSharedName, MemoryMappedFileRights.ReadWrite);
				_audioAccessor = _audioMmf.CreateViewAccessor();
				_audioReadyEvent = EventWaitHandle.OpenExisting(audioEventName);
				_running = true;
				_readThread = new Thread(ReadLoop) { IsBackground = true, Name = "AndroidAudioReader" };
				_readThread.Start();
				return true;
			}
			catch (Exception ex)
			{
				System.Diagnostics.Trace.TraceError($"[AndroidAudioReader] Start failed: {ex.Message}");
				return false;
			}
		}

		public void Stop()
		{
			_running = false;
			try { _audioReadyEvent?.Set(); } catch { } // 防止thread挂死等事件
			if (_readThread != null && _readThread.IsAlive)
			{
				_readThread.Join(1000);
			}
		}

		private unsafe void ReadLoop()
		{
			try
			{
				while (_running)
				{
					// The 200 ms timeout lets the loop re-check _running; if the mutex is not
					// taken within 10 ms, this signal is skipped and no frame is read.
					if (_audioReadyEvent.WaitOne(200) && _running)
					{
						if (_audioMutex.WaitOne(10))
						{
							try
							{
								AudioSharedMemHeader header;
								_audioAccessor.Read(0, out header);
								long pts = header.pts;
								int length = header.length;
								int flags = header.flags;

								long maxLength = _audioAccessor.Capacity - sizeof(AudioSharedMemHeader);

								// The length must fit after the header: with a 4096-byte view at
								// most 4076 bytes are read, and zero or negative lengths are
								// dropped.
								if (length > 0 && length <= maxLength)
								{
									// The buffer only grows and is reused, so handlers get an
									// array that may be longer than the frame and is overwritten
									// by the next one; they run while the mutex is held.
									if (_audioBuffer == null || _audioBuffer.Length < length)
									{
										_audioBuffer = new byte[length];
									}
									_audioAccessor.ReadArray(sizeof(AudioSharedMemHeader), _audioBuffer, 0, length);
									AudioFrameReady?.Invoke(pts, _audioBuffer, length, flags);
								}
							}
							catch (Exception ex)
							{
								System.Diagnostics.Trace.TraceError($"AudioFrameReady failed: {ex.Message}");
							}
							finally
							{
								_audioMutex.ReleaseMutex();
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				System.Diagnostics.Trace.TraceError("Audio ReadLoop error: " + ex.Message);
			}
		}

		public void Dispose()
		{
			if (_disposed) return;
			_disposed = true;
			Stop();
			_audioAccessor?.Dispose();
			_audioMmf?.Dispose();
			_audioMutex?.Dispose();
			_audioReadyEvent?.Dispose();
		}
	}
}
