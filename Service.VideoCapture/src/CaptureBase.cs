/*
 * Holds the state shared by capture sources and runs the frame-sending thread. StartCapture stores
 * the callback, creates a new frame queue and starts Time_Tick. About every 5 ms that thread
 * delivers and disposes one queued frame, sends a black frame while the window is minimized, and
 * reports minimize and destroy transitions through CaptureItemStateChangedEvent. Derived capture
 * threads read IsStop, IsPause, Iconic and ItemDestroyed to decide what to do next, and
 * StopCapture sets IsStop so the loops end.
 */
using Project.Structure.SModel;
using Service.VideoCapture.Models;
using System.Collections.Concurrent;
using System.Diagnostics;
using Utilities.ThreadInvoke;
using Utilities.Win32;

namespace Service.VideoCapture
{
    public class CaptureBase
    {
        protected readonly long FrameInternal = 400000;
        protected const int FRAMTERATE = 25;
        protected bool _pause;
        protected bool _stop;
        protected bool _coverSaved;
        protected ulong _lastElapsed = 0;

        /// <summary>
        /// False while Time_Tick is looping and true after it exits; the derived StopCapture waits
        /// on it.
        /// </summary>
        protected bool _sendOver = true;

        protected bool _isScreen = true;
        protected nint _hwnd;

        protected Action<FrameModel> _frameCallBack;
        /// <summary>
        /// Set once on every Time_Tick pass.
        /// </summary>
        protected AutoResetEvent resetEvent = new AutoResetEvent(false);
        protected int[] destOffset = new int[2];
        protected Stopwatch stopwatch = null;
        protected ulong _systemQPCBaseTime = 0;
        protected long currentTick;
        protected ConcurrentQueue<FrameModel> FrameQueue = null;

        public delegate void CaptureItemStateChangedHandle(int state);
        public event CaptureItemStateChangedHandle CaptureItemStateChangedEvent;

        public bool IsPause { get; protected set; }
        public bool IsStop { get; protected set; }

        public virtual bool IsMediaEncode { get; protected set; } = false;

        protected bool ItemDestroyed;
        protected bool Iconic;

        public Utilities.Win32.DWM.Rect? RectWin32 { get; protected set; }
        FrameModel _blackFrame;
        /// <summary>
        /// Must run before StartCapture, because it builds the black frame that Time_Tick sends
        /// while the window is minimized.
        /// </summary>
        internal void Init()
        {
            CreateBlackFrame();
            IsStop = false;
        }

        private void CreateBlackFrame()
        {
            _blackFrame = FrameModel.FromPureColor(System.Drawing.Color.Black);
        }

        public virtual void Pause()
        {
            stopwatch?.Stop();
            IsPause = true;
        }
        public virtual void Resume()
        {
            stopwatch?.Start();
            IsPause = false;
        }
        public virtual void Restart()
        {
            IsPause = false;
        }
        public virtual void StopCapture()
        {

            // IsStop is set last, and Time_Tick and the capture thread leave their loops at their
            // next check; FrameCount is reset so the next run counts from zero.
            Trace.TraceInformation($"Stop Capture:Total Frame Count:{FrameCount}");
            stopwatch?.Reset();
            IsPause = false;
            FrameCount = 0;
            IsStop = true;
        }
        public virtual SurfaceWithInfo WaitNextFrame()
        {
            return null;
        }

        public virtual int StartCapture(Action<FrameModel> frameCallBack)
        {
            _frameCallBack = frameCallBack;
            // Each start gets a new queue, so frames from an earlier run are not carried over.
            FrameQueue = new ConcurrentQueue<FrameModel>();
            FunctionInvoke.InvokeByThread(Time_Tick, "SendFrameThread");
            return 0;
        }
        protected virtual void Time_Tick()
        {
            while (true)
            {
                if (IsStop)
                {
                    break;
                }

                _sendOver = false;
                // Each pass sleeps 5 ms, so at most one queued frame leaves about every 5 ms.
                Thread.Sleep(5);
                if (!FrameQueue.IsEmpty)
                {
                    if (FrameQueue.TryDequeue(out var frameModel))
                    {
                        FrameCount++;
                        // The frame is disposed right after the callback, so the callback must not
                        // keep it.
                        _frameCallBack?.Invoke(frameModel);
                        frameModel.Dispose();
                    }
                }
                else if (Iconic)
                {
                    // The shared black frame is reused, not disposed. Its Dur is the time since
                    // _lastElapsed was last set, in 90 kHz ticks, and the extra 40 ms sleep spaces
                    // black frames about 45 ms apart.
                    ulong now = Kernel32.SystemRelativeMillisecond();
                    _blackFrame.Dur = (now - _lastElapsed) * 90;
                    _lastElapsed = now;
                    _frameCallBack?.Invoke(_blackFrame);
                    Thread.Sleep(40);
                }


                // Only entering the minimized state raises an event, with state 2; leaving it
                // clears the flags without an event.
                if (NativeSharedMethods.IsIconic(_hwnd))
                {
                    if (!Iconic)
                    {
                        Iconic = true;
                        CaptureItemStateChangedEvent?.Invoke(2);
                    }
                }
                else
                {
                    if (Iconic)
                    {
                        _sendBlack = false;
                        Iconic = false;
                    }
                }

                // Window captures only: a handle that is no longer a window raises state 1 once
                // and sets ItemDestroyed, which ends the capture thread.
                if (!ItemDestroyed && !_isScreen && !NativeSharedMethods.IsWindow(_hwnd))
                {
                    CaptureItemStateChangedEvent?.Invoke(1);
                    ItemDestroyed = true;
                }

                resetEvent.Set();
            }
            _sendOver = true;
        }
        protected void OnCaptureItemState(int v)
        {
            CaptureItemStateChangedEvent?.Invoke(v);
        }

        public void ClearMemory()
        {
            // 300 * 1024 * 1024 is 314,572,800 bytes of private memory.
            if (System.Diagnostics.Process.GetCurrentProcess().PrivateMemorySize64 > 300 * 1024 * 1024)
            {
                GC.Collect();
            }
        }

        public virtual double GetDuration()
        {
            if (stopwatch == null)
                return 0;

            return stopwatch.ElapsedMilliseconds / 1000.0;
        }
        private int FrameCount;
        /// <summary>
        /// Moves an odd whole value by one to make it even: with down, 1081 becomes 1080, otherwise
        /// 1082; even values come back unchanged.
        /// </summary>
        protected double CellingToEven(double value, bool down)
        {
            if (value % 2 != 0)
            {
                if (!down)
                    return value + 1;
                else
                    return value - 1;
            }
            return value;
        }

        protected bool _sendBlack;
        /// <summary>
        /// Returns null when this instance is not a T.
        /// </summary>
        public virtual T GetGenerator<T>() where T : class
        {
            return this as T;
        }
    }
}
