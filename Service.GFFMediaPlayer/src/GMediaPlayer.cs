/*
 * Shows video from a native FFmpeg-based player inside a WPF Image. createPlayer creates the
 * native handle, registers the callback delegates, and starts playback along with a 20 ms position
 * timer. Load info, frames, subtitles and end of film then arrive through native callbacks. Each
 * frame updates SampleTime and PositionP, rebuilds the D3D render surface through PlayerInit on
 * the UI thread when the size changes, copies the YUV planes into CacheYUVFrame under a lock on
 * this, and passes the planes to the renderer. GetFrameByteAsync turns that cached copy into a
 * frozen bitmap, and Dispose closes the handle and frees the cache under the same lock.
 */
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Core.GFFmpegLib;
using Utilities.ThreadInvoke;
using Utilities.Win32;
using Image = System.Windows.Controls.Image;
using Size = System.Windows.Size;
using Timer = System.Timers.Timer;

namespace Service.GFFMediaPlayer
{
    /// <summary>
    /// Callbacks are handled on the thread the native side calls them on. UI work is pushed to the
    /// Dispatcher or FunctionInvoke.InvokeByMainThread. SampleTime and the position fields are
    /// written directly from the frame callback, so PropertyChanged for SampleTime can be raised
    /// off the UI thread.
    /// </summary>
    public class GMediaPlayer : Image, INotifyPropertyChanged, IDisposable
    {
        public delegate void VideoFreamDelegate(object sender, VideoFreamArgs args);

        public delegate void SubtitleDelegate(object sender, Subtitle subtitle);

        /// <summary>
        /// The five callback delegates are built once in the constructor and registered with native
        /// code in createPlayer. Holding them in fields keeps them reachable for as long as this
        /// player is, so the garbage collector cannot reclaim a delegate that native code may still
        /// call.
        /// </summary>
        private FreamCallBack freamCallBack;

        private ProgressCallback standbyProgressCallBack;

        private FilmOnLoadCallBack filmOnLoadCallBack;

        private FilmOnEndCallBack filmOnEndCallBack;

        private SubtitleCallBack subtitleCallBack;

        /// <summary>
        /// Private copy of the last decoded YUV planes, allocated on the first frame, reallocated
        /// when the frame size changes and read by GetFrameByteAsync; released in Dispose.
        /// </summary>
        private YUV420PFrame CacheYUVFrame;

        /// <summary>
        /// Set when the film ends, whether playing or paused. While set, onFreamCallBack may move
        /// PositionP backwards, and SetPaused resets the position to 0.
        /// </summary>
        public bool toEnd = false;
        /// <summary>
        /// Native player handle. IntPtr.Zero means no player was created or it has been closed; the
        /// control methods then return false or do nothing.
        /// </summary>
        internal IntPtr _handle = IntPtr.Zero;

        /// <summary>
        /// A single instance is reused for every subtitle event, so SubtitleChanged handlers always
        /// receive the same object with its fields overwritten.
        /// </summary>
        private Subtitle? sub = new Subtitle();

        private TimeSpan _duration = TimeSpan.Zero;

        private TimeSpan _sampleTime = TimeSpan.Zero;

        /// <summary>
        /// Media length in seconds from the load info. It stays 0 until load, which skips the
        /// PositionP update in onFreamCallBack.
        /// </summary>
        public double _duration_internal = 0;

        /// <summary>
        /// Playback fraction read by the timer for OnPositionChanged; the PositionP setter caps it
        /// at 1.
        /// </summary>
        private double _positionP = 0;

        public event VideoFreamDelegate VideoFream;

        /// <summary>
        /// Raised on the main thread by the 20 ms timer started in createPlayer, about 50 times a
        /// second, with the fraction and SampleTime.
        /// </summary>
        public event Action<double, TimeSpan> OnPositionChanged;

        public event Action OnPlayEnd;

        public event SubtitleDelegate SubtitleChanged;

