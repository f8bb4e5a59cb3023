/*
 * Declares cdecl entry points of the native H264EncodeLib.dll for encoding RGB frames to H.264 and
 * pushing audio and video to a live broadcast. InitH264Encoder returns an encoder handle that the
 * encode calls and ConnectLiveBroadcastPlatform take, and FreeH264Encoder releases it.
 */
using System;
using System.Runtime.InteropServices;
namespace Service.Encoding
{
    public class H264EncodeAPI
    {
        /// <summary>
        /// The caller must keep delegates passed to native code referenced for as long as the
        /// library may invoke them, or the garbage collector can reclaim them.
        /// </summary>
        public delegate void EncodeCallback(IntPtr data, int len);
        public delegate void H264EncodeCallback(IntPtr output);

        [DllImport("H264EncodeLib.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int ConnectLiveBroadcastPlatform(string rmptUrl, string rmptCode, string templatePath, int width, int height, IntPtr encoder);

        [DllImport("H264EncodeLib.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr InitH264Encoder(
            bool live,
            int expectW,
            int expectH,
            bool enableHwaccel
        );


        [DllImport("H264EncodeLib.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int EncodeRGBToH264(
            IntPtr h264Encoder,
            IntPtr data,
            int stride,
            int width,
            int height,
            H264EncodeCallback encodeCallback
        );

        [DllImport("H264EncodeLib.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int SimpleEncodeRGBToH264(
            IntPtr h264Encoder,
            IntPtr data,
            int stride,
            int width,
            int height,
            EncodeCallback encodeCallback
        );

        /// <summary>
        /// The garbage collector does not free the IntPtr handle from InitH264Encoder, so release
        /// it here once encoding ends.
        /// </summary>
        [DllImport("H264EncodeLib.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void FreeH264Encoder(IntPtr encoder);


        [DllImport("H264EncodeLib.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void PushAudio(IntPtr data, int len);

        [DllImport("H264EncodeLib.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int PushVideo(IntPtr packet);

        [DllImport("H264EncodeLib.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void StopLiveBroadcast();


    }
}
