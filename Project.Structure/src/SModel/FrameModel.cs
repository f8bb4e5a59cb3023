/*
 * Wraps raw frame pixels as an unmanaged pointer along with size, stride and timing fields. A
 * frame can point at caller memory, at a byte array copied into unmanaged memory, or at a locked
 * solid-colour bitmap; Dispose releases only the last two. A ManualResetEvent lets callers mark
 * the frame busy with lockIt and free again with Unlock.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Threading;

namespace Project.Structure.SModel
{
    /// <summary>
    /// Wraps an unmanaged frame buffer. Dispose frees only memory this class allocated itself;
    /// otherwise whoever allocated intp keeps ownership of that memory.
    /// </summary>
    public class FrameModel : IDisposable
    {
        /// <summary>
        /// Starts unsignaled; Unlock sets it and lockIt resets it.
        /// </summary>
        private ManualResetEvent _lock = new ManualResetEvent(false);
        private bool _ownsBuffer;
        private Bitmap _bitmap;
        private System.Drawing.Imaging.BitmapData _bitmapData;

        /// <summary>
        /// Keeps src without copying it and without taking ownership, so Dispose leaves that memory
        /// alone; Stride stays 0 until it is set.
        /// </summary>
        public FrameModel(IntPtr src, int length, int width, int height)
        {
            Length = length;
            Width = width;
            Height = height;
            intp = src;
        }

        public FrameModel(IntPtr src, int length, int width, int height, bool isCopy)
        {
            Length = length;
            Width = width;
            Height = height;
            intp = src;
        }

        /// <summary>
        /// Copies buf into newly allocated unmanaged memory that this instance owns and frees on
        /// Dispose; Width, Height and Stride stay 0. A null buf throws at buf.Length.
        /// </summary>
        public FrameModel(byte[] buf)
        {
            Length = buf.Length;
            intp = Marshal.AllocHGlobal(Length);
            _ownsBuffer = true;
            Marshal.Copy(buf, 0, intp, Length);
        }

        /// <summary>
        /// Builds a 100x100 solid frame. The length 40000 and stride 400 assume 4 bytes per pixel
        /// (100 * 4 = 400, 400 * 100 = 40000). The bitmap stays locked until Dispose.
        /// </summary>
        public static FrameModel FromPureColor(System.Drawing.Color color)
        {
            var bitmap = new Bitmap(100, 100);
            using (var g = Graphics.FromImage(bitmap))
            {
                g.Clear(color);
                g.Flush();
            }

            var data = bitmap.LockBits(Rectangle.FromLTRB(0, 0, 100, 100),
              System.Drawing.Imaging.ImageLockMode.ReadOnly,
              bitmap.PixelFormat);

            // The object initializer can set the private fields because it runs inside the class;
            // keeping the bitmap and its lock data lets Dispose unlock and release them.
            return new FrameModel(data.Scan0, 40000, 100, 100)
            {
                Stride = 400,
                _bitmap = bitmap,
                _bitmapData = data
            };
        }

        public long Index { get; set; }
        public IntPtr intp { get; }
        public int Length { get; set; }
        public int Stride { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public ulong Dur { get; set; }
        public int Tms { get; set; }

        /// <summary>
        /// Each release clears its flag or field, so a second Dispose frees nothing twice. The bits
        /// are unlocked before the bitmap is disposed.
        /// </summary>
        public void Dispose()
        {
            if (_ownsBuffer)
            {
                Marshal.FreeHGlobal(intp);
                _ownsBuffer = false;
            }
            if (_bitmap != null)
            {
                _bitmap.UnlockBits(_bitmapData);
                _bitmap.Dispose();
                _bitmap = null;
            }
        }

        internal void Unlock()
        {
            _lock.Set();
        }

        internal void lockIt()
        {
            _lock.Reset();
        }
    }
}
