/*
 * Declares the native entry points of the recorder library, which is loaded from a relative path.
 * They cover index-based device enumeration into caller-supplied byte buffers, and
 * pointer-returning name lists with matching release functions. They also cover the recording
 * object's lifecycle from creation through stop and close, and per-source open, close and callback
 * registration. The functions take or return raw pointers and byte arrays, so the caller owns
 * buffer sizes, string encoding and freeing. Some imports state Cdecl and the rest use the default
 * platform convention; each must match how the native function is exported, which matters in a
 * 32-bit process.
 */
using System;
using System.Runtime.InteropServices;
using NamePipe.Core.IPC;

namespace Service.MultiMediaRecord.API
{
    internal static class MultiMediaAPI
    {
        const string videotool = @"FFmpeg\MultiMediaRecorder.dll";

        //------------------------------------视频录制-----------------------------------------
        [DllImport(videotool, EntryPoint = "CreamName")]
        public static extern int CreamName(int index, byte[] name, ref int width, ref int height);

        /// <summary>
        /// Its signature matches AudioOutputName1, so that import can be passed wherever a
        /// FetchDeviceApi is expected.
        /// </summary>
        public delegate int FetchDeviceApi(int index, byte[] nameBuffer, int nameLen, byte[] pathBuffer, int pathLen);

        /// <summary>
        /// [In][Out] copies native writes back into both managed arrays, and isDefault comes back
        /// through out.
        /// </summary>
        [DllImport(videotool, EntryPoint = "AudioInputName1", CallingConvention = CallingConvention.Cdecl)]
        public static extern int AudioInputName1(int index, [In][Out] byte[] name, int nameLen, [In][Out] byte[] device_path, int pathLen, out int isDefault);


        /// <summary>
        /// isCapture is marshalled as a one-byte bool, unlike the default four-byte BOOL used for
        /// filmOpenApp's isEnable; the width must match the native parameter.
        /// </summary>
        [DllImport(videotool, EntryPoint = "AudioDeviceName", CallingConvention = CallingConvention.Cdecl)]
        public static extern int AudioDeviceName(int index, byte[] nameBuffer, int nameLen, byte[] pathBuffer, int pathLen, [MarshalAs(UnmanagedType.I1)] bool isCapture);
        /// <summary>
        /// 获取输入音频设备名称
        /// </summary>
        [DllImport(videotool, EntryPoint = "AudioInputName")]
        public static extern IntPtr AudioInputName(IntPtr _multiMedia, ref int length);


        [DllImport(videotool, EntryPoint = "AudioOutputName1", CallingConvention = CallingConvention.Cdecl)]
        public static extern int AudioOutputName1(int index, byte[] name, int nameLen, byte[] path, int pathLen);

