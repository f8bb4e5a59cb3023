/*
 * Defines the DirectWrite font weight scale and most of the command structs passed to native
 * rendering code: borders, shadows, screen effects, 3D and 2D transforms, subtitles, text, SVG and
 * overlay placement, fade timing, and webcam and screen aggregates that nest the smaller commands
 * by value. Pointer-and-count pairs such as commentEffects/effect_count,
 * Annotations/AnnotationCount and Ranges/RangesCount refer to memory the managed caller allocates
 * and must keep valid while native code reads it. Three callback delegate types and a
 * cursor-effect command complete the set. The layouts marked Pack = 4 must match their native
 * counterparts byte for byte.
 */
using System;
using System.Runtime.InteropServices;

namespace Core.GFFmpegLib
{
    /// <summary>
    /// Has no access modifier, so it is internal to this assembly. Several names are aliases for
    /// one number (EXTRA_LIGHT and ULTRA_LIGHT are both 200, NORMAL and REGULAR both 400), so
    /// ToString on 400 may return either name, and a switch cannot list two aliases as separate
    /// cases.
    /// </summary>
    enum DWRITE_FONT_WEIGHT
    {
        /// <summary>
        /// Predefined font weight : Thin (100).
        /// </summary>
        DWRITE_FONT_WEIGHT_THIN = 100,
        /// <summary>
        /// Predefined font weight : Extra-light (200).
        /// </summary>
        DWRITE_FONT_WEIGHT_EXTRA_LIGHT = 200,
        /// <summary>
        /// Predefined font weight : Ultra-light (200).
        /// </summary>
        DWRITE_FONT_WEIGHT_ULTRA_LIGHT = 200,
        /// <summary>
        /// Predefined font weight : Light (300).
        /// </summary>
        DWRITE_FONT_WEIGHT_LIGHT = 300,
        /// <summary>
        /// Predefined font weight : Semi-light (350).
        /// </summary>
        DWRITE_FONT_WEIGHT_SEMI_LIGHT = 350,
        /// <summary>
        /// Predefined font weight : Normal (400).
        /// </summary>
        DWRITE_FONT_WEIGHT_NORMAL = 400,
        /// <summary>
        /// Predefined font weight : Regular (400).
        /// </summary>
        DWRITE_FONT_WEIGHT_REGULAR = 400,
        /// <summary>
        /// Predefined font weight : Medium (500).
        /// </summary>
        DWRITE_FONT_WEIGHT_MEDIUM = 500,
        /// <summary>
        /// Predefined font weight : Demi-bold (600).
        /// </summary>
        DWRITE_FONT_WEIGHT_DEMI_BOLD = 600,
        /// <summary>
        /// Predefined font weight : Semi-bold (600).
        /// </summary>
        DWRITE_FONT_WEIGHT_SEMI_BOLD = 600,
        /// <summary>
        /// Predefined font weight : Bold (700).
        /// </summary>
        DWRITE_FONT_WEIGHT_BOLD = 700,
        /// <summary>
        /// Predefined font weight : Extra-bold (800).
        /// </summary>
        DWRITE_FONT_WEIGHT_EXTRA_BOLD = 800,
        /// <summary>
        /// Predefined font weight : Ultra-bold (800).
        /// </summary>
        DWRITE_FONT_WEIGHT_ULTRA_BOLD = 800,
        /// <summary>
        /// Predefined font weight : Black (900).
        /// </summary>
        DWRITE_FONT_WEIGHT_BLACK = 900,
        /// <summary>
        /// Predefined font weight : Heavy (900).
        /// </summary>
        DWRITE_FONT_WEIGHT_HEAVY = 900,
        /// <summary>
        /// Predefined font weight : Extra-black (950).
        /// </summary>
        DWRITE_FONT_WEIGHT_EXTRA_BLACK = 950,
        /// <summary>
        /// Predefined font weight : Ultra-black (950).
        /// </summary>
        DWRITE_FONT_WEIGHT_ULTRA_BLACK = 950,
    }

