/*
 * Declares sequential, 4-byte-packed value types that carry image, planar YUV frame, rectangle and
 * scale parameters to native code using Direct2D rectangle, point and colour types. Field order
 * and types must stay identical to the native definitions, because reordering, inserting or
 * resizing a field shifts every later offset.
 */
using Core.GFFmpegLib;
using System;
using System.Runtime.InteropServices;
using System.Numerics;

namespace Core.GFFmpegLib
{
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 4)]
    public struct ImageCommand
    {
        public Int64 imageID;
        public IntPtr argbData;
        public int width;
        public int height;
        public YUV420PFrame yuvData;
        public D2D1_RECT_F destRect; //背景缩放裁剪目标尺寸
        public D2D1_RECT_F srcRect; //背景缩放裁剪逆转换到原始帧
        public D2D1_RECT_F clipRect; //拖拽裁剪逆转换到原始帧后的尺寸
        public float p_clipRadius;
        public float opacity;

        /// <summary>
        /// Each bool is marshaled as one byte (I1) rather than the default four-byte Win32 BOOL, so
        /// it matches a one-byte native bool, and the four flags sit in consecutive bytes at the
        /// end of the struct.
        /// </summary>
        [MarshalAs(UnmanagedType.I1)] public bool mirror;
        [MarshalAs(UnmanagedType.I1)] public bool isclip;
        [MarshalAs(UnmanagedType.I1)] public bool ispng;
        [MarshalAs(UnmanagedType.I1)] public bool needFree;
    }


    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 4)]
    public struct YUV420PFrame
    {
        /// <summary>
        /// Pitch is the byte distance between rows and can exceed the visible width. Row r of a
        /// plane therefore starts at plane + r × pitch, not plane + r × width, and under 4:2:0 the
        /// U and V planes cover half the width and half the height of Y.
        /// </summary>
        public IntPtr yPlane;          // Y分量指针
        public IntPtr uPlane;          // U分量指针
        public IntPtr vPlane;          // V分量指针
        public IntPtr maskPlane;
        public uint pitchY;                // Y分量Pitch
        public uint pitchU;                // U分量Pitch
        public uint pitchV;                // V分量Pitch
        public uint pitchMask;                // Mask分量Pitch

        // 追加的宽度和高度字段（速度优先，不包含padding）
        public uint width;                // 视频宽度
        public uint height;               // 视频高度
        public UInt64 maskType;
        public ColorSpace colorSpace;          // SDR/HDR

        public IntPtr d3d11_texture;
        public IntPtr texture_index;
    }


    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 4)]
    public struct RectCommand
    {
        public D2D1_COLOR_F color;
        public uint colorArgs;
        public IntPtr colors;
        public float size;
        public D2D1_POINT_F position;
        public D2D1_RECT_F dest_Rect; //渲染裁剪
        public D2D1_RECT_F clic_Rect; //参考裁剪 协助插入裁剪
        public float inset_p; // 渲染支持
        public float radius;
        public float clip_Radius;
    }


    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 4)]
    public struct ScaleCommand
    {
        public D2D1_POINT_F center;
        public D2D1_RECT_F clip_rect; //缩放后裁剪目标尺寸
        public float clip_radius;
        public float scale;

        [MarshalAs(UnmanagedType.I1)] public bool isfixed;
        [MarshalAs(UnmanagedType.I1)] public bool disable;
    }
}
