/*
 * Loads, decodes, resizes, crops, rotates and saves images, moving between GDI+ bitmaps and WPF
 * BitmapSource objects. Byte input reaches WPF's BitmapImage either directly or, when IsWebp flags
 * WebP data, after SimpleDecoder decodes it and the result is re-encoded as PNG. GDI+ bitmaps
 * reach WPF through TransForm and its siblings, which go through an HBITMAP that is freed with the
 * gdi32 DeleteObject import. GetThumbnailDataFromStream decodes at a reduced size, and
 * ConvertThumbnailImage cuts a centered region and encodes it as JPEG. Metadata orientation is
 * applied in several separate places. No state is kept between calls, and many methods catch every
 * exception and return null or false.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Imazen.WebP;
using Imazen.WebP.Extern;
using Utilities.FileOperation;
using Color = System.Drawing.Color;
using Encoder = System.Drawing.Imaging.Encoder;
using PixelFormat = System.Drawing.Imaging.PixelFormat;
using Point = System.Drawing.Point;
using Rectangle = System.Drawing.Rectangle;

namespace Utilities.UI.Photo;

public static class ImageHelper
{
    /// <summary>
    /// GetHbitmap allocates an unmanaged GDI bitmap that the garbage collector never reclaims, so
    /// the methods that call GetHbitmap pass the handle here once the WPF copy has been created.
    /// </summary>
    [DllImport("gdi32")]
    private static extern int DeleteObject(IntPtr o);


    /// <summary>
    /// 把一个byte[]转化为一个BitmapSource
    /// </summary>
    /// <param name="IconByte"></param>
    /// <returns></returns>
    public static BitmapSource GetBitMapSource(byte[] IconByte)
    {
        BitmapSource returnSource = null;
        try
        {
            // A null or empty array skips all work, and the method returns null. Any decoding or
            // resizing failure is also turned into null by the catch below.
            if (IconByte == null || IconByte.Length == 0)
            {
            }
            else
            {
                var stream = new MemoryStream(IconByte);
                // The stream-backed Bitmap is copied into a second Bitmap so the pixels no longer
                // depend on the stream, which is closed just after. KiResizeImage then stretches
                // the copy to a fixed 42×42 without keeping the aspect ratio.
                var kiResizeImage = KiResizeImage(new Bitmap(new Bitmap(stream)), 42, 42, 0);
                stream.Close();
                // TransForm already disposes the bitmap it converts.
                returnSource = TransForm(kiResizeImage);
                kiResizeImage.Dispose();
            }
        }
        catch
        {
            returnSource = null;
        }

        return returnSource;
    }

    /// <summary>
    /// 在线头像缓存
    /// </summary>
    /// <param name="IconByte"></param>
    /// <param name="size"></param>
    /// <returns></returns>
    public static BitmapSource GetBitMapSource(byte[] IconByte, int size)
    {
        BitmapSource returnSource = null;
        try
        {
            // This is the same pipeline as the 42-pixel overload, but the output is a size×size
            // square, so a non-square source is stretched; for example, 200×100 with size 64
            // becomes 64×64.
            if (IconByte == null || IconByte.Length == 0)
            {
            }
            else
            {
                Image image = null;
                using (var ms = new MemoryStream(IconByte))
                {
                    // 必须显式写入数据，否则会抛出“内存中没有图像数据”
                    ms.Write(IconByte, 0, IconByte.Length);
                    image = Image.FromStream(ms, true);
                }

                // new Bitmap(image) copies the decoded frame into a plain GDI+ bitmap before
                // KiResizeImage draws it at the requested size.
                var kiResizeImage = KiResizeImage(new Bitmap(image), size, size, 0);

                returnSource = TransForm(kiResizeImage);

                kiResizeImage.Dispose();
            }
        }
        catch (Exception e)
        {
            returnSource = null;
        }

        return returnSource;
    }

    /// <summary>
    /// 获取云盘头像
    /// </summary>
    /// <param name="IconByte"></param>
    /// <returns></returns>
    public static BitmapSource GetDownLoadBitMapSource(byte[] IconByte, int width, int height)
    {
        BitmapSource returnSource = null;
        try
        {
            // Null or empty bytes give null. Otherwise the image is stretched to exactly
            // width×height, so only dimensions matching the source's aspect ratio avoid
            // distortion.
            if (IconByte == null || IconByte.Length == 0)
            {
            }
            else
            {
                Image image = null;
                using (var ms = new MemoryStream(IconByte))
                {
                    ms.Write(IconByte, 0, IconByte.Length);
                    image = Image.FromStream(ms, true);
                }

                var kiResizeImage = KiResizeImage(new Bitmap(image), width, height, 0);

                returnSource = TransForm(kiResizeImage);

                kiResizeImage.Dispose();
            }
        }
        catch (Exception e)
        {
            returnSource = null;
        }

        return returnSource;
    }

    /// <summary>
    /// 聊天界面处理图片
    /// </summary>
    /// <param name="IconPath"></param>
    /// <returns></returns>
    public static BitmapSource ReadChatImage(string IconPath)
    {
        BitmapSource bitmapSource = null;
        // A missing file returns null without throwing.
        if (File.Exists(IconPath))
        {
            try
            {
                // The file is opened with read and write access, so a read-only or locked file
                // throws here and the catch returns null.
                var imageFileStream = new FileStream(IconPath, FileMode.Open, FileAccess.ReadWrite);
                var imageBytes = new byte[imageFileStream.Length];
                imageFileStream.Read(imageBytes, 0, imageBytes.Length);
                imageFileStream.Close();
                if (imageBytes != null)
                {
                    // ConvertBytesToBitmapSource handles WebP detection and metadata orientation,
                    // so chat images get both.
                    bitmapSource = ConvertBytesToBitmapSource(imageBytes);
                }
            }
            catch (Exception e)
            {
                bitmapSource = null;
            }
        }

        return bitmapSource;
    }

    /// <summary>
    /// 检查头32字节是否包含WEBP字符串
    /// </summary>
    /// <param name="ImageData">二进制图片数据流</param>
    public static bool IsWebp(byte[] ImageData)
    {
        bool result = false;
        // Buffers shorter than 32 bytes return false without being examined; for example, a
        // 20-byte array is rejected even if it contains the text.
        if (ImageData != null && ImageData.Length >= 32)
        {
            try
            {
                byte[] headData = new byte[32];
                Array.Copy(ImageData, headData, 32);
                // The first 32 bytes are decoded as UTF-8 and searched anywhere for the text
                // "WEBP"; a RIFF WebP file carries it at byte offset 8, inside this window. Bytes
                // that aren't valid text become replacement characters and don't stop the search.
                if (System.Text.Encoding.UTF8.GetString(headData).Contains("WEBP"))
                {
                    result = true;
                }
            }
            catch (Exception ex)
            {
            }
        }
        return result;
    }


    /// <summary>
    /// 转化成BitmapSource
    /// </summary>
    /// <param name="ImageData"></param>
    /// <returns></returns>
    public static BitmapSource ConvertBytesToBitmapSource(byte[] ImageData, int maxWidth = -1, int maxHeight = -1)
    {
        // Null or empty input returns null before any stream is created.
        if (ImageData == null || ImageData.Length == 0)
        {
            return null;
        }

        MemoryStream ms = null;
        // For WebP, the native library is loaded before SimpleDecoder is constructed, and the
        // decoded GDI+ bitmap is saved into ms as PNG. Everything after this branch therefore
        // reads either PNG or the caller's original bytes. A null decode result returns null.
        if (IsWebp(ImageData))
        {
            ms = new MemoryStream();

            LoadLibrary.LoadWebPOrFail();
            var wdecoder = new SimpleDecoder();
            var res = wdecoder.DecodeFromBytes(ImageData, ImageData.Length);
            if (res == null)
            {
                return null;
            }

            // Saving leaves ms positioned at its end, which is why the position is reset before
            // the metadata read.
            res.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
            res.Dispose();
        }
        else
        {
            ms = new MemoryStream(ImageData);
        }

        var bitmapImage = new BitmapImage();

        try
        {
            ms.Position = 0;
            //查看图片，如果图片被旋转的话修改图片
            Rotation? tagImageRotate = Rotation.Rotate0;
            try
            {
                // DelayCreation lets the frame's metadata be read without decoding pixels. If the
                // format has no metadata or the query throws, the empty catch keeps Rotate0.
                var metadata = BitmapFrame.Create(ms, BitmapCreateOptions.DelayCreation, BitmapCacheOption.None).Metadata as BitmapMetadata;

                if (metadata != null && metadata.ContainsQuery("System.Photo.Orientation"))
                {
                    var orientation = metadata.GetQuery("System.Photo.Orientation");

                    // Only orientation values 3, 6 and 8 are honoured, mapping to 180°, 90° and
                    // 270°. The value 1 and mirrored values such as 2 or 5 leave Rotation at
                    // Rotate0. For example, a photo tagged 6 is decoded with Rotation set to
                    // Rotate90.
                    if (orientation != null && Convert.ToUInt16(orientation) == 3)
                    {
                        tagImageRotate = Rotation.Rotate180;
                    }
                    else if (orientation != null && Convert.ToUInt16(orientation) == 6)
                    {
                        tagImageRotate = Rotation.Rotate90;
                    }
                    else if (orientation != null && Convert.ToUInt16(orientation) == 8)
                    {
                        tagImageRotate = Rotation.Rotate270;
                    }
                }
            }
            catch (Exception e)
            {
            }

            // BitmapFrame.Create has consumed part of the stream, so it is rewound again before
            // BitmapImage reads it.
            ms.Position = 0;
            bitmapImage.BeginInit();
            bitmapImage.CreateOptions = BitmapCreateOptions.IgnoreColorProfile;
            // OnLoad decodes all pixels during EndInit, which is what lets ms be disposed at the
            // end of the method while the returned image stays usable. Freeze then makes the image
            // readable from any thread.
            bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
            bitmapImage.StreamSource = ms;
            bitmapImage.Rotation = tagImageRotate.Value;

            // Only positive limits are applied. When just one of DecodePixelWidth or
            // DecodePixelHeight is set, WPF keeps the aspect ratio, so maxWidth 200 on an 800×600
            // image decodes to 200×150. Setting both fixes both dimensions.
            if (maxWidth > 0)
            {
                bitmapImage.DecodePixelWidth = maxWidth;
            }

            if (maxHeight > 0)
            {
                bitmapImage.DecodePixelHeight = maxHeight;
            }

            bitmapImage.EndInit();
            bitmapImage.Freeze();
        }
        catch (NotSupportedException e)
        {
            // Both catches give null, so an unsupported format and corrupt data look the same to
            // the caller.
            bitmapImage = null;
        }
        catch (Exception e)
        {
            bitmapImage = null;
        }

        ms?.Dispose();

        return bitmapImage;
    }

    public static BitmapSource ConvertStreamToBitmapSource(Stream stream)
    {
        // Reading Length throws for a stream that cannot seek, and that happens before the try, so
        // such a stream raises the exception to the caller.
        if (stream == null || stream.Length <= 0)
        {
            return null;
        }

        BitmapImage bitmapImage = null;

        bitmapImage = new BitmapImage();
        try
        {
            // Unlike ConvertBytesToBitmapSource, there is no WebP handling and no orientation
            // correction. OnLoad reads the pixels during EndInit, so the caller still owns the
            // stream and may close it afterwards.
            bitmapImage.BeginInit();
            bitmapImage.CreateOptions = BitmapCreateOptions.IgnoreColorProfile;
            bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
            bitmapImage.StreamSource = stream;
            bitmapImage.EndInit();
            bitmapImage.Freeze();
        }
        catch (NotSupportedException e)
        {
            bitmapImage = null;
        }
        catch (Exception e)
        {
            bitmapImage = null;
        }

        return bitmapImage;
    }


    public static byte[] GetPhotoThumbnailData(string filePath)
    {
        byte[] kiBytes = null;
        if (File.Exists(filePath))
        {
            // Only IOException is caught, so other errors from opening the file reach the caller.
            // Decode failures come back as null from GetThumbnailDataFromStream.
            try
            {
                // FileShare.ReadWrite lets the file be opened even while another process has it
                // open for writing.
                using (var stream =
                       new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    if (stream != null && stream.Length > 0)
                    {
                        var buffer = new byte[0];
                        buffer = new byte[stream.Length];
                        stream.Read(buffer, 0, buffer.Length);
                        using (var ms = new MemoryStream(buffer))
                        {
                            // GetThumbnailDataFromStream applies metadata orientation, decodes at
                            // 250 pixels wide and returns a centered square JPEG crop; for
                            // example, a 1000×800 photo yields a 200×200 JPEG. The buffer is
                            // passed, not ms.
                            kiBytes = GetThumbnailDataFromStream(buffer, 250, 0);
                        }

                        buffer = null;
                    }

                    stream.Dispose();
                    stream.Close();
                }
            }
            catch (IOException e)
            {
            }
        }

        return kiBytes;
    }

    public static Bitmap GetBitmapFromBytes(byte[] imageBytes)
    {
        Bitmap bitmap = null;
        try
        {
            // The MemoryStream is not disposed, because a GDI+ Bitmap built from a stream needs
            // that stream for as long as the bitmap lives. Null input or undecodable data is
            // caught and gives null.
            var image = new MemoryStream(imageBytes);
            bitmap = new Bitmap(image);
        }
        catch (Exception e)
        {
        }

        return bitmap;
    }

    public static byte[] GetNotePhotoThumbnailData(string filePath)
    {
        // This follows the same steps as GetPhotoThumbnailData. The whole file is read with
        // FileShare.ReadWrite and turned into a 250-pixel-wide, center-cropped square JPEG, and
        // IOException gives null.
        byte[] kiBytes = null;

        if (File.Exists(filePath))
        {
            try
            {
                using (var stream =
                       new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    if (stream != null && stream.Length > 0)
                    {
                        var buffer = new byte[0];
                        buffer = new byte[stream.Length];
                        stream.Read(buffer, 0, buffer.Length);
                        using (var ms = new MemoryStream(buffer))
                        {
                            kiBytes = GetThumbnailDataFromStream(buffer, 250, 0);
                        }

                        buffer = null;
                    }
                }
            }
            catch (IOException e)
            {
            }
        }

        return kiBytes;
    }


    public static bool ScaleImageFile(string srcPath, string destPath, int width, int height)
    {
        // A missing source, or one GDI+ cannot decode, returns false.
        if (!File.Exists(srcPath))
        {
            return false;
        }

        try
        {
            using (FileStream fileStream = new FileStream(srcPath, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite))
            {
                using (var srcBmp = new Bitmap(fileStream))
                {
                    // ScaleBitmap handles its own errors and returns nothing, so the result here
                    // reflects only whether the source was opened and decoded.
                    ScaleBitmap(srcBmp, destPath, width, height);
                }
            }

            return true;
        }
        catch (Exception ex)
        {
        }

        return false;
    }

    public static void ScaleBitmap(Bitmap src, string destPath, int width, int height)
    {
        try
        {
            int destWidth = 0;
            int destHeight = 0;
            // A negative width or height means the value is derived from the other one, keeping
            // the source's aspect ratio. For example, an 800×600 source with width -1 and height
            // 300 gives destWidth = 800/600×300 = 400. Non-negative values are used as given.
            if (width < 0 || height < 0)
            {
                if (width < 0)
                {
                    destHeight = height;
                    destWidth = (int)((double)src.Width / src.Height * height);
                }
                else if (height < 0)
                {
                    destWidth = width;
                    destHeight = (int)((double)src.Height / src.Width * width);
                }
            }
            else
            {
                destWidth = width;
                destHeight = height;
            }

            // GetThumbnail takes height before width and treats the size as an upper bound it only
            // shrinks into. It also disposes the bitmap it is given, so src cannot be used after
            // this call.
            using (Bitmap dest = GetThumbnail(src, destHeight, destWidth))
            {
                if (dest != null)
                {
                    // Save(string) takes the format from the bitmap rather than from destPath's
                    // extension, and for a newly drawn bitmap that means PNG.
                    dest.Save(destPath);
                }
            }
        }
        catch (Exception e)
        {
        }
    }

    public static BitmapSource GetDownLoadThumbnailData(string filePath, int destHeight, int destWidth, bool minWithWidth = false)
    {
        if (!File.Exists(filePath))
        {
            return null;
        }

        BitmapSource bmps = null;

        try
        {
            Image imageFrom;
            var data = File.ReadAllBytes(filePath);
            // WebP files are decoded with SimpleDecoder after the native library is loaded; other
            // files are opened again through a FileStream and decoded by GDI+. A null WebP result
            // fails on RawFormat below, and the catch then returns null.
            if (IsWebp(data))
            {
                LoadLibrary.LoadWebPOrFail();
                var wdecoder = new SimpleDecoder();
                imageFrom = wdecoder.DecodeFromBytes(data, data.Length);
            }
            else
            {
                data = null;
                //从流中创建图片对象
                FileStream FileStream = null;
                FileStream = new FileStream(filePath, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite);
                imageFrom = Image.FromStream(FileStream);
                FileStream.Close();
            }
            ImageFormat format = imageFrom.RawFormat;
            int dstX = 0;
            int dstY = 0;
            int srcX = imageFrom.Width;
            int srcY = imageFrom.Height;
            // An image larger than the box in either dimension is scaled to fit by comparing cross
            // products, which avoids floating-point ratios; smaller images keep their size. For
            // example, for 1000×500 into 200×200, 1000×200 > 500×200, so dstX = 200 and dstY =
            // 200×500/1000 = 100.
            if (srcY > destHeight || srcX > destWidth)
            {
                if (srcX * destHeight > srcY * destWidth)
                {
                    dstX = destWidth;
                    dstY = destWidth * srcY / srcX;
                }
                else
                {
                    dstY = destHeight;
                    dstX = srcX * destHeight / srcY;
                }
            }
            else
            {
                dstX = srcX;
                dstY = srcY;
            }

            // The canvas is always exactly destWidth×destHeight, and the scaled image is centered
            // on it. In the example above it is drawn at (0, 50), leaving bands above and below.
            Bitmap outBmp = new Bitmap(destWidth, destHeight, PixelFormat.Format16bppRgb555);
            Graphics g = Graphics.FromImage(outBmp);
            g.Clear(Color.Transparent);
            // 设置画布的描绘质量
            g.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
            g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
            g.DrawImage(imageFrom,
                new Rectangle((destWidth - dstX) / 2, (destHeight - dstY) / 2, dstX, dstY),
                0,
                0,
                imageFrom.Width,
                imageFrom.Height,
                GraphicsUnit.Pixel
                );
            g.Dispose();

            // 以下代码为保存图片时，设置压缩质量
            EncoderParameters encoderParams = new EncoderParameters();
            long[] quality = new long[1];
            quality[0] = 100;

            EncoderParameter encoderParam = new EncoderParameter(Encoder.Quality, quality);
            encoderParams.Param[0] = encoderParam;

            //.NET中把image弄到ImageSource
            imageFrom.Dispose();
            // TransForm disposes outBmp after creating the WPF copy; imageFrom has already been
            // disposed just above.
            bmps = TransForm(outBmp);
            GC.Collect();
        }
        catch (Exception e)
        {
            bmps = null;
        }

        return bmps;
    }


    /// <summary>
    /// 从源字节数组中获取高宽合适的缩略图
    /// </summary>
    /// <param name="buffer">图片源数组</param>
    /// <param name="width">缩略图宽度</param>
    /// <param name="height">缩略图高度</param>
    /// <returns>指定宽高的字节数组类型的缩略图</returns>
    public static byte[] GetThumbnailDataFromStream(byte[] buffer, int width = 250, int height = 0)
    {
        byte[] kiBytes = null;

        BitmapImage bmp = new BitmapImage();
        // Any failure, including a null buffer or undecodable data, leaves the result null.
        try
        {
            using (MemoryStream ms = new MemoryStream(buffer))
            {
                // RotateImage applies the metadata orientation and flattens the picture onto
                // white. Re-encoding it as PNG lets BitmapImage decode the corrected pixels at
                // DecodePixelWidth = width while keeping the aspect ratio. The height argument is
                // not read.
                var bitmap = RotateImage(ms);
                using (MemoryStream pngStream = new MemoryStream())
                {
                    bitmap.Save(pngStream, ImageFormat.Png);
                    pngStream.Position = 0;
                    bmp.BeginInit();
                    bmp.CreateOptions = BitmapCreateOptions.IgnoreColorProfile;
                    bmp.CacheOption = BitmapCacheOption.OnLoad;
                    bmp.StreamSource = pngStream;
                    bmp.DecodePixelWidth = width;

                    bmp.EndInit();
                    bmp.Freeze();

                    // ConvertThumbnailImage cuts the largest centered square and encodes it as
                    // JPEG. For example, a 1000×800 source decoded at width 250 (giving 250×200)
                    // becomes a 200×200 crop starting at x = 25.
                    kiBytes = ConvertThumbnailImage(bmp);
                }

                bitmap.Dispose();
            }
        }
        catch (Exception e)
        {
        }

        return kiBytes;
    }

    /// <summary>
    /// 获取指定宽度，高度的图片转换为字节数组存到本地
    /// </summary>
    /// <param name="buffer">图片源数据</param>
    /// <param name="isPanoramas">图片是否是全景图</param>
    /// <param name="isRoateImage">是否翻转图片</param>
    /// <returns></returns>
    public static byte[] GetThumbnailDataFromStream(byte[] buffer, bool isPanoramas, bool isRoateImage = false)
    {
        byte[] kiBytes = null;

        BitmapImage bmp = new BitmapImage();
        try
        {
            using (MemoryStream ms = new MemoryStream(buffer))
            {
                bmp.BeginInit();
                bmp.StreamSource = ms;
                // A panorama that needs rotation is decoded 140 pixels high; every other image is
                // decoded 460 pixels wide. Both keep their aspect ratio.
                if (isPanoramas && isRoateImage)
                {
                    bmp.DecodePixelHeight = 140;
                }
                else
                {
                    bmp.DecodePixelWidth = 460;
                }

                bmp.EndInit();

                // The original buffer is passed on only when rotation is requested, which is what
                // lets ConvertThumbnailImage re-decode a portrait panorama turned 90°. The cache
                // option is left at its default, and the pixel copy happens inside the using while
                // ms is still open.
                kiBytes = ConvertThumbnailImage(bmp, isPanoramas, isRoateImage ? buffer : null);
                bmp.Freeze();
            }
        }
        catch (Exception e)
        {
        }

        return kiBytes;
    }

    /// <summary>
    /// 高宽9:16的图片取最短边，来截取
    /// </summary>
    /// <param name="sourceBitmap"></param>
    /// <returns></returns>
    private static byte[] ConvertThumbnailImage(BitmapImage sourceBitmap)//BitmapImage
    {
        Int32Rect sourceRect = new Int32Rect();

        // The crop is the largest centered square. For a landscape image the side is the height,
        // and the crop starts halfway into the extra width, so 250×200 gives (25, 0, 200, 200).
        // Square and portrait images use the width, so 200×300 gives (0, 50, 200, 200). The
        // difference is halved with integer division, so an odd difference rounds down.
        if (sourceBitmap.PixelWidth > sourceBitmap.PixelHeight) //B图 高=250 宽=256 sourceBitmap.PixelWidth  3.0<4.0
        {
            double srcX = (sourceBitmap.PixelWidth - sourceBitmap.PixelHeight) / 2; //图片宽-250/2
            sourceRect.X = Convert.ToInt32(srcX);
            sourceRect.Y = 0;
            sourceRect.Width = Convert.ToInt32(sourceBitmap.PixelHeight); //800
            sourceRect.Height = Convert.ToInt32(sourceBitmap.PixelHeight); //800
        }
        else //高大于宽原图
        {
            double srcY = (sourceBitmap.PixelHeight - sourceBitmap.PixelWidth) / 2;
            sourceRect.X = 0;
            sourceRect.Y = Convert.ToInt32(srcY); //从距离顶部150截取
            sourceRect.Width = Convert.ToInt32(sourceBitmap.PixelWidth); //500
            sourceRect.Height = Convert.ToInt32(sourceBitmap.PixelWidth); //500
        }

        int stride = 0;
        var oneChangeBit = false;
        // Only 8 and 32 bits per pixel are handled; other formats, such as 24-bit, return null.
        // For 32 bits, the stride formula rounds each row up to a 4-byte boundary, which equals
        // width×4; for example, 200 pixels give 800 bytes.
        if (sourceBitmap.Format.BitsPerPixel == 8)
        {
            stride = sourceBitmap.Format.BitsPerPixel * sourceRect.Width; //1*800
            oneChangeBit = false;
        }
        else if (sourceBitmap.Format.BitsPerPixel == 32)
        {
            oneChangeBit = true;
            stride = ((sourceRect.Width * (sourceBitmap.Format.BitsPerPixel) + 31) & ~31) >> 3;
        }
        else
        {
            return null;
        }

        var pixels = new byte[sourceRect.Height * stride]; //800*800
        byte[] thumbnailDataArray = null;

        try
        {
            sourceBitmap.CopyPixels(sourceRect, pixels, stride, 0);


            if (pixels == null || stride == 0)
            {
                return null;
            }

            BitmapSource bp = null;
            // 32-bit pixels are wrapped as Bgra32 and the 8-bit case as Bgr24, both at 96 DPI,
            // before JPEG encoding at the encoder's default quality.
            if (oneChangeBit == true)
            {
                bp = BitmapSource.Create(sourceRect.Width, sourceRect.Height, 96, 96, PixelFormats.Bgra32, null, pixels, stride);
            }
            else
            {
                bp = BitmapSource.Create(sourceRect.Width, sourceRect.Height, 96, 96, PixelFormats.Bgr24, null, pixels, stride);
            }

            var thumbnail = new JpegBitmapEncoder();
            thumbnail.Frames.Add(BitmapFrame.Create(bp));
            using (var thumbnailStream = new MemoryStream())
            {
                thumbnail.Save(thumbnailStream);
                thumbnailDataArray = thumbnailStream.ToArray(); //把流赋值给了字节数组
            }

            pixels = null;
            bp = null;
            thumbnail = null;
            sourceBitmap = null;
        }
        catch (Exception ex)
        {
            // A failure in CopyPixels or the encoder gives null.
            thumbnailDataArray = null;
        }

        return thumbnailDataArray;
    }

    private static byte[] ConvertThumbnailImage(BitmapImage sourceBitmap, bool isPanoramas, byte[] buffer) //BitmapImage
    {
        Int32Rect sourceRect = new Int32Rect();
       
        if (sourceBitmap.PixelWidth > sourceBitmap.PixelHeight) //B图 高=250 宽=256 sourceBitmap.PixelWidth  3.0<4.0
        {
            // A landscape panorama keeps its full height and, when wider than 460, is cut to a
            // centered 460-wide strip; for example, a 560×140 decode gives (50, 0, 460, 140). A
            // narrower panorama is kept whole. Non-panorama landscape images get the centered
            // square crop.
            if (isPanoramas)
            {
                if (sourceBitmap.PixelWidth > 460)
                {
                    double srcX = (sourceBitmap.PixelWidth - 460) / 2;
                    sourceRect.X = Convert.ToInt32(srcX);
                    sourceRect.Y = 0;
                    sourceRect.Width = Convert.ToInt32(460);
                    sourceRect.Height = Convert.ToInt32(sourceBitmap.PixelHeight);
                }
                else
                {
                    sourceRect.X = 0;
                    sourceRect.Y = 0;
                    sourceRect.Width = Convert.ToInt32(sourceBitmap.PixelWidth);
                    sourceRect.Height = Convert.ToInt32(sourceBitmap.PixelHeight);
                }
            }
            else
            {
                double srcX = (sourceBitmap.PixelWidth - sourceBitmap.PixelHeight) / 2; //图片宽-250/2
                sourceRect.X = Convert.ToInt32(srcX);
                sourceRect.Y = 0;
                sourceRect.Width = Convert.ToInt32(sourceBitmap.PixelHeight); //800
                sourceRect.Height = Convert.ToInt32(sourceBitmap.PixelHeight); //800
            }
        }
        else //高大于宽原图
        {
            // A portrait panorama that comes with its original bytes is decoded again, turned 90°
            // at DecodePixelWidth 140. It is then passed back into this method with buffer null,
            // so the recursion goes at most one level deep. Without the bytes, it falls through to
            // the centered square crop.
            if (isPanoramas && buffer != null)
            {
                var roateBitmap = new BitmapImage();
                using (MemoryStream ms = new MemoryStream(buffer))
                {
                    roateBitmap.BeginInit();
                    roateBitmap.StreamSource = ms;
                    roateBitmap.Rotation = Rotation.Rotate90;

                    roateBitmap.DecodePixelWidth = 140;

                    roateBitmap.EndInit();
                    return ConvertThumbnailImage(roateBitmap, isPanoramas, null);
                }
            }
            else
            {
                double srcY = (sourceBitmap.PixelHeight - sourceBitmap.PixelWidth) / 2;
                sourceRect.X = 0;
                sourceRect.Y = Convert.ToInt32(srcY); //从距离顶部150截取
                sourceRect.Width = Convert.ToInt32(sourceBitmap.PixelWidth); //500
                sourceRect.Height = Convert.ToInt32(sourceBitmap.PixelWidth); //500
            }
        }

        // The stride is bits per pixel × width / 8 with no row padding, and the pixels are always
        // wrapped as Bgra32 whatever the decoded format. For example, 460 pixels at 32 bits give
        // 1840 bytes per row.
        var stride = sourceBitmap.Format.BitsPerPixel * sourceRect.Width / 8; //1*800

        var pixels = new byte[sourceRect.Height * stride]; //800*800
        byte[] thumbnailDataArray = null;

        try
        {
            sourceBitmap.CopyPixels(sourceRect, pixels, stride, 0);


            if (pixels == null || stride == 0)
            {
                return null;
            }

            var  bp = BitmapSource.Create(sourceRect.Width, sourceRect.Height, 96, 96, PixelFormats.Bgra32, null, pixels, stride);

            var thumbnail = new JpegBitmapEncoder();
            thumbnail.Frames.Add(BitmapFrame.Create(bp));
            using (var thumbnailStream = new MemoryStream())
            {
                thumbnail.Save(thumbnailStream);
                thumbnailDataArray = thumbnailStream.ToArray(); //把流赋值给了字节数组
            }

            pixels = null;
            bp = null;
            thumbnail = null;
            sourceBitmap = null;
        }
        catch (Exception ex)
        {
            thumbnailDataArray = null;
        }

        return thumbnailDataArray;
    }



    public static Bitmap KiResizeImage(Bitmap bmp, int newW, int newH, int Mode)
    {
        try
        {
            // The whole source is drawn stretched into a new newW×newH bitmap, ignoring the aspect
            // ratio. The source stays owned by the caller and is not disposed. Sizes of zero or
            // less make the Bitmap constructor throw, which returns null.
            Bitmap b = new Bitmap(newW, newH);
            Graphics g = Graphics.FromImage(b);
            // 插值算法的质量
            g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
            g.DrawImage(bmp, new Rectangle(0, 0, newW, newH), new Rectangle(0, 0, bmp.Width, bmp.Height), GraphicsUnit.Pixel);
            g.Dispose();

            return b;
        }
        catch
        {
            return null;
        }
    }

    public static BitmapSource ConvertBitmapToBitmapSource(Bitmap bitmap)
    {
        // Null returns null. Otherwise TransForm converts and disposes the bitmap, so the caller
        // must not use it afterwards.
        if (bitmap != null)
        {
            return TransForm(bitmap);
        }

        return null;
    }

    /// <summary>
    ///相对原图顺时针旋转一定的角度 以中心旋转
    /// </summary>
    /// <param name="b">new Bitmap(文件路径)。</param>
    /// <param name="angle">顺时针旋转角度，需要逆向必须传负数，比如-90</param>
    /// <returns></returns>

    public static Bitmap RotateImage(Image b, int angle)
    {
        // The angle is reduced modulo 360 keeping its sign, so -450 becomes -90 and 370 becomes
        // 10.
        angle = angle % 360;

        //弧度转换
        double radian = angle * Math.PI / 180.0;
        double cos = Math.Cos(radian);
        double sin = Math.Sin(radian);

        //原图的宽和高
        int w = b.Width;
        int h = b.Height;
        // The canvas is the bounding box of the rotated rectangle. For 400×200 at 90°, cos≈0 and
        // sin=1, giving W = 200 and H = 400. At 45° both become 424, because 400×0.707 + 200×0.707
        // ≈ 424.
        int W = (int)(Math.Max(Math.Abs(w * cos - h * sin), Math.Abs(w * cos + h * sin)));
        int H = (int)(Math.Max(Math.Abs(w * sin - h * cos), Math.Abs(w * sin + h * cos)));

        //目标位图
        Bitmap Bitmap = new Bitmap(W, H);
        Graphics g = Graphics.FromImage(Bitmap);


        // 插值算法的质量
        g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.Bilinear;

        // 设置画布的描绘质量,不然图片会出现文字、线条毛边
        g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;


        //计算偏移量
        Point Offset = new Point((W - w) / 2, (H - h) / 2);

        //构造图像显示区域：让图像的中心与窗口的中心点一致
        Rectangle rect = new Rectangle(Offset.X, Offset.Y, w, h);
        Point center = new Point(rect.X + rect.Width / 2, rect.Y + rect.Height / 2);


        // The source rectangle is centered on the canvas, and rotation happens around that center:
        // translate to the center, rotate, then translate back. Canvas areas the rotated image
        // doesn't cover stay transparent.
        g.TranslateTransform(center.X, center.Y);
        g.RotateTransform(angle);
        //恢复图像在水平和垂直方向的平移
        g.TranslateTransform(-center.X, -center.Y);
        g.DrawImage(b, rect);

        //重至绘图的所有变换
        g.ResetTransform();

        g.Save();
        g.Dispose();
        // The source image is not disposed; the caller owns both images.
        return Bitmap;
    }

    public static bool TransFormBitmapSourceNoDispose(Bitmap BitMapImg, ref ImageSource dest)
    {
        try
        {
            // Unlike TransForm, this leaves the input bitmap undisposed for the caller. A failure
            // in GetHbitmap leaves dest untouched, a failure during conversion leaves dest null,
            // and both return false. The frozen result can be used from any thread.
            IntPtr hBitmap = BitMapImg.GetHbitmap();
            dest = null;
            dest = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            dest.Freeze();
            DeleteObject(hBitmap);
            return true;
        }
        catch (Exception e)
        {
        }

        return false;
    }

    /// <summary>
    /// 预览图下提取发送图
    /// </summary>
    /// <param name="filePath"></param>
    /// <returns></returns>
    public static BitmapSource GetSMSAttaThumbnailData(string filePath)
    {
        BitmapSource kiBytes = null;

        if (File.Exists(filePath))
        {
            try
            {
                // RotateImage(string) loads the file with its metadata orientation applied, and
                // disposing the result releases the lock Image.FromFile holds on the file. Only
                // IOException is caught, so other load errors reach the caller. The returned
                // BitmapSource is not frozen.
                using (var rotated = RotateImage(filePath))
                {
                    kiBytes = ChangeBitmapToBitmapSource(rotated);
                }
            }
            catch (IOException e)
            {
            }
        }

        return kiBytes;
    }

    public static ImageSource LoadImageSource(string imagePath)
    {
        // Unlike the loaders here that check File.Exists and return null, a missing file throws
        // FileNotFoundException.
        if (!File.Exists(imagePath))
        {
            throw new FileNotFoundException("Image file not found.", imagePath);
        }
        using (var fileStream = new FileStream(imagePath, FileMode.Open, FileAccess.Read, FileShare.Read))
        {
            var bitmap = new BitmapImage();
            bitmap.BeginInit();
            bitmap.CacheOption = BitmapCacheOption.OnLoad;
            // The file is copied into memory first, and OnLoad decodes it during EndInit. The file
            // handle therefore closes when the using ends, and the frozen image keeps no tie to
            // the file.
            bitmap.StreamSource = new MemoryStream(ReadFully(fileStream)); // 先把图片放到内存流，再把内存流交给BitmapImage
            bitmap.EndInit();
            bitmap.Freeze();

            return bitmap;
        }
    }

    private static byte[] ReadFully(Stream input)
    {
        using (var ms = new MemoryStream())
        {
            // Copies from the input's current position to its end; the stream is not rewound or
            // closed here.
            input.CopyTo(ms);
            return ms.ToArray();
        }
    }

    /// <summary>
    /// 根据图片EXIF判断图片是否被旋转，若是被旋转则对图片进行修复
    /// </summary>
    /// <param name="filePath"></param>
    /// <returns></returns>
    public static Bitmap RotateImage(string filePath)
    {
        // Image.FromFile keeps the file locked until the returned bitmap is disposed.
        var image = System.Drawing.Image.FromFile(filePath);
        var properties = image.PropertyItems;
        var orientation = 0;
        // The orientation property is looked up by id, and only the first byte of its value is
        // read. A missing tag leaves 0, which, like 1, changes nothing.
        var result = properties.Where(m => m.Id == 0x0112).ToArray(); //获取PropertyIDList为0x112的元素
        if (result.Length > 0)
        {
            orientation = result[0].Value[0]; //图片方向
        }

        // Values 2 to 8 each map to one RotateFlip call. The orientation tag itself stays on the
        // image afterwards, unlike in FixImageOrientation, which removes it.
        switch (orientation)
        {
            case 2:
                image.RotateFlip(RotateFlipType.RotateNoneFlipX); //左右翻转
                break;
            case 3:
                image.RotateFlip(RotateFlipType.Rotate180FlipNone); //顺时针旋转180°
                break;
            case 4:
                image.RotateFlip(RotateFlipType.RotateNoneFlipY); //上下翻转
                break;
            case 5:
                image.RotateFlip(RotateFlipType.Rotate90FlipX); //顺时针旋转90°，然后左右翻转
                break;
            case 6:
                image.RotateFlip(RotateFlipType.Rotate90FlipNone); //顺时针旋转90°
                break;
            case 7:
                image.RotateFlip(RotateFlipType.Rotate270FlipX); //顺时针旋转270°，然后左右翻转
                break;
            case 8:
                image.RotateFlip(RotateFlipType.Rotate270FlipNone); //顺时针旋转270°
                break;
        }

        // The cast expects a raster image; the caller owns the result and must dispose it.
        return (Bitmap)image;
    }

    /// <summary>
    /// 解决通过流判断图片旋转问题
    /// </summary>
    /// <returns></returns>
    public static Bitmap RotateImage(Stream sm)
    {
        // The stream is decoded twice, and the copy is drawn over the first image after clearing
        // it to white, so transparent areas become white. The stream must stay open while the
        // returned bitmap is in use, as GDI+ requires. Graphics.FromImage throws for images with
        // an indexed pixel format.
        var image = System.Drawing.Image.FromStream(sm);
        var imageCopy = System.Drawing.Image.FromStream(sm);
        using (var graphics = Graphics.FromImage(image))
        {
            graphics.Clear(System.Drawing.Color.White);
            graphics.DrawImageUnscaled(imageCopy, 0, 0);
        }

        // Orientation is read and applied as in the file-path overload, after the flattening, and
        // the tag stays on the image.
        var properties = image.PropertyItems;
        var orientation = 0;
        var result = properties.Where(m => m.Id == 0x0112).ToArray(); //获取PropertyIDList为0x112的元素
        if (result.Length > 0)
        {
            orientation = result[0].Value[0]; //图片方向
        }

        switch (orientation)
        {
            case 2:
                image.RotateFlip(RotateFlipType.RotateNoneFlipX); //左右翻转
                break;
            case 3:
                image.RotateFlip(RotateFlipType.Rotate180FlipNone); //顺时针旋转180°
                break;
            case 4:
                image.RotateFlip(RotateFlipType.RotateNoneFlipY); //上下翻转
                break;
            case 5:
                image.RotateFlip(RotateFlipType.Rotate90FlipX); //顺时针旋转90°，然后左右翻转
                break;
            case 6:
                image.RotateFlip(RotateFlipType.Rotate90FlipNone); //顺时针旋转90°
                break;
            case 7:
                image.RotateFlip(RotateFlipType.Rotate270FlipX); //顺时针旋转270°，然后左右翻转
                break;
            case 8:
                image.RotateFlip(RotateFlipType.Rotate270FlipNone); //顺时针旋转270°
                break;
        }

        // Only the copy is disposed here; the caller owns the returned bitmap.
        imageCopy.Dispose();
        return (Bitmap)image;
    }


    public static BitmapSource ChangeBitmapToBitmapSource(Bitmap bmp)
    {
        nint intPtr = IntPtr.Zero;
        try
        {
            // Unlike TransForm, this does not dispose the input bitmap or freeze the result, so
            // the BitmapSource belongs to the thread that created it.
            intPtr = bmp.GetHbitmap();
            return System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(intPtr, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
        }
        catch
        {
            return null;
        }
        finally
        {
            // The handle is freed in finally, so it is released even when the conversion throws;
            // any failure returns null.
            DeleteObject(intPtr);
        }
    }


    public static Bitmap GetThumbnail(Bitmap b, int destHeight, int destWidth)
    {
        Image imageFrom = b;
        ImageFormat format = imageFrom.RawFormat;
        int dstX = 0;
        int dstY = 0;
        int srcX = imageFrom.Width;
        int srcY = imageFrom.Height;
        // The source is fitted inside destWidth×destHeight keeping its aspect ratio, and is never
        // enlarged. The cross-product comparison picks the limiting side without floating point,
        // and ties take the height branch. For example, for 800×600 into height 300 and width 400,
        // 800×300 equals 600×400, so dstY = 300 and dstX = 800×300/600 = 400. Integer division
        // rounds each result down.
        if (srcY > destHeight || srcX > destWidth)
        {
            if (srcX * destHeight > srcY * destWidth)
            {
                dstX = destWidth;
                dstY = destWidth * srcY / srcX;
            }
            else
            {
                dstY = destHeight;
                dstX = srcX * destHeight / srcY;
            }
        }
        else
        {
            dstX = srcX;
            dstY = srcY;
        }

        //绘制图片
        Bitmap outBmp = new Bitmap(dstX, dstY);
        // Unlike in GetDownLoadThumbnailData, the output is exactly the fitted size, with no
        // padding canvas around it.
        Graphics g = Graphics.FromImage(outBmp);
        g.Clear(Color.Transparent);
        // 设置画布的描绘质量
        g.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
        g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
        g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
        g.DrawImage(imageFrom,
            new Rectangle(0, 0, dstX, dstY),
            0,
            0,
            imageFrom.Width,
            imageFrom.Height,
            GraphicsUnit.Pixel
            );
        g.Dispose();

        // 以下代码为保存图片时，设置压缩质量
        EncoderParameters encoderParams = new EncoderParameters();
        long[] quality = new long[1];
        quality[0] = 100;

        EncoderParameter encoderParam = new EncoderParameter(Encoder.Quality, quality);
        encoderParams.Param[0] = encoderParam;

        // b is disposed here, so the caller's bitmap is unusable after this call; the caller owns
        // outBmp.
        imageFrom.Dispose();
        return outBmp;
    }

    /// <summary>
    /// Bitmap 转 BitmapSource
    /// </summary>
    /// <param name="BitMapImg"></param>
    /// <returns></returns>
    public static BitmapSource TransForm(Bitmap BitMapImg)
    {
        BitmapSource returns = null;
        try
        {
            // The input bitmap is disposed after a successful conversion, so callers must not
            // touch it afterwards. If GetHbitmap or the conversion throws, the bitmap stays
            // undisposed and null is returned. The result is not frozen.
            IntPtr hBitmap = BitMapImg.GetHbitmap();
            // 返回值用途：BitmapSource  WPF控件进行资源绑定
            returns = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            BitMapImg.Dispose();
            DeleteObject(hBitmap);
        }
        catch (Exception e)
        {
        }

        return returns;
    }


    /// <summary>
    /// 获取桌面APP图标
    /// </summary>
    /// <param name="IconByte"></param>
    /// <param name="width"></param>
    /// <param name="height"></param>
    /// <returns></returns>
    public static BitmapSource GetDesktopAppIconBitMapSource(byte[] IconByte, int width, int height)
    {
        BitmapSource returnSource = null;
        try
        {
            // This works like GetDownLoadBitMapSource: null or empty bytes give null, and the
            // image is stretched to exactly width×height.
            if (IconByte == null || IconByte.Length == 0)
            {
            }
            else
            {
                Image image = null;
                using (var ms = new MemoryStream(IconByte))
                {
                    ms.Write(IconByte, 0, IconByte.Length);
                    image = Image.FromStream(ms, true);
                }

                var kiResizeImage = KiResizeImage(new Bitmap(image), width, height, 0);

                returnSource = TransForm(kiResizeImage);

                kiResizeImage.Dispose();
            }
        }
        catch
        {
            returnSource = null;
        }

        return returnSource;
    }

    /// <summary>
    /// 图片压缩 new Bitmap 获取的图片,默认48k，dpi 96
    /// 需要60k dpi 92 ，宽高 56左右
    /// 宽高应该是整除 ，否则会偏移
    /// </summary>
    /// <returns></returns>
    public static BitmapSource ConvertToImage(FrameworkElement ui, int width, int height)
    {
        try
        {
            // The element is drawn at 96 DPI with its current layout into a width×height target,
            // and anything beyond that area is cut off. A width or height of zero or less makes
            // the constructor throw, which returns null.
            RenderTargetBitmap bitmap = new RenderTargetBitmap(width, height, 96, 96, PixelFormats.Default);
            bitmap.Render(ui);
            return bitmap;
        }
        catch (Exception e)
        {
            return null;
        }
    }

    public static byte[] GetBitmapSourceBytes(string path)
    {
        try
        {
            // Reads the whole file into one array; a missing file, a null path or any read error
            // returns null.
            using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read))
            {
                var bytes = new byte[fs.Length];
                fs.Read(bytes, 0, bytes.Length);
                fs.Dispose();
                return bytes;
            }
        }
        catch (Exception e)
        {
            return null;
        }
    }

    public static BitmapSource GetBackupDesktopBitmapSource(string path, int w, int h)
    {
        try
        {
            // Null bytes from a missing file flow into GetDesktopAppIconBitMapSource, which
            // returns null for them.
            return GetDesktopAppIconBitMapSource(GetBitmapSourceBytes(path), w, h);
        }
        catch (Exception e)
        {
            return null;
        }
    }

    public static BitmapSource GetBitmapSource(string path)
    {
        try
        {
            // Null or empty paths return null. A missing file gives null bytes, which
            // ConvertBytesToBitmapSource also turns into null.
            if (string.IsNullOrEmpty(path))
            {
                return null;
            }

            return ConvertBytesToBitmapSource(GetBitmapSourceBytes(path));
        }
        catch (Exception e)
        {
            return null;
        }
    }

    /// <summary>
    /// 右键点击 截图预览图
    /// </summary>
    /// <param name="path"></param>
    /// <param name="maxWidth"></param>
    /// <param name="maxHeight"></param>
    /// <returns></returns>
    public static BitmapSource GetThumbBitmapSource(string path, int maxWidth=-1, int maxHeight = -1)
    {
        try
        {
            // Limits of -1 decode at full size; a positive limit sets the decode width or height,
            // as handled in ConvertBytesToBitmapSource.
            return ConvertBytesToBitmapSource(GetBitmapSourceBytes(path), maxWidth, maxHeight);
        }
        catch (Exception e)
        {
            return null;
        }
    }

    /// <summary>
    /// 获取图片宽高 w,h,
    /// 默认会把webp格式转换为Png格式！
    /// </summary>
    /// <param name="replaceFile">转换webp到png, 是否替换文件</param>
    /// <param name="maxWidth">数据流或转换显示图等>0 生效 -1原尺寸显示, -10 生效，使用指定宽高处理 </param>
    /// <param name="maxHeight">小于0，4倍缩放</param>
    /// <returns></returns>
    public static BitmapSource GetBitmapSourceFromFile(string path, bool replaceFile, out int w, out int h, int maxWidth = -1, int maxHeight = -1)
    {
        w = 0;
        h = 0;
        try
        {
            byte[] data = GetBitmapSourceBytes(path);
            // With replaceFile set and WebP content, the file at path is deleted, rewritten as PNG
            // under the same name and read back. Later reads of that path therefore get PNG data
            // even if the extension names another format.
            if (replaceFile)
            {
                if (IsWebp(data))
                {
                    LoadLibrary.LoadWebPOrFail();
                    var wdecoder = new SimpleDecoder();
                    var res = wdecoder.DecodeFromBytes(data, data.Length);
                    if (res == null)
                    {
                        return null;
                    }

                    FileTool.DeleteFile(path);
                    res.Save(path, System.Drawing.Imaging.ImageFormat.Png);
                    res.Dispose();
                    data = File.ReadAllBytes(path);
                }
            }

            using (var ms = new MemoryStream(data))
            {
                // The image is opened with validateImageData false, so w and h come from parsing
                // only the header. They are the stored pixel sizes, before any metadata rotation
                // or decode limit. Any failure returns null, and w and h stay 0 if it happens
                // before this point.
                using (Image image = Image.FromStream(ms, false, false))

                {
                    w = image.Width;
                    h = image.Height;
                }
            }

            // maxWidth and maxHeight go straight through to ConvertBytesToBitmapSource, which
            // applies only positive values.
            var retBitmap = ConvertBytesToBitmapSource(data, maxWidth, maxHeight);
            data = null;
            return retBitmap;
        }
        catch (Exception e)
        {
            return null;
        }
    }


    /// <summary>
    /// 获取桌面APP图标
    /// </summary>
    /// <param name="IconByte"></param>
    /// <returns></returns>
    public static BitmapSource GetBitmapSource(byte[] IconByte)
    {
        BitmapSource returnSource = null;

        try
        {
            // OnLoad decodes during EndInit, so returning from inside the using and disposing the
            // stream leaves the image intact. Unlike in ConvertBytesToBitmapSource, the result is
            // not frozen and gets no WebP or orientation handling.
            if (IconByte == null || IconByte.Length == 0)
            {
            }
            else
            {
                using (var stream = new MemoryStream(IconByte))
                {
                    BitmapImage img = new BitmapImage();
                    img.BeginInit();
                    img.CacheOption = BitmapCacheOption.OnLoad;
                    img.StreamSource = stream;
                    img.EndInit();
                    return img;
                }
            }
        }
        catch
        {
            returnSource = null;
        }

        return returnSource;
    }

    public static BitmapSource GetNotCloseBitmapSource(byte[] IconByte)
    {
        BitmapSource returnSource = null;

        try
        {
            if (IconByte == null || IconByte.Length == 0)
            {
            }
            else
            {
                // The bytes are copied into a new stream, and because Write leaves the position at
                // the end, it is reset to 0 before decoding. The stream is not disposed.
                var stream = new MemoryStream(IconByte.Length);
                {
                    stream.Write(IconByte, 0, IconByte.Length);
                    stream.Position = 0;

                    BitmapImage img = new BitmapImage();
                    img.BeginInit();
                    img.CacheOption = BitmapCacheOption.OnLoad;
                    img.StreamSource = stream;
                    img.EndInit();
                    return img;
                }
            }
        }
        catch
        {
            returnSource = null;
        }

        return returnSource;
    }

    /// <summary>
    /// 图片压缩 new Bitmap 获取的图片,默认48k，dpi 96
    /// 需要60k dpi 92 ，宽高 56左右
    /// 宽高应该是整除 ，否则会偏移
    /// </summary>
    /// <returns></returns>
    public static BitmapSource ConvertToImage(FrameworkElement ui)
    {
        try
        {
            // The target size is the element's ActualWidth and ActualHeight truncated to whole
            // pixels. An element that hasn't been laid out has zero size, which throws and returns
            // null.
            RenderTargetBitmap bitmap = new RenderTargetBitmap((int)ui.ActualWidth, (int)ui.ActualHeight, 96, 96, PixelFormats.Default);
            bitmap.Render(ui);
            return bitmap;
        }
        catch (Exception e)
        {
            return null;
        }
    }

    /// <summary>
    /// WPF:BitmapSource类型转换Bitmap类型
    /// </summary>
    /// <param name="s">要转换的类型</param>
    /// <returns>转换后的类型</returns>
    public static System.Drawing.Image WpfBitmapSourceToBitmap(BitmapSource s)
    {
        // The pixel bytes are copied unchanged into a premultiplied 32-bit ARGB bitmap with no
        // format conversion, so what the Bitmap shows depends on the source already using 4 bytes
        // per pixel in that layout. Int32Rect.Empty copies the whole image.
        var pixelFormat = System.Drawing.Imaging.PixelFormat.Format32bppPArgb;
        var bmp = new System.Drawing.Bitmap(s.PixelWidth, s.PixelHeight, pixelFormat);
        var data = bmp.LockBits(new System.Drawing.Rectangle(System.Drawing.Point.Empty, bmp.Size),
            System.Drawing.Imaging.ImageLockMode.WriteOnly, pixelFormat);
        s.CopyPixels(System.Windows.Int32Rect.Empty, data.Scan0, data.Height * data.Stride, data.Stride);
        bmp.UnlockBits(data);
        return bmp;
    }

    public static void GenerateImage(BitmapSource bitmap, ImageFormatC format, Stream destStream)
    {
        try
        {
            BitmapEncoder bitmapEncoder = null;

            // An enum value outside the five cases throws inside the try and is swallowed, so
            // nothing is written and the caller gets no signal; encoder errors behave the same
            // way.
            switch (format)
            {
                case ImageFormatC.JPG:
                    bitmapEncoder = new JpegBitmapEncoder();
                    break;
                case ImageFormatC.PNG:
                    bitmapEncoder = new PngBitmapEncoder();
                    break;
                case ImageFormatC.BMP:
                    bitmapEncoder = new BmpBitmapEncoder();
                    break;
                case ImageFormatC.GIF:
                    bitmapEncoder = new GifBitmapEncoder();
                    break;
                case ImageFormatC.TIF:
                    bitmapEncoder = new TiffBitmapEncoder();
                    break;
                default:
                    throw new InvalidOperationException();
            }

            bitmapEncoder.Frames.Add(BitmapFrame.Create(bitmap));
            bitmapEncoder.Save(destStream);
        }
        catch (Exception e)
        {
        }
    }


    public static void GenerateImage(BitmapSource bitmap, ImageFormat format, Stream destStream)
    {
        try
        {
            BitmapEncoder bitmapEncoder = null;

            // The switch matches ImageFormat.ToString(), which gives names such as "Jpeg" only for
            // the built-in formats. Any other format, MemoryBmp included, writes nothing.
            switch (format.ToString())
            {
                case "Jpeg":
                    bitmapEncoder = new JpegBitmapEncoder();
                    break;
                case "Png":
                    bitmapEncoder = new PngBitmapEncoder();
                    break;
                case "Bmp":
                    bitmapEncoder = new BmpBitmapEncoder();
                    break;
                case "Gif":
                    bitmapEncoder = new GifBitmapEncoder();
                    break;
                case "Tiff":
                    bitmapEncoder = new TiffBitmapEncoder();
                    break;
                default:
                    throw new InvalidOperationException();
            }

            bitmapEncoder.Frames.Add(BitmapFrame.Create(bitmap));
            bitmapEncoder.Save(destStream);
            bitmapEncoder = null;
        }

        catch (Exception e)
        {
        }
    }

    //BitmapSource 转换为 Bitmap
    public static Bitmap ConvertBitmapImageToBitmap(BitmapImage bitmapImage)
    {
        if (bitmapImage == null)
        {
            return null;
        }

        Bitmap bmp = null;
        try
        {
            // The WPF image is encoded as BMP in memory and decoded with GDI+; any failure returns
            // null.
            using (var outStream = new MemoryStream())
            {
                BmpBitmapEncoder enc = new BmpBitmapEncoder();
                enc.Frames.Add(BitmapFrame.Create(bitmapImage));
                enc.Save(outStream);
                bmp = new System.Drawing.Bitmap(outStream);
            }
        }
        catch (Exception e)
        {
        }

        return bmp;
    }

    /// <summary>
    /// 加载一个webp格式的图片
    /// </summary>
    /// <returns></returns>
    public static Bitmap LoadWebPFormatImageToBitmap(string filePath)
    {
        Bitmap bitmap = null;
        try
        {
            // The bytes are not checked with IsWebp before decoding. A missing file gives null
            // bytes and a null result, and decoder errors are caught.
            var centBuffer = GetBitmapSourceBytes(filePath);
            if (centBuffer != null)
            {
                LoadLibrary.LoadWebPOrFail();
                var wdecoder = new SimpleDecoder();
                bitmap = wdecoder.DecodeFromBytes(centBuffer, centBuffer.Length);
            }
        }
        catch (Exception e)
        {
        }

        return bitmap;
    }

    public static bool SaveBitmapToFile(string targetPath, Bitmap bitmap, System.Drawing.Imaging.ImageFormat format)
    {
        bool ret = false;
        try
        {
            // ret is set to true only when the save succeeds.
            bitmap.Save(targetPath, format);
            ret = true;
        }
        catch (Exception)
        {
        }

        return ret;
    }

    public static bool SaveByteToFile(byte[] arrBytes, string path)
    {
        // Overwrites any existing file; failures are traced and return false.
        bool returnVal = false;
        try
        {
            File.WriteAllBytes(path, arrBytes);
            returnVal = true;
        }
        catch (Exception e)
        {
            Trace.TraceInformation("Save File error:" + e.Message);
        }

        return returnVal;
    }


    public static bool SaveBitmapToFile(string targetPath, BitmapSource source, System.Drawing.Imaging.ImageFormat format)
    {
        // Returns true when the save succeeds. The source goes through PNG first so the Bitmap constructor can
        // decode it.
        bool ret = false;
        try
        {
            Bitmap bitmap = null;
            using (var outStream = new MemoryStream())
            {
                var enc = new PngBitmapEncoder();
                enc.Frames.Add(BitmapFrame.Create(source));
                enc.Save(outStream);
                outStream.Position = 0;
                bitmap = new System.Drawing.Bitmap(outStream);
                bitmap.Save(targetPath, format);
                bitmap.Dispose();
                ret = true;
            }
        }
        catch (Exception)
        {
        }

        return ret;
    }

    public static void SaveImageToFile(BitmapSource image, string filePath)
    {
        //根据用户保存文件的路径创建相应格式的BitmapEncoder
        var encoder = GetBitmapEncoder(filePath);
        //创建的BitmapEncoder添加图片帧
        encoder.Frames.Add(BitmapFrame.Create(image));
        //使用文件流保存图片
        using (FileStream stream = new FileStream(filePath, FileMode.Create))
        {
            // FileMode.Create overwrites an existing file. Only a .png path gets PNG and every
            // other extension gets JPEG. Exceptions from encoding or file access reach the caller.
            encoder.Save(stream);
        }
    }

    public static void SaveBitmapToFile(Bitmap bitmap, string filePath)
    {
        // Null arguments throw. The extension is compared in lower case, so "photo.JPG" saves as
        // JPEG, while unlisted extensions such as ".tif" or ".webp" fall back to PNG. Save errors
        // propagate.
        if (bitmap == null)
            throw new ArgumentNullException(nameof(bitmap));
        if (string.IsNullOrEmpty(filePath))
            throw new ArgumentNullException(nameof(filePath));

        // 获取文件扩展名来确定保存格式
        string extension = System.IO.Path.GetExtension(filePath)?.ToLower();
        System.Drawing.Imaging.ImageFormat format;

        switch (extension)
        {
            case ".png":
                format = System.Drawing.Imaging.ImageFormat.Png;
                break;
            case ".jpg":
            case ".jpeg":
                format = System.Drawing.Imaging.ImageFormat.Jpeg;
                break;
            case ".bmp":
                format = System.Drawing.Imaging.ImageFormat.Bmp;
                break;
            case ".gif":
                format = System.Drawing.Imaging.ImageFormat.Gif;
                break;
            case ".tiff":
                format = System.Drawing.Imaging.ImageFormat.Tiff;
                break;
            default:
                // 默认使用 PNG 格式
                format = System.Drawing.Imaging.ImageFormat.Png;
                break;
        }
        bitmap.Save(filePath, format);
    }

    public static void SaveBrushToFile(System.Windows.Media.Brush brush,  string picPath)
    {
        using var bitmap = new Bitmap(10, 10);
        using var graphics = System.Drawing.Graphics.FromImage(bitmap);

        // Only a SolidColorBrush works; for any other brush the cast yields null and the Color
        // access throws. The fill drops the alpha channel, so a translucent brush is saved as an
        // opaque 10×10 swatch.
        var color = (brush as System.Windows.Media.SolidColorBrush)
            .Color;
        graphics.FillRectangle(new SolidBrush(Color.FromArgb(color.R,color.G,color.B)), 0, 0, 10, 10);

        // The file format follows the bitmap rather than picPath's extension.
        bitmap.Save(picPath);
    }
    


    /// <summary>
    /// The extension is compared case-insensitively; every extension other than .png, including
    /// .bmp, .gif or none at all, gets a JPEG encoder.
    /// </summary>
    private static BitmapEncoder GetBitmapEncoder(string filePath)
    {
        // 获取文件扩展名
        var ext = Path.GetExtension(filePath).ToLower();

        //根据文件扩展名创建不同的ImageEncoder对象
        if (ext.Equals(".png"))
        {
            return new PngBitmapEncoder();
        }

        return new JpegBitmapEncoder();
    }

    /// <summary>
    /// 将BitmapSource转换为Bitmap
    /// </summary>
    /// <param name="source"></param>
    /// <param name="format">对应的图片格式</param>
    /// <returns></returns>
    public static Bitmap ConvertImageSourceToImage(BitmapSource source, System.Drawing.Imaging.ImageFormat format)
    {
        System.Drawing.Bitmap bitTemp = null;
        try
        {
            using (var stream = new MemoryStream())
            {
                // GenerateImage writes the encoded bytes and GDI+ decodes them back. If
                // GenerateImage wrote nothing, the Bitmap constructor throws and null is returned.
                GenerateImage(source, format, stream);
                bitTemp = new Bitmap(stream);
            }
        }
        catch (Exception e)
        {
        }

        return bitTemp;
    }

    /// <summary>
    /// 拼接水平长图片
    /// </summary>
    /// <param name="imageList"></param>
    /// <param name="direct">0：水平拼接 1：垂直拼接</param>
    public static Image JoinImage(List<Bitmap> imageList, int direct)
    {
        // An empty list returns null, as does any direction other than 0 or 1.
        if (imageList.Count <= 0)
        {
            return null;
        }

        if (direct == 0)
        {
            // A horizontal join sums the widths and uses the tallest height, drawing images left
            // to right aligned to the top. For example, 100×50 and 200×80 give a 300×80 image with
            // the second starting at x = 100. Areas not covered stay transparent. The vertical
            // join does the same with widths and heights swapped.
            int currWidth = 0;
            foreach (Image img in imageList)
            {
                currWidth = currWidth + img.Width;
            }

            int maxHeight = imageList.Max(x => x.Height); //最大图片的高度
            var imagetemp = new Bitmap(currWidth, maxHeight);
            var imageGraphics = Graphics.FromImage(imagetemp);
            imageGraphics.DrawImage(imagetemp, currWidth, maxHeight);
            int leftTemp = 0;
            foreach (Image image in imageList)
            {
                imageGraphics.DrawImage(image, leftTemp, 0);
                leftTemp += image.Width;
            }

            return imagetemp;
        }
        else if (direct == 1)
        {
            int currHeight = 0;
            foreach (Bitmap img in imageList)
            {
                currHeight = currHeight + img.Height;
            }

            int maxWidth = imageList.Max(x => x.Width); //最大图片的宽度
            var imagetemp = new Bitmap(maxWidth, currHeight);
            var imageGraphics = Graphics.FromImage(imagetemp);
            imageGraphics.DrawImage(imagetemp, maxWidth, currHeight);
            int topTemp = 0;
            foreach (Image image in imageList)
            {
                imageGraphics.DrawImage(image, 0, topTemp);
                topTemp += image.Height;
            }

            return imagetemp;
        }

        return null;
    }

    /// <summary>
    /// 二进制RGB转BGR
    /// </summary>
    /// <param name="bytes"></param>
    /// <returns></returns>
    public static byte[] ConvertRB(byte[] bytes)
    {
        // Every pixel is read and written back with red and blue exchanged, keeping alpha and
        // green, and the result is encoded as PNG. GetPixel and SetPixel run once per pixel, so
        // the cost grows with the pixel count.
        using var ms = new MemoryStream(bytes);
        using var bitmap = new Bitmap(ms);
        for (var i = 0; i < bitmap.Width; i++)
        {
            for (var j = 0; j < bitmap.Height; j++)
            {
                var color = bitmap.GetPixel(i, j);
                var A = color.A;
                var R = color.R;
                var G = color.G;
                var B = color.B;
                color = Color.FromArgb(A, B, G, R);
                bitmap.SetPixel(i, j, color);
            }
        }
        using var output = new MemoryStream();
        bitmap.Save(output, ImageFormat.Png);
        return output.GetBuffer();
    }

    /// <summary>
    /// 图像处理
    /// </summary>
    /// <param name="bmp">原图像</param>
    /// <param name="rVal">红色增益(-255<->255)</param>
    /// <param name="gVal">绿色增益(-255<->255)</param>
    /// <param name="bVal">蓝色增益(-255<->255)</param>
    /// <param name="brightVal">亮度值(-255<->255)</param>
    /// <param name="contrastVal">对比度值(-100<->100)</param>
    /// <param name="gammaVal">Gamma矫正值(0.0<->5.0)</param>
    /// <returns></returns>
    public static unsafe Bitmap ImageProcess(Bitmap bmp, int rVal, int gVal, int bVal, int brightVal, int contrastVal, float gammaVal)
    {
        var h = bmp.Height;
        var w = bmp.Width;

        // Channel gains outside -255..255 return null, while contrast and brightness are clamped
        // to their ranges and gamma to 0.1..1.9. The bitmap passed in is changed in place and
        // returned, and any exception returns null.
        try
        {
            //参数范围控制
            if (rVal > 255 || rVal < -255) return null;
            if (gVal > 255 || gVal < -255) return null;
            if (bVal > 255 || bVal < -255) return null;
            contrastVal = contrastVal < -100 ? -100 : contrastVal;
            contrastVal = contrastVal > 100 ? 100 : contrastVal;
            brightVal = brightVal < -255 ? -255 : brightVal;
            brightVal = brightVal > 255 ? 255 : brightVal;

            //对比度转换
            var contrast = (100.0 + contrastVal) / 100.0;
            // The factor is squared, so contrastVal 50 gives 1.5² = 2.25. A value of -100 gives 0,
            // which sets every channel to 128.
            contrast *= contrast;

            //Gamma范围控制
            gammaVal = gammaVal < 0.1f ? 0.1f : gammaVal;
            gammaVal = gammaVal > 1.9f ? 1.9f : gammaVal;

            //加锁图像数据
            BitmapData bmpData = bmp.LockBits(new Rectangle(0, 0, w, h), ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb);

            //得到首地址
            byte* ptr = (byte*)bmpData.Scan0;

            //处理图像
            int offset = bmpData.Stride - w * 3;
            // LockBits is requested in 24-bit RGB, so each pixel takes 3 bytes in blue, green, red
            // order. offset skips the padding at the end of each row (Stride minus width×3).
            int back, green, red;
            double pos;

            for (int i = 0; i < h; ++i)
            {
                for (int j = 0; j < w; ++j)
                {
                    //blue
                    back = ptr[0] + bVal + brightVal;
                    // Each channel adds its gain and the brightness, then is stretched around the
                    // midpoint. For example, blue 200 with contrast 2.25 gives ((200/255 −
                    // 0.5)×2.25 + 0.5)×255 ≈ 290.6, which rounds to 291 and is then capped at 255.
                    pos = ((back / 255.0 - 0.5) * contrast + 0.5) * 255;
                    back = Convert.ToInt32(pos);
                    if (bVal >= 0)
                    {
                        if (back > 255)
                        {
                            back = 255;
                        }
                    }
                    else
                    {
                        if (back < 0)
                        {
                            back = 0;
                        }
                    }

                    //green 
                    green = ptr[1] + gVal + brightVal;
                    pos = ((green / 255.0 - 0.5) * contrast + 0.5) * 255;
                    green = Convert.ToInt32(pos);
                    if (gVal >= 0)
                    {
                        if (green > 255)
                        {
                            green = 255;
                        }
                    }
                    else
                    {
                        if (green < 0)
                        {
                            green = 0;
                        }
                    }

                    //red
                    red = ptr[2] + rVal + brightVal;
                    pos = ((red / 255.0 - 0.5) * contrast + 0.5) * 255;
                    red = Convert.ToInt32(pos);
                    if (rVal >= 0)
                    {
                        if (red > 255)
                        {
                            red = 255;
                        }
                    }
                    else
                    {
                        if (red < 0)
                        {
                            red = 0;
                        }
                    }

                    // Values are brought into 0–255 before the byte casts.
                    back = Math.Max(0, Math.Min(255, back));
                    green = Math.Max(0, Math.Min(255, green));
                    red = Math.Max(0, Math.Min(255, red));
                    ptr[0] = (byte)back;
                    ptr[1] = (byte)green;
                    ptr[2] = (byte)red;

                    ptr += 3;
                }
                ptr += offset;
            }

            //解锁图像数据
            bmp.UnlockBits(bmpData);

            //Gamma矫正
            if (gammaVal != 1.0f)
            {
                // Gamma is applied by drawing the bitmap onto itself through ImageAttributes; a
                // value of exactly 1 skips this pass.
                Graphics g = Graphics.FromImage(bmp);
                System.Drawing.Imaging.ImageAttributes attributes = new System.Drawing.Imaging.ImageAttributes();
                attributes.SetGamma(gammaVal, System.Drawing.Imaging.ColorAdjustType.Bitmap);
                g.DrawImage(bmp, new Rectangle(0, 0, bmp.Width, bmp.Height), 0, 0, bmp.Width, bmp.Height, GraphicsUnit.Pixel, attributes);
                g.Dispose();
            }

            return bmp;
        }
        catch
        {
            return null;
        }
    }

    /// <summary>
    /// 将imageSource转换为Bitmap
    /// </summary>
    /// <param name="imageSource"></param>
    /// <returns></returns>
    public static Bitmap ImageSourceToBitmap(ImageSource imageSource)
    {
        // The cast throws for ImageSource types that are not bitmaps, such as DrawingImage. The
        // pixels are then copied unchanged into a premultiplied 32-bit ARGB bitmap, as in
        // WpfBitmapSourceToBitmap.
        BitmapSource m = (BitmapSource)imageSource;

        Bitmap bmp = new Bitmap(m.PixelWidth, m.PixelHeight, PixelFormat.Format32bppPArgb);
        BitmapData data = bmp.LockBits(new Rectangle(Point.Empty, bmp.Size), ImageLockMode.WriteOnly, PixelFormat.Format32bppPArgb);
        m.CopyPixels(Int32Rect.Empty, data.Scan0, data.Height * data.Stride, data.Stride);
        bmp.UnlockBits(data);

        return bmp;
    }

    //获取图片格式的扩展名
    public static string getFormatExtension(ImageFormat rawFormat)
    {
        // Formats are matched by Guid. JPEG maps to ".jpg"; BMP, PNG and in-memory bitmaps all map
        // to ".png"; every other format returns null.
        if (rawFormat.Guid.Equals(System.Drawing.Imaging.ImageFormat.Jpeg.Guid))
        {
            return ".jpg";
        }

        if (rawFormat.Guid.Equals(System.Drawing.Imaging.ImageFormat.Bmp.Guid))
        {
            return ".png";
        }

        if (rawFormat.Guid.Equals(System.Drawing.Imaging.ImageFormat.Png.Guid))
        {
            return ".png";
        }

        if (rawFormat.Guid.Equals(System.Drawing.Imaging.ImageFormat.MemoryBmp.Guid))
        {
            return ".png";
        }

        return null;
    }


    public static bool CopyImage1(string srcPath, string distPath, bool forceCode = true)
    {
        try
        {
            // Wraps CopyImage and turns any exception into a trace warning and a false result.
            CopyImage(srcPath, distPath, forceCode);
            return true;
        }
        catch (Exception e)
        {
            Trace.TraceWarning($"Copy Image[{srcPath}] to [{distPath}] error:{e}");
        }

        return false;
    }

    /// <summary>
    /// 拷贝图片文件，支持PNG/JPG
    /// </summary>
    /// <param name="srcPath">源文件路径</param>
    /// <param name="distPath">目标文件路径</param>
    /// <param name="forceCode">是否强制重新编码 , 强制的话,conn的Png图片,一直会为1</param>
    public static void CopyImage(string srcPath, string distPath, bool forceCode = true)
    {
        if (string.IsNullOrEmpty(srcPath)) throw new ArgumentNullException(nameof(srcPath));
        if (string.IsNullOrEmpty(distPath)) throw new ArgumentNullException(nameof(distPath));
        if (!File.Exists(srcPath)) throw new FileNotFoundException("源文件不存在", srcPath);

        // Extensions are compared in lower case, so copying "a.JPG" to "b.jpg" counts as the same
        // type. The target format comes from the destination extension, and unknown extensions are
        // written as PNG.
        string srcExt = Path.GetExtension(srcPath).ToLower();
        string destExt = Path.GetExtension(distPath).ToLower();
        System.Drawing.Imaging.ImageFormat destFormat = GetImageFormat(destExt);

        // Matching extensions without forceCode are copied byte for byte, overwriting the target
        // and leaving any orientation tag as it is. Otherwise the image is decoded, has its
        // orientation applied through FixImageOrientation and is re-encoded in the target format.
        if (srcExt == destExt && !forceCode)
        {
            File.Copy(srcPath, distPath, true);
            return;
        }

        // 使用临时的变量，确保写入srcPath时，不会被占用
        using (Image image = Image.FromFile(srcPath))
        {
            FixImageOrientation(image);
            image.Save(distPath, destFormat);
        }
    }


    private static void FixImageOrientation(Image img)
    {
        // 274 and 0x0112 name the same property id. A missing or empty value returns without
        // changing anything.
        if (!img.PropertyIdList.Contains(0x0112))
            return;

        PropertyItem prop = img.GetPropertyItem(274);
        if (prop == null || prop.Value == null || prop.Value.Length == 0) return;

        int orientation = prop.Value[0];
        switch (orientation)
        {
            // Orientation 1 needs no change and leaves the tag in place; values 2 to 8 are applied
            // with RotateFlip.
            case 1: return;
            case 2: img.RotateFlip(RotateFlipType.RotateNoneFlipX); break;
            case 3: img.RotateFlip(RotateFlipType.Rotate180FlipNone); break;
            case 4: img.RotateFlip(RotateFlipType.RotateNoneFlipY); break;
            case 5: img.RotateFlip(RotateFlipType.Rotate90FlipX); break;
            case 6: img.RotateFlip(RotateFlipType.Rotate90FlipNone); break;
            case 7: img.RotateFlip(RotateFlipType.Rotate270FlipX); break;
            case 8: img.RotateFlip(RotateFlipType.Rotate270FlipNone); break;
        }

        // Removing the tag after the pixels have been turned means the saved file no longer asks a
        // viewer to rotate it a second time. Values outside 1..8 also reach this line and simply
        // lose the tag.
        img.RemovePropertyItem(274);
    }

    private static System.Drawing.Imaging.ImageFormat GetImageFormat(string extName)
    {
        // Expects a lower-case extension with its dot, as CopyImage passes; anything unlisted,
        // including ".tif", maps to PNG.
        switch (extName)
        {
            case ".png": return System.Drawing.Imaging.ImageFormat.Png;
            case ".jpg":
            case ".jpeg": return System.Drawing.Imaging.ImageFormat.Jpeg;
            case ".bmp": return System.Drawing.Imaging.ImageFormat.Bmp;
            case ".gif": return System.Drawing.Imaging.ImageFormat.Gif;
            case ".tiff": return System.Drawing.Imaging.ImageFormat.Tiff;
            default: return System.Drawing.Imaging.ImageFormat.Png;
        }
    }

    /// <summary>
    /// Picks the WPF encoder in the GenerateImage overload that takes this enum; TIF selects the
    /// TIFF encoder.
    /// </summary>
    public enum ImageFormatC
    {
        JPG = 0,
        BMP = 1,
        PNG = 2,
        GIF = 3,
        TIF = 4,
    }
}
