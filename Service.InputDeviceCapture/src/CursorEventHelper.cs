/*
 * Polls the system cursor every 200 ms on a background task and publishes a CursorEventArgs each
 * time the visible cursor's handle changes, carrying a rendered ARGB bitmap, its hotspot and a
 * short ID. The constructor runs once through the lazy singleton. It first loads the standard
 * system cursor handles into static fields and then builds the observable. GetCursorID and IsArrow
 * compare each polled handle against those fields, so InitCursorH has to run before polling
 * begins. Publish().RefCount() makes all subscribers share one polling loop, which starts with the
 * first subscription and is cancelled when the last one is disposed.
 */
using System;
using System.Drawing.Imaging;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Runtime.InteropServices;
using System.Timers;
using System.Drawing;
using Utilities.Win32;

namespace Service.InputDeviceCapture
{
    class CursorEventHelper
    {
        /// <summary>
        /// Lazy defers construction, and with it handle loading, until CursorEvents is first read,
        /// and builds a single instance even under concurrent first access.
        /// </summary>
        private static readonly Lazy<CursorEventHelper> Singleton = new Lazy<CursorEventHelper>(() =>
        {
            return new CursorEventHelper();
        });

        private readonly IObservable<CursorEventArgs> _cursorObservable;

        [DllImport("user32.dll", EntryPoint = "LoadCursor")]
        private static extern IntPtr LoadCursor(IntPtr hInstance, IDC_STANDARD_CURSORS lpCursorName);

        /// <summary>
        /// Shared system cursor handles filled by InitCursorH; they are compared by value against
        /// polled handles, and they stay zero until the singleton is constructed.
        /// </summary>
        internal static IntPtr
            ArrowHCursor,
            HandHCursor,
            EWHCursor,
            NESWHCursor,
            NWSEHCursor,
            NSHCursor,
            UNAVAHCursor,
            CrossHCursor,
            MoveHCursor,
            IBeamHCursor,
            BusyHCursor,
            WaitHCursor,
            UpHCursor;

        public static IObservable<CursorEventArgs> CursorEvents => Singleton.Value._cursorObservable;

        private CursorEventHelper()
        {
            InitCursorH();

            // Each call of this factory starts its own loop, and the Publish().RefCount() chained
            // below ensures it is called once per active group of subscribers rather than once per
            // subscriber.
            _cursorObservable = Observable.Create<CursorEventArgs>(observer =>
            {
                // Cancelled by the disposable returned below; cancelling makes the pending
                // Task.Delay throw OperationCanceledException, which ends the loop quietly.
                var cts = new CancellationTokenSource();

                // 独立線程輪詢
                Task.Run(async () =>
                {
                    // Last handle that passed the checks; starting at zero means the first visible
                    // cursor is always processed.
                    var hCursor = IntPtr.Zero;

                    try
                    {
                        while (!cts.Token.IsCancellationRequested)
                        {
                            var ci = new Native.CURSORINFO();

                            ci.cbSize = Marshal.SizeOf(typeof(Native.CURSORINFO));

                            if (!User32.GetCursorInfo(ref ci))
                            {
                                await Task.Delay(200, cts.Token); continue;
                            }
                            else
                                if (hCursor == ci.hCursor)
                            {
                                // The same handle as the previous poll means no change, so nothing
                                // is rendered or emitted.
                                await Task.Delay(200, cts.Token); continue;
                            }
                            else
                                    if (!(ci.flags == 1))
                            {
                                // A flags value of 1 is CURSOR_SHOWING; hidden cursors are
                                // skipped, and hCursor is left unchanged, so the cursor is
                                // reported once it reappears.
                                await Task.Delay(200, cts.Token); continue;
                            }

                            // 如果滑鼠光标現在正好是相同, 則不繼續
                            hCursor = ci.hCursor;

                            // Stays null if copying or reading the icon fails; in that case
                            // nothing is emitted, and because hCursor is already updated, this
                            // handle is not retried until the cursor changes.
                            Bitmap image = null;
                            var cursorPoint = Point.Empty;

                            // Works on a copy so the system-owned cursor is never destroyed; the
                            // copy is released in the outer finally.
                            var rawIconCursorHandle = User32.CopyIcon(ci.hCursor);

                            if (rawIconCursorHandle != IntPtr.Zero)
                            {
                                try
                                {
                                    var icInfo = new Native.NativeSharedMethods1.ICONINFO();

                                    // GetIconInfo allocates mask and color bitmaps that the caller
                                    // owns, hence the inner finally that deletes them.
                                    if (Native.NativeSharedMethods1.GetIconInfo(rawIconCursorHandle, ref icInfo))
                                    {
                                        try
                                        {
                                            // Icon.FromHandle does not take ownership, so
                                            // disposing the Icon leaves rawIconCursorHandle for
                                            // DestroyIcon to release.
                                            using (var icon = Icon.FromHandle(rawIconCursorHandle))
                                            {
                                                cursorPoint = new Point((int)icInfo.xHotspot, (int)icInfo.yHotspot);
                                                // A 32-bit ARGB bitmap cleared to transparent keeps
                                                // the cursor's transparent areas, instead of
                                                // painting them over a solid background.
                                                image = new Bitmap(icon.Width, icon.Height, PixelFormat.Format32bppArgb);
                                                using (var gphImage = Graphics.FromImage(image))
                                                {
                                                    gphImage.Clear(Color.Transparent);
                                                    gphImage.DrawIcon(icon, new Rectangle(0, 0, icon.Width, icon.Height));
                                                }
                                            }
                                        }
                                        finally
                                        {
                                            // 釋放在GetIconInfo中创建的位图
                                            if (icInfo.hbmMask != IntPtr.Zero)
                                                GDI.DeleteObject(icInfo.hbmMask);
                                            // Monochrome cursors have no color bitmap, so hbmColor
                                            // can be zero; hence the check on each handle.
                                            if (icInfo.hbmColor != IntPtr.Zero)
                                                GDI.DeleteObject(icInfo.hbmColor);
                                        }
                                    }
                                }
                                finally
                                {
                                    // Runs whether or not GetIconInfo succeeded, so the copied
                                    // icon handle is freed on every path.
                                    User32.DestroyIcon(rawIconCursorHandle);
                                }
                            }

                            if (image != null)
                            {
                                // IsSystem is true when the raw handle value is below 0x2000;
                                // TimeStamp is later read back by EventTime.
                                observer.OnNext(new CursorEventArgs()
                                {
                                    IconImage = image,
                                    IsArrow = (ci.hCursor == ArrowHCursor),
                                    IsSystem = (ci.hCursor < 0x2000),
                                    ID = GetCursorID(ci.hCursor),
                                    HotSpot = cursorPoint,
                                    TimeStamp = (ulong)Environment.TickCount
                                });
                            }

                            // The same 200 ms interval as the skip paths, so every iteration waits
                            // once.
                            await Task.Delay(200, cts.Token);
                        }
                    }
                    catch (OperationCanceledException)
                    {

                    }
                    catch (Exception ex)
                    {
                        // Any unexpected failure, such as a GDI error, ends the stream for all
                        // subscribers sharing this loop.
                        observer.OnError(ex);
                    }
                    finally
                    {
                        observer.OnCompleted();
                    }
                }, cts.Token);

                // Disposing stops the background loop through the token, and completion is then
                // signalled in its finally.
                return Disposable.Create(() =>
                {
                    cts.Cancel();
                });
            })
            .Publish().RefCount();
        }