    /// <summary>
    /// colorArgs and the colors pointer are copied into the struct unchanged. Any buffer behind
    /// colors must stay allocated for as long as native code may read the command, and the
    /// SHADOW_ARGS block is embedded by value, not referenced.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 4)]
    public struct LinearBorderCommand
    {
        public float boardWidth;
        public D2D1_RECT_F dest_Rect; //边框裁剪参考输出尺寸
        public float radius;
        public UInt32 colorArgs;
        public IntPtr colors;
        public SHADOW_ARGS shadow;
        [MarshalAs(UnmanagedType.I1)] public bool disable;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 4)]
    public struct SolidBorderCommand
    {
        public float boardWidth;
        public D2D1_RECT_F dest_Rect; //边框裁剪参考输出尺寸
        public float radius;
        public UInt32 color;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 4)]
    public struct ShadowCommand
    {
        public D2D1_RECT_F rect; //阴影裁剪参考输出尺寸
        public float radius;
        public SHADOW_ARGS shadow;
    }

    /// <summary>
    /// Members take the implicit values 0 to 4 in declaration order. The int underlying type fills
    /// exactly the four bytes before offset 4 in ScreenEffectCommand, and inserting or reordering
    /// members changes the numbers native code receives.
    /// </summary>
    public enum ScreenEffectType
    {
        Spotlight,      
        Mosaic,   
        Multiple,
        Anno,
        Callout    
    }

    /// <summary>
    /// Explicit layout makes this a tagged union: type sits at offset 0 and all four effect structs
    /// start at offset 4. Writing one member overwrites the bytes of the others, and the struct's
    /// size is set by the largest member.
    /// </summary>
    [StructLayout(LayoutKind.Explicit, Pack = 4)]
    public struct ScreenEffectCommand
    {
        [FieldOffset(0)]
        public ScreenEffectType type;

        /// <summary>
        /// Reading a view other than the one last written returns the same bytes reinterpreted as
        /// that type, not a converted value.
        /// </summary>
        [FieldOffset(4)]
        public MosaicCommand mosaic;

        [FieldOffset(4)]
        public SpotLightCommand spotlight;

        [FieldOffset(4)]
        public MagnifierCommand magnifier;

        [FieldOffset(4)]  
        public CalloutCommand callout;
    }

    /// <summary>
    /// MagnifierCommand, MosaicCommand and SpotLightCommand all carry holeRect and radius and end
    /// with a one-byte disable flag. SpotLightCommand puts fillColor first, so the shared fields do
    /// not sit at the same offsets across the union views.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 4)]
    public struct MagnifierCommand
    {
        public D2D1_RECT_F holeRect; //鼠标小尺寸未透出渲染施法区域
        public float radius;
        public float scaleFactor;
        [MarshalAs(UnmanagedType.I1)] public bool disable;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 4)]
    public struct MosaicCommand
    {
        public D2D1_RECT_F holeRect; //鼠标小尺寸未透出渲染施法区域
        public float radius;
        public float strength;
        [MarshalAs(UnmanagedType.I1)] public bool disable;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 4)]
    public struct SpotLightCommand
    {
        public D2D1_COLOR_F fillColor;
        public D2D1_RECT_F holeRect;//鼠标小尺寸未透出渲染施法区域
        public float radius;
        public float fearther;
        public float maskOpacity;
        [MarshalAs(UnmanagedType.I1)] public bool disable;
    }

    /// <summary>
    /// Eight floats take 32 bytes; the one-byte disable flag plus padding under Pack = 4 brings the
    /// struct to 36 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 4)]
    public struct Trans3DCommand
    {
        public float RotateX;
        public float RotateY;
        public float RotateZ;

        public float TranslateX;
        public float TranslateY;
        public float TranslateZ;

        public float Fov;
        public float perspectiveDistance;
        [MarshalAs(UnmanagedType.I1)] public bool disable;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 4)]
    public struct TransformCommand
    {
        public D2D1_RECT_F rect;
        public D2D1_POINT_F vector;
        public D2D1_POINT_F scale;
        public float guassvalue;
        public float opacity;
        public float radius;
        [MarshalAs(UnmanagedType.I1)] public bool zoom;
        [MarshalAs(UnmanagedType.I1)] public bool disable;
    }

    /// <summary>
    /// Option structs are nested by value, so the command is one contiguous block; text and
    /// WordsInfo.Ranges are pointers into memory outside it.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 4)]
    public struct SubtitleCommand
    {
        /// <summary>
        /// CharSet.Ansi affects only string fields, not this IntPtr. The caller chooses the text
        /// encoding, allocates the buffer and frees it once native code is done.
        /// </summary>
        public IntPtr text;
        public Int32 font_id;
        public D2D1_COLOR_F color;

        public float position; 
        public float margin_p;
        public float size;
        /// <summary>
        /// fontweight is a float rather than DWRITE_FONT_WEIGHT, so a bold weight is passed as
        /// 700.0f.
        /// </summary>
        public float fontweight;
        public Int32 direction;
        public RENDER_THICKNESS padding_p;

        public SubtitleProjection projection;
        public D2DTextRangeInfo highLightText;
        public D2DTextRangeInfo highLightBackground;
        public TextWordsInfo WordsInfo;
        public TextStrokeInfo strokeInfo;
        public TextBackgroundInfo backGroundInfo;
        public SubTitleLayout subTitleLayout;
        [MarshalAs(UnmanagedType.I1)] public bool enable;

    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 4)]
    public struct SubtitleProjection
    {
        public D2D1_COLOR_F color;
        public float opacity;
        public float size;
        public Int32 direction;
        public Int32 directionSize;
        [MarshalAs(UnmanagedType.I1)] public bool enable;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 4)]
    public struct TextWordsInfo
    {
        /// <summary>
        /// RangesCount gives how many elements sit at Ranges. That array must be unmanaged or
        /// pinned memory that outlives every native read of this command.
        /// </summary>
        public Int32 RangesCount;
        public IntPtr Ranges;
        [MarshalAs(UnmanagedType.I1)] public bool enable;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 4)]
    public struct TextStrokeInfo
    {
        public D2D1_COLOR_F color;
        public float width;
        [MarshalAs(UnmanagedType.I1)] public bool enable;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 4)]
    public struct TextBackgroundInfo
    {
        public D2D1_COLOR_F color;
        public float radius_p;
        public float opacity;
        [MarshalAs(UnmanagedType.I1)] public bool enable;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 4)]
    public struct SubTitleLayout
    {
        public Single SafeWidthScale;// 与24像素左右边距匹配的屏幕比例
        public Single SafeHeightScale;// 与16像素顶部底部边距匹配的屏幕比例
        public Single BackgroundInsetY;// 1D 像素文本背景垂直内收
        public Single BackgroundInsetX;// 1D 像素文本背景水平内收
    };

    /// <summary>
    /// Colours here are D2D1_COLOR_F structs, while TextKeyCommand packs its colours into UInt32
    /// values, so values cannot be copied between the two without conversion.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 4)]
    public struct TextCommand
    {
        public IntPtr text;
        public Int32 font_id;
        public D2D1_COLOR_F color;
        public D2D1_RECT_F dest_Rect; //不应该缩小记录后续超尺寸的无矩形文本
        public float radius_p;
        public D2D1_COLOR_F backColor;
        public RENDER_THICKNESS padding;
        public float max_Width;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 4)]
    public struct TextKeyCommand
    {
        public IntPtr text;
        public Int32 font_id;
        public UInt32 color;
        public D2D1_RECT_F dest_Rect;
        public float radius;
        public UInt32 borderColor;
        public UInt32 backColor;
        public RENDER_THICKNESS thickness;
        public float opacity;
        public float scale;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 4)]
    public struct SvgCommand
    {
        public Int64 imageID;
        public float scaleValue;
        public D2D1_POINT_F hotSpot;
        public D2D1_POINT_F position;
        public D2D1_RECT_F clipRect;
        public float clipRadius;
        public float opacity;
        [MarshalAs(UnmanagedType.I1)] public bool isclip;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 4)]
    public struct OverlayCommand
    {
        public Int64 imageID;
        public int width;
        public int height;
        public D2D1_RECT_F destRect; //原始输出裁剪尺寸
        public float degree;
        public float crop_radius;
        [MarshalAs(UnmanagedType.I1)] public bool landscape;
        [MarshalAs(UnmanagedType.I1)] public bool disable;
    }

    /// <summary>
    /// is_active is a four-byte Int32, not a marshaled bool. With four Int64 indices aligned to 4
    /// bytes, the struct is 36 bytes with no padding.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 4)]
    public struct TimelineFadeConfig
    {
        public Int64 fade_in_start_frame; // 淡入起始帧索引
        public Int64 fade_in_end_frame;   // 淡入结束帧索引
        public Int64 fade_out_start_frame; // 淡出起始帧索引
        public Int64 fade_out_end_frame;   // 淡出结束帧索引
        public Int32 is_active;           // 是否启用淡入淡出
    }

    /// <summary>
    /// Has no StructLayout attribute, so default sequential layout with natural alignment applies.
    /// If type is a four-byte enum, bg_image_id is padded out to offset 8, unlike the Pack = 4
    /// structs.
    /// </summary>
    public struct WebcamBackgroundParameter
    {
        public D2DDrawWebcamBgType type;
        public Int64 bg_image_id;
        public UInt32 colorArgs;
        public IntPtr colors;
    }

    /// <summary>
    /// No attribute overrides this layout and each nested struct keeps its own packing, so the
    /// native definition must list the same members in the same order.
    /// </summary>
    public struct WebcamCommand
    {
        public ImageCommand image;
        public ScaleCommand scale;
        public TransformCommand transform;
        public LinearBorderCommand border;
        public ShadowCommand shadow;
        public D2D1_FILTER_ARGS filter;
        public WebcamBackgroundParameter bg_param;
        public D2D1_Beauty_ARGS beauty;
    }

   public struct ScreenCommand
    {
        public ImageCommand image;      
        public ScaleCommand scale;
        public TransformCommand transform;
        public Trans3DCommand transform3d;
        public RectCommand inset;
        public D2D1_ZOOMBLUR_ARGS zoom;
        public D2D1_DIRECTIONALBLUR_ARGS motion;
        public ShadowCommand shadow;       
        /// <summary>
        /// commentEffects points to effect_count consecutive ScreenEffectCommand values owned by
        /// the caller; Annotations with AnnotationCount forms the same kind of pointer-count pair.
        /// </summary>
        public IntPtr commentEffects; //ScreenEffectCommand 
        public Int32 effect_count;
        public IntPtr Annotations; // struct DrawElementCommand * 
        public Int32 AnnotationCount;
        public OverlayCommand overlay;
        public CursorCommand cursor;
    }


    /// <summary>
    /// Widths, heights and pitches are signed ints here, whereas YUV420PFrame uses uint. Moving
    /// values between the two needs explicit casts, and values above int.MaxValue cannot be
    /// represented.
    /// </summary>
    public struct YUV420PFrameRawInterop
    {
        public IntPtr YBuffer;
        public IntPtr UBuffer;
        public IntPtr VBuffer;
        public int Width;
        public int Height;
        public int PitchY;
        public int PitchU;
        public int PitchV;
    }


    //attachfile
    //读PCM和音量的回调函数，函数定义用于通知读音频的进度，以及音量信息的回调
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    public delegate void readDatacallback(IntPtr str, int len, float dur);

    /// <summary>
    /// Native code receives a function pointer. A delegate passed as an argument stays alive only
    /// for that call, so if native code keeps the pointer, the caller must hold a reference to the
    /// delegate until the last callback or the garbage collector may reclaim it.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    public delegate void processprogressCallback(float cls);

     [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    public delegate int getscalecallback(Int64 len);

    /// <summary>
    /// image is a full ImageCommand embedded by value, so any argbData or YUV plane pointers inside
    /// it must stay valid while this command is in use.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 4)]
    public struct DrawCursorEffectCommand
    {
        // 公共属性
        public D2DDrawCursorEffectType type;   // 光效类型

        // 光效参数
        public ImageCommand image;
        public float time;                     // 累计时间
        public float max_size;                 // 最大尺寸
        public float opacity;                  // 透明度
        public D2D1_POINT_F center;            // 动画中心点
        public D2D1_COLOR_F color;             // 颜色
        public Int32 seq_index;                  // Seq光环纹理编号
    };


}
