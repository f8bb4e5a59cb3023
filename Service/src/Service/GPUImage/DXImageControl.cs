/*
 * Shows frames from DXPlayerControllor in a WPF Image in one of two modes, read once from the
 * controller in the constructor. In hardware mode it binds a shared Direct3D 9 surface to a
 * D3DImage; in software mode it copies ARGB pixels into a WriteableBitmap. On every WPF render
 * tick the control asks the controller to pull a frame and, in hardware mode, marks the D3DImage
 * dirty. The controller's RequestRender event either rebinds a new shared handle or reallocates
 * and refills the bitmap. When the front buffer is lost, rendering stops, and a 500 ms debounce
 * timer rebuilds the binding after it returns. Controls can lend a surface to one another, with
 * OwnsSurface deciding which one releases it, and sizes can be held and replayed later.
 */
using Core.GFFmpegLib;
using AllaZo.ControlTool;
using Project.Structure;
using Project.Structure.SPrism;
using SharpGen.Runtime;
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Utilities.ThreadInvoke;

namespace Service.GPUImage
{
    /// <summary>
    /// DXImageControl.xaml 的交互逻辑
    /// </summary>
    public partial class DXImageControl : UserControl
    {
        private D3DImage _d3dImage = new D3DImage();
        /// <summary>
        /// Pointer to the D3D9 surface used as the D3DImage back buffer. Cleanup releases it only
        /// when OwnsSurface is true.
        /// </summary>
        private IntPtr _sharedSurface = IntPtr.Zero;
        private WriteableBitmap _writeableBitmap;
        public DXPlayerControllor Controller;
        private bool _hardware;
        private float _width;
        private float _height;
        public IRenderFrameProvider Provider;
        /// <summary>
        /// Created only in hardware mode, so it stays null in software mode. The handlers that use
        /// it are registered only in hardware mode too.
        /// </summary>
        private DispatcherTimer _recoveryTimer;
        public event EventHandler HasPerformenceEvent;
        /// <summary>
        /// When false, the render tick and the RequestRender handler return without doing anything.
        /// BorrowSurfaceFrom and ReturnSurfaceTo flip this flag so only one of two controls sharing
        /// a surface drives it.
        /// </summary>
        public bool IsActiveRenderer { get; set; } = true;

        public bool HoldRender { get; private set; }
        public IntPtr CurrentSharedHandle { get; private set; } = IntPtr.Zero;
        /// <summary>
        /// Read by the render tick and UpdateFrame. It is cleared when the front buffer is lost and
        /// set again only after a back buffer is bound.
        /// </summary>
        private volatile bool _isRenderingAllowed = true;
        public bool OwnsSurface { get; private set; } = true;
        public float HoldWidth { get; private set; }
        public float HoldHeight { get; private set; }
        public IntPtr CurrentD3D9Surface => _sharedSurface;

        public DXImageControl()
        {
            InitializeComponent();
            Controller = ServiceLocator.GetInstance<DXPlayerControllor>();
            // The mode is captured once here; everything later branches on this copy.
            _hardware = Controller.GetIsHardware();
            Controller.RequestRender += Controller_RequestRender;

            // Subscribed in both modes; Dispose removes it.
            CompositionTarget.Rendering += CompositionTarget_Rendering;
            if (_hardware)
            {
                image.Source = _d3dImage;

                // 注册微软原生事件
                _d3dImage.IsFrontBufferAvailableChanged += _d3dImage_IsFrontBufferAvailableChanged;

                // 初始化防抖定时器
                _recoveryTimer = new DispatcherTimer();
                // Each availability change restarts this interval. The rebuild in
                // RecoveryTimer_Tick therefore runs only after the front buffer has stayed
                // available for 500 ms.
                _recoveryTimer.Interval = TimeSpan.FromMilliseconds(500);
                _recoveryTimer.Tick += RecoveryTimer_Tick;
            }
            else
            {
                // If the controller still reports a zero size, InitWriteableBitmap returns early
                // and the image has no source until a resize request arrives.
                InitWriteableBitmap((int)Controller.Width, (int)Controller.Height);
            }
        }

       
        private void RecoveryTimer_Tick(object sender, EventArgs e)
        {
            // Stopping first makes each timer start fire at most once.
            _recoveryTimer.Stop();

            // 必须再查一遍是否可用（防备弹窗期间系统又反复切换）
            if (_d3dImage != null && _d3dImage.IsFrontBufferAvailable)
            {
                Trace.TraceInformation("系统拓扑已稳定，开始执行沉重的 DirectX 重建...");
                try
                {
                    // 1. 先断开渲染
                    this.Cleanup();
                    Controller.IsD3DDeviceAlive();

                    // 3. 拿全新的共享句柄
                    var newSharedHandle = Controller.CreateSharedHandle();

                    // 4. 重新绑定
                    this.SetSharedHandle(newSharedHandle);

                    Trace.TraceInformation("DirectX 重建并绑定成功，画面恢复！");
                }
                catch (Exception ex)
                {
                    // Failures are only traced. Rendering stays blocked until a later
                    // SetSharedHandle binds a surface.
                    Trace.TraceError("重建过程中发生异常: " + ex.Message);
                }
            }
        }

