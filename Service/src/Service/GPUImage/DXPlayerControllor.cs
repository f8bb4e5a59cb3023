/*
 * Drives a native render engine through D2DRenderAPI and hands its output to the display controls.
 * Producers call EnqueueRender or ForceRender. Each atomically swaps a reference-counted
 * RenderTask into _latestRenderTask and wakes the render thread started in the constructor.
 * _cachedTask keeps the last enqueued batch so ForceRender can re-issue it with modified commands.
 * Size changes are flagged under _renderLock for the render loop. The UI side reads results
 * through PullFrameRequest, CreateSharedHandle and GetFrameARGB, all of which act on _factory1.
 */
using Core.GFFmpegLib;
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;
using Utilities.ThreadInvoke;

namespace Service.GPUImage
{
    public partial class DXPlayerControllor
    {
        public uint Height => _height;

        public uint Width => _width;

        /// <summary>
        /// 是否是硬件MainRender
        /// </summary>
        private bool _hardware = true;

        private IntPtr SharedHandle = IntPtr.Zero;
        private IntPtr _factory1 = IntPtr.Zero;

        public bool HoldRender { get; internal set; }
        internal event Action<bool> RequestRender;


        public volatile int PendingBufferIndex = -1; // -1代表没有新画面
        public SemaphoreSlim RenderPermit = new SemaphoreSlim(1, 1);
        internal volatile int canRenderNext = 5;

        private readonly object _renderLock = new object();
        private AutoResetEvent renderSignal = new AutoResetEvent(false);
        private volatile bool needRebuildFactory = false;
        /// <summary>
        /// Written by RequestRebuildFactory under _renderLock, together with needRebuildFactory.
        /// </summary>
        private uint newWidth, newHeight;


        // 超级安全渲染参数
        private volatile RenderTask _latestRenderTask; // 通过读写屏障访问

        /// <summary>
        /// Holds its own reference to the last enqueued task, separate from _latestRenderTask, so
        /// it survives that slot being swapped.
        /// </summary>
        private RenderTask _cachedTask;
        private readonly object _cachedTaskLock = new object();
        private volatile int _isRendering = 0; // 0: 空闲, 1: 忙碌 (InterLocked 操作)


        public DXPlayerControllor()
        {
            D2DRenderAPI.Init(false);
            StartRenderThread();
        }

        public IntPtr CreateSharedHandle()
        {
            // Each call asks the native side for a handle from the current factory and stores it.
            // DXImageControl binds the returned value through SetSharedHandle.
            SharedHandle = D2DRenderAPI.CreateSharedHandle(_factory1);
            return SharedHandle;
        }


        private ulong _lastRenderedVersion = 0;
        internal bool PullFrameRequest()
        {
            // 【致命修复】：如果渲染工厂已经被 Unloaded 释放，直接拦截，绝不调用底层函数！
            if (_factory1 == IntPtr.Zero) return false;

            // The last returned version is passed back so the native side can report whether
            // anything newer exists; -1 means nothing new. For example, a call returning 7 stores
            // 7; if the next call passes 7 and gets -1, the version stays 7 and false is returned.
            long pullFrameResult = D2DRenderAPI.PullFrameToSharedResource(_factory1, _lastRenderedVersion);
            if (pullFrameResult != -1)
                _lastRenderedVersion = (ulong)pullFrameResult;

            return pullFrameResult != -1;
        }
        public void StopRenderThread()
        {
            _exitRenderThread = true;
            renderSignal.Set(); // 唤醒一次，让循环条件检查 _exitRenderThread
        }

        private bool _exitRenderThread = false;
        /// <summary>
        /// Because this is async void, callers can't await it, so the join and the unpinning of the
        /// frame buffer finish after the call returns.
        /// </summary>
        internal async void Dispose()
        {
            StopRenderThread();

            if (_renderThread != null && _renderThread.IsAlive)
            {
                await System.Threading.Tasks.Task.Run(() =>
                {
                    _renderThread.Join(); // 耗时操作已经剥离到了后台线程中，就不会再弹窗卡顿
                });
            }

            // Reached only after the render thread has ended or was not running, so the pinned
            // buffer is freed last.
            if (_frameHandle.IsAllocated)
            {
                _frameHandle.Free();
            }

        }
        private Thread _renderThread;
        public void RequestRebuildFactory(uint width, uint height)
        {
            lock (_renderLock)
            {
                // A rebuild is flagged when the size really changes, and a pending one always takes
                // the latest size; the render loop reads newWidth/newHeight under the same lock.
                if (needRebuildFactory || width != _width || height != _height)
                {
                    // For example, with a current size of 1200×900 and no rebuild pending, a
                    // request for 1200×900 flags nothing.
                    newWidth = width;
                    newHeight = height;
                    needRebuildFactory = true;
                }
            }
       
        }