        /// <summary>
        /// Raised on the UI thread after a load, both when the load fails and when it succeeds with
        /// load info.
        /// </summary>
        public event EventHandler Load;
        /// <summary>
        /// Replaced by PlayerInit for each new frame size; it stays null until the first sized
        /// frame reaches PlayerInit.
        /// </summary>
        private IRenderSource playerRender;

        /// <summary>
        /// Size of the current render surface. It is 0 until PlayerInit runs, and a frame of any
        /// other size triggers a rebuild.
        /// </summary>
        private int playerVideoWidth;

        private int playerVideoHeigth;

        private bool isDisposed;

        private bool log;
        /// <summary>
        /// When true, frames are never copied into CacheYUVFrame, so its height stays 0 and
        /// GetFrameByteAsync returns null.
        /// </summary>
        private bool isstatic;

        /// <summary>
        /// Runs Dispose from the finalizer; isDisposed makes this do nothing after an explicit
        /// Dispose.
        /// </summary>
        ~GMediaPlayer()
        {
            this.Dispose();
        }

        /// <summary>
        /// Maps the decoder's color format to the color space stored in the cache. ARGB32 and any
        /// other format not listed fall through to YUV420.
        /// </summary>
        public ColorSpace GetColorSpace(ColorFormat format)
        {
            switch (format)
            {
                case ColorFormat.NV12:
                    return ColorSpace.COLOR_SPACE_NV12;
                case ColorFormat.D3D11_HW_TEXTURE:
                    return ColorSpace.COLOR_SPACE_HW_VIDEO_ACCELERATE;
                default:
                    return ColorSpace.COLOR_SPACE_YUV420;
            }
        }

        public event PropertyChangedEventHandler? PropertyChanged;