        private void CompositionTarget_Rendering(object sender, EventArgs e)
        {
            // Runs on the UI thread once per WPF composition frame.
            if (!IsActiveRenderer || Controller == null || !_isRenderingAllowed) return;

            // 拉取新的一帧
            var pullFrameResult = Controller.PullFrameRequest();
            // True only when the native pull reported a new frame version. In software mode
            // nothing more happens here; the bitmap is refreshed from Controller_RequestRender
            // instead.
            if (pullFrameResult)
            {
                if (_hardware)
                    UpdateFrame();
            }

        }
        private void InitWriteableBitmap(int width, int height)
        {
            if (width <= 0 || height <= 0) return;
            // Bgra32 uses four bytes per pixel, which matches the width*4 stride from
            // GetFrameARGB, so one straight block copy fills the bitmap.
            _writeableBitmap = new WriteableBitmap(width, height, 96, 96, PixelFormats.Bgra32, null);
            image.Source = _writeableBitmap;

        }
        public void SettingsProvider(IRenderFrameProvider provider)
        {
            // Draw command batches raised by the provider go straight to Controller.EnqueueRender.
            // The provider also receives size changes from Resize.
            Provider = provider;
            Provider.DrawCommandListProvide += Provider_DrawCommandListProvide;
        }
        private void Provider_DrawCommandListProvide(D2DCommand[] obj, bool mustRender)
        {
            Controller.EnqueueRender(obj, mustRender);
        }
        /// <summary>
        ///  【原生底层事件】完美拦截 90% 以上的屏幕切换情况
        /// </summary>
        private void _d3dImage_IsFrontBufferAvailableChanged(object sender, DependencyPropertyChangedEventArgs e)
        {

            // On restore, Stop followed by Start resets the debounce interval instead of
            // rebuilding at once. On loss, any pending rebuild is cancelled and frame pulls stop.
            if (_d3dImage.IsFrontBufferAvailable)
            {
                Trace.TraceInformation("DXImage FrontBuffer is Restore Available");
                // 拿到监控数据后关掉重试定时器
                _recoveryTimer.Stop();
                _recoveryTimer.Start();// 画面恢复 -> 立即重建
            }
            else
            {
                Trace.TraceInformation("DXImage FrontBuffer is Not Available");
                // 画面丢失 -> 立即冻结渲染
                _recoveryTimer.Stop();
                _isRenderingAllowed = false;
                
            }
        }

