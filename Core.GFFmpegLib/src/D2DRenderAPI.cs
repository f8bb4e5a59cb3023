/*
 * Declares P/Invoke bindings into the native D2dRender.dll, the value structs and enums passed
 * across that boundary, and a small static layer that keeps native handles. Init creates a preview
 * util and an export util and then registers a custom fonts folder. The Ex wrappers pass the
 * stored preview util or factory, so callers need not carry handles. Segment utils are allocated
 * on the first request and afterwards only switched between modes. DestroyUtilEx releases preview,
 * export and segment utils together. The structs are marshalled to native code, so their field
 * order and types define the layout the DLL reads.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using Utilities.Win32;

namespace Core.GFFmpegLib
{
    public class D2DRenderAPI
    {
        /// <summary>
        /// All imports in this class bind to this one native library, found under an FFmpeg
        /// subfolder.
        /// </summary>
        private const string dll = "FFmpeg\\D2dRender.dll";
        private static readonly LogCallback s_logCallback;
        /// <summary>
        /// Native code invokes it with a message and a numeric level, and OnNativeLog turns levels
        /// 0, 1 and 2 into Trace output.
        /// </summary>
        public delegate void LogCallback(string message, int level);

        // 测量文本尺寸 ，返回值，第一个是文本宽度，第二个是文本高度
        [DllImport(dll, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern void MeasureTextDimensions(
            int fontId,
            string text,
            float maxWidth,
            out float outWidth,
            out float outHeight);

        /// <summary>
        /// The static constructor calls this before any other member of the class runs, so native
        /// log output reaches Trace from the very first native call.
        /// </summary>
        [DllImport(dll)]
        public static extern void RegisterLogCallback(LogCallback callback);

        // 初始化turil
        [DllImport(dll)]
        public static extern nint initUtil(bool software, bool useHighMode);

        /// <summary>
        /// 切换初始化方式
        /// </summary>
        /// <param name="util"></param>
        /// <param name="useHighMode">true-4k高速模式，false - 延迟2秒模式</param>
        [DllImport(dll)]
        public static extern void changeUtilHighMode(nint util, bool useHighMode);

        [DllImport(dll)]
        public static extern nint GetD3dDevices(nint util);

        [DllImport(dll)]
        public static extern nint GetD3dDeviceContext(nint util);

        // 初始化字体目录
        [DllImport(dll)]
        public static extern nint initFont(nint fontDir);

        /// <summary>
        /// The array is marshalled as an array of UTF-16 string pointers, and native code reads
        /// count entries, so count should equal fontFilePaths.Length.
        /// </summary>
        [DllImport(dll, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool RegisterDownloadedFontGroup(
            [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.LPWStr)]
            string[] fontFilePaths,
            int count);

        [DllImport(dll, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool RegisterDownloadedFont([MarshalAs(UnmanagedType.LPWStr)] string fontFilePath);

        // 创建不同fontfamily的fontformat
        [DllImport(dll, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int CreateFontFormat(string fontfamily, float size, int fontweight);

        [DllImport(dll)]
        public static extern int CreateSystemFontFormat(float size, int fontwight);

        // 创建图片
        [DllImport(dll)]
        public static extern long CreateImage(
            nint util,
            nint filePath,
            ref D2D1_SIZE_F size,
            bool reverseY = false,
            float desiredw = -1,
            float desiredh = -1);

        // 清空cache里面的image电脑flag都置为false
        [DllImport(dll)]
        public static extern void ClearImage(nint util);

        // 卸载图片
        [DllImport(dll)]
        public static extern bool UnloadImage(nint util, long iD);


        /// <summary>
        /// Takes the int id produced by the font format creators above.
        /// </summary>
        [DllImport(dll)]
        public static extern void DeleteFontFormat(int id);

        /// <summary>
        /// 初始化factory
        /// </summary>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <returns></returns>
        [DllImport(dll)]
        public static extern nint CreateFactory(nint util, uint width, uint height);

        /// <summary>
        /// 调用所有的effect的loaded方法
        /// </summary>
        /// <param name="intPtr"></param>
        [DllImport(dll)]
        public static extern void LoadedEffect(nint intPtr);

        /// <summary>
        ///     提取画面
        /// </summary>
        /// <param name="intPtr">D2DRenderFactory</param>
        /// <param name="commands">画面渲染列表</param>
        /// <param name="command_size">画面渲染列表长度</param>
        /// <param name="data">提取到的画面数据</param>
        [DllImport(dll)]
        public static extern long ExtractFromExecuteCommandList(nint intPtr,
            D2DCommand[]? commands,
            int command_size,
            nint data);


        /// <summary>
        /// A second binding to the same native export as ExtractFromExecuteCommandList. Taking nint
        /// lets callers pass a command buffer they have already filled, for example with
        /// CopyToUnmanaged, instead of having a D2DCommand array marshalled on every call.
        /// </summary>
        [DllImport(dll, EntryPoint = "ExtractFromExecuteCommandList")]
        public static extern long ExtractFromExecuteCommandList1(nint intPtr,
            nint commands,
            int command_size,
            nint data);

        /// <summary>
        ///     提取画面
        /// </summary>
        /// <param name="intPtr">D2DRenderFactory</param>
        /// <param name="commands">画面渲染列表</param>
        /// <param name="command_size">画面渲染列表长度</param>
        /// <param name="data">提取到的画面数据</param>
        [DllImport(dll, EntryPoint = "ExtractFromExecuteCommandListYUV")]
        public static extern long ExtractFromExecuteCommandListYUV(nint intPtr,
            nint commands,
            int command_size,
            nint data);

        [DllImport(dll, EntryPoint = "ReadbackNV12Thumbnail")]
        public static extern long ReadbackNV12Thumbnail(nint intPtr, nint data);

        /// <summary>
        /// </summary>
        /// <param name="intPtr"></param>
        /// <param name="commands"></param>
        /// <param name="command_size"></param>
        /// <returns></returns>
        [DllImport(dll, EntryPoint = "ExtractFromExecuteCommandListNoResult")]
        public static extern long ExtractFromExecuteCommandListNoResult(nint intPtr, nint commands,
            int command_size);

        [DllImport(dll, EntryPoint = "ExtractYUVData")]
        public static extern long ExtractYUVData(nint intPtr, nint data);

        /// <summary>
        /// 阶段 A: NVENC 单线程调用 — SubmitCopy + Flush(ID3D11DeviceContext，非线程安全)
        /// </summary>
        [DllImport(dll, EntryPoint = "ExtractYUVDataDeferredSubmit")]
        public static extern long ExtractYUVDataDeferredSubmit(nint intPtr);

        /// <summary>
        /// 阶段 B: 工作线程调用 — Map + memcpy 从 staging 读回 YUV
        /// </summary>
        [DllImport(dll, EntryPoint = "ExtractYUVDataDeferredReadback")]
        public static extern long ExtractYUVDataDeferredReadback(nint intPtr, nint data);

        /// <summary>
        ///     渲染画面
        /// </summary>
        /// <param name="intPtr">D2DRenderFactory</param>
        /// <param name="commands">画面渲染列表</param>
        /// <param name="command_size">画面渲染列表长度</param>
        [DllImport(dll)]
        public static extern long RenderFromExecuteCommandList(nint intPtr,
            D2DCommand[]? commands,
            int command_size);

        /// <summary>
        /// Array form: the D2DCommand[] is converted on each call, a null array is passed as a null
        /// pointer, and mustRender is an int flag.
        /// </summary>
        [DllImport(dll)]
        public static extern long RenderFromExecuteCommandList1(nint intPtr,
            D2DCommand[]? commands,
            int command_size, int mustRender);

        /// <summary>
        /// Reaches the same native export as RenderFromExecuteCommandList1, but takes a prebuilt
        /// unmanaged command buffer.
        /// </summary>
        [DllImport(dll, EntryPoint = "RenderFromExecuteCommandList1")]
        public static extern long RenderFromExecuteCommandList2(nint intPtr,
            nint commands,
            int command_size, int mustRender);

        /// <summary>
        ///     拷贝ARGB数据
        /// </summary>
        /// <param name="factory">D2DRenderFactory</param>
        /// <returns>返回ARGB数据,失败时返回空</returns>
        [DllImport(dll)]
        public static extern long ExtractARGBData(nint factory, nint data);

        /// <summary>
        /// 开始绘制，构建命令列表
        /// </summary>
        /// <param name="factory">D2DRenderFactory</param>
        [DllImport(dll)]
        public static extern void BeginDraw(nint factory);

        /// <summary>
        /// Unlike the void BeginDraw, this reports its outcome as a bool. With no MarshalAs, a bool
        /// return is marshalled as a 4-byte Win32 BOOL, so the native side must return an int-sized
        /// value.
        /// </summary>
        [DllImport(dll)]
        public static extern bool TryBeginDraw(nint factory);

        /// <summary>
        /// 结束绘制，输出命令列表
        /// </summary>
        /// <param name="factory">D2DRenderFactory</param>
        [DllImport(dll)]
        public static extern long EndDraw(nint factory);

        /// <summary>
        /// 关闭渲染器，请确保已经结束绘制，不然可能抛出异常
        /// </summary>
        /// <param name="factory">D2DRenderFactory</param>
        [DllImport(dll)]
        public static extern void Close(nint factory);

        /// <summary>
        /// 计算屏幕上的点到图像区域上的点，相对于图像左上角的距离
        /// </summary>
        /// <param name="factory">D2DRenderFactory</param>
        /// <param name="screen">屏幕点</param>
        /// <returns>被屏幕点换算后得出的，图像上的点。</returns>
        [DllImport(dll)]
        public static extern D2D1_POINT_F CaculateScreenToWorld(nint factory, D2D1_POINT_F screen);

        /// <param name="handle">句柄</param>
        /// <param name="width">宽度</param>
        /// <param name="height">高度</param>
        [DllImport(dll)]
        public static extern nint CreateD3D9SurfaceFromHandle(nint handle, uint width, uint height,
            ref bool hasPerform);

        [DllImport(dll)]
        public static extern void ReleaseD3D9Surface(nint surface);

        /// <summary>
        /// >0 - 不支持
        /// 0 - 支持
        /// -1 - 数据无效
        /// </summary>
        /// <returns></returns>
        [DllImport(dll)]
        public static extern int CheckSupportD3DHWToRGB();

        [DllImport(dll)]
        public static extern nint CreateFactory1(nint util, uint width, uint height);

        [DllImport(dll)]
        public static extern nint DestroyFactory1(nint factroy);

        [DllImport(dll)]
        public static extern nint DestroyUtil(nint p_util);

        [DllImport(dll)]
        public static extern nint GetSrcTexture(nint factory);

        [DllImport(dll)]
        public static extern nint GetDeviceFromFactory(nint factory);

        [DllImport(dll)]
        public static extern nint GetContextFromFactory(nint factory);

        [DllImport(dll)]
        public static extern long ResizeFactory(nint factory, uint width, uint height);

        [DllImport(dll)]
        public static extern nint CreateSharedHandle(nint factory1);

        [DllImport(dll)]
        public static extern bool IsD3D11DeviceAlive(nint factory1);

        /// <summary>
        /// >>>
        /// Gpu
        /// 多线程渲染，暂时用不到
        /// <<<
        /// </summary>
        /// <param name="factory1"></param>
        /// <param name="lastSeenVersion"></param>
        /// <returns></returns>
        [DllImport(dll)]
        public static extern long PullFrameToSharedResource(nint factory1, ulong lastSeenVersion);

        /// <summary>
        /// Same parameters as CreateImage, but keyed to a factory handle instead of a util handle,
        /// like the unload and clear calls that follow.
        /// </summary>
        [DllImport(dll)]
        public static extern long CreateImageFromFactory(nint p_factory, nint filePath, ref D2D1_SIZE_F size,
            bool reverseY = false, float desirewidth = -1, float desireheight = -1);

        [DllImport(dll)]
        public static extern bool UnloadImageFromFactory(nint p_factory, long id);

        [DllImport(dll)]
        public static extern void ClearImageFromFactory(nint p_factory);

        [DllImport(dll)]
        public static extern void StartDebugWindow(nint util, int width, int height);

        /// <summary>
        /// Private. It returns a pointer to an ANSI string that only GetCurrentGraphicDeviceNameEX
        /// reads.
        /// </summary>
        [DllImport(dll)]
        private static extern nint GetCurrentGraphicDeviceName();

        /// <summary>
        /// Receives every native log line. Levels outside 0 to 2 match no case and are dropped
        /// silently.
        /// </summary>
        public static void OnNativeLog(string message, int level)
        {
            switch (level)
            {
                case 0: // Info
                    Trace.TraceInformation(message);
                    break;
                case 1: // Warning
                    Trace.TraceWarning(message);
                    break;
                case 2: // Error
                    Trace.TraceError(message);
                    break;
            }
        }


        /// <summary>
        /// Copies an array of unmanaged values into native memory, allocating only when dest is
        /// zero. A non-zero dest is reused as it is, so it must already hold at least sizeof(T) *
        /// data.Length bytes. Through the ref parameter the caller keeps the block from
        /// AllocHGlobal and owns it, and can refill it on later calls.
        /// </summary>
        public static unsafe void CopyToUnmanaged<T>(ref nint dest, T[] data) where T : unmanaged
        {
            // Example: 10 floats need 4 * 10 = 40 bytes.
            var totalsize = sizeof(T) * data.Length;
            if (nint.Zero == dest)
            {
                dest = Marshal.AllocHGlobal(totalsize);
            }


            // Pinning stops the GC from moving data while MemoryCopy reads through the raw
            // pointer. An empty array yields a null pointer and a copy of zero bytes.
            fixed (T* ptr = data)
            {
                Buffer.MemoryCopy(ptr, (void*)dest, totalsize, totalsize);
            }
        }

        /// <summary>
        /// Runs once, before the first use of any member including the extern imports, so the log
        /// callback is in place ahead of initUtil.
        /// </summary>
        static D2DRenderAPI()
        {
            // 保存回调引用，防止GC
            s_logCallback = OnNativeLog;
            // 注册日志回调
            RegisterLogCallback(s_logCallback);
        }

        /// <summary>
        /// The preview util, created by Init. CreateImageEx, ClearImageEx, UnloadImageEx,
        /// StartDebugWindowEX and CreateFactory1ex all pass this handle.
        /// </summary>
        public static nint _util = nint.Zero;
        /// <summary>
        /// The export util, created by InitFrameUtil with the software flag stored by Init.
        /// </summary>
        public static nint _exportUtil = nint.Zero;
        /// <summary>
        /// Null until the first CreateSegmentUtil call. After that its length stays at the first
        /// segmentCount.
        /// </summary>
        public static nint[] segmentUtils; //根据CPU核心数来创建，每个segment用到的util
        /// <summary>
        /// Written only by CreateFactory1ex and read only by CaculateScreenToWorldEX.
        /// Screen-to-image mapping therefore uses the most recently created preview factory.
        /// </summary>
        private static nint _factory = nint.Zero;

        /// <summary>
        /// _software is assigned first because InitFrameUtil reads it when it creates the export
        /// util.
        /// </summary>
        public static void Init(bool software)
        {
            _software = software;
            // Gives an absolute path of the form <base directory>\Resources\CustomFonts\, which
            // ends in a separator.
            var customFontsDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"Resources\CustomFonts\");

            // The preview util always starts in the non-high mode. Only segment utils get a mode
            // chosen by the caller.
            _util = initUtil(software, false);

            InitFrameUtil();

            // The path is copied to a UTF-16 HGlobal string because initFont takes a raw pointer.
            // That string is freed right after the call, so native code must copy the path if it
            // keeps it.
            var customFontsDirPtr = Marshal.StringToHGlobalUni(customFontsDir);
            initFont(customFontsDirPtr);
            Marshal.FreeHGlobal(customFontsDirPtr);
        }

        /// <summary>
        ///     第二个参数暂时不使用
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="size"></param>
        /// <param name="reverseY"></param>
        /// <returns></returns>
        public static long CreateImageEx(IntPtr filePath, ref D2D1_SIZE_F size,
            bool reverseY = false, float desiredw = -1, float desiredh = -1)
        {
            // Forwards to CreateImage with the preview util. size is passed by reference, so
            // native code can write into the caller's D2D1_SIZE_F.
            return CreateImage(_util, filePath, ref size, reverseY, desiredw, desiredh);
        }

        public static void ClearImageEx()
        {
            ClearImage(_util);
        }

        public static bool UnloadImageEx(long iD)
        {
            return UnloadImage(_util, iD);
        }

        /// <summary>
        /// 暂时没用处
        /// </summary>
        public static nint CreateFactoryEx(nint exportUtil, uint width, uint height)
        {
            // Passes the given util straight through. Unlike CreateFactory1ex, it does not store
            // the factory it returns.
            return CreateFactory(exportUtil, width, height);
        }

        public static D2D1_POINT_F CaculateScreenToWorldEX(D2D1_POINT_F screen)
        {
            // Uses the stored preview factory. Until CreateFactory1ex has run, _factory is zero
            // and zero is what native code receives.
            return CaculateScreenToWorld(_factory, screen);
        }

        /// <summary>
        /// 渲染帧，使用的上下文为预览
        /// </summary>
        public static nint CreateFactory1ex(uint width, uint height)
        {
            // Overwrites _factory on each call. The previous handle is not destroyed here.
            _factory = CreateFactory1(_util, width, height);
            return _factory;
        }

        /// <summary>
        /// 销毁预览、导出及各segment使用的util
        /// </summary>
        public static void DestroyUtilEx()
        {
            // Destroys the preview util first, then the export util, then each segment util.
            DestroyUtil(_util);

            DestroyFrameUtilEx();

            // This guard is needed because segmentUtils stays null when CreateSegmentUtil was
            // never called.
            if (segmentUtils != null)
            {
                foreach (var ptr in segmentUtils)
                {
                    DestroyUtil(ptr);
                }
            }
        }

        public static void StartDebugWindowEX(int width, int height)
        {
            StartDebugWindow(_util, width, height);
        }

        public static string? GetCurrentGraphicDeviceNameEX()
        {
            // Copies the native ANSI string into a managed string. A zero pointer yields null.
            return Marshal.PtrToStringAnsi(GetCurrentGraphicDeviceName());
        }

        /// <summary>
        /// Overwrites _exportUtil without destroying the previous util, so a re-create should come
        /// after DestroyFrameUtilEx.
        /// </summary>
        public static void InitFrameUtil()
        {
            //每个factory都创建自己的初始化全局createtexture的类
            _exportUtil = initUtil(_software, false);
        }

        /// <summary>
        /// 渲染帧，使用的上下文为导出
        /// </summary>
        public static void DestroyFrameUtilEx()
        {
            DestroyUtil(_exportUtil);
        }

        /// <summary>
        /// The first call allocates segmentCount utils in the requested mode. Later calls only
        /// switch the mode of the existing utils, ignore isSoftware and never resize the array.
        /// </summary>
        public static void CreateSegmentUtil(bool isSoftware, bool useHighMode, int segmentCount)
        {
            if (segmentUtils == null)
            {
                segmentUtils = new IntPtr[segmentCount];
                for (int i = 0; i < segmentCount; i++)
                {
                    segmentUtils[i] = initUtil(isSoftware, useHighMode);
                }
            }
            else
            {
                Trace.TraceInformation("segment utils already created!");
                // segmentCount must not exceed the count from the first call, because the loop
                // indexes the existing array. Example: utils created with 4 and then called with 6
                // throw at index 4.
                for (int i = 0; i < segmentCount; i++)
                {
                    changeUtilHighMode(segmentUtils[i], useHighMode);
                }
            }
        }

        /// <summary>
        /// Set by Init and read only by InitFrameUtil. Segment utils take their own isSoftware
        /// argument instead.
        /// </summary>
        private static bool _software = false;
    }

    public struct SHADOW_ARGS
    {
        public float value;
        public float scale;

        /// <summary>
        /// The neutral shadow is value 0 with scale 1. A default struct would instead have scale 0.
        /// </summary>
        public static readonly SHADOW_ARGS Zero = new SHADOW_ARGS()
        {
            value = 0, scale = 1
        };
    };

    /// <summary>
    /// Colour channels stored as floats in the 0 to 1 range, in r, g, b, a order.
    /// </summary>
    public struct D2D1_COLOR_F
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public D2D1_COLOR_F(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static D2D1_COLOR_F FromByte(byte r, byte g, byte b, byte a)
        {
            // Maps each byte from 0..255 onto 0..1. Example: 128 becomes 128 / 255f ≈ 0.502, and
            // 255 becomes exactly 1.
            return new D2D1_COLOR_F(r / 255f, g / 255f, b / 255f, a / 255f);
        }
    }

    /// <summary>
    /// Four inline colour slots, so that a colour list can travel by value inside a command struct.
    /// In AnnotationCommand each such array sits next to a separate count of used slots, which
    /// cannot exceed four.
    /// </summary>
    public struct D2D1_COLOR_F_ARRAY4
    {
        public D2D1_COLOR_F Color0;
        public D2D1_COLOR_F Color1;
        public D2D1_COLOR_F Color2;
        public D2D1_COLOR_F Color3;

        /// <summary>
        /// Copies at most the first four colours. Extra entries are ignored, slots beyond
        /// colors.Length keep their earlier values, and null leaves all four unchanged. Example: 2
        /// colours set only Color0 and Color1. As a struct method it changes only the instance it
        /// is called on, so call it on a variable or field, not on a copy.
        /// </summary>
        public void SetColors(D2D1_COLOR_F[] colors)
        {
            if (colors is null)
            {
                return;
            };
            if (colors.Length >= 1)
            {
                Color0 = colors[0];
            }
            if (colors.Length >= 2)
            {
                Color1 = colors[1];
            }
            if (colors.Length >= 3)
            {
                Color2 = colors[2];
            }
            if (colors.Length >= 4)
            {
                Color3 = colors[3];
            }
        }
    }

    // 缩放效果
    public struct D2D1_ZOOMBLUR_ARGS
    {
        public float amount; // value every 60FPS
        public float center_x; //value 0.0f - UInt32.Max
        public float center_y; //value 0.0f - UInt32.Max

        public D2D1_ZOOMBLUR_ARGS(float amount, float x, float y)
        {
            this.amount = amount;
            this.center_x = x;
            this.center_y = y;
        }

        /// <summary>
        /// Narrows the double amount and the WPF Point coordinates to float.
        /// </summary>
        public D2D1_ZOOMBLUR_ARGS(double amount, Point center)
        {
            this.amount = (float)amount;
            this.center_x = (float)center.X;
            this.center_y = (float)center.Y;
        }

        public static readonly D2D1_ZOOMBLUR_ARGS Zero = new D2D1_ZOOMBLUR_ARGS(0, 0, 0);
    }

    #region 方向模糊效果

    public struct D2D1_DIRECTIONALBLUR_ARGS
    {
        public float amount;
        public float angle;


        public D2D1_DIRECTIONALBLUR_ARGS(double amount, double angle)
        {
            this.amount = (float)amount;
            this.angle = (float)angle;
        }

        public static readonly D2D1_DIRECTIONALBLUR_ARGS Zero = new D2D1_DIRECTIONALBLUR_ARGS(0, 0);
    }

    #endregion

    //四边的厚度
    public struct RENDER_THICKNESS
    {
        public float left;
        public float top;
        public float right;
        public float bottom;

        /// <summary>
        /// Uniform thickness: RENDER_THICKNESS(2) gives 2 on all four sides.
        /// </summary>
        public RENDER_THICKNESS(float value) : this(value, value, value, value)
        {
        }

        public RENDER_THICKNESS(float left, float top, float right, float bottom)
        {
            this.left = left;
            this.top = top;
            this.right = right;
            this.bottom = bottom;
        }
    }

    public struct D2D1_SIZE_F
    {
        public float width;
        public float height;

        public D2D1_SIZE_F(Size size)
        {
            width = (float)size.Width;
            height = (float)size.Height;
        }
    }

    public struct D2D1_POINT_F
    {
        public float x;
        public float y;

        public D2D1_POINT_F(Point point)
        {
            x = (float)point.X;
            y = (float)point.Y;
        }
    }

    /// <summary>
    /// Stored as edges, not as origin and size. GetWidth and GetHeight derive the size, so an
    /// inverted rect gives negative values.
    /// </summary>
    public struct D2D1_RECT_F
    {
        public float left;
        public float top;
        public float right;
        public float bottom;

        public D2D1_RECT_F(float left, float top, float right, float bottom)
        {
            this.left = left;
            this.top = top;
            this.right = right;
            this.bottom = bottom;
        }

        /// <summary>
        /// Example: Int32Rect(10, 20, 100, 50) gives left 10, top 20, right 110, bottom 70.
        /// </summary>
        public static D2D1_RECT_F FromInt32Rect(Int32Rect rect)
        {
            var res = new D2D1_RECT_F()
            {
                left = rect.X,
                top = rect.Y,
                right = rect.X + rect.Width,
                bottom = rect.Y + rect.Height
            };

            return res;
        }

        /// <summary>
        /// Example: FromLTWH(5, 5, 10, 20) gives right 15 and bottom 25.
        /// </summary>
        public static D2D1_RECT_F FromLTWH(float x, float y, float width, float height)
        {
            var res = new D2D1_RECT_F()
            {
                left = x,
                top = y,
                right = x + width,
                bottom = y + height
            };

            return res;
        }

        public static D2D1_RECT_F FromRect(Rect rect)
        {
            var res = new D2D1_RECT_F()
            {
                left = (float)rect.Left,
                top = (float)rect.Top,
                right = (float)rect.Right,
                bottom = (float)rect.Bottom
            };

            return res;
        }

        public float GetWidth()
        {
            return right - left;
        }

        public float GetHeight()
        {
            return bottom - top;
        }

        /// <summary>
        /// Compares the four edges as exact floats. Any object that is not a D2D1_RECT_F, including
        /// null, falls to ValueType.Equals, which returns false for it.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is D2D1_RECT_F rectF)
            {
                return left == rectF.left &&
                       top == rectF.top &&
                       right == rectF.right &&
                       bottom == rectF.bottom;
            }
            else
            {
                return base.Equals(obj);
            }
        }

        public static readonly D2D1_RECT_F Empty = new D2D1_RECT_F(0, 0, 0, 0);
    }

    public struct D2D1_ROUNDED_RECT
    {
        public D2D1_RECT_F rect;
        public float radiusX;
        public float radiusY;

        public D2D1_ROUNDED_RECT(D2D1_RECT_F rect, float radiusX, float radiusY)
        {
            this.rect = rect;
            this.radiusX = radiusX;
            this.radiusY = radiusY;
        }
    }

    // 每一帧的数据结构
    public class FFmpegFrame : IDisposable
    {
        /// <summary>
        /// Always 4 bytes per pixel with no row padding. For example, width 1920 gives a stride of
        /// 7680.
        /// </summary>
        public int stride
        {
            get { return width * 4; }
        }

        #region Constructors

        /// <summary>
        /// Allocates through the other constructor with id 0, then copies width * height * 4 bytes
        /// from argb. The source must therefore hold a full frame packed with no row padding.
        /// </summary>
        public FFmpegFrame(IntPtr argb, int width, int height, double pts, double nextPts) : this(width, height, 0)
        {
            NativeSharedMethods.CopyMemory(argb_p, argb, (uint)(width * height * 4));
            this.pts = pts;
            this.nextPts = nextPts;
        }

        /// <summary>
        /// Allocates an HGlobal buffer of width * height * 4 bytes, which the frame owns. For
        /// example, 1920x1080 gives 8,294,400 bytes.
        /// </summary>
        public FFmpegFrame(int width, int height, int i)
        {
            argb_p = Marshal.AllocHGlobal(width * height * 4);
            this.width = width;
            this.height = height;
            id = i;
        }

        #endregion

        #region Properties

        public IntPtr argb_p { get; set; }

        /// <summary>
        /// width and height must keep their values from construction, because Init copies width *
        /// height * 4 bytes into the buffer sized at construction.
        /// </summary>
        public int width { get; set; }

        public int height { get; set; }

        public double pts { get; set; }

        public double nextPts { get; set; }

        public int id { get; set; }

        /// <summary>
        /// No finalizer is declared, so the pixel buffer is released only when Dispose is called.
        /// </summary>
        public void Dispose()
        {
            Marshal.FreeHGlobal(argb_p);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Refills an existing frame in place. It copies a full frame from argb and updates both
        /// timestamps, without allocating per frame.
        /// </summary>
        public void Init(IntPtr argb, double pts, double nextPts)
        {
            NativeSharedMethods.CopyMemory(argb_p, argb, (uint)(width * height * 4));
            this.pts = pts;
            this.nextPts = nextPts;
        }

        #endregion
    }

    /// <summary>
    /// Carries one annotation to native code. Style holds an AnnotationStyle value and LineCap an
    /// AnnotationLineCap value, both as int, and each colour array is paired with a count of used
    /// slots.
    /// </summary>
    public struct AnnotationCommand
    {
        public int Style; // AnnotationStyle enum: 0=plain_text, 1=background_text, 2=speech_bubble, 3=blurred_bg_text

        // Common
        public bool Disable;
        public D2D1_RECT_F Rect;
        public float angle;
        public float scale;

        // Shapes
        public D2D1_POINT_F StartPoint;
        public D2D1_POINT_F EndPoint;
        /// <summary>
        /// Pointer to a native array of PointCount points. This struct neither allocates nor frees
        /// it.
        /// </summary>
        public nint Points;
        public int PointCount;
        public float StrokeWidth;
        public int LineCap; // 0=Flat, 1=Square, 2=Round(default)
        public D2D1_COLOR_F_ARRAY4 StrokeColor;
        /// <summary>
        /// Number of StrokeColor slots in use, from 0 to 4.
        /// </summary>
        public int StrokeColorCount;
        public D2D1_COLOR_F FillColor;
        public float StrokeOpacity;
        public float Roundness; // For frame rect radius

        // Text
        public nint Text;
        public int FontId;
        public float FontSize;
        public D2D1_COLOR_F_ARRAY4 TextColors;
        public int TextColorCount;

        // Background
        public D2D1_COLOR_F_ARRAY4 BgColors;
        public int BgColorCount;
        public float BackgroundOpacity;

        // Speech Bubble
        public int TailPos; // RelativePos enum: 1=TOP_LEFT, 2=TOP_RIGHT, etc.

        // Border
        public D2D1_COLOR_F_ARRAY4 BorderColors;
        public int BorderColorCount;
        public float BorderWidth;

        // Image
        public long ImageId;
        public int CurrentImageIndex;
        public float TranslationY;
    }

    /// <summary>
    /// The values travel as int in AnnotationCommand.LineCap. LineCapTypesMapper only produces
    /// Square or Round, never Flat.
    /// </summary>
    public enum AnnotationLineCap
    {
        Flat = 0,
        Square = 1,
        Round = 2
    }

    /// <summary>
    /// The numeric values matter because AnnotationCommand.Style carries them as ints to native
    /// code. The 15 string names in AnnotationStyleMapper map one to one onto these members.
    /// </summary>
    public enum AnnotationStyle
    {
        PlainText = 0,
        BackgroundText = 1,
        SpeechBubble = 2,
        BlurredBgText = 3,
        OutlinedText = 4,
        NumberBadge = 5,
        Line = 6,
        DashedLine = 7,
        Arrow = 8,
        Rectangle = 9,
        HighlightRing = 10,
        Circle = 11,
        FreehandDraw = 12,
        ThickArrow = 13,
        PointerHand = 14
    }

    /// 还是直接将Basic的图片命令放进来，方便信息传递和看起来更美观
    public struct BackgroundCommand
    {
        /// 此项为源--仅供参考
        public ImageCommand image;

        public RectCommand rect; //矩形背景
    }

    public struct BgmTrackConfig
    {
        public float volume;

        /// <summary>
        /// I1 marshals this bool as one byte instead of the 4-byte Win32 BOOL used by default for
        /// struct fields, so the native struct must use a 1-byte bool here.
        /// </summary>
        [MarshalAs(UnmanagedType.I1)]
        public bool is_loop;

        /// <summary>音频源头偏移（从文件哪里开始读，帧）</summary>
        public long source_start_frame;

        /// <summary>从文件读多长，帧</summary>
        public long source_duration_frame;

        /// <summary>上轨起点（导出时间轴添加位置）</summary>
        public long timeline_start_frame;

        /// <summary>上轨终点（导出时间轴结束位置）</summary>
        public long timeline_end_frame;

        /// ===渐变===
        public TimelineFadeConfig fade;
    }

    /// <summary>
    /// 给Basic的图片加入一个边框，边框是可以上色的，并且不会覆盖原本的图片（Basic里面的图片是带有自己的内边框的，绘制边框时不会覆盖图片本身的内容）
    /// </summary>
    public struct BorderCommand
    {
        public float thickness;
        public D2D1_RECT_F rect;
        public float clipRadius; // 矩形圆角的半径
        public nint colors; //随时间变化的颜色数组
        /// <summary>
        /// Number of colours at colors. The struct does not own the memory they are in.
        /// </summary>
        public uint colorCount;
    }

    public struct CalloutCommand
    {
        public D2D1_RECT_F holeRect;

        public float radius;

        //背景色(背景色呢？)
        public D2D1_COLOR_F fillColor;

        public float fearther;

        // maskOpacity 控制“镜头范围内外”的差异化
        public float maskOpacity;

        public uint colorArgs;
        public D2D1_COLOR_F_ARRAY4 colors; //动图，每很短一段时间切换一个颜色
        public float glowWidth; //边框灯光宽度
        public float glowLength_P; //边框灯光长度占比
        public float glowBlur; //边框灯光朦胧程度
        public float time;
        public float duration;
        /// <summary>
        /// One-byte bools, like the flags in the other command structs, so the native layout must
        /// also use 1-byte bools in these positions.
        /// </summary>
        [MarshalAs(UnmanagedType.I1)] public bool zoomOpen;
        [MarshalAs(UnmanagedType.I1)] public bool isMarqueeEnabled;
        [MarshalAs(UnmanagedType.I1)] public bool disable;
    }

    /// <summary>
    /// 色彩空间，代表一段图像数据排列的方式。
    /// </summary>
    public enum ColorSpace
    {
        /// <summary>
        /// 未知类型
        /// </summary>
        None,

        /// <summary>
        /// YUY2 - YUV 4:2:2
        /// </summary>
        YUY2,

        /// <summary>
        /// YV12 - YUV 4:2:0
        /// </summary>
        YV12,

        /// <summary>
        /// NV12 - YUV4:2:0
        /// </summary>
        NV12,

        /// <summary>
        /// RGB24
        /// </summary>
        RGB24,

        /// <summary>
        /// GRB24
        /// </summary>
        GBR24,

        /// <summary>
        /// RGB32
        /// </summary>
        RGB32,

        /// <summary>
        /// UYVY - YUV 4:2:2 U在第一位
        /// </summary>
        UYVY,

        /// <summary>
        /// .
        /// </summary>
        BGR24,

        /// <summary>
        /// .
        /// </summary>
        ARGB32,

        H264,
        
        /// <summary>
        /// 就是摄像头抽出来的每一帧图片而已，图片格式类型
        /// </summary>
        MJPG,

        /// <summary>
        /// .
        /// </summary>
        RBG565,

        // D3D11 纹理格式，用于硬件加速的帧数据
        D3D11_HW_TEXTURE,

        // Names the media players give the same formats.
        nv12 = NV12,
        /// <summary>
        /// Aliases share the underlying value, so nv12 == NV12, and ToString on such a value may
        /// return any of the names that share it.
        /// </summary>
        COLOR_SPACE_NV12 = NV12,
        d3d11 = D3D11_HW_TEXTURE,
        COLOR_SPACE_HW_VIDEO_ACCELERATE = D3D11_HW_TEXTURE,
        yuv = YV12,
        COLOR_SPACE_YUV420 = YV12
    }

    /// <summary>
    /// 点击鼠标后的各种特效--根据点击后的时间长度决定阶段
    /// </summary>
    public struct CursorCommand
    {
        public ImageCommand image; //小图标

        public nint effect; //未知

        public int effectcount; //应该是固定的数量

        public long effectID; //特效的ID

        public RectCommand rect;
        public D2D1_DIRECTIONALBLUR_ARGS motion;
        [MarshalAs(UnmanagedType.I1)] public bool disable;
    }

    public struct D2D1_Beauty_ARGS
    {
        public float Intensity;
        [MarshalAs(UnmanagedType.I1)] public bool enabled;
    }

    public struct D2D1_FILTER_ARGS
    {
        public float HeightLighttness;

        public float Contrast;

        public float Saturation;

        public float Gamma;

        public float ColorTemperature;

        public float Sharpen;

        [MarshalAs(UnmanagedType.I1)] public bool disable;
    }

    /// <summary>
    /// 应该是序列化了＊范围＊结构体的数据结构，比如文本专属
    /// </summary>
    public struct D2D1_Range
    {
        public int start;
        public int end;
    }

    [StructLayout(LayoutKind.Explicit)]
    public struct D2DCommand
    {
        /// <summary>
        /// The discriminator: native code reads it to decide which member at offset 8 is valid, so
        /// it must match the member that was filled.
        /// </summary>
        [FieldOffset(0)] public D2DCommandType type;


        /// <summary>
        /// With no MarshalAs, this bool is marshalled as a 4-byte Win32 BOOL at offset 4 when the
        /// struct goes through the marshaller.
        /// </summary>
        [FieldOffset(4)]
        public bool disable;

        /// <summary>
        /// 2字节对齐填充
        /// </summary>
        [FieldOffset(5)] byte _;

        [FieldOffset(6)] byte _1;
        [FieldOffset(7)] byte _2;


        /// <summary>
        /// All members start at offset 8 and overlap, so writing one overwrites the others. Only
        /// the member named by type holds meaningful data, and the struct's size follows from the
        /// largest member.
        /// </summary>
        [FieldOffset(8)] public BackgroundCommand background;
        [FieldOffset(8)] public ImageCommand image;
        [FieldOffset(8)] public ScreenCommand screen;
        [FieldOffset(8)] public CursorCommand cursor;
        [FieldOffset(8)] public WebcamCommand webcam;
        [FieldOffset(8)] public SubtitleCommand subtitle;
        [FieldOffset(8)] public TextKeyCommand textKey;
    }

    /// <summary>
    /// Values run from 0 to 6 in declaration order. Video, Image and Subtitle share the values of
    /// Screen, Webcam and Text, so native code cannot tell an alias from its original.
    /// </summary>
    public enum D2DCommandType
    {
        Background,
        Screen,
        Cursor,
        Webcam,
        Text,
        TextKey,
        Watermark,
        // Names callers use for the same commands: the screen video, the webcam image, the subtitle text.
        Video = Screen,
        Image = Webcam,
        Subtitle = Text,
    }

    public enum D2DDrawCursorEffectType
    {
        ripple,
        ring,
        diffusion,
        spotlight,
        sparkle,
        fireworks,
        christmas
    };

    public enum D2DDrawWebcamBgType
    {
        WebcamBgType_NONE,
        WebcamBgType_IMG,
        WebcamBgType_BRUSH
    }

    /// <summary>
    /// Marks a span of text by start and length, unlike D2D1_Range, which uses start and end.
    /// </summary>
    public struct D2DTextRangeInfo
    {
        public D2D1_COLOR_F color;
        public float opacity;
        public float heightScale;
        public float opacityScale;
        public int start;
        public int length;

        [MarshalAs(UnmanagedType.I1)] public bool enable;
    }
}
