/*
 * Declares bindings for two native libraries. VideoFrameTool.dll opens and decodes video, converts
 * files through a processor handle, mixes audio and queries a graphics device; GpuEncode.dll
 * encodes from GPU textures. Each family works around an opaque handle: InitFilm or
 * DecoderInitFilm with their frame, free and close calls, CreateProcessor with Convert,
 * CancelConvert and DestroyProcessor, and GpuEncoder_Create with its frame, convert, encode, flush
 * and destroy calls.
 */
using System;
using System.Runtime.InteropServices;
using NamePipe.Core.IPC;

namespace Core.GFFmpegLib
{
    #region VideoFrameTool.dll
    public static class FFmpegFrameTool
    {
        /// <summary>
        /// These delegates carry no UnmanagedFunctionPointer attribute, so they use the platform
        /// default calling convention even though Convert itself is declared Cdecl.
        /// </summary>
        public delegate void ProgressCallback(float level , bool finished);
        public delegate void ErrorCallback(string error);

        const string dll = "FFmpeg\\VideoFrameTool.dll";

        [DllImport(dll)]
        public static extern IntPtr InitFilm(byte[] film , ref int width, ref int height, ref double fps, ref double duration, ref Int64 firstPts, double currentSegBegin, IntPtr d3dDevice);

        /// <summary>
        /// outFrame, pts and nextPts are written through ref. FreeFrame takes the same film handle
        /// plus a ref to such a frame pointer.
        /// </summary>
        [DllImport(dll)]
        public static extern int getYUVFrame(IntPtr film, UInt64 timestamp, ref IntPtr outFrame, ref Int64 pts, ref Int64 nextPts);

        [DllImport(dll)]
        public static extern int DecoderGetRGBFrame(IntPtr outFrame, ref IntPtr rgb);

        [DllImport(dll)]
        public static extern int close(ref IntPtr film);

        [DllImport(dll)]
        public static extern void FreeFrame(IntPtr film, ref IntPtr f);


        /// <summary>
        /// The Decoder-prefixed functions form a separate family with their own init, frame, free
        /// and close calls. DecoderGetFrame hands back an ARGB pointer and reports width and height
        /// with each frame.
        /// </summary>
        [DllImport(dll)]
        public static extern IntPtr DecoderInitFilm(byte[] film, ref int width, ref int height, ref double fps, ref double duration, ref Int64 firstPts);

        [DllImport(dll)]
        public static extern int DecoderGetFrame(IntPtr film, UInt64 timestamp, ref IntPtr argb, ref int width, ref int height, ref Int64 pts, ref Int64 nextPts);

        [DllImport(dll)]
        public static extern int DecoderClose(ref IntPtr film);

        [DllImport(dll)]
        public static extern void DecoderFreeFrame(IntPtr film, ref IntPtr f);


        [DllImport(dll, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr CreateProcessor();

        /// <summary>
        /// File paths follow the unterminated byte-array convention, the three int parameters act
        /// as flags, and EncoderInfo is passed by value. Both callbacks are protected from
        /// collection only until Convert returns.
        /// </summary>
        [DllImport(dll, CallingConvention = CallingConvention.Cdecl)]
        public static extern int Convert(IntPtr processorHandle,
                        byte[] inputFile,
                        byte[] outputFile,
                        VideoQuality quality,
                        int enableHardware,
                        int enableLog,
                        int insertFrame,
                        EncoderInfo info,
                        ProgressCallback progressCallback,
                        ErrorCallback errorCallback);

        [DllImport(dll, CallingConvention = CallingConvention.Cdecl)]
        public static extern void CancelConvert(IntPtr processorHandle);

        [DllImport(dll, CallingConvention = CallingConvention.Cdecl)]
        public static extern void DestroyProcessor(IntPtr processorHandle);


        [DllImport(dll)]
        public static extern void mixAudio(IntPtr dst, UInt64 dstlength , UInt64 timestamp , IntPtr src , UInt64 srclen , int volume);

        [DllImport(dll)]
        public static extern UInt64 CheckVRAMSize(IntPtr device);

        [DllImport(dll)]
        public static extern uint CheckGPUVendor(IntPtr device);


    }
    #endregion


    public static class GpuEncodeApi
    {
        private const string Dll = "FFmpeg\\GpuEncode.dll";

        [DllImport(Dll, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr GpuEncoder_Create(
            nint device,
            nint context,
            int width,
            int height,
            int fps,
            int bitrate,
            int qmin,
            int qmax,
            byte[] outputFile, 
            int enableM3u8,
            int segmentTime,
            EncoderVendorID vendor);

        [DllImport(Dll, CallingConvention = CallingConvention.Cdecl)]
        public static extern void GpuEncoder_Destroy(IntPtr handle);

        /// <summary>
        /// Returns a frame pointer and writes a texture and a slice index through out parameters.
        /// These have the same types as the nv12Tex and slice arguments of GpuEncoder_ConvertTo.
        /// </summary>
        [DllImport(Dll, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr GpuEncoder_GetFrame(IntPtr handle, out IntPtr outTex, out int outSlice);

        /// <summary>
        /// The I1 return marshaling reads a one-byte native bool; the default four-byte BOOL would
        /// also read three bytes the native function never sets.
        /// </summary>
        [DllImport(Dll, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool GpuEncoder_ConvertTo(IntPtr handle, IntPtr bgraTex, IntPtr nv12Tex, int slice);

        [DllImport(Dll, CallingConvention = CallingConvention.Cdecl)]
        public static extern int GpuEncoder_Encode(IntPtr handle, IntPtr frame, long pts);

        [DllImport(Dll, CallingConvention = CallingConvention.Cdecl)]
        public static extern int GpuEncoder_Flush(IntPtr handle);

        [DllImport(Dll, CallingConvention = CallingConvention.Cdecl)]
        public static extern void GpuEncoder_FreeFrame(IntPtr frame);

        [DllImport(Dll, CallingConvention = CallingConvention.Cdecl)]
        public static extern void GpuEncoder_LockEncode(IntPtr handle);

        [DllImport(Dll, CallingConvention = CallingConvention.Cdecl)]
        public static extern void GpuEncoder_UnlockEncode(IntPtr handle);

        [DllImport(Dll, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr GpuEncoder_GetDevice(IntPtr handle);

        [DllImport(Dll, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr GpuEncoder_GetContext(IntPtr handle);

        [DllImport(Dll, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr GpuEncoder_CreateBgraTexture(IntPtr handle);


        [DllImport(Dll, CallingConvention = CallingConvention.Cdecl)]
        public static extern void GpuEncoder_CopyTexture(IntPtr handle, IntPtr srtTex, IntPtr dstTex);

        [DllImport(Dll, CallingConvention = CallingConvention.Cdecl)]
        public static extern void GpuEncoder_ReleaseTexture(IntPtr tex);
    }
}
