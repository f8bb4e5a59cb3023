using Core.GFFmpegLib;
using System;
using System.Threading;

namespace Service.GPUImage
{
    public partial class DXPlayerControllor
    {
        /// <summary>
        /// Render thread: on each signal applies a pending size change (creating the factory the
        /// first time), draws the latest task and tells the controls; the factory is destroyed on exit.
        /// </summary>
        private void RenderLoop()
        {
            while (true)
            {
                renderSignal.WaitOne();
                if (_exitRenderThread) break;

                bool resize = false;
                lock (_renderLock)
                {
                    if (needRebuildFactory)
                    {
                        needRebuildFactory = false;
                        if (_factory1 == IntPtr.Zero)
                            _factory1 = D2DRenderAPI.CreateFactory1ex(newWidth, newHeight);
                        else
                            D2DRenderAPI.ResizeFactory(_factory1, newWidth, newHeight);
                        _width = newWidth;
                        _height = newHeight;
                        resize = true;
                    }
                }

                var task = Interlocked.Exchange(ref _latestRenderTask, null);
                if (task != null && task.Commands != null && _factory1 != IntPtr.Zero)
                    D2DRenderAPI.RenderFromExecuteCommandList1(_factory1, task.Commands, task.Commands.Length, task.MustRender);
                task?.Free();
                Interlocked.Exchange(ref _isRendering, 0);

                // Hardware controls pull frames themselves and only need a new surface after a
                // resize; software controls copy the pixels on every request.
                if (resize || (!_hardware && task != null))
                    RequestRender?.Invoke(resize);
            }

            if (_factory1 != IntPtr.Zero)
            {
                D2DRenderAPI.DestroyFactory1(_factory1);
                _factory1 = IntPtr.Zero;
            }
        }
    }
}
