// Stand-in for the Direct3D preview renderer (Renderer.Core, an outside GPU engine): the image
// source the phone previews bind to keeps the surface size and format it is set up with but draws
// nothing, and the plain memory copy the capture path uses.
using System;
using System.Windows.Interop;

namespace Renderer.Core
{
    public enum FrameFormat
    {
        BGRA32,
        BGRX,
        YUVNV12,
        I420P,
    }

    public class D3DImageSource : D3DImage, IDisposable
    {
        public new int PixelWidth { get; private set; }
        public new int PixelHeight { get; private set; }
        public FrameFormat Format { get; private set; }

        public void SetupSurface(int width, int height, FrameFormat format)
        {
            PixelWidth = width;
            PixelHeight = height;
            Format = format;
        }

        public void Render(IntPtr data, int pitch) { }

        public void Render(IntPtr y, int yPitch, IntPtr u, int uPitch, IntPtr v, int vPitch) { }

        public void Dispose() { }
    }

    public static class Interop
    {
        public static unsafe void Memcpy(IntPtr dest, IntPtr src, int length)
        {
            Buffer.MemoryCopy((void*)src, (void*)dest, length, length);
        }
    }
}