        /// <summary>
        /// Standard cursor resource ordinals passed to LoadCursor in place of a name pointer.
        /// </summary>
        private enum IDC_STANDARD_CURSORS
        {
            IDC_ARROW = 32512,
            IDC_IBEAM = 32513,
            IDC_WAIT = 32514,
            IDC_CROSS = 32515,
            IDC_UPARROW = 32516,
            IDC_SIZE = 32640,
            IDC_ICON = 32641,
            IDC_SIZENWSE = 32642,
            IDC_SIZENESW = 32643,
            IDC_SIZEWE = 32644,
            IDC_SIZENS = 32645,
            IDC_SIZEALL = 32646,
            IDC_NO = 32648,
            IDC_HAND = 32649,
            IDC_APPSTARTING = 32650,
            IDC_HELP = 32651,
        }

        /// <summary>
        /// With a zero instance handle, LoadCursor returns the shared system cursor handles, which
        /// match what GetCursorInfo reports for those cursors.
        /// </summary>
        private void InitCursorH()
        {
            ArrowHCursor = LoadCursor(IntPtr.Zero, IDC_STANDARD_CURSORS.IDC_ARROW);
            HandHCursor = LoadCursor(IntPtr.Zero, IDC_STANDARD_CURSORS.IDC_HAND);
            EWHCursor = LoadCursor(IntPtr.Zero, IDC_STANDARD_CURSORS.IDC_SIZEWE);
            NESWHCursor = LoadCursor(IntPtr.Zero, IDC_STANDARD_CURSORS.IDC_SIZENESW);
            NWSEHCursor = LoadCursor(IntPtr.Zero, IDC_STANDARD_CURSORS.IDC_SIZENWSE);
            NSHCursor = LoadCursor(IntPtr.Zero, IDC_STANDARD_CURSORS.IDC_SIZENS);
            UNAVAHCursor = LoadCursor(IntPtr.Zero, IDC_STANDARD_CURSORS.IDC_NO);
            CrossHCursor = LoadCursor(IntPtr.Zero, IDC_STANDARD_CURSORS.IDC_CROSS);
            MoveHCursor = LoadCursor(IntPtr.Zero, IDC_STANDARD_CURSORS.IDC_SIZEALL);
            IBeamHCursor = LoadCursor(IntPtr.Zero, IDC_STANDARD_CURSORS.IDC_IBEAM);
            BusyHCursor = LoadCursor(IntPtr.Zero, IDC_STANDARD_CURSORS.IDC_APPSTARTING);
            WaitHCursor = LoadCursor(IntPtr.Zero, IDC_STANDARD_CURSORS.IDC_WAIT);
            UpHCursor = LoadCursor(IntPtr.Zero, IDC_STANDARD_CURSORS.IDC_UPARROW);
        }

        /// <summary>
        /// Returns a short name for a known system cursor; any other handle falls back to its
        /// numeric value, so custom cursors still get a stable ID while the handle lives.
        /// </summary>
        public static string GetCursorID(IntPtr cursorHandle)
        {
            if (ArrowHCursor == cursorHandle)
                return "arrow";
            if (HandHCursor == cursorHandle)
                return "hand";
            if (UNAVAHCursor == cursorHandle)
                return "no";
            if (BusyHCursor == cursorHandle)
                return "busy";
            if (WaitHCursor == cursorHandle)
                return "wait";
            if (NSHCursor == cursorHandle)
                return "ns";
            if (EWHCursor == cursorHandle)
                return "ew";
            if (NESWHCursor == cursorHandle)
                return "nesw";
            if (NWSEHCursor == cursorHandle)
                return "nwse";
            if (MoveHCursor == cursorHandle)
                return "move";
            if (CrossHCursor == cursorHandle)
                return "cross";
            if (IBeamHCursor == cursorHandle)
                return "ibeam";
            if (UpHCursor == cursorHandle)
                return "up";

            // For example, a handle equal to none of the loaded fields yields its decimal value as
            // text.
            return cursorHandle.ToString();
        }
    }
}
