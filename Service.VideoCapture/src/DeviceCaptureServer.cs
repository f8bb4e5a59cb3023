/*
 * Turns the frame stream from AndroidScrcpyConnection into a steady 30 fps feed. The connection
 * callback copies each incoming frame, either one BGRX buffer or separate Y, U and V planes, into
 * unmanaged memory held by the single currentFrame, under readWriteLock. DeviceCaptureProc wakes
 * every 33.3 ms, stamps currentFrame with a pause-adjusted time and passes it to the callback
 * under the same lock, so the last frame is repeated when no new one has arrived. Pause and Resume
 * add up the paused time that AdjustTimestamp100ns subtracts.
 */
using Core.Contracts.JsonContracts;
using Core.MD.Render.Model;
using Core.MirroringConnection.Connection;
using Project.Structure.SModel;
using System.Diagnostics;
using System.Runtime.InteropServices;
using Utilities;
using Utilities.ThreadInvoke;

namespace Service.VideoCapture
{
    public class DeviceCaptureServer : IDeviceCaptureService
    {
        #region Fields
        Action<FrameYuvModel> CallBack;
        bool IsStart = false;
        /// <summary>
        /// Set by the first frame after StartDeviceCapture; DeviceCaptureProc sends nothing until
        /// then.
        /// </summary>
        bool _frameCome = false;
        /// <summary>
        /// FILETIME values in 100 ns units: when the current pause began (0 when not paused) and
        /// the total paused time so far.
        /// </summary>
        private long _pauseStarted100ns = 0;
        private long _totalPaused100ns = 0;
        #endregion
        public bool IsPause { get; protected set; }
        public bool IsStop { get; protected set; }
        public event CaptureBase.CaptureItemStateChangedHandle CaptureItemStateChangedEvent;

        // 目标帧率
        private const int TargetFps = 30;
        private const double FrameIntervalMs = 1000.0 / TargetFps; // ≈33.3333 ms

        /// <summary>
        /// Static, so every instance shares it; it guards currentFrame between the connection
        /// thread and DeviceCaptureProc.
        /// </summary>
        private static object readWriteLock = new();

        /// <summary>
        /// Guards the IsStop check and _procRunning, so a start and the loop's exit cannot both
        /// decide about the thread at once.
        /// </summary>
        private readonly object _procLock = new();
        private bool _procRunning = false;

        private FrameYuvModel currentFrame = new();

        public DeviceCaptureServer()
        {
            // The callback is assigned, not added, so only the instance constructed last receives
            // frames.
            AndroidScrcpyConnection.Instance.CallBackFrame = new Action<VideoFreamArgs>((freamArgs) =>
            {
                if (IsStart && !_frameCome)
                {
                    _frameCome = true;
                }
                lock (readWriteLock)
                {
                if (freamArgs.ColorFormat == ColorFormat.BGRX)
                {
                    // 更新 RGB32 Buffer
                    var rgblength = freamArgs.Width * freamArgs.Height * 4;
                    lock (readWriteLock)
                    {
                        // Width*Height*4 bytes are copied as one block, so 1080x2400 gives
                        // 10,368,000 bytes. The buffer is reallocated when the size changes, when
                        // the previous frame was YUV, or when none exists yet.
                        if (currentFrame.Width != freamArgs.Width || currentFrame.Height != freamArgs.Height || !currentFrame.IsRGBColor || currentFrame.Buffer == IntPtr.Zero)
                        {
                            if (currentFrame.Buffer != IntPtr.Zero)
                                Marshal.FreeHGlobal(currentFrame.Buffer);
                            currentFrame.Buffer = Marshal.AllocHGlobal(rgblength);
                        }
                        Renderer.Core.Interop.Memcpy(currentFrame.Buffer, freamArgs.Buffer, rgblength);
                    } 
                }
                else
                {
                    // 更新 YUV Plane
                    var ylength = freamArgs.Ypitch * freamArgs.Height;
                    // U and V have half as many rows as Y, so a pitch of 544 and a height of 2400
                    // give 652,800 bytes each.
                    var ulength = freamArgs.Upitch * freamArgs.Height / 2;
                    var vlength = freamArgs.Vpitch * freamArgs.Height / 2;
                    lock (readWriteLock)
                    {
                        // Planes are reallocated only when the width or height changes; otherwise
                        // the existing planes are overwritten.
                        if (currentFrame.Width != freamArgs.Width || currentFrame.Height != freamArgs.Height)
                        {
                            if (currentFrame.Yplane != IntPtr.Zero)
                                Marshal.FreeHGlobal(currentFrame.Yplane);
                            if (currentFrame.Uplane != IntPtr.Zero)
                                Marshal.FreeHGlobal(currentFrame.Uplane);
                            if (currentFrame.Vplane != IntPtr.Zero)
                                Marshal.FreeHGlobal(currentFrame.Vplane);
                            currentFrame.Yplane = Marshal.AllocHGlobal(ylength);
                            currentFrame.Uplane = Marshal.AllocHGlobal(ulength);
                            currentFrame.Vplane = Marshal.AllocHGlobal(vlength);
                        }
                        Renderer.Core.Interop.Memcpy(currentFrame.Yplane, freamArgs.Yplane, ylength);
                        Renderer.Core.Interop.Memcpy(currentFrame.Uplane, freamArgs.Uplane, ulength);
                        Renderer.Core.Interop.Memcpy(currentFrame.Vplane, freamArgs.Vplane, vlength);
                    }
                }
                // These fields are written under the same lock as the buffers, so the reader sees
                // sizes that match them.
                currentFrame.Stride = freamArgs.Stride;
                currentFrame.Length = freamArgs.Length;
                currentFrame.Width = freamArgs.Width;
                currentFrame.Height = freamArgs.Height;
                currentFrame.SampleTime = (ulong)freamArgs.SampleTime;
                currentFrame.Progress = freamArgs.Progress;
                currentFrame.Ypitch = freamArgs.Ypitch;
                currentFrame.Upitch = freamArgs.Upitch;
                currentFrame.Vpitch = freamArgs.Vpitch;
                currentFrame.IsRGBColor = freamArgs.ColorFormat == ColorFormat.BGRX;
                }
            });
        }

