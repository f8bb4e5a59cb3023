// Stand-in for Imazen.WebP (a wrapper of the native libwebp, not served): the decode ImageHelper
// calls, handed on to the served managed decoder Sdcb.SimdCodecs.Webp, so no native library loads.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using Sdcb.SimdCodecs.Webp;

namespace Imazen.WebP.Extern
{
    public static class LoadLibrary
    {
        /// <summary>The managed decoder needs no native library: nothing to load.</summary>
        public static void LoadWebPOrFail()
        {
        }
    }
}

namespace Imazen.WebP
{
    public class SimpleDecoder
    {
        /// <summary>Decodes the first length bytes of WebP data into a 32-bit ARGB bitmap.</summary>
        public Bitmap DecodeFromBytes(byte[] data, long length)
        {
            var image = WebpDecoder.Decode(data.AsSpan(0, (int)length), default);
            byte[] pixels = image.Rgba;
            // GDI+ keeps 32-bit pixels as B, G, R, A.
            for (int i = 0; i < pixels.Length; i += 4)
            {
                (pixels[i], pixels[i + 2]) = (pixels[i + 2], pixels[i]);
            }
            var bitmap = new Bitmap(image.Width, image.Height, PixelFormat.Format32bppArgb);
            var bits = bitmap.LockBits(new Rectangle(0, 0, image.Width, image.Height), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
            for (int y = 0; y < image.Height; y++)
            {
                Marshal.Copy(pixels, y * image.Width * 4, bits.Scan0 + y * bits.Stride, image.Width * 4);
            }
            bitmap.UnlockBits(bits);
            return bitmap;
        }
    }
}
