/*
 * Binds exports of FFmpeg\Gffmpeg.dll for muxing, audio re-encoding, PCM sampling, disk-space
 * monitoring and M3U8 remuxing. mediamuxer_init returns the handle that the append, flush, stop,
 * re-encoding, attach and mix functions take as their muxer argument. Paths and URLs cross as byte
 * arrays, passed as a pointer to the first byte with no terminator added, so callers append the
 * zero byte and choose the encoding themselves.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using NamePipe.Core.IPC;

namespace Core.GFFmpegLib
{
    public static class FFMPEGTSApi
    {
        /// <summary>
        /// EntryPoint binds the managed name mediamuxer_init to the export mediamuxer_init1. The
        /// parameters go by ref, so native code sees the caller's struct and any fields it writes
        /// are visible after the call.
        /// </summary>
        [DllImport("FFmpeg\\Gffmpeg.dll", CallingConvention = CallingConvention.Cdecl , EntryPoint = "mediamuxer_init1")]
        public static extern IntPtr mediamuxer_init(ref MediaMuxerParams init_struct);

        [DllImport("FFmpeg\\Gffmpeg.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "appendPCMB")]
        public static extern int appendPCMB(IntPtr data, byte[] stride, int size , long timestamp);

        [DllImport("FFmpeg\\Gffmpeg.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "appendRGB")]
        public static extern int appendRGB(IntPtr muxer, IntPtr data, int stride, int width , int height , UInt64 timestamp);

        [DllImport("FFmpeg\\Gffmpeg.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "appendYUV420PExt")]
        public static extern int appendYUV420PExt(IntPtr muxer, IntPtr yplan, IntPtr uplan, IntPtr vplan, int ypitch, int upitch ,int vpitch ,int height , UInt64 timestamp);

        [DllImport("FFmpeg\\Gffmpeg.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "appendD3D11NV12")]
        public static extern int appendD3D11NV12(IntPtr muxer, IntPtr nv12YHandle, IntPtr nv12UVHandle, int width, int height, UInt64 timestamp);

        [DllImport("FFmpeg\\Gffmpeg.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "flushVideoEncoder")]
        public static extern void flushVideoEncoder(IntPtr muxer);

        [DllImport("FFmpeg\\Gffmpeg.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "mediamuxer_stop")]
        public static extern double mediamuxer_stop(IntPtr muxer , int restart);

        /// <summary>
        /// The managed name reencoding_audio_read binds to the export reencoding_read_audio, and
        /// reencoding_audio_proc likewise binds to reencoding_proc_audio, so a search under one
        /// spelling misses the other.
        /// </summary>
        [DllImport("FFmpeg\\Gffmpeg.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "reencoding_read_audio")]
        public static extern IntPtr reencoding_audio_read(IntPtr muxer , byte[] filepath, int headOffset, int tailOffset , int idx);

        [DllImport("FFmpeg\\Gffmpeg.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "reencoding_audio_create")]
        public static extern IntPtr reencoding_audio_create(IntPtr muxer, int duration);

        /// <summary>
        /// count is passed separately from the clips array and must not exceed clips.Length, or
        /// native code reads past the marshaled array. The callback is kept alive only for the
        /// duration of this call.
        /// </summary>
        [DllImport("FFmpeg\\Gffmpeg.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "reencoding_proc_audio")]
        public static extern long reencoding_audio_proc(IntPtr muxer , clip_s[] clips , int count, processprogressCallback callback);

        [DllImport("FFmpeg\\Gffmpeg.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "reencoding_audio_ready")]
        public static extern int reencoding_audio_ready(IntPtr muxer, int idx);

        [DllImport("FFmpeg\\Gffmpeg.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "read_sample")]
        public static extern long read_sample(byte[] filepath, int headOffset, int tailOffset , getscalecallback scale, readDatacallback callback);

        [DllImport("FFmpeg\\Gffmpeg.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "set_Attach_Properties")]
        public static extern IntPtr set_Attach_Properties(IntPtr muxer, double enhancerVolumn, int idx);

        [DllImport("FFmpeg\\Gffmpeg.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "mixmicrophonesystem")]
        public static extern IntPtr mix_microphone_system(IntPtr muxer);

        [DllImport("FFmpeg\\Gffmpeg.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "mixmicrophonesystem1")]
        public static extern IntPtr mix_microphone_system1(IntPtr muxer);

        /// <summary>
        /// Returns a monitor handle that StopDiskMonitor takes. The SpaceLowCallback delegate must
        /// remain referenced for as long as the monitor may invoke it, since the marshaler protects
        /// it only during this call.
        /// </summary>
        [DllImport("FFmpeg\\Gffmpeg.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "StartDiskCheck")]
        public static extern IntPtr StartDiskCheck(byte[] drive, ulong notice_size, NamePipe.Core.IPC.SpaceLowCallback notice_callback);

        [DllImport("FFmpeg\\Gffmpeg.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "StopDiskMonitor")]
        public static extern void StopDiskMonitor(IntPtr monitor);

        [DllImport("FFmpeg\\Gffmpeg.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "RemuxM3u8ToFormat")]
        public static extern int RemuxM3u8ToFormat(byte[] in_filename, byte[] out_filename);

        [DllImport("FFmpeg\\Gffmpeg.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "reencoding_set_bgm_audio")]
        public static extern IntPtr reencoding_set_bgm_audio(IntPtr mediamuxer, byte[] bgm_url, ref BgmTrackConfig bgm_track);

    }
}
