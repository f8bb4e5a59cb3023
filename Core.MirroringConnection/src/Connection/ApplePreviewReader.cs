using Core.MD.Render;
using NamePipe.Core.IPC;
using Renderer.Core;
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace Core.MirroringConnection.Connection
{
    /// <summary>
    /// Apple 媒体流 WPF 预览阅读器
    /// <para>
    /// <para />
    /// 作用:
    /// <para />
    /// * 1. 提供 Apple 媒体流的 WPF 预览阅读
    /// <para />
    /// * 2. 使用 D3DImageSource 承载最终可显示的 YUV 图像
    /// <para />
    /// * 3. 使用双缓冲交换接收到的 YUV 帧
    /// <para />
    /// * 4. 在 UI 线程通过 Render 刷新当前显示帧
    /// <para />
    /// * 5. 在开始显示图像前确保收到了至少一帧视频数据,防止出现“虽然显示到窗口但是无视频显示”
    /// <para />
    /// <para />
    /// 核心设计:
    /// <para />
    /// * 减少回调线程额外拷贝,只把最新帧放入交换区,旧帧立即回收
    /// <para />
    /// * UI 线程只负责最新帧的显示推进
    /// <para />
    /// </summary>
    public class ApplePreviewReader : IDisposable
    {
        /// <summary>
        /// 当前帧缓冲区
        /// </summary>
        private class FrameBuffer
        {
            /// <summary>
            /// Pooled arrays only grow, so Data can be longer than the frame. Only the bytes sized
            /// from the pitches and Height are valid.
            /// </summary>
            public byte[] Data;
            public int Width;
            public int Height;
            public int YPitch;
            public int UPitch;
            public int VPitch;
            /// <summary>
            /// True only when YUV decoding was on and both chroma pointers were non-zero. It
            /// selects both the copy layout and the surface format.
            /// </summary>
            public bool IsYuv;
        }

        private bool _disposed;

        /// <summary>
        /// YUV 预览图像源
        /// </summary>
        private D3DImageSource _d3dImageSource;

        /// <summary>
        /// 当前表面是否按 YUV 格式创建
        /// </summary>
        private bool _surfaceIsYuv;

        /// <summary>
        /// WPF UI 线程调度器
        /// </summary>
        private readonly Dispatcher _uiDispatcher;

        /// <summary>
        /// 当前实例标识
        /// </summary>
        private readonly string _instanceId;

        /// <summary>
        /// 当前原视频宽度
        /// </summary>
        private int _frameWidth;

        /// <summary>
        /// 当前原视频高度
        /// </summary>
        private int _frameHeight;

        /// <summary>
        /// Apple 回调
        /// </summary>
        private RecordShellNative.AppleFrameCallback _callbackDelegate;

        /// <summary>
        /// 预览图像可绑定对象
        /// </summary>
        public ImageSource PreviewBitmap => _d3dImageSource;

        /// <summary>
        /// 当前是否正在拉流
        /// </summary>
        public bool IsRunning { get; private set; }

        /// <summary>
        /// 等待第一帧媒体流
        /// </summary>
        private readonly ManualResetEvent _firstFrameEvent = new ManualResetEvent(false);

        /// <summary>
        /// 收到原始帧后触发,无订阅时开销极小。
        /// 参数: (数据缓冲区, 宽, 高, YPitch)
        /// </summary>
        public event Action<byte[], int, int, int> RawFrameReady;

        /// <summary>
        /// 预览图像首次创建完成时触发
        /// <para />
        /// 传出的 ImageSource 是 WPF 可绑定对象
        /// </summary>
        public event Action<ImageSource> PreviewFrameReady;

        /// <summary>
        /// 相机错误发生时触发
        /// </summary>
        public event Action<int> CameraErrorOccurred;

        /// <summary>
        /// 闲置数据帧
        /// </summary>
        /// <remarks>池化复用缓冲区,避免每帧 new byte[]</remarks>
        private readonly ConcurrentQueue<FrameBuffer> _freeBuffers =
            new ConcurrentQueue<FrameBuffer>();

        /// <summary>
        /// 等待显示的数据帧
        /// </summary>
        private FrameBuffer _readyBuffer;


        /// <summary>
        /// 构造
        /// <para>如果需要绑定 WPF Image,必须传入创建 ImageSource 的 UI Dispatcher</para>
        /// </summary>
        /// <param name="instanceId">当前实例 ID</param>
        /// <param name="uiDispatcher">
        /// 可选参数:
        /// <para />
        /// * 如果为空,回退 Application.Current.Dispatcher
        /// <para />
        /// </param>
        public ApplePreviewReader(string instanceId, Dispatcher uiDispatcher = null)
        {
            _instanceId = instanceId;
            _uiDispatcher = uiDispatcher ?? Application.Current?.Dispatcher;
        }

        /// <summary>
        /// 启动 Apple 媒体流拉取
        /// </summary>
        /// <returns>是否启动成功</returns>
        public bool Start()
        {
            try
            {
                // Reset so that after a restart, WaitForFirstFrame waits for a new frame rather
                // than one from an earlier run.
                _firstFrameEvent.Reset();
                // The delegate is kept in a field so the GC cannot collect it while native code
                // still holds its function pointer.
                _callbackDelegate = OnFrameReceived;
                RecordShellNative.RecordShell_SetAppleCallback(_callbackDelegate);
                IsRunning = true;
                return true;
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.TraceError($"[ApplePreviewReader] Start failed: {ex.Message}");
                return false;
            }
        }

        /// <summary>
        /// 停止媒体拉流
        /// </summary>
        public void Stop()
        {
            IsRunning = false;

            // Frames that arrive before this line takes effect are already dropped by the
            // IsRunning check in OnFrameReceived.
            RecordShellNative.RecordShell_SetAppleCallback(null);
        }

        /// <summary>
        /// 等待第一帧画面到达
        /// </summary>
        /// <param name="timeoutMs">等待超时,单位毫秒</param>
        /// <returns>
        /// true:  已收到第一帧
        /// <para />
        /// * false: 在超时时间内未收到第一帧画面媒体流
        /// <para />
        /// </returns>
        public bool WaitForFirstFrame(int timeoutMs)
        {
            // Returns true at once if any frame has arrived since Start, because the event stays
            // set.
            return _firstFrameEvent.WaitOne(timeoutMs);
        }

        /// <summary>
        /// Apple 原生媒体帧回调
        /// <para />
        /// 该回调通过指针形式接收 YUV 帧数据
        /// <para />
        /// 大部分情况下不能直接把这些指针交给 WPF WriteableBitmap
        /// <para />
        /// 所以这里必须尽快拷贝一份稳定的托管内存,后续 UI 渲染才能安全消费
        /// </summary>
        private void OnFrameReceived(
            int width,
            int height,
            nint yData,
            int yPitch,
            nint uData,
            int uPitch,
            nint vData,
            int vPitch,
            ulong timestamp)
        {
            // 第一时间确认宿主进程已经接触到媒体流数据
            try { _firstFrameEvent.Set(); } catch (ObjectDisposedException) { return; }

            // 已经停止或释放后,不继续处理新帧
            if (!IsRunning || _disposed)
            {
                // The first-frame event is already set, so a frame dropped here still satisfies
                // WaitForFirstFrame.
                return;
            }

            // 基础合法性检查,避免异常分辨率或无效步长导致程序崩溃
            if (width <= 0 || height <= 0 || yPitch <= 0)
            {
                return;
            }

            // 是否需要做 YUV 格式转换
            bool isYuv = RenderEntry.Instance.IsDecodeWidthYUV;

            // 根据格式计算需要分配的托管 buffer 大小
            int bufferSize = 0;

            if (isYuv && uData != nint.Zero && vData != nint.Zero)
            {
                // Chroma planes have half the rows, rounded up. For 1920x1080 with pitches
                // 1920/960/960: 2,073,600 + 518,400 + 518,400 = 3,110,400 bytes. A height of 1081
                // gives 541 chroma rows.
                int ySize = yPitch * height;
                int uSize = uPitch * ((height + 1) / 2);
                int vSize = vPitch * ((height + 1) / 2);

                bufferSize = ySize + uSize + vSize;
            }
            else
            {
                // Single plane. For example, BGRA at pitch 7680 × 1080 rows = 8,294,400 bytes.
                bufferSize = yPitch * height;
            }

            // 从池里取一个可复用的帧缓冲(无则新建)
            if (!_freeBuffers.TryDequeue(out var buffer))
                buffer = new FrameBuffer();

            // Arrays are replaced only when too small. A smaller frame reuses the larger array.
            if (buffer.Data == null || buffer.Data.Length < bufferSize)
                buffer.Data = new byte[bufferSize];

            buffer.Width = width;
            buffer.Height = height;
            buffer.YPitch = yPitch;
            buffer.UPitch = uPitch;
            buffer.VPitch = vPitch;
            // This must use the same test that sized bufferSize, or the three-plane copy could
            // overrun the array.
            buffer.IsYuv = isYuv && uData != nint.Zero && vData != nint.Zero;

            // 复制数据到托管 buffer 中
            if (buffer.IsYuv)
            {
                int ySize = yPitch * height;
                int vSize = vPitch * ((height + 1) / 2);
                int uSize = uPitch * ((height + 1) / 2);
                // Planes are stored as Y, then V, then U. The offsets in UpdatePreview depend on
                // this order.
                Marshal.Copy(yData, buffer.Data, 0, ySize);
                Marshal.Copy(vData, buffer.Data, ySize, vSize);
                Marshal.Copy(uData, buffer.Data, ySize + vSize, uSize);
            }
            else
            {
                Marshal.Copy(yData, buffer.Data, 0, bufferSize);
            }

            // 原子交换: 新帧挂入展示区,被覆盖掉的旧帧立即回收复用
            var old = Interlocked.Exchange(ref _readyBuffer, buffer);
            // The displaced frame was never shown. Recycling it at once means the UI only ever
            // sees the newest frame.
            if (old != null) _freeBuffers.Enqueue(old);

            // 向引擎派发
            RawFrameReady?.Invoke(buffer.Data, width, height, yPitch);
        }

        /// <summary>
        /// 在 UI 线程把当前帧写入预览图
        /// <para />
        /// 创建图像和写入像素只能在 UI Dispatcher 上完成
        /// </summary>
        public void UpdatePreview()
        {

            // 停止后不再更新
            if (!IsRunning || _disposed)
            {
                return;
            }
            // Taking the frame and leaving null means each frame is rendered at most once. A
            // callback racing with this line either finds null or installs a newer frame.
            var frame = Interlocked.Exchange(ref _readyBuffer, null);
            // Nothing new since the last call, so the surface keeps its previous image.
            if (frame == null) return;
            // 分辨率变化时,重新创建像素图
            if (_d3dImageSource == null ||
                _d3dImageSource.PixelWidth != frame.Width ||
                _d3dImageSource.PixelHeight != frame.Height ||
                _surfaceIsYuv != frame.IsYuv)
            {
                FrameFormat colorFormat = frame.IsYuv
                    ? FrameFormat.YUVNV12
                    : FrameFormat.BGRA32;
                _surfaceIsYuv = frame.IsYuv;

                if (_d3dImageSource == null)
                {
                    _d3dImageSource = new D3DImageSource();
                    _d3dImageSource.SetupSurface(
                        frame.Width,
                        frame.Height,
                        colorFormat);

                    // Raised only once, when the surface is first created. Later size changes
                    // reuse the same object, so existing bindings stay valid.
                    PreviewFrameReady?.Invoke(_d3dImageSource);
                }
                else
                {
                    _d3dImageSource.SetupSurface(
                        frame.Width,
                        frame.Height,
                        colorFormat);
                }
            }

            if (_d3dImageSource != null)
            {
                // Render 需要托管数组的固定地址(IntPtr),完毕后释放固定
                var handle = GCHandle.Alloc(frame.Data, GCHandleType.Pinned);
                try
                {
                    // Pinning stops the GC from moving the array while Render reads through raw
                    // pointers.
                    var planePtr = handle.AddrOfPinnedObject();
                    if (frame.IsYuv)
                    {
                        // This matches the Y, V, U copy order. For 1920x1080 with VPitch 960, V
                        // starts at 2,073,600 and U at 2,592,000.
                        int ySize = frame.YPitch * frame.Height;
                        int uvSize = frame.VPitch * ((frame.Height + 1) / 2);
                        nint uv = planePtr + ySize;
                        nint u = uv + uvSize;

                        _d3dImageSource.Render(
                            planePtr,
                            frame.YPitch,
                            u,
                            frame.UPitch,
                            uv,
                            frame.VPitch);
                    }
                    else
                    {
                        _d3dImageSource.Render(planePtr, frame.YPitch);
                    }
                }
                finally
                {
                    // Freed in finally so an exception from Render cannot leave the array pinned.
                    handle.Free();
                }
            }
            // 渲染完毕, frame 归还池化
            _freeBuffers.Enqueue(frame);
        }

        /// <summary>
        /// 释放资源
        /// </summary>
        public void Dispose()
        {
            if (_disposed)
            {
                return;
            }

            // Set before anything else so that callbacks still arriving return early.
            _disposed = true;

            // The callback must be unregistered before the event is disposed, because the callback
            // calls Set on it.
            Stop();

            _firstFrameEvent.Dispose();

            // After this, PreviewBitmap returns null.
            _d3dImageSource?.Dispose();
            _d3dImageSource = null;

            _freeBuffers.Clear();

            _readyBuffer = null;
        }
    }
}