        /// <summary>
        /// 请求刷新渲染表面（处理窗口大小变化或主动刷新）
        /// </summary>
        private void Controller_RequestRender(bool resize)
        {

            // Inactive controls ignore the event, so a control that lent its surface neither
            // rebinds nor redraws.
            if (!IsActiveRenderer) return;

            // Both branches touch WPF objects (D3DImage, WriteableBitmap), so the work is passed
            // to FunctionInvoke.InvokeByMainThread.
            FunctionInvoke.InvokeByMainThread(() =>
            {

                if (_hardware)
                {
                    // In hardware mode only a resize does anything here: a fresh shared handle is
                    // created for the new size and bound. Ordinary frames arrive through the
                    // render tick.
                    if (resize)
                    {
                        var sharedHandle = Controller.CreateSharedHandle();
                        SetSharedHandle(sharedHandle);
                    }
                }
                else
                {
                    if (resize)
                    {
                        var width = (int)Controller.Width;
                        var height = (int)Controller.Height;
                        InitWriteableBitmap(width, height);
                    }

                    // In software mode every request, resize or not, copies the current frame into
                    // the bitmap.
                    UpdateFrameWARP();
                }


            });
        }
        private unsafe void UpdateFrameWARP()
        {
            if (_writeableBitmap == null) return;
            // stride is the controller's width times 4, and the pointer refers to the controller's
            // pinned frame buffer.
            var FramePtr = Controller.GetFrameARGB(out int stride);

            if (FramePtr == IntPtr.Zero) return;

            int pixelWidth = _writeableBitmap.PixelWidth;
            int pixelHeight = _writeableBitmap.PixelHeight;

            _writeableBitmap.Lock();
            // Copies stride times the bitmap height in one block, which relies on the bitmap
            // matching the controller's current size. For example, 1920×1080 gives stride 7680 and
            // 8,294,400 bytes.
            Buffer.MemoryCopy(FramePtr.ToPointer(), _writeableBitmap.BackBuffer.ToPointer(), stride * pixelHeight, stride * pixelHeight);
            // Marking the whole area dirty between Lock and Unlock makes WPF present the new
            // pixels.
            _writeableBitmap.AddDirtyRect(new Int32Rect(0, 0, pixelWidth, pixelHeight));
            _writeableBitmap.Unlock();
        }
        /// <summary>
        /// 绑定新的共享句柄（独占 Surface 且在 UI 线程执行）
        /// </summary>
        public void SetSharedHandle(IntPtr sharedHandle)
        {
            // A zero handle is ignored and leaves the current surface bound.
            if (sharedHandle == IntPtr.Zero) return;
            // Releases the previously owned surface before the new one replaces the pointer.
            this.Cleanup();
            CurrentSharedHandle = sharedHandle;
            bool hasPerformence = false;
            // Opens the shared handle as a D3D9 surface at the controller's current size. The
            // native call also sets hasPerformence through the ref argument.
            _sharedSurface = D2DRenderAPI.CreateD3D9SurfaceFromHandle(sharedHandle, Controller.Width, Controller.Height, ref hasPerformence);
            // Marks this control as owner, so its Cleanup will release the surface.
            OwnsSurface = true;

            // If the front buffer is unavailable, the surface is kept but not bound, and
            // _isRenderingAllowed keeps its previous value. A later availability change leads to
            // another rebuild through the timer.
            if (_d3dImage.IsFrontBufferAvailable)
            {
                if (_sharedSurface != IntPtr.Zero)
                {

                    _d3dImage.Lock();
                    _d3dImage.SetBackBuffer(D3DResourceType.IDirect3DSurface9, _sharedSurface);
                    _d3dImage.AddDirtyRect(new Int32Rect(0, 0, _d3dImage.PixelWidth, _d3dImage.PixelHeight));
                    _d3dImage.Unlock();
                    _isRenderingAllowed = true; // 绑定成功，通电！
                    IsDXInited = true;
                    
                }
            }


            // The event is posted with BeginInvoke, so handlers run after this method returns and
            // receive null event args.
            if (hasPerformence)
            {
                Application.Current.Dispatcher.BeginInvoke(() =>
                {
                    HasPerformenceEvent?.Invoke(this, null);
                });
            }
        }
        public bool IsDXInited { get; set; } = false;

        /// <summary>
        /// 通知底层引擎拉取最新帧到共享渲染表面（必须确保 UI 线程调用）
        /// </summary>
        public void UpdateFrame()
        {
            // Only a dirty rectangle is added. The frame data is already in the shared surface
            // bound as back buffer, and the dirty rectangle tells WPF to recompose it.
            if (!_isRenderingAllowed) return;
            if (_d3dImage == null || !_d3dImage.IsFrontBufferAvailable) return; // 【新增】微软守卫

            if (_sharedSurface != IntPtr.Zero)
            {
                _d3dImage.Lock();
                _d3dImage.AddDirtyRect(new Int32Rect(0, 0, _d3dImage.PixelWidth, _d3dImage.PixelHeight));
                _d3dImage.Unlock();
            }
        }


