// Stand-in for the same Direct3D renderer as the media player (040) carries it, under the player's
// namespaces: a software surface that takes packed 32-bit frames only, so CheckFormat sends the
// player down its own ARGB32 fallback (the decoder converts each frame); YUV planes are not drawn.
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Service.GFFMediaPlayer.Imaging;

namespace Service.GFFMediaPlayer
{
    public enum FrameFormat { NV12, YV12, ARGB32 }

    public interface IRenderSource : IDisposable
    {
        ImageSource ImageSource { get; }
        bool CheckFormat(FrameFormat format);
        void SetupSurface(int width, int height, int stride, FrameFormat format);
        void Render(IntPtr buffer);
        void Render(IntPtr y, int yPitch, IntPtr u, int uPitch, IntPtr v, int vPitch);
        void Refresh();
        PlanarImage GetPlanarImage(PixelAlignmentType type);
    }

    public class D3DImageSource : IRenderSource
    {
        private readonly object _sync = new object();
        private WriteableBitmap _bitmap;
        private byte[] _frame;
        private int _stride;

        public ImageSource ImageSource => _bitmap;

        public bool CheckFormat(FrameFormat format) => format == FrameFormat.ARGB32;

        /// <summary>Must run on the UI thread; frames may then come from any thread.</summary>
        public void SetupSurface(int width, int height, int stride, FrameFormat format)
        {
            lock (_sync)
            {
                _stride = Math.Max(stride, width * 4);
                _frame = new byte[_stride * height];
                _bitmap = new WriteableBitmap(width, height, 96, 96, PixelFormats.Bgra32, null);
            }
        }

        /// <summary>The frame is copied at once, as the caller's buffer lives only for the call.</summary>
        public void Render(IntPtr buffer)
        {
            if (buffer == IntPtr.Zero) return;
            lock (_sync)
            {
                if (_bitmap == null) return;
                Marshal.Copy(buffer, _frame, 0, _frame.Length);
            }
            Show();
        }

        public void Render(IntPtr y, int yPitch, IntPtr u, int uPitch, IntPtr v, int vPitch) { }

        public void Refresh()
        {
            lock (_sync)
            {
                if (_bitmap == null) return;
                Array.Clear(_frame);
            }
            Show();
        }

        public PlanarImage GetPlanarImage(PixelAlignmentType type)
        {
            lock (_sync)
                return _bitmap == null ? null : new PlanarImage(_bitmap.PixelWidth, _bitmap.PixelHeight, type, (byte[])_frame.Clone());
        }

        private void Show()
        {
            var bitmap = _bitmap;
            if (bitmap == null) return;
            Action write = () =>
            {
                lock (_sync)
                    if (bitmap == _bitmap)
                        bitmap.WritePixels(new Int32Rect(0, 0, bitmap.PixelWidth, bitmap.PixelHeight), _frame, _stride, 0);
            };
            if (bitmap.Dispatcher.CheckAccess()) write();
            else bitmap.Dispatcher.BeginInvoke(write);
        }

        public void Dispose()
        {
            lock (_sync) _bitmap = null;
        }
    }
}

namespace Service.GFFMediaPlayer.Imaging
{
    public enum PixelAlignmentType { BGRA }

    /// <summary>A copy of the surface's pixels, one byte array per plane.</summary>
    public class PlanarImage
    {
        public PlanarImage(int width, int height, PixelAlignmentType pixelType, params byte[][] planes)
        {
            Width = width;
            Height = height;
            PixelType = pixelType;
            Planes = planes;
        }

        public int Width { get; }
        public int Height { get; }
        public PixelAlignmentType PixelType { get; }
        public byte[][] Planes { get; }
    }
}