        private void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// The native subtitle bytes are copied synchronously before switching to the UI thread, so
        /// the dispatched code reads only the managed copy. Bitmap subtitles are w×h BGRA and ASS
        /// ones are UTF-8 text. Other types keep the previous content but still take the new
        /// display window and raise SubtitleChanged. Dispatcher.Invoke blocks this callback until
        /// the UI thread has finished.
        /// </summary>
        private void onSubtitleCallBack(int length, IntPtr subtitle, int subtitleType, int x, int y, int w, int h,
            double start_display_time, double end_display_time)
        {
            byte[] bytes = new byte[length];
            Marshal.Copy(subtitle, bytes, 0, length);
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                switch (subtitleType)
                {
                    case AVSubtitleType.SUBTITLE_BITMAP:
                        sub.fromBGRA(bytes, w, h);
                        break;
                    case AVSubtitleType.SUBTITLE_ASS:
                        sub.fromString(Encoding.UTF8.GetString(bytes));
                        break;
                    default:
                        break;
                }

                sub.StartDisplayTime = start_display_time;
                sub.EndDisplayTime = end_display_time;
                SubtitleChanged?.Invoke(this, sub);
            });
        }

        private void onFilmOnLoadCallBack(int success, IntPtr info, IntPtr user)
        {
            // On failure, close runs on the thread pool rather than inside this callback. Load is
            // still raised on the UI thread, with no media info set.
            if (success != AVError.error_COMMON_SUCCESS)
            {
                Task.Run(() =>
                {
                    this.close();
                });
                Dispatcher.Invoke(() =>
                {
                    this.Load?.Invoke(this, EventArgs.Empty);
                });
                return;
            }

            // A success that carries no info pointer returns here without raising Load.
            if (info == IntPtr.Zero)
                return;
            var loadInfo = MediaTool.IntPtrTosStruct<MediaLoadedInfo>(info);
            this.Duration_internal = loadInfo.duration;
            this.AudioVolume = loadInfo.audioVolume;
            this.Framerate = loadInfo.framerate;
            this.MediaWidth = loadInfo.videoWidth;
            this.MediaHeight = loadInfo.videoHeight;
            this.SampleRate = loadInfo.audioSampleRate;

            _isAudio = loadInfo.type == AVMediaType.Audio;
            if (_isAudio)
            {
                this.SampleRate = loadInfo.audioSampleRate;
            }

            if (log)
            {
                Trace.TraceInformation("Load Video Success!");
                Trace.TraceInformation("--------------- Video Media Info --------------");
                Trace.TraceInformation($"Media Type:{loadInfo.type}");
                Trace.TraceInformation($"Duration:{loadInfo.duration}s");
                Trace.TraceInformation($"Size:{loadInfo.videoWidth}x{loadInfo.videoHeight}");
                Trace.TraceInformation($"Frame Rate:{loadInfo.framerate}");
                Trace.TraceInformation($"Video Codec:{loadInfo.videocodecdes}");
                Trace.TraceInformation($"Video Bitrate:{loadInfo.vbitrate}");
                Trace.TraceInformation($"Audio Codec:{loadInfo.audiocodecdes}");
                Trace.TraceInformation($"Audio Bitrate:{loadInfo.abitrate}");
                Trace.TraceInformation("------------- Video Media Info End ------------");
            }

            // Load and the HDR effect are applied on the UI thread because Effect belongs to this
            // WPF element.
            this.Dispatcher.Invoke(() => { ApplyLoadedEffect(); });
        }

        /// <summary>
        /// Called by the native player for each decoded frame, on the thread it calls from.
        /// </summary>
        private void onFreamCallBack(IntPtr buffer, IntPtr user)
        {
            // The native buffer is read into a managed VideoFreamArgs first. VideoFream
            // subscribers run synchronously on this thread before any rendering.
            VideoFreamArgs loadInfo = MediaTool.IntPtrTosStruct<VideoFreamArgs>(buffer);
            if (VideoFream != null)
                this.VideoFream(this, loadInfo);



            // SampleTime follows frames only while playing. It is clamped to the duration, so a
            // last frame stamped past the end shows the end.
            if (!Paused)
                this.SampleTime = TimeSpan.FromSeconds(Math.Min(loadInfo.SampleTime, this.Duration_internal));
            // A duration of 0 skips this to avoid dividing by zero. During playback PositionP only
            // moves forward, so a late frame cannot pull the bar back; while paused or after the
            // end any value is taken. Example: a 200 s film with a frame at 50 s gives p = 0.25.
            if (Duration_internal > 0)
            {
                var p = Math.Min(1, loadInfo.SampleTime / this.Duration_internal);
                if (p > this.PositionP || this.Paused || toEnd)
                {
                    this.PositionP = p;
                }
            }

            // Without a native handle there is nothing to draw, so the renderer is only refreshed.
            if (_handle == IntPtr.Zero)
            {
                playerRender?.Refresh();
                return;
            }

            // Frames with no size are neither rendered nor cached.
            if (loadInfo.Height == 0 || loadInfo.Width == 0)
                return;

            // The surface is rebuilt only when the frame size changes, using YV12 unless the
            // decoder delivers ARGB32. PlayerInit blocks this thread until the UI thread has built
            // the surface.
            if (playerVideoHeigth != loadInfo.Height || playerVideoWidth != loadInfo.Width)
            {
                FrameFormat playerFrameFormat = FrameFormat.YV12;
                if (loadInfo.ColorFormat == ColorFormat.ARGB32)
                {
                    playerFrameFormat = FrameFormat.ARGB32;
                }

                PlayerInit(loadInfo.Width, loadInfo.Height, loadInfo.Stride, playerFrameFormat);
            }

            // The copy runs under the same lock as GetFrameByteAsync and the free in Dispose, so
            // the planes are not reallocated or freed while those read them.
            if (!isstatic)
            {
                lock (this)
                {
                    // Buffers are sized from the current frame and rebuilt when its size changes;
                    // height 0 marks the cache as unallocated. Chroma planes are half height
                    // rounded up, e.g. 1080 rows give 540.
                    if (CacheYUVFrame.height != (uint)loadInfo.Height || CacheYUVFrame.width != (uint)loadInfo.Width ||
                        CacheYUVFrame.pitchY != (uint)loadInfo.Ypitch || CacheYUVFrame.pitchU != (uint)loadInfo.Upitch ||
                        CacheYUVFrame.pitchV != (uint)loadInfo.Vpitch)
                    {
                        FreeFrame(ref CacheYUVFrame);
                        CacheYUVFrame.yPlane = Marshal.AllocHGlobal(loadInfo.Ypitch * loadInfo.Height);
                        CacheYUVFrame.uPlane = Marshal.AllocHGlobal(loadInfo.Upitch * ((loadInfo.Height + 1) / 2));
                        CacheYUVFrame.vPlane = Marshal.AllocHGlobal(loadInfo.Vpitch * ((loadInfo.Height + 1) / 2));
                        CacheYUVFrame.pitchY = (uint)loadInfo.Ypitch;
                        CacheYUVFrame.pitchU = (uint)loadInfo.Upitch;
                        CacheYUVFrame.pitchV = (uint)loadInfo.Vpitch;
                        CacheYUVFrame.height = (uint)loadInfo.Height;
                        CacheYUVFrame.width = (uint)loadInfo.Width;
                        CacheYUVFrame.colorSpace = GetColorSpace(loadInfo.ColorFormat);

                        // The texture pointer and index are refreshed only when the buffers are
                        // reallocated, not on every frame.
                        CacheYUVFrame.d3d11_texture = loadInfo.d3d11_texture;
                        CacheYUVFrame.texture_index = loadInfo.texture_index;
                    }

                    // Each plane is copied in full, pitch times rows. For example, a 1920×1080
                    // frame with Y pitch 1920 and U/V pitch 960 copies 2,073,600 + 518,400 +
                    // 518,400 bytes.
                    NativeSharedMethods.CopyMemory(CacheYUVFrame.yPlane, loadInfo.Yplane,
                        (uint)(loadInfo.Ypitch * loadInfo.Height));
                    NativeSharedMethods.CopyMemory(CacheYUVFrame.uPlane, loadInfo.Uplane,
                        (uint)(loadInfo.Upitch * ((loadInfo.Height + 1) / 2)));
                    NativeSharedMethods.CopyMemory(CacheYUVFrame.vPlane, loadInfo.Vplane,
                        (uint)(loadInfo.Vpitch * ((loadInfo.Height + 1) / 2)));
                }
            }


            // This uses the format the surface was set up with, which PlayerInit may have switched
            // to ARGB32 if the renderer rejected YV12. In that case the native frame is converted
            // and re-read to get its ARGB buffer.
            if (this.playerFrameFormat == FrameFormat.ARGB32)
            {
                MediaTool.change_frame_to_argb(ref buffer);
                loadInfo = MediaTool.IntPtrTosStruct<VideoFreamArgs>(buffer);
                playerRender.Render(loadInfo.Buffer);
            }
            else
            {
                playerRender.Render(loadInfo.Yplane, loadInfo.Ypitch, loadInfo.Uplane, loadInfo.Upitch,
                    loadInfo.Vplane, loadInfo.Vpitch);
            }


            // A shown subtitle is cleared once a frame falls outside its window. For example, a
            // line shown from 10 to 12 s disappears at the first frame stamped after 12 s.
            if (!string.IsNullOrWhiteSpace(sub.Text) || sub.BitmapImage != null)
            {
                if (loadInfo.SampleTime < sub.StartDisplayTime || loadInfo.SampleTime > sub.EndDisplayTime)
                {
                    Dispatcher.Invoke(() =>
                    {
                        sub.Text = "";
                        sub.BitmapImage = null;
                        SubtitleChanged?.Invoke(this, sub);
                    });
                }
            }
        }

        /// <summary>
        /// log turns on the load trace, and isstatic skips the frame cache. Stretch.Uniform scales
        /// the video to fit the control while keeping its aspect ratio.
        /// </summary>
        public GMediaPlayer(bool log, bool isstatic = false)
        {
            this.log = log;
            this.isstatic = isstatic;
            freamCallBack = new FreamCallBack(this.onFreamCallBack);
            standbyProgressCallBack = new ProgressCallback(this.onStandbyProgressCallBack);
            filmOnLoadCallBack = new FilmOnLoadCallBack(this.onFilmOnLoadCallBack);
            subtitleCallBack = new SubtitleCallBack(this.onSubtitleCallBack);
            filmOnEndCallBack = new FilmOnEndCallBack(this.onFilmOnEnd);
            Stretch = Stretch.Uniform;
        }

        /// <summary>
        /// Progress reports are ignored here; the position comes from frame callbacks instead.
        /// </summary>
        private void onStandbyProgressCallBack(double progress, IntPtr user)
        {
        }


        /// <summary>
        /// If already paused, only toEnd is set and the position stays as it is. Otherwise, on the
        /// main thread, the bar jumps to the end and Paused is set without a native pause call.
        /// </summary>
        private void onFilmOnEnd(IntPtr user)
        {
            if (this.Paused)
            {
                this.toEnd = true;
                return;
            }

            FunctionInvoke.InvokeByMainThread(() =>
            {
                this.SampleTime = this.Duration;
                this.PositionP = 1;
                this.toEnd = true;
                this.Paused = true;
            });
        }

        /// <summary>
        /// film is passed as UTF-8 bytes, and Paused mirrors isAutoPlay even when creation fails.
        /// All callbacks are registered with a zero user pointer before playerStart, so they are in
        /// place when playback begins.
        /// </summary>
        public bool createPlayer(string film, Codec videoCodec, bool isAutoPlay = false, bool isAutoReplay = false)
        {
            var filmBytes = Encoding.UTF8.GetBytes(film);
            FilmPlaypParameter fpp = new FilmPlaypParameter()
            {
                auto_play = isAutoPlay ? 1 : 0,
                auto_replay = isAutoReplay ? 1 : 0,
            };
            _handle = MediaTool.createPlayer(filmBytes, videoCodec, MediaTool.StructToIntPtr(fpp));
            this.Paused = !isAutoPlay;
            if (_handle != IntPtr.Zero)
            {
                MediaTool.playerSetD3D11Device(_handle, IntPtr.Zero);
                MediaTool.playerRegisterVideoFreamCallBack(_handle, freamCallBack, IntPtr.Zero);
                MediaTool.playerRegisterStandbyPrpgressCallBack(_handle, standbyProgressCallBack, IntPtr.Zero);
                MediaTool.playerFilmOnLoad(_handle, filmOnLoadCallBack, IntPtr.Zero);
                MediaTool.playerFilmOnEnd(_handle, filmOnEndCallBack, IntPtr.Zero);
                MediaTool.playerRegisterSubtitleCallBack(_handle, subtitleCallBack, IntPtr.Zero);
                MediaTool.playerStart(_handle);
                // Any earlier timer is disposed, so repeated createPlayer calls leave only one
                // timer raising position events.
                _timer?.Dispose();
                _timer = new Timer();
                _timer.Interval = 20;
                _timer.Elapsed += _timer_Tick;
                _timer.Start();
            }

            // Returns whether a native handle was created; the outcome of the load arrives later
            // through Load.
            return _handle != IntPtr.Zero;
        }

        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread, so the event is marshalled
        /// to the main thread.
        /// </summary>
        private void _timer_Tick(object? sender, EventArgs e)
        {
            FunctionInvoke.InvokeByMainThread(() =>
            {
                OnPositionChanged?.Invoke(_positionP, SampleTime);
            });
        }

        public void SetDependentPlayer(GMediaPlayer player, double offset)
        {
            MediaTool.setplayerclk(this._handle, player._handle, offset);
        }

        public void getframe(uint count, FreamCallBack framecallBack)
        {
            MediaTool.playerGetFrame(this._handle, framecallBack, count);
        }

        /// <summary>
        /// Returns true only when the native call reports 0. The setters below follow the same rule
        /// and return false when there is no handle.
        /// </summary>
        public bool start()
        {
            if (_handle == IntPtr.Zero)
                return false;
            var result = MediaTool.playerStart(_handle);
            return result == 0;
        }

        /// <summary>
        /// Passes the handle by ref so playerClose can update _handle, then refreshes the renderer
        /// if one exists.
        /// </summary>
        public void close()
        {
            if (_handle == IntPtr.Zero)
                return;
            MediaTool.playerClose(ref this._handle);
            if (playerRender != null)
                playerRender.Refresh();
        }

        public bool SetAudioVolume(double volume)
        {
            if (_handle == IntPtr.Zero)
                return false;
            var result = MediaTool.playerSetAudioVolume(_handle, volume);
            return result == 0;
        }

        /// <summary>
        /// Leaving the end state clears toEnd and resets PositionP to 0 before the native call, so
        /// forward-only updates in onFreamCallBack can start again from the beginning. Paused
        /// changes only when the native call returns 0.
        /// </summary>
        public bool SetPaused(bool paused)
        {
            if (_handle != IntPtr.Zero)
            {
                if (this.toEnd)
                {
                    this.toEnd = false;
                    this.PositionP = 0;
                }
                var result = MediaTool.playerSetPaused(_handle, paused ? 1 : 0);
                if (result == 0)
                {
                    this.Paused = paused;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// timeP is a fraction of the duration; for example, 0.5 of a 120 s film seeks to 60 s.
        /// SampleTime and PositionP are set immediately, so the UI moves before new frames arrive.
        /// </summary>
        public double SeekP(double timeP, bool backward = false)
        {
            this.SampleTime = TimeSpan.FromSeconds(timeP * this.Duration_internal);
            this.PositionP = timeP;
            return this.Seek(timeP * this.Duration_internal, backward);
        }

        /// <summary>
        /// time is in seconds. _positionP is written directly, so the PositionP setter's cap at 1
        /// is not applied. The native seek result is not checked: the requested time is returned
        /// whenever a handle exists, and 0 otherwise.
        /// </summary>
        public double Seek(double time, bool backward = false)
        {
            this.SampleTime = TimeSpan.FromSeconds(time);
            this._positionP = time / this.Duration_internal;
            if (_handle != IntPtr.Zero)
            {
                MediaTool.playerSeek(_handle, time, backward ? 1 : 0, false);
                return time;
            }

            return 0;
        }

        public bool setRate(float rate)
        {
            if (_handle == IntPtr.Zero)
                return false;
            var result = MediaTool.playerSetRate(_handle, rate);
            return result == 0;
        }

        public bool SetEnhancerVolume(float rate)
        {
            if (_handle == IntPtr.Zero)
                return false;
            var result = MediaTool.adjustVolume(this._handle, rate);
            return result == 0;
        }

        public bool setDeNoise(bool isDenoise)
        {
            if (_handle == IntPtr.Zero)
                return false;
            var result = MediaTool.playSetDeNoise(_handle, isDenoise ? 1 : 0);
            return result == 0;
        }

        /// <summary>
        /// 解码并静音
        /// </summary>
        /// <param name="isMute"></param>
        public bool SetMute(bool isMute)
        {
            if (_handle == IntPtr.Zero)
                return false;
            var result = MediaTool.playerSetIsMute(_handle, isMute ? 1 : 0);
            return result == 0;
        }

        public bool updateDelogoRect(int x, int y, int w, int h)
        {
            if (_handle == IntPtr.Zero)
                return false;
            var result = MediaTool.playerUpdateDelogoRect(_handle, x, y, w, h);
            return result == 0;
        }

        /// <summary>
        /// Raises PropertyChanged only when the value actually changes.
        /// </summary>
        public TimeSpan Duration
        {
            get => _duration;
            set
            {
                if (_duration == value)
                    return;

                _duration = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// ui进度条
        /// </summary>
        public TimeSpan SampleTime
        {
            get => _sampleTime;
            set
            {
                if (_sampleTime != value)
                {
                    _sampleTime = value;
                    OnPropertyChanged();
                }
            }
        }
        /// <summary>
        /// Seconds from the load info; setting it also updates Duration, which raises its change
        /// notification.
        /// </summary>
        public double Duration_internal
        {
            get => _duration_internal;

            set
            {
                _duration_internal = value;

                this.Duration = TimeSpan.FromSeconds(value);
            }
        }

        public int MediaWidth { get; set; }

        public int MediaHeight { get; set; }

        public double AudioVolume { get; private set; }

        public bool Paused { get; private set; }

        public float Framerate { get; private set; }

        public bool HDR { get; set; }

        /// <summary>
        /// True while a native handle exists.
        /// </summary>
        public bool Init
        {
            get => _handle != IntPtr.Zero;
        }

        /// <summary>
        /// Raises no PropertyChanged; consumers get the value through OnPositionChanged. Values
        /// above 1 become 1, and lower values are not limited.
        /// </summary>
        public double PositionP
        {
            get => _positionP;
            set
            {
                if (_positionP == value)
                    return;

                _positionP = Math.Min(1, value);
            }
        }

        public int SampleRate { get; set; }

        private Timer? _timer;

        private bool _isAudio;

        /// <summary>
        /// The format the surface was actually set up with, which can differ from the frame's
        /// format after a fallback.
        /// </summary>
        private FrameFormat playerFrameFormat;
        /// <summary>
        /// Always does its work on the UI thread: called from another thread, it re-enters itself
        /// through a blocking Dispatcher.Invoke. The old renderer is disposed, a new D3DImageSource
        /// replaces it, and Source is rebound to the new surface.
        /// </summary>
        private void PlayerInit(int width, int height, int stride, FrameFormat frameFormat)
        {

            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(() =>
                {
                    PlayerInit(width, height, stride, frameFormat);
                });
                return;
            }

            
            if (playerRender != null)
                playerRender.Dispose();
            playerRender = new Service.GFFMediaPlayer.D3DImageSource();
            // If the renderer cannot take the requested format, ARGB32 is used instead and
            // recorded in playerFrameFormat.
            if (!playerRender.CheckFormat(frameFormat))
            {
                System.Diagnostics.Trace.TraceWarning($"Change To :{FrameFormat.ARGB32}");
                frameFormat = FrameFormat.ARGB32;
            }
            playerRender.SetupSurface(width, height, stride, frameFormat);

            this.Source = playerRender.ImageSource;
            this.playerVideoWidth = width;
            this.playerVideoHeigth = height;
            this.playerFrameFormat = frameFormat;

        }


        /// <summary>
        /// Returns null when nothing has been cached (height 0, as with isstatic or before the
        /// first frame), when allocation fails, or when conversion throws. The buffer holds 4 bytes
        /// per pixel with a stride of width × 4; for example, 1920×1080 needs 8,294,400 bytes.
        /// </summary>
        public async Task<BitmapSource?> GetFrameByteAsync()
        {
            if (CacheYUVFrame.height > 0)
            {
                return await Task.Run(() =>
                {
                    // Locked like the frame copy, so the planes cannot be reallocated or freed
                    // while they are converted.
                    lock (this)
                    {
                        uint count = CacheYUVFrame.width * CacheYUVFrame.height * 4;
                        var cache_buffer = Marshal.AllocHGlobal((int)count);
                        if (cache_buffer != IntPtr.Zero)
                        {
                            // The cache struct is marshalled to native memory so the converter can
                            // read its plane pointers and sizes. Both native blocks are freed in
                            // finally after the bitmap is built.
                            var yuv = StructToIntPtr(CacheYUVFrame);
                            FFmpegFrameTool.DecoderGetRGBFrame(yuv, ref cache_buffer);
                            try
                            {
                                var bitmap = BitmapSource.Create((int)CacheYUVFrame.width, (int)CacheYUVFrame.height,
                                    96, 96, PixelFormats.Pbgra32, null, cache_buffer, (int)count, (int)CacheYUVFrame.width * 4);
                                if (bitmap != null && bitmap.CanFreeze)
                                {
                                    // Freezing lets the bitmap be used on the UI thread even
                                    // though it was created on a pool thread.
                                    bitmap.Freeze();
                                }
                                return bitmap;
                            }
                            catch
                            {
                            }
                            finally
                            {
                            
                                Marshal.FreeHGlobal(yuv);
                                Marshal.FreeHGlobal(cache_buffer);
                            }
                        
                        }
                    }

                    return null;
                });

            }

            return null;
        }

        /// <summary>
        /// The caller owns the returned block and must release it with Marshal.FreeHGlobal.
        /// </summary>
        private IntPtr StructToIntPtr<T>(T managedStruct) where T : struct
        {
            nint intPtr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(T)));
            Marshal.StructureToPtr(managedStruct, intPtr, false);
            return intPtr;
        }

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// isDisposed makes repeated calls do nothing. The timer is disposed first so no more
        /// position events are queued. Closing the handle and freeing the cache are handed to
        /// FunctionInvoke.InvokeByThread, and the free happens under the lock shared with the frame
        /// copy and GetFrameByteAsync.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!this.isDisposed)
            {
                isDisposed = true;
                if (disposing)
                {
                    _timer?.Dispose();
                    FunctionInvoke.InvokeByThread(() =>
                    {
                        if (this._handle != IntPtr.Zero)
                        {
                            MediaTool.playerClose(ref this._handle);
                            Trace.TraceInformation("Player Disposed Susccess!");
                        }

                        lock (this)
                        {
                            if (CacheYUVFrame.height != 0)
                                this.FreeFrame(ref CacheYUVFrame);
                        }
                    });
                }
            }
        }

        /// <summary>
        /// Frees each allocated plane and zeroes its pointer, so a second call frees nothing. Width
        /// and height go to 0, which marks the cache as unallocated for the next frame; colorSpace
        /// and the texture fields keep their values.
        /// </summary>
        private void FreeFrame(ref YUV420PFrame frame)
        {
            if (frame.yPlane != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(frame.yPlane);
                frame.yPlane = IntPtr.Zero;
            }

            if (frame.uPlane != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(frame.uPlane);
                frame.uPlane = IntPtr.Zero;
            }

            if (frame.vPlane != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(frame.vPlane);
                frame.vPlane = IntPtr.Zero;
            }

            if (frame.maskPlane != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(frame.maskPlane);
                frame.maskPlane = IntPtr.Zero;
            }

            frame.width = 0;
            frame.height = 0;
            frame.pitchY = 0;
            frame.pitchU = 0;
            frame.pitchV = 0;
        }

        /// <summary>
        /// Runs on the UI thread after a successful load, so HDR must be set before loading
        /// finishes to take effect. With MAX_MD at 1000, ToneP1 works out to about 14.29 and ToneP2
        /// to about 7.14. Without HDR, any previous effect is removed.
        /// </summary>
        private void ApplyLoadedEffect()
        {
            Load?.Invoke(this, EventArgs.Empty);
            if (HDR)
            {
                double MAX_MD = 1000;
                this.Effect = new Hdr2sdrEffect
                {
                    ToneP1 = Convert.ToSingle(1 / MAX_MD * 10000 * 1.42857146263122558593750000),
                    ToneP2 = Convert.ToSingle(MAX_MD / 140),
                    Contrast = 0.5,
                    Brightness = 0.5
                };
            }
            else
            {
                this.Effect = null;
            }
        }
    }
}