        /// <summary>
        /// 将自己的渲染表面出借给另一个控件，自己变成一个空壳
        /// </summary>
        public void BorrowSurfaceFrom(DXImageControl persistentControl)
        {
            if (persistentControl == null) return;

            // 1. 切换角色：在交出前先标记自己为非活跃，防止渲染线程干扰
            persistentControl.IsActiveRenderer = false;
            // The lender is deactivated first, so its render tick and RequestRender handler stop
            // touching the surface.
            IsActiveRenderer = true;


            if (_hardware)
            {
                // 2. 从持久控件获取当前的共享 Surface 实例
                IntPtr sharedSurface = persistentControl.CurrentD3D9Surface;
                if (sharedSurface != IntPtr.Zero)
                {
                    // Only the pointer is copied. OwnsSurface being false keeps this control's
                    // Cleanup from releasing the lender's surface.
                    _sharedSurface = sharedSurface;
                    OwnsSurface = false; // 标记：我不拥有它，只是暂时使用

                    // 3. 在 UI 层完成 D3DImage 绑定
                    if (_d3dImage.IsFrontBufferAvailable)
                    {
                        _d3dImage.Lock();
                        _d3dImage.SetBackBuffer(D3DResourceType.IDirect3DSurface9, _sharedSurface);
                        _d3dImage.AddDirtyRect(new Int32Rect(0, 0, _d3dImage.PixelWidth, _d3dImage.PixelHeight));
                        _d3dImage.Unlock();
                        _isRenderingAllowed = true;
                    }
                }
            }
            else
            {
                // In software mode nothing is shared; the borrower just gets its own bitmap at the
                // controller's size.
                InitWriteableBitmap((int)Controller.Width, (int)Controller.Height);
            }
        }

        /// <summary>
        /// 退还表面控制权给持久控件
        /// </summary>
        public void ReturnSurfaceTo(DXImageControl persistentControl)
        {
            // 仅商释放关联，不执行 Cleanup()，否则持久容器的表面会被销毁
            IsActiveRenderer = false;
            if (persistentControl != null)
            {
                // Only the active flags change. This control keeps the borrowed pointer, which its
                // Cleanup will clear without releasing because OwnsSurface is false.
                persistentControl.IsActiveRenderer = true;
            }
        }

        /// <summary>
        /// 必须在外部 Dispose，清理底层共享内存句柄
        /// </summary>
        public void Dispose()
        {
            // 1. 切断渲染链条
            IsActiveRenderer = false;
            // Removing the CompositionTarget subscription first means no render tick can run
            // UpdateFrame while the surface is being released.
            CompositionTarget.Rendering -= CompositionTarget_Rendering;

            // 2. 取消事件订阅
            if (Controller != null)
            {
                Controller.RequestRender -= Controller_RequestRender;
            }
            if (_hardware && _recoveryTimer != null)
            {
                _recoveryTimer.Stop();
                _recoveryTimer.Tick -= RecoveryTimer_Tick;
            }
            this.Cleanup();
            // 最后一步才是安全解绑，释放句柄。此时微软的 UI 已经拔掉了
            image.Source = null;
        }
        public void HoldResize()
        {
            // While held, Resize only records the latest requested size.
            HoldRender = true;
        }
        public void SetNoHoldResize()
        {
            HoldRender = false;
            // Replays the last held size against the control's current Width and Height. The held
            // values are not cleared, so every later release replays them again.
            if (HoldWidth != 0 && HoldHeight != 0)
            {
                Resize(HoldWidth, HoldHeight, new System.Windows.Size(Width, Height));
            }

        }
        public void Resize(float width, float height, System.Windows.Size wpfSize)
        {
            if (HoldRender)
            {
                HoldWidth = width;
                HoldHeight = height;
                return;
            }

            // Sizes are scaled by 1.5 and clamped to at least 1: 800×600 becomes 1200×900, and 0×0
            // becomes 1×1. The uint casts below then truncate fractions, so 333×222 becomes
            // 499.5×333 and then 499×333.
            width *= 1.5f;
            height *= 1.5f;
            width = Math.Max(1, width);
            height = Math.Max(1, height);
            Provider?.RetSize(new System.Windows.Size(width, height), wpfSize);
            // The controller flags a rebuild only when this size differs from its current one or a
            // rebuild is already pending.
            Controller?.RequestRebuildFactory((uint)width, (uint)height);
        }


        /// <summary>
        /// 仅清理表面引用，不影响借用来的原始 Factory 句柄
        /// 清理共享资源（须在 UI 线程外调用或确保主线程）
        /// </summary>
        public void Cleanup()
        {
            // Always clears the pointer, but releases the native surface only when this control
            // created it through SetSharedHandle.
            if (_sharedSurface != IntPtr.Zero)
            {
                if (OwnsSurface)
                {
                    D2DRenderAPI.ReleaseD3D9Surface(_sharedSurface);
                }
                _sharedSurface = IntPtr.Zero;
            }
        }
    }

}
