/*
 * Captures a rectangle of the screen or of a window with GDI BitBlt on its own thread and passes
 * each frame to the callback stored by CaptureBase.StartCapture. Init works out the capture
 * rectangle and creates the device contexts. StartCapture starts the capture thread and then the
 * base send thread, and StopCapture sets IsStop and waits for both threads to finish. The source
 * DC, memory DC and bitmap are created together in CreateDCObj and released together in
 * ReleaseDCObj, and all of them are rebuilt after a failed blit.
 */
using Project.Structure.SModel;
using static System.Console;
using Utilities;
using Utilities.ThreadInvoke;
using Utilities.Win32;
using Utilities.Win32.Enums;

namespace Service.VideoCapture
{
    public class BltbitCapture : CaptureBase, IVideoCaptureService
    {
        /// <summary>
        /// Source DC (screen or window), memory DC and the bitmap selected into it; only
        /// CreateDCObj and ReleaseDCObj change them.
        /// </summary>
        private nint hdcSrc;
        private nint hdcDest;
        private nint hBitmap;
        /// <summary>
        /// Object that was selected into hdcDest before hBitmap; ReleaseDCObj selects it back so
        /// the bitmap can be deleted.
        /// </summary>
        nint hOld;
        public BltbitCapture() : base()
        {
        }

        /// <summary>
        /// Last window rectangle seen by Resize; it starts all zero, so the first Resize that reads
        /// a non-empty rectangle always replaces RectWin32.
        /// </summary>
        Native.RECT _cacheRect;
        /// <summary>
        /// Cleared when capture starts and set after the capture thread has released its DCs;
        /// volatile because StopCapture polls it from another thread.
        /// </summary>
        private volatile bool _captureOver = true;
        public int Init(Core.Contracts.JsonContracts.DisplayInitial initialJson, out System.Windows.Rect rect)
        {
            Init();
            if (!_isScreen)
            {
                _hwnd = new IntPtr(initialJson.hwnd);
            }
            rect = new System.Windows.Rect();
            // Only the part of the requested rect that lies on the screen is captured.
            rect = System.Windows.Rect.Intersect(initialJson.screenRect, initialJson.rect);
            // An odd full-screen size is rounded down so it stays on the screen, and an odd
            // partial size is rounded up: 1081 on a 1081-high screen becomes 1080, while a partial
            // 301 becomes 302.
            if (rect.Height == initialJson.screenRect.Height)
            {
                rect.Height = CellingToEven(rect.Height, true);
            }
            else
            {
                rect.Height = CellingToEven(rect.Height, false);
            }
            if (rect.Width == initialJson.screenRect.Width)
            {
                rect.Width = CellingToEven(rect.Width, true);
            }
            else
            {
                rect.Width = CellingToEven(rect.Width, false);
            }
            // The rect is relative to the screen, so the screen's top-left point is added to get
            // desktop coordinates.
            RectWin32 = Utilities.Win32.DWM.Rect.FromLTWH(
                (int)(initialJson.screenLTPoint.X + rect.X),
                (int)(initialJson.screenLTPoint.Y + rect.Y),
                (int)rect.Width,
                (int)rect.Height
            );
            System.Diagnostics.Trace.TraceInformation($"Custom Final Rect:X:{rect.X}-Y:{rect.Y}-W:{rect.Width}-H:{rect.Height}");
            // A width that is not a multiple of 8 has its missing columns split into two offsets,
            // the larger first: width 1365 leaves 5, so dec is 3 and the offsets are [2,1], while
            // 1366 gives [1,1].
            if (RectWin32.Value.Width % 8 != 0)
            {
                var dec = 8 - RectWin32.Value.Width % 8;
                if (dec % 2 != 0)
                    destOffset = [dec / 2 + 1, dec / 2];
                else
                    destOffset = [dec / 2, dec / 2];
            }
            this.CreateDCObj();
            return 0;
        }
        public override int StartCapture(Action<FrameModel> frameCallBack)
        {
            // Cleared before the thread starts, so a StopCapture issued straight away still waits
            // for the thread.
            _captureOver = false;
            FunctionInvoke.InvokeByThread(CaptureThread, "BltBitCaptureThread");
            return base.StartCapture(frameCallBack);
        }
        public int StartDeviceCapture(Action<FrameYuvModel> frameCallBack)
        {
            return 0;
        }
        private void CaptureThread()
        {
            this._lastElapsed = Kernel32.SystemRelativeMillisecond();
            while (true)
            {
                if (IsStop)
                {
                    break;
                }
                if (this.IsPause)
                {
                    Thread.Sleep(100);
                    continue;
                }
                if (ItemDestroyed)
                {
                    WriteLine("BltBitCapture Item Destoryed!");
                    break;
                }
                if (Iconic)
                {
                    Thread.Sleep(100);
                    continue;
                }
                // A failed blit rebuilds every GDI object, and that rebuild also picks up a moved
                // or resized window through Resize.
                if (!GetBltbit())
                {
                    Thread.Sleep(5);
                    ReleaseDCObj();
                    CreateDCObj();
                    continue;
                }
                // FromHbitmap turns the GDI bitmap into a GDI+ bitmap, and Clone crops it to the
                // capture size in 32bpp ARGB.
                using (var bit = System.Drawing.Image.FromHbitmap(hBitmap))
                using (var ret = bit.Clone(System.Drawing.Rectangle.FromLTRB(0, 0, RectWin32.Value.Width, RectWin32.Value.Height),
                            System.Drawing.Imaging.PixelFormat.Format32bppArgb))
                {
                    var lockedBitmap = ret.LockBits(System.Drawing.Rectangle.FromLTRB(0, 0, RectWin32.Value.Width, RectWin32.Value.Height), System.Drawing.Imaging.ImageLockMode.ReadOnly, bit.PixelFormat);
                    // A frame is handed over only while the queue holds at most one frame;
                    // otherwise this frame is dropped.
                    if (FrameQueue.Count <= 1)
                    {
                        var elapsed = Kernel32.SystemRelativeMillisecond();
                        // Scan0 points into the locked bits, which are unlocked right after the
                        // callback, so the receiver must copy the pixels before it returns. Dur is
                        // the gap since the last delivered frame in 90 kHz ticks, so 40 ms gives
                        // 3600.
                        _frameCallBack?.Invoke(new FrameModel(lockedBitmap.Scan0, lockedBitmap.Stride * RectWin32.Value.Height, lockedBitmap.Width, lockedBitmap.Height)
                        {
                            Length = lockedBitmap.Stride * RectWin32.Value.Height,
                            Stride = lockedBitmap.Stride,
                            Dur = (elapsed - _lastElapsed) * 90
                        });
                        _lastElapsed = elapsed;
                    }
                    ret.UnlockBits(lockedBitmap);
                }
            }
            // Runs on the capture thread after the loop ends, before _captureOver lets StopCapture
            // return.
            ReleaseDCObj();
            _captureOver = true;
        }