        public void StartRenderThread()
        {
            _renderThread = Utilities.ThreadInvoke.FunctionInvoke.InvokeByThreadControl(RenderLoop, "D2DRender Thread");
        }
        public void EnqueueRender(D2DCommand[] commands, bool mustRender)
        {
            if (_exitRenderThread) return;

            // Forced batches skip the busy check and are always published. Ordinary batches return
            // immediately while _isRendering is non-zero.
            if (!mustRender)
            {
                // 1. 原子 CAS：如果是 0 (空闲) 才设为 1。
                // 增加原子锁拦截以提升并发性能（放弃为-2的判断）
                var oldState = Interlocked.CompareExchange(ref _isRendering, 1, 0);

                // 如果已经是 1 -> 强制拦截！不管渲染线程是卡死了还是在慢慢渲染，
                // 微软在看引用时绝对拿不到正在改写的信号！
                if (oldState != 0)
                {
                    return;
                }
            }

            // 2. 创建新任务
            var newTask = new RenderTask(commands, mustRender);
            // Each task carries one reference per slot that holds it: one here for _cachedTask,
            // and one below for _latestRenderTask. Whatever each Exchange swaps out gives back
            // that slot's reference with Free.
            newTask.AddRef(); // 帮 cachedTask 占位

            // 【彻底消灭内存泄漏】Exchange 原子换入 UI 新帧，并原子取出内部旧帧
            RenderTask oldCachedTask;
            lock (_cachedTaskLock)
            {
                oldCachedTask = Interlocked.Exchange(ref _cachedTask, newTask);
                // 安全退回旧帧：消除 Clone 的内存残影，绝对不会误杀正在渲染的帧
                oldCachedTask?.Free();
            }

            // 3. 【核心绯闻】使用 Interlocked.Exchange 原子换入新任务
            newTask.AddRef(); // 帮 Factory 占位

            // 原子换入新帧到 Factory，并原子取出旧帧 
            var oldTask = Interlocked.Exchange(ref _latestRenderTask, newTask);
            // 将被抢走的 Factory 旧帧归还给池子
            oldTask?.Free();


            // 4. 提醒
            renderSignal.Set();
        }
        /// <summary>
        /// Under _cachedTaskLock, it finds the last Video and the last Image command (index -1 when
        /// absent) and takes a shallow clone. RefreshCommand then edits the clone's array outside
        /// the lock and may replace it through ref.
        /// </summary>
        public void ForceRender(D2DCommandModifier RefreshCommand)
        {
            if (_exitRenderThread) return;

            RenderTask oldTask;
            RenderTask _newTask;

            int videoIndex = -1;
            int imageIndex = -1;

            lock (_cachedTaskLock)
            {
                oldTask = _cachedTask;
                if (oldTask == null || oldTask.Commands == null) return;

                for (int i = 0; i < oldTask.Commands.Length; i++)
                {
                    if (oldTask.Commands[i].type == D2DCommandType.Video) { videoIndex = i; }
                    else if (oldTask.Commands[i].type == D2DCommandType.Image) { imageIndex = i; }
                }

                _newTask = oldTask.CloneShallow();
            }

            var commands = _newTask.Commands;
            RefreshCommand(ref commands, videoIndex, imageIndex);
            _newTask.Commands = commands;

            lock (_cachedTaskLock)
            {
                // If no newer batch was enqueued meanwhile, the edits are copied into the cached
                // task's array so a later ForceRender starts from them. Otherwise the newer cached
                // batch is left untouched.
                if (_cachedTask == oldTask)
                    Array.Copy(commands, oldTask.Commands, commands.Length);
            }

            // 【核心绯闻】使用 Interlocked.Exchange 原子换入新任务
            // 原子换入新帧到 Factory，并原子取出旧帧 
            var replacedTask = Interlocked.Exchange(ref _latestRenderTask, _newTask);
            if (replacedTask != null)
            {
                Trace.WriteLine("F R OldPend RefCount:" + replacedTask._refCount);
                // 将被抢走的 Factory 旧帧归还给池子
                replacedTask?.Free();
            }
            else
            {
                Trace.WriteLine("F R OldPend NUll");
            }

            // 4. 提醒
            renderSignal.Set();
        }

        private uint _height;
        private uint _width;
        private GCHandle _frameHandle;
        private byte[] _frameBuffer;
        private IntPtr _framePtr;


        public IntPtr GetFrameARGB(out int stride)
        {
            int width = (int)Width;
            int height = (int)Height;

            // Four bytes per pixel; for example, 640×480 gives stride 2560 and 1,228,800 bytes.
            stride = width * 4;
            int requiredSize = stride * height;

            // 只有容量变了才重新 alloc（否则复用上一帧的 byte[] 和 handle，避免卡顿）
            if (_frameBuffer == null || _frameBuffer.Length != requiredSize)
            {
                // The buffer is pinned so its address stays fixed for the native write and the
                // caller's copy. The old pin is released before a new array replaces it.
                if (_frameHandle.IsAllocated)
                    _frameHandle.Free();

                _frameBuffer = new byte[requiredSize];
                _frameHandle = GCHandle.Alloc(_frameBuffer, GCHandleType.Pinned);
                _framePtr = _frameHandle.AddrOfPinnedObject();
            }
            // 4. 让底层引擎直接把数据写进这块内存
            D2DRenderAPI.ExtractARGBData(_factory1, _framePtr);

            // 返回由 C# 严格控制生命周期的 IntPtr
            return _framePtr;
        }
        internal bool GetIsHardware() { return _hardware; }
        internal bool IsD3DDeviceAlive()
        {
            return D2DRenderAPI.IsD3D11DeviceAlive(_factory1);
        }
    }

}