        /// <summary>
        /// 获取输出音频设备名称
        /// </summary>
        [DllImport(videotool, EntryPoint = "AudioOutputName", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr AudioOutputName(IntPtr _multiMedia, ref int length);


        /// <summary>
        /// 获取应用音频设备
        /// </summary>
        [DllImport(videotool, EntryPoint = "AppSounds", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr AppSounds(IntPtr _multiMedia, ref int length);

        /// <summary>
        /// 释放字符串
        /// </summary>
        [DllImport(videotool, EntryPoint = "FreeString")]
        public static extern void FreeString(IntPtr str);

        /// <summary>
        /// Takes a pointer plus a count, the same shape AppSounds hands back through its length
        /// argument.
        /// </summary>
        [DllImport(videotool, EntryPoint = "FreeProcessSounds")]
        public static extern void FreeProcessSounds(IntPtr str, int length);




        //-------------------------------------视频录制-------------------------------------------
        /// <summary>
        /// 构建一个录制对象
        /// </summary>
        [DllImport(videotool, EntryPoint = "CreateMediaFileWrite")]
        public static extern IntPtr CreateMediaFileWrite();

        /// <summary>
        /// Codec and the WorkerEnum in CreateMediaFileWorker cross as their underlying integer
        /// values.
        /// </summary>
        [DllImport(videotool, EntryPoint = "SetParameter")]
        public static extern IntPtr SetParameter(byte[] filePath, int bitrate, Codec codec, float rate);


        /// <summary>
        /// film is the object returned by CreateMediaFileWrite; filePath is a raw byte array, not a
        /// marshalled string.
        /// </summary>
        [DllImport(videotool, EntryPoint = "CreateMediaFileWorker")]
        public static extern IntPtr CreateMediaFileWorker(IntPtr film, byte[] filePath, WorkerEnum type);
        /// <summary>
        /// 对象初始化
        /// </summary>
        [DllImport(videotool, EntryPoint = "filmInit")]
        public static extern int filmInit(IntPtr film);

        /// <summary>
        /// 释放对象
        /// </summary>
        [DllImport(videotool, EntryPoint = "filmClose")]
        public static extern void filmClose(IntPtr film);

        /// <summary>
        /// 结束录制，返回值(最终视频文件毫秒数，macosx视频开始时间，音频开始时间)
        /// </summary>
        /// <param name="resultArray">结果值</param>
        [DllImport(videotool, EntryPoint = "filmStop")]
        public static extern void filmStop(IntPtr film, IntPtr resultArray, int cancel = 0);

        [DllImport(videotool, EntryPoint = "filmOpenCamera")]
        public static extern int filmOpenCamera(IntPtr film, byte[] name);
        /// <param name="index">0 全屏 </param>
        [DllImport(videotool, EntryPoint = "filmScreenRecording")]
        public static extern int filmScreenRecording(IntPtr film, int index);

        [DllImport(videotool, EntryPoint = "filmRecording")]
        public static extern int filmRecording(IntPtr film);

        [DllImport(videotool, EntryPoint = "filmRerecording")]
        public static extern int filmRerecording(IntPtr film);
        [DllImport(videotool, EntryPoint = "filmCloseVideoSource")]
        public static extern int filmCloseVideoSource(IntPtr film);


        /// <summary>
        /// The runtime marshals the delegate to a function pointer that stays valid only while the
        /// managed delegate is reachable. Callers must therefore hold a reference for as long as
        /// native code may invoke it, and the same holds for every callback parameter below.
        /// </summary>
        [DllImport(videotool, EntryPoint = "filmRegistAppSoundPeakLevel")]
        public static extern int filmRegistAppSoundPeakLevel(IntPtr film, PCMPeakLevelCallBack callback);


        /// <summary>
        /// Returns a 64-bit value rather than the int status most other imports use; filmOpenSkp
        /// and filmOpenApp do the same.
        /// </summary>
        [DllImport(videotool, EntryPoint = "filmOpenMic")]
        public static extern Int64 filmOpenMic(IntPtr film, PCMPeakLevelCallBack callback, byte[] name);

        [DllImport(videotool, EntryPoint = "filmCloseMic")]
        public static extern int filmCloseMic(IntPtr film);

        [DllImport(videotool, EntryPoint = "filmOpenSkp")]
        public static extern Int64 filmOpenSkp(IntPtr film, PCMPeakLevelCallBack callback, byte[] name);
        [DllImport(videotool, EntryPoint = "filmOpenApp")]
        public static extern Int64 filmOpenApp(IntPtr film, UInt32 pid, bool isEnable);
        [DllImport(videotool, EntryPoint = "filmCloseApp")]
        public static extern int filmCloseApp(IntPtr film, UInt32 pid);

        [DllImport(videotool, EntryPoint = "filmRegisterListenDevice")]
        public static extern int filmRegisterListenDevice(IntPtr film, DeviceChangedCallback deviceCallback);

        [DllImport(videotool, EntryPoint = "filmCloseSkp")]
        public static extern int filmCloseSkp(IntPtr film);

        [DllImport(videotool, EntryPoint = "filmPause")]
        public static extern int filmPause(IntPtr film);

        [DllImport(videotool, EntryPoint = "filmResume")]
        public static extern int filmResume(IntPtr film);
        [DllImport(videotool, EntryPoint = "filmRegisterVideoFreamCallBack")]
        public static extern int filmRegisterVideoFreamCallBack(IntPtr film, FreamCallBack videofream, IntPtr user);
    }
}