        /// <summary>
        /// A screen DC covers the whole screen, so the copy starts at the rectangle's left and top,
        /// while a window DC starts at the window, so it copies from 0,0. Returns false when BitBlt
        /// fails.
        /// </summary>
        private bool GetBltbit()
        {
            if (_isScreen)
                return GDI.BitBlt(hdcDest, 0, 0, RectWin32.Value.Width, RectWin32.Value.Height, hdcSrc, RectWin32.Value.Left,
                    RectWin32.Value.Top, TernaryRasterOperations.SRCCOPY);
            else
                return GDI.BitBlt(hdcDest, 0, 0, RectWin32.Value.Width, RectWin32.Value.Height, hdcSrc, 0,
                0, TernaryRasterOperations.SRCCOPY);
        }

        public override void StopCapture()
        {
            // Sets IsStop, which both loops check at the top of each pass.
            base.StopCapture();
            // Waits until the send and capture threads have left their loops, so nothing is
            // delivered after StopCapture returns.
            while (!_sendOver || !_captureOver)
            {
                Thread.Sleep(10);
            }
        }
        public override void Resume()
        {
            // Restarts the Dur clock so the first frame after a pause does not include the paused
            // time.
            this._lastElapsed = Kernel32.SystemRelativeMillisecond();
            base.Resume();
        }
        void CreateDCObj()
        {
            if (_isScreen)
            {
                // The region clips the screen DC to the capture rectangle through
                // DCX_INTERSECTRGN.
                var nrect = RectWin32.Value;
                var rgn = GDI.CreateRectRgn(nrect.Left, nrect.Top, nrect.Right, nrect.Bottom);
                hdcSrc = NativeSharedMethods.GetDCEx(_hwnd, rgn, DeviceContextValues.DCX_WINDOW | DeviceContextValues.DCX_CACHE | DeviceContextValues.DCX_INTERSECTRGN | DeviceContextValues.DCX_LOCKWINDOWUPDATE);
            }
            else
            {
                // Releases the previous window DC first, because this also runs when the DCs are
                // rebuilt.
                NativeSharedMethods.ReleaseDC(_hwnd, hdcSrc);
                hdcSrc = NativeSharedMethods.GetDC(_hwnd);
            }
            hdcDest = GDI.CreateCompatibleDC(hdcSrc);
            // Resize runs before the bitmap is created, so the bitmap is sized from RectWin32 as
            // Resize leaves it, which may be the window rectangle from GetWindowRect.
            Resize();
            hBitmap = GDI.CreateCompatibleBitmap(hdcSrc, RectWin32.Value.Width, RectWin32.Value.Height);
            hOld = GDI.SelectObject(hdcDest, hBitmap);
        }
        void ReleaseDCObj()
        {
            // The original object goes back in before DeleteObject, because GDI does not delete a
            // bitmap that is still selected into a DC.
            GDI.SelectObject(hdcDest, hOld);
            GDI.DeleteObject(hBitmap);
            GDI.DeleteDC(hdcDest);
            NativeSharedMethods.ReleaseDC(_hwnd, hdcSrc);

        }

        public void Resize()
        {
            Native.RECT nrect = new Native.RECT();
            NativeSharedMethods.GetWindowRect(_hwnd, ref nrect);
            // An unchanged window rectangle leaves RectWin32 as it is.
            if (_cacheRect.Equals(nrect))
                return;
            RectWin32 = new(nrect.Left, nrect.Top, nrect.Right, nrect.Bottom);
            _cacheRect = nrect;
        }
    }
}