        public ulong AdjustTimestamp100ns(ulong ts100ns)
        {
            // A timestamp of 50,000,000 with 20,000,000 paused gives 30,000,000; a value that is
            // not past the paused total is clamped to 0 instead of wrapping.
            var paused = (ulong)Interlocked.Read(ref _totalPaused100ns);
            if (ts100ns <= paused)
                return 0;
            return ts100ns - paused;
        }
        public static ulong Now100ns()
        {
            // FILETIME ticks since 1601 UTC, so the adjusted timestamps follow wall-clock time
            // rather than counting from the start of capture.
            return (ulong)DateTime.UtcNow.ToFileTimeUtc();
        }

        public double GetDuration()
        {
            return 3000.0;
        }
        public void Pause()
        {
            // A second Pause before Resume overwrites the start, so only the time since the latest
            // Pause is counted.
            Interlocked.Exchange(ref _pauseStarted100ns, (long)Now100ns());
            IsPause = true;
        }

        public void Restart()
        {
            _pauseStarted100ns = 0;
            _totalPaused100ns = 0;
            IsPause = false;
        }

        public void Resume()
        {
            long started = Interlocked.Read(ref _pauseStarted100ns);
            var now = (long)Now100ns();
            // A Resume without a pending Pause adds nothing; a 2 s pause adds 20,000,000.
            if (started != 0 && now > started)
            {
                Interlocked.Add(ref _totalPaused100ns, now - started);
            }
            Interlocked.Exchange(ref _pauseStarted100ns, 0);
            IsPause = false;
        }

        public int StartDeviceCapture(bool enable_m3u8, int segment_time, Action<FrameYuvModel> frameCallBack, Action<long> updateM3u8TsCallback)
        {
            IsStart = true;
            _pauseStarted100ns = 0;
            _totalPaused100ns = 0;
            CallBack = frameCallBack;
            // If the loop has not yet passed its stop check, clearing IsStop here keeps that loop
            // running instead of starting a second thread.
            lock (_procLock)
            {
                IsStop = false;
                if (!_procRunning)
                {
                    _procRunning = true;
                    FunctionInvoke.InvokeByThread(DeviceCaptureProc, "DeviceCaptureProc");
                }
            }

            return 0;
        }
        private void DeviceCaptureProc()
        {
            // Frame N is due at N * 33.33 ms on this stopwatch, which keeps running while paused
            // or while waiting for the first frame.
            var stopwatch = Stopwatch.StartNew();
            long frameIndex = 0;

            while (true)
            {
                lock (_procLock)
                {
                    if (IsStop)
                    {
                        _procRunning = false;
                        break;
                    }
                }
                // frameIndex does not advance while waiting, so after a resume the next slot is
                // already past: one frame goes out at once and the skip below realigns the index.
                if (IsPause || !_frameCome)
                {
                    Thread.Sleep(10);
                    continue;
                }

                // 当前帧的目标时间
                var nextFrameTimeMs = frameIndex * FrameIntervalMs;
                var elapsedMs = stopwatch.Elapsed.TotalMilliseconds;

                // 1. 粗粒度等待
                var waitMs = nextFrameTimeMs - elapsedMs;
                // Sleeps whole milliseconds first and spins for the rest: a target of 100.0 ms at
                // 96.4 ms elapsed sleeps 3 ms, then spins about 0.6 ms.
                if (waitMs > 1)
                {
                    Thread.Sleep((int)waitMs);
                }

                // 2. 精确等待
                while (stopwatch.Elapsed.TotalMilliseconds < nextFrameTimeMs)
                {
                    Thread.SpinWait(50);
                }

                lock (readWriteLock)
                {
                    // The callback runs while readWriteLock is held and gets the same currentFrame
                    // object every time, so incoming frames wait until it returns, and it must use
                    // the data before returning.
                    if (!IsPause && currentFrame.Width != 0 && currentFrame.Height != 0)
                    {
                        var sampleTime = Now100ns();
                        currentFrame.SampleTime = AdjustTimestamp100ns(sampleTime);
                        CallBack?.Invoke(currentFrame);
                    }
                }

                // 3. 计算下一帧时间
                elapsedMs = stopwatch.Elapsed.TotalMilliseconds;
                // Slots already past are skipped: with frameIndex 10 and 400 ms elapsed,
                // expectedFrame is 12, so slot 11 is never sent.
                long expectedFrame = (long)(elapsedMs / FrameIntervalMs);

                // 如果时间落后太多，直接跳过落后帧
                if (expectedFrame > frameIndex + 1)
                    frameIndex = expectedFrame;
                else
                    frameIndex++;
            }
        }
        public void StopCapture()
        {
            // Clearing _frameCome makes a restarted loop wait for a fresh frame before it sends
            // anything.
            IsStart = false;
            _frameCome = false;
            IsPause = false;
            IsStop = true;
        }

        public int Init(DeviceInitial initialJson)
        {
            IsStop = false;
            return 0;
        }

        public void Cancel()
        {

        }


        public int BeginDeviceRecord(Action<int> rotate)
        {
            return 0;
        }

        public bool FrameCome()
        {
            return _frameCome;
        }
    }
}
