using System.Runtime.InteropServices;

namespace Service.GFFMediaPlayer
{
    /// <summary>
    /// Bindings into the native FFmpeg player (Gffmpeg.dll beside the program, Cdecl). A player
    /// handle from createPlayer is released with playerClose, which clears the caller's copy.
    /// Callback delegates must stay referenced while the player lives.
    /// </summary>
    public static class MediaTool
    {
        private const string dll = "FFmpeg\\Gffmpeg.dll";

        [DllImport(dll, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr createPlayer(byte[] film, Codec videoCodec, IntPtr parameter);

        [DllImport(dll, CallingConvention = CallingConvention.Cdecl)]
        public static extern int playerSetD3D11Device(IntPtr player, IntPtr device);

        [DllImport(dll, CallingConvention = CallingConvention.Cdecl)]
        public static extern int playerRegisterVideoFreamCallBack(IntPtr player, FreamCallBack callBack, IntPtr user);

        [DllImport(dll, CallingConvention = CallingConvention.Cdecl)]
        public static extern int playerRegisterStandbyPrpgressCallBack(IntPtr player, ProgressCallback callBack, IntPtr user);

        [DllImport(dll, CallingConvention = CallingConvention.Cdecl)]
        public static extern int playerFilmOnProgress(IntPtr player, ProgressCallback callBack, int interval, IntPtr user);

        [DllImport(dll, CallingConvention = CallingConvention.Cdecl)]
        public static extern int playerFilmOnLoad(IntPtr player, FilmOnLoadCallBack callBack, IntPtr user);

        [DllImport(dll, CallingConvention = CallingConvention.Cdecl)]
        public static extern int playerFilmOnEnd(IntPtr player, FilmOnEndCallBack callBack, IntPtr user);

        [DllImport(dll, CallingConvention = CallingConvention.Cdecl)]
        public static extern int playerRegisterSubtitleCallBack(IntPtr player, SubtitleCallBack callBack, IntPtr user);

        [DllImport(dll, CallingConvention = CallingConvention.Cdecl)]
        public static extern int playerStart(IntPtr player);

        [DllImport(dll, CallingConvention = CallingConvention.Cdecl)]
        public static extern int playerSeek(IntPtr player, double time, int backward, bool forced);

        [DllImport(dll, CallingConvention = CallingConvention.Cdecl)]
        public static extern int playerSetRate(IntPtr player, float rate);

        [DllImport(dll, CallingConvention = CallingConvention.Cdecl)]
        public static extern int playerSetPaused(IntPtr player, int paused);

        [DllImport(dll, CallingConvention = CallingConvention.Cdecl)]
        public static extern int playerSetAudioVolume(IntPtr player, double volume);

        [DllImport(dll, CallingConvention = CallingConvention.Cdecl)]
        public static extern int adjustVolume(IntPtr player, float rate);

        [DllImport(dll, CallingConvention = CallingConvention.Cdecl)]
        public static extern int playSetDeNoise(IntPtr player, int denoise);

        [DllImport(dll, CallingConvention = CallingConvention.Cdecl)]
        public static extern int playerSetIsMute(IntPtr player, int mute);

        [DllImport(dll, CallingConvention = CallingConvention.Cdecl)]
        public static extern int playerUpdateDelogoRect(IntPtr player, int x, int y, int w, int h);

        /// <summary>Makes player follow the clock of master, offset seconds apart (negative is earlier).</summary>
        [DllImport(dll, CallingConvention = CallingConvention.Cdecl)]
        public static extern int setplayerclk(IntPtr player, IntPtr master, double offset);

        [DllImport(dll, CallingConvention = CallingConvention.Cdecl)]
        public static extern int playerGetFrame(IntPtr player, FreamCallBack callBack, uint count);

        [DllImport(dll, CallingConvention = CallingConvention.Cdecl)]
        public static extern int playerGetYUVFrame(IntPtr player, ref VideoFreamArgs frame);

        [DllImport(dll, CallingConvention = CallingConvention.Cdecl)]
        public static extern int playerGetRGBFrame(IntPtr player, ref VideoFreamArgs frame);

        /// <summary>Frees a buffer handed out by playerGetYUVFrame or playerGetRGBFrame.</summary>
        [DllImport(dll, CallingConvention = CallingConvention.Cdecl)]
        public static extern void ReleaseFrameBuffer(IntPtr buffer);

        /// <summary>Converts the VideoFreamArgs behind frame to ARGB32; frame may be replaced.</summary>
        [DllImport(dll, CallingConvention = CallingConvention.Cdecl)]
        public static extern int change_frame_to_argb(ref IntPtr frame);

        [DllImport(dll, CallingConvention = CallingConvention.Cdecl)]
        public static extern int playerClose(ref IntPtr player);

        /// <summary>Copies the struct to new unmanaged memory that the native player keeps.</summary>
        public static IntPtr StructToIntPtr<T>(T value) where T : struct
        {
            IntPtr ptr = Marshal.AllocHGlobal(Marshal.SizeOf<T>());
            Marshal.StructureToPtr(value, ptr, false);
            return ptr;
        }

        public static T IntPtrTosStruct<T>(IntPtr ptr) where T : struct => Marshal.PtrToStructure<T>(ptr);
    }

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void FreamCallBack(IntPtr buffer, IntPtr user);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void ProgressCallback(double progress, IntPtr user);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void FilmOnLoadCallBack(int success, IntPtr info, IntPtr user);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void FilmOnEndCallBack(IntPtr user);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void SubtitleCallBack(int length, IntPtr subtitle, int subtitleType, int x, int y, int w, int h,
        double start_display_time, double end_display_time);

    public enum ColorFormat { YV12, NV12, ARGB32, D3D11_HW_TEXTURE }

    /// <summary>One decoded frame: planes for YUV, Buffer for ARGB32, or a D3D11 texture.</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct VideoFreamArgs
    {
        public IntPtr Buffer;
        public int Width;
        public int Height;
        public int Stride;
        public IntPtr Yplane;
        public IntPtr Uplane;
        public IntPtr Vplane;
        public int Ypitch;
        public int Upitch;
        public int Vpitch;
        public ColorFormat ColorFormat;
        /// <summary>Seconds.</summary>
        public double SampleTime;
        public IntPtr d3d11_texture;
        public IntPtr texture_index;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct MediaLoadedInfo
    {
        /// <summary>An AVMediaType value.</summary>
        public int type;
        /// <summary>Seconds.</summary>
        public double duration;
        public int videoWidth;
        public int videoHeight;
        public float framerate;
        public int has_b_frames;
        public int gop_size;
        public long vbitrate;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string videocodecdes;
        public double audioVolume;
        public int audioSampleRate;
        public long abitrate;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string audiocodecdes;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct FilmPlaypParameter
    {
        public int auto_play;
        public int auto_replay;
        public int disable_audio;
    }

    public static class AVError
    {
        public const int error_COMMON_SUCCESS = 0;
    }

    /// <summary>FFmpeg's AVMediaType values.</summary>
    public static class AVMediaType
    {
        public const int Audio = 1;
    }

    /// <summary>FFmpeg's AVSubtitleType values.</summary>
    public static class AVSubtitleType
    {
        public const int SUBTITLE_BITMAP = 1;
        public const int SUBTITLE_ASS = 3;
    }
}
