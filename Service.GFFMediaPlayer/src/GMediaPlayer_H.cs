/*
 * Wraps one native player handle from MediaTool. createPlayer opens the source, registers managed
 * delegates for frames, load, end, subtitles and progress, and starts playback. Each frame arrives
 * on the native callback thread in onFreamCallBack, which advances the playback fraction and
 * rebuilds the D3DImageSource cache through PlayerInit on the main thread when the frame size
 * changes. It then renders the frame into each view through that view's Image dispatcher and
 * copies the YUV planes into CacheYUVFrame under lock(this) for GetBuffer. Position reaches
 * listeners through OnPositionChanged, from the progress callback or a 20 ms timer, and while
 * paused GetFrame and RefreshThumb pull the latest frame into the cache after a debounce delay.
 */
using Utilities.Win32;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;
using Utilities.UI.MultiUIThreadControls;
using Utilities.ThreadInvoke;
using static Utilities.ThreadInvoke.FunctionInvoke;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Threading;
using System.Diagnostics;
using System.Windows.Controls;
using Service.GFFMediaPlayer.Imaging;
using Size = System.Windows.Size;
using Point = System.Windows.Point;
using Image = System.Windows.Controls.Image;
using System.Text;

using Color = System.Windows.Media.Color;
using Core.GFFmpegLib;
using Timer = System.Timers.Timer;
using System.Threading.Tasks;
namespace Service.GFFMediaPlayer
{
    /// <summary>
    /// Playback state is split between the native player, which owns decoding and the clock, and
    /// this class, which keeps the position, the render surfaces and a CPU copy of the last frame.
    /// Native callbacks arrive on non-UI threads, so UI-facing work is marshalled through
    /// InvokeByMainThread or a dispatcher.
    /// </summary>
    public class GMediaPlayer_H : INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// Native player handle. IntPtr.Zero means no player, and most public methods check it and
        /// return false or 0 in that case. close and Dispose pass it by ref to playerClose.
        /// </summary>
        private nint _handle = IntPtr.Zero;
        /// <summary>
        /// A single Subtitle instance is reused for every subtitle callback, so each
        /// SubtitleChanged listener gets the same object, which the next callback overwrites.
        /// </summary>
        private  Subtitle sub= new Subtitle();
        /// <summary>
        /// 字幕改变
        /// </summary>
        public event SubtitleDelegate SubtitleChanged;
        public event VideoFreamDelegate VideoFream;
        public delegate void SubtitleDelegate(object sender, Subtitle subtitle);
        public delegate void VideoFreamDelegate(object sender, VideoFreamArgs args);
        /// <summary>
        /// The callback delegates are held in fields for the lifetime of the player, so the
        /// delegates passed to native code stay reachable by the garbage collector while they are
        /// registered.
        /// </summary>
        private FreamCallBack freamCallBack;
        private ProgressCallback standbyProgressCallBack;
        private ProgressCallback PlaybackProgressCallBack;
        private FilmOnLoadCallBack filmOnLoadCallBack;
        private FilmOnEndCallBack filmOnEndCallBack;
        private SubtitleCallBack subtitleCallBack;
        private TimeSpan _duration = TimeSpan.Zero;
        private TimeSpan _sampleTime = TimeSpan.Zero;
        private string sourcePath;
        private CancellationTokenSource _seekDebounceCts;
        public event Action<double, TimeSpan> OnPositionChanged;
        public event Action OnPlayEnd;
        /// <summary>
        /// Set by onFilmOnEnd. Cleared by SetPaused, which also resets PositionP to 0, and by Seek
        /// when isPlaying is true.
        /// </summary>
        public bool toEnd = false;
        public double _duration_internal;
        private double _positionP;
        private Image[] _img;
        /// <summary>
        /// Bounds the render loop in onFreamCallBack, so only the first count entries of _img and
        /// playerRenders receive frames. It starts at 0.
        /// </summary>
        private int count;
        private IntPtr mem;
        /// <summary>
        /// One render target per view, sized by the constructor's capbility. Entries may be null,
        /// and callers use ?. on them.
        /// </summary>
        private IRenderSource[] playerRenders;
        /// <summary>
        /// Surface that PlayerInit creates on a size change and that FetchLatestFrame renders into.
        /// GetFrame and GetPlanarImage read it.
        /// </summary>
        private IRenderSource CacheFrame;
        /// <summary>
        /// Unmanaged copy of the last frame's planes, guarded by lock(this). It is reallocated only
        /// when size or pitch changes, read by GetBuffer and freed in Dispose.
        /// </summary>
        private YUV420PFrame CacheYUVFrame;
        private HostVisual[] _hostVisual;
        private int playerVideoWidth;
        private int playerVideoHeigth;
        private bool isDisposed;
        /// <summary>
        /// Starts as NV12. PlayerInit sets it to the format the cache surface accepted. Any value
        /// other than NV12 makes the frame callback convert the frame to ARGB before rendering.
        /// </summary>
        private FrameFormat playerFrameFormat = FrameFormat.NV12;
        private bool log;
        private Timer _timer;
        private bool _isAudio;
        private Utilities.UI.MultiUIThreadControls.VisualWrapper[] _visual;
        /// <summary>
        /// -1 until the first frame arrives, after which it is set to 0.
        /// </summary>
        private double _currentSampleTime = -1;
        private bool _visualCreate;
        VideoFreamArgs _cacheData;
        /// <summary>
        /// capbility sizes the four per-view arrays. Binding the callback method groups to fields
        /// here gives each native registration a delegate that stays alive as long as this object
        /// does. log turns on the media-info trace written on load.
        /// </summary>
        public GMediaPlayer_H(bool log, int capbility) 
        {
            count = 0;
            playerRenders = new IRenderSource[capbility];
            _img = new Image[capbility];
            _hostVisual = new HostVisual[capbility];
            _visual = new VisualWrapper[capbility];
            this.log = log;
            this.freamCallBack = onFreamCallBack;
            this.standbyProgressCallBack = onStandbyProgressCallBack;
            this.filmOnLoadCallBack = onFilmOnLoadCallBack;
            this.PlaybackProgressCallBack = onPlaybackProgressCallBack;
            this.subtitleCallBack = onSubtitleCallBack;
            this.filmOnEndCallBack = onFilmOnEnd;

        }
        /// <summary>
        /// The finalizer runs the same Dispose path as an explicit call.
        /// </summary>
        ~GMediaPlayer_H()
        {
            Dispose();
        }

        private void onFreamCallBack(IntPtr buffer, IntPtr user)
        {

            // buffer points at a native VideoFreamArgs struct, which is marshalled into a managed
            // copy. The plane and buffer pointers inside it still refer to native memory.
            VideoFreamArgs _data = MediaTool.IntPtrTosStruct<VideoFreamArgs>(buffer);
     
            if(_currentSampleTime == -1)
            {
                _currentSampleTime = 0;
            }
            // Example: with SampleTime 30 and Duration_internal 120 the fraction is 0.25. During
            // playback the position only moves forward, so a frame that lags the progress callback
            // cannot pull it back. While paused or after the end, any value is accepted, for
            // example after seeking backwards.
            if (Duration_internal > 0)
            {
                var _temp = Math.Min(1.0, _data.SampleTime / Duration_internal);
                if (_temp > PositionP || Paused || toEnd)
                {
                    PositionP = _temp ;
                }
            }
   
            #region D3DImage
            // With the handle gone, the renders are refreshed and the frame is dropped. Entries
            // of playerRenders that were never filled are skipped.
            if (this._handle == IntPtr.Zero)
            {
                foreach(var render in playerRenders)
                {
                    render?.Refresh();
                }
                return;
            }

            // A frame with zero width or height has nothing to render or cache.
            if (_data.Height == 0 ||  _data.Width == 0)
            {
                return;
            }

            // The first frame also takes this path, because the stored width and height start at
            // 0. ARGB32 frames request an ARGB32 surface and all other frames request YV12, and
            // PlayerInit may still fall back to ARGB32.
            if (playerVideoHeigth != _data.Height || playerVideoWidth != _data.Width)
            {
                FrameFormat _frameFormat = FrameFormat.YV12;
                if (_data.ColorFormat == ColorFormat.ARGB32)
                {
                    _frameFormat = FrameFormat.ARGB32;
                }
                InvokeByMainThread(() =>
                {
                    PlayerInit(_data.Width, _data.Height, _data.Stride, _frameFormat);
                    _visualCreate = true;
                });

            }
            // For a non-NV12 surface the native side converts the frame to ARGB and may update
            // buffer through the ref argument. The struct is re-read so that _data.Buffer points
            // at the converted pixels.
            if (playerFrameFormat != FrameFormat.NV12)
            {
                MediaTool.change_frame_to_argb(ref buffer);
                _data = MediaTool.IntPtrTosStruct<VideoFreamArgs>(buffer);
            }
            // i is passed as dispatcher state so each lambda receives its own index instead of
            // capturing the shared loop variable. LoadFrame is raised on the thread pool once per
            // view, so with several views it fires several times for one frame.
            for (int i = 0; i < count; i++)
            {
                _img[i].DispatchInvoke(o =>
                {
                    if (o is int index)
                    {
                        if (playerFrameFormat == FrameFormat.NV12)
                        {
                            playerRenders[index].Render(_data.Yplane, _data.Ypitch, _data.Uplane, _data.Upitch, _data.Vplane, _data.Vpitch);
                        }
                        else
                        {
                            playerRenders[index].Render(_data.Buffer);
                        }
                    }
                }, i);
                if (LoadFrame != null)
                {
                    Task.Run(() =>
                    {

                        LoadFrame?.Invoke(this, EventArgs.Empty);
                    });
                }
            }

            // The lock keeps this copy from interleaving with GetBuffer and Dispose, which take
            // the same lock. U and V use half the height, as in 4:2:0. Example: a 1920x1080 frame
            // with Ypitch 1920 and Upitch 960 gives 2,073,600 Y bytes and 518,400 U bytes.
            lock (this)
            {
                // The planes are reused frame after frame, and are freed and reallocated only when
                // a dimension or pitch differs from the cached one.
                if (this.CacheYUVFrame.height != (uint)_data.Height ||
                    this.CacheYUVFrame.width != (uint)_data.Width ||
                    this.CacheYUVFrame.pitchY != (uint)_data.Ypitch ||
                    this.CacheYUVFrame.pitchU != (uint)_data.Upitch ||
                    this.CacheYUVFrame.pitchV != (uint)_data.Vpitch)
                {
                    if (this.CacheYUVFrame.yPlane != IntPtr.Zero)
                        Marshal.FreeHGlobal(this.CacheYUVFrame.yPlane);
                    if (this.CacheYUVFrame.uPlane != IntPtr.Zero)
                        Marshal.FreeHGlobal(this.CacheYUVFrame.uPlane);
                    if (this.CacheYUVFrame.vPlane != IntPtr.Zero)
                        Marshal.FreeHGlobal(this.CacheYUVFrame.vPlane);
                    this.CacheYUVFrame.yPlane = Marshal.AllocHGlobal(_data.Ypitch * _data.Height);
                    this.CacheYUVFrame.uPlane = Marshal.AllocHGlobal((int)(_data.Upitch * _data.Height * 0.5));
                    this.CacheYUVFrame.vPlane = Marshal.AllocHGlobal((int)(_data.Vpitch * _data.Height * 0.5));
                    this.CacheYUVFrame.pitchY = (uint)_data.Ypitch;
                    this.CacheYUVFrame.pitchU = (uint)_data.Upitch;
                    this.CacheYUVFrame.pitchV = (uint)_data.Vpitch;
                    this.CacheYUVFrame.height = (uint)_data.Height;
                    this.CacheYUVFrame.width = (uint)_data.Width;
                }
                // The colour space and texture fields are copied for every frame, so a hardware
                // frame carries its texture pointer and index even when it has no CPU planes.
                this.CacheYUVFrame.colorSpace = GetColorSpace(_data.ColorFormat);
                this.CacheYUVFrame.d3d11_texture = _data.d3d11_texture;
                this.CacheYUVFrame.texture_index = _data.texture_index;
                // When the frame has no Y plane pointer, the plane copy is skipped and the cached
                // planes keep their previous contents.
                if (_data.Yplane != IntPtr.Zero)
                {
                    NativeSharedMethods.CopyMemory(this.CacheYUVFrame.yPlane, _data.Yplane, (uint)(_data.Ypitch * _data.Height));
                    NativeSharedMethods.CopyMemory(this.CacheYUVFrame.uPlane, _data.Uplane, (uint)(_data.Upitch * _data.Height * 0.5));
                    NativeSharedMethods.CopyMemory(this.CacheYUVFrame.vPlane, _data.Vplane, (uint)(_data.Vpitch * _data.Height * 0.5));
                }
            }
            // Raised synchronously on the callback thread after the cache copy, with the
            // marshalled struct whose pointers refer to native memory.
            if (VideoFream != null)
            {
                VideoFream(this, _data);
            }

            #endregion
        }
        /// <summary>
        /// Maps NV12 to nv12 and D3D11_HW_TEXTURE to d3d11. Every other format, including ARGB32
        /// and YV12, maps to yuv. GetBuffer skips the plane copies only for d3d11.
        /// </summary>
        public ColorSpace GetColorSpace(ColorFormat format )
        {
            switch(format)
            {
                case ColorFormat.NV12:
                    return ColorSpace.nv12;
                case ColorFormat.D3D11_HW_TEXTURE:
                  return ColorSpace.d3d11;
                 default:
                    return ColorSpace.yuv;
            }

        }
        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        public event EventHandler Load;
        public event EventHandler LoadFrame;

        /// <summary>
        /// The native bytes are copied into a managed array before dispatching, so the UI-thread
        /// lambda never touches the native pointer. Dispatcher.Invoke blocks the calling thread
        /// until the UI thread has updated sub and raised the event.
        /// </summary>
        private void onSubtitleCallBack(int length, IntPtr subtitle, int subtitleType, int x, int y, int w, int h, double start_display_time, double end_display_time)
        {
            byte[] bytes = new byte[length];
            System.Runtime.InteropServices.Marshal.Copy(subtitle, bytes, 0, length);
            Application.Current.Dispatcher.Invoke(() =>
            {
                switch (subtitleType)
                {
                    case 1://AV_SUBTITLE_TYPE_BITMAP
                        sub.fromBGRA(bytes,w,h);
                        // Bitmap payloads are passed as BGRA pixels of w by h, and ASS payloads
                        // are decoded as UTF-8 text. Any other type keeps the previous content but
                        // still updates the display times and raises SubtitleChanged.
                        break;case 3://AV_SUBTITLE_TYPE_ASS
                        string ass = Encoding.UTF8.GetString(bytes);
                        sub.fromString(ass);
                        break;
                    default:break;
                }
                sub.StartDisplayTime = start_display_time;
                sub.EndDisplayTime = end_display_time;
                SubtitleChanged?.Invoke(this, sub);
            });
        }
        /// <summary>
        /// A null info pointer is ignored entirely, and Load is not raised. On failure the player
        /// is closed and Load is raised from the thread pool. On success the media fields are
        /// copied, and setting Duration_internal also updates Duration and raises PropertyChanged.
        /// </summary>
        private void onFilmOnLoadCallBack(int success, IntPtr info, IntPtr user)
        {
            if (info == IntPtr.Zero)
            {
                return;
            }
            if (success != AVError.error_COMMON_SUCCESS)
            {
                Task.Run(() =>
                {
                    close();
                    Load?.Invoke(this, EventArgs.Empty);
                });
                return;
            }
            MediaLoadedInfo mediaInfo = MediaTool.IntPtrTosStruct<MediaLoadedInfo>(info);
            Duration_internal = mediaInfo.duration;
            AudioVolume = mediaInfo.audioVolume;
            Framerate = mediaInfo.framerate;
            MediaWidth = mediaInfo.videoWidth;
            MediaHeight = mediaInfo.videoHeight;
            _isAudio = mediaInfo.type == AVMediaType.Audio;
            HasBFrame = mediaInfo.has_b_frames == 1;
            Gop = mediaInfo.gop_size;
            if (log)
            {
                Trace.TraceInformation("Load Video Success!");
                Trace.TraceInformation("--------------- Video Media Info --------------");
                Trace.TraceInformation($"Media Type:{mediaInfo.type}");
                Trace.TraceInformation($"Duration:{mediaInfo.duration}s");
                Trace.TraceInformation($"Size:{mediaInfo.videoWidth}x{mediaInfo.videoHeight}");
                Trace.TraceInformation($"Frame Rate:{mediaInfo.framerate}");
                Trace.TraceInformation("Video Codec:" + mediaInfo.videocodecdes);
                Trace.TraceInformation($"Video Bitrate:{mediaInfo.vbitrate}");
                Trace.TraceInformation("Audio Codec:" + mediaInfo.audiocodecdes);
                Trace.TraceInformation($"Audio Bitrate:{mediaInfo.abitrate}");
                Trace.TraceInformation($"Has B Frame:{HasBFrame}");
                Trace.TraceInformation($"Key Frame Size:{Gop}");
                Trace.TraceInformation("------------- Video Media Info End ------------");
            }
            // _visualCreate is set on the main thread, while Load is raised right away on the
            // callback thread.
            InvokeByMainThread(() =>
            {
                _visualCreate = true;
            });
            Load?.Invoke(this, EventArgs.Empty);
        }
        /// <summary>
        /// Registered with the native player, but its body is empty.
        /// </summary>
        private void onStandbyProgressCallBack(double progress, IntPtr user)
        {
        }
        /// <summary>
        /// Progress is clamped to the duration. Example: progress 125 with duration 120 gives
        /// SampleTime 120 s and PositionP 1.0. Unlike the frame callback, this sets PositionP
        /// without the forward-only check, so it can move backwards.
        /// </summary>
        private async void onPlaybackProgressCallBack(double progress, IntPtr user)
        {
            SampleTime = TimeSpan.FromSeconds(Math.Min(progress, Duration_internal));
            if (Duration_internal > 0)
            {
                PositionP = Math.Min(1.0, progress / Duration_internal);
            }
            await InvokeByMainThreadAsync(() =>
            {
                OnPositionChanged?.Invoke(_positionP, SampleTime);
            });
        }
        /// <summary>
        /// When already paused, only toEnd is set, so the position is left as it is. Otherwise the
        /// main thread moves the position to the end and sets Paused, without a native pause call.
        /// </summary>
        private void onFilmOnEnd(IntPtr user)
        {
            if (Paused)
            {
                toEnd = true;
                return;
            }     
            InvokeByMainThread(() =>
             {

                 SampleTime = Duration;
                 PositionP = 1;
                 toEnd = true;
                 Paused = true;
             });
        }
        /// <summary>
        /// The native create runs on the thread pool, and the task reports whether a handle was
        /// obtained. Audio is always disabled in the play parameters, and Paused starts as the
        /// opposite of isAutoPlay.
        /// </summary>
        public async Task<bool> createPlayer(string film, Codec videoCodec, bool webcam,bool isMain = false,bool isAutoPlay = false,bool isAutoReplay = false)
        {
            sourcePath = film;
            return await Task.Run(() =>
            {
                Trace.TraceInformation("\"start create  MediaTool.createPlayer");
                this._handle = MediaTool.createPlayer(Encoding.UTF8.GetBytes(film), videoCodec, MediaTool.StructToIntPtr(new FilmPlaypParameter()
                {
                    auto_play = isAutoPlay ? 1 : 0,
                    auto_replay = isAutoReplay ? 1 : 0,
                    disable_audio = 1
                }));
                this.Paused = !isAutoPlay;
                if (this._handle != IntPtr.Zero)
                {
                    IntPtr dev = IntPtr.Zero;
                    // A D3D11 device is passed only when the hardware RGB check returns a
                    // non-negative value and the source is not a webcam. Otherwise IntPtr.Zero is
                    // passed.
                    if (D2DRenderAPI.CheckSupportD3DHWToRGB() >= 0 && !webcam)
                    {
                        dev = D2DRenderAPI.GetD3dDevices(D2DRenderAPI._util);
                    }
                    Trace.TraceInformation("Init Player Device Handle :" + dev);
                    MediaTool.playerSetD3D11Device(this._handle, dev);
                    Trace.TraceInformation("\"start create  register callback");
                    // Frame, standby, load, end and subtitle callbacks are all registered before
                    // playerStart. The playback progress callback is registered only when isMain
                    // is set, after the start, with 30 as its third argument.
                    MediaTool.playerRegisterVideoFreamCallBack(this._handle, freamCallBack, IntPtr.Zero);
                    Trace.TraceInformation("\"start create  register callback1");
                    MediaTool.playerRegisterStandbyPrpgressCallBack(this._handle, standbyProgressCallBack, IntPtr.Zero);
                    Trace.TraceInformation("\"start create  register callback2");

                    Trace.TraceInformation("\"start create  register callback44");
                    MediaTool.playerFilmOnLoad(this._handle, filmOnLoadCallBack, IntPtr.Zero);
                    Trace.TraceInformation("\"start create  register callback4");
                    MediaTool.playerFilmOnEnd(this._handle, filmOnEndCallBack, IntPtr.Zero);
                    Trace.TraceInformation("\"start create  register callback5");
                    MediaTool.playerRegisterSubtitleCallBack(this._handle, subtitleCallBack, IntPtr.Zero);
                    Trace.TraceInformation("\"start create  register callback6");
                    Trace.TraceInformation("\"start create  playerStart");
                    MediaTool.playerStart(this._handle);
                      if (isMain )
                      {
                          Trace.TraceInformation("\"start create  register callback33");
                          MediaTool.playerFilmOnProgress(this._handle, PlaybackProgressCallBack, 30, IntPtr.Zero);
                          Trace.TraceInformation("\"start create  register callback3");
                      }
                }
                return this._handle != IntPtr.Zero;
            });
        }
        /// <summary>
        /// System.Timers.Timer raises Elapsed on the thread pool every 20 ms. Each tick posts the
        /// current position and SampleTime to OnPositionChanged on the main thread.
        /// </summary>
        public void createTimer()
        {
            _timer = new Timer();
            _timer.Interval = 20;
            _timer.Elapsed += _timer_Tick;
            _timer.Start();
        }
        private void _timer_Tick(object sender, EventArgs e)
        {
            InvokeByMainThread(() =>
            {
                OnPositionChanged?.Invoke(_positionP, SampleTime);
            });
        }
        /// <summary>
        /// 主从关系
        /// </summary>
        /// <param name="player"></param>
        /// <param name="offset">偏移秒 负数偏前</param>
        public void SetDependentPlayer(GMediaPlayer_M player, double offset)
        {
            // Ties this player's clock to the first handle of the given GMediaPlayer_M, shifted by
            // offset seconds.
            MediaTool.setplayerclk(this._handle, player._handles[0], offset);

        }
        public void SetDependentPlayer(GMediaPlayer_H player, double offset)
        {
            MediaTool.setplayerclk(this._handle, player._handle, offset);
        }
        /// <summary>
        /// The callback is handed straight to native code and is not stored here, so the caller is
        /// responsible for keeping the delegate reachable.
        /// </summary>
        public void getframe(uint count, FreamCallBack framecallBack)
        {
            MediaTool.playerGetFrame(this._handle, framecallBack, count);
        }
        /// <summary>
        /// Returns true only when a handle exists and the native start returns 0.
        /// </summary>
        public bool start()
        {
            if (this._handle != IntPtr.Zero)
                if (MediaTool.playerStart(this._handle) == 0)
                    return true;
            return false;

        }
        /// <summary>
        /// Releases the native player through the ref handle, then refreshes every render entry and
        /// the cache surface. Without a handle it does nothing.
        /// </summary>
        public void close()
        {
            if (this._handle != IntPtr.Zero)
            {
                MediaTool.playerClose(ref _handle);
                for (int i = 0; i < playerRenders.Length; i++)
                {
                    playerRenders[i]?.Refresh();
                }
                CacheFrame?.Refresh();
            }
        }
        public bool SetAudioVolume(double volume)
        {
            if (this._handle != IntPtr.Zero)
            {
                if (MediaTool.playerSetAudioVolume(this._handle, volume) == 0)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// After the end has been reached, toEnd is cleared and PositionP is reset to 0 first, so
        /// the forward-only rule in the frame callback can advance again. Paused changes only when
        /// the native call returns 0.
        /// </summary>
        public bool SetPaused(bool paused)
        {
            if (this._handle == IntPtr.Zero)
                return false;
            if (this.toEnd)
            {
                this.toEnd = false;
                this.PositionP = 0;
            }
            if (MediaTool.playerSetPaused(this._handle, paused ? 1 : 0) == 0)
            {
                this.Paused = paused;
                return true;
            }
            return false;
        }
        /// <summary>
        /// timeP is a fraction of the duration. Example: 0.5 with Duration_internal 120 seeks to 60
        /// s. The result is Seek's return value.
        /// </summary>
        public double SeekP(double timeP, bool backward = false)
        {
            this.SampleTime = TimeSpan.FromSeconds(timeP * this.Duration_internal);
            this.PositionP = timeP;
            return Seek(timeP * this.Duration_internal, backward);
        }
        /// <summary>
        /// Writes _positionP directly, so the 1.0 clamp in the PositionP setter does not apply.
        /// Example: time 60 with duration 120 gives 0.5. Returns time whenever a handle exists,
        /// even if the native seek fails, and 0 without a handle. With isPlaying set after the end,
        /// native playback resumes but Paused is not changed.
        /// </summary>
        public double Seek(double time, bool backward = false, bool isPlaying = false, bool forced=false)
        {
            SampleTime = TimeSpan.FromSeconds(time);
           _positionP = (time / Duration_internal);
            if (this._handle != IntPtr.Zero)
            {
                if (MediaTool.playerSeek(this._handle, time, backward ? 1 : 0, forced) == 0)
                {
                    if (isPlaying && this.toEnd)
                    {
                        this.toEnd = false;
                        MediaTool.playerSetPaused(this._handle, 0);
                    }
                }
                return time;
            }
            return 0;
        }
        public bool setRate(float rate)
        {
            if (this._handle != IntPtr.Zero)
            {
                if (MediaTool.playerSetRate(this._handle, rate) == 0)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Passes the rectangle to the native player. Returns true only when a handle exists and
        /// the call returns 0.
        /// </summary>
        public bool updateDelogoRect(int x, int y, int w, int h)
        {
            if (this._handle != IntPtr.Zero)
            {
                if (MediaTool.playerUpdateDelogoRect(this._handle, x, y, w, h) == 0)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// 文件总时常（秒）
        /// </summary>
        public TimeSpan Duration
        {
            get => _duration;
            set
            {
                if (_duration != value)
                {
                    _duration = value;
                    OnPropertyChanged();
                }
            }
        }
        /// <summary>
        /// 已处理时常（秒）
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
        /// Length in seconds. Every set also updates Duration, which raises PropertyChanged only
        /// when the value changes.
        /// </summary>
        public double Duration_internal
        {
            get => _duration_internal;
            set
            {
                _duration_internal = value;
                Duration = TimeSpan.FromSeconds(value);
            }
        }

        public int MediaWidth { get; set; }
        public int MediaHeight { get; set; }

        public double AudioVolume { get; private set; }
        public bool Paused { get; private set; }
        public float Framerate { get; private set; }

        public bool HDR { get;  set; }

        public bool Init {get { return this._handle != IntPtr.Zero; }}
        /// <summary>
        /// The setter clamps only the upper bound to 1.0, so negative values pass through. It
        /// raises no PropertyChanged.
        /// </summary>
        public double PositionP
        {
            get
            {
                return _positionP;
            }

            set 
            {
                if (_positionP != value)
                {
                    _positionP = Math.Min(1.0, value);
                }            
            }
        }
        /// <summary>
        /// Called through InvokeByMainThread from the frame callback. It disposes any previous
        /// cache surface, creates a new one, and falls back to ARGB32 when the device rejects the
        /// requested format. The stored playerFrameFormat records the format actually used, which
        /// decides whether later frames are converted.
        /// </summary>
        void PlayerInit(int width, int height,int stride, FrameFormat frameFormat)
        {
            if (this.CacheFrame != null)
            {
                this.CacheFrame.Dispose();
            }
            CacheFrame = new D3DImageSource();
            if(!CacheFrame.CheckFormat(frameFormat))
            {
                Trace.TraceWarning($"User Graphic Device Not Support Format:{frameFormat}");

                frameFormat = FrameFormat.ARGB32;
                Trace.TraceWarning($"Change To :{frameFormat}");
            }
            this.CacheFrame.SetupSurface(width, height,stride, frameFormat);
            this.playerVideoWidth = width;
            this.playerVideoHeigth = height;
            this.playerFrameFormat = frameFormat;
      
        }
        /// <summary>
        /// 是否带B帧
        /// </summary>
        public bool HasBFrame { get; private set; }
        /// <summary>
        /// 关键帧大小
        /// </summary>
        public int Gop { get; private set; }


        /// <summary>
        /// Runs the full cleanup path. The isDisposed flag makes repeated calls no-ops.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }
        /// <summary>
        /// The managed branch cancels any pending debounce, stops and unhooks the timer, closes the
        /// native handle and disposes the cache surface. The plane copies are freed under the same
        /// lock the frame callback uses, and their pointers and size are zeroed so a later size
        /// check reallocates them.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!isDisposed)
            {
                // 设置已处置标志
                isDisposed = true;
                if (disposing)
                {
                    if (_seekDebounceCts != null)
                    {
                        _seekDebounceCts.Cancel();
                        _seekDebounceCts.Dispose();
                        _seekDebounceCts = null;
                    }
                    if (_timer!=null)
                    {
                        _timer.Stop();
                        _timer.Elapsed -= _timer_Tick;
                        _timer.Dispose();
                    }        
                    if (this._handle != IntPtr.Zero)
                    {
                        MediaTool.playerClose(ref this._handle);
                        Trace.TraceInformation("Player Disposed Susccess!");
                    }
                    CacheFrame?.Dispose();
                    CacheFrame = null;
                }
                lock (this)
                {
                    if (this.CacheYUVFrame.yPlane != IntPtr.Zero)
                        Marshal.FreeHGlobal(this.CacheYUVFrame.yPlane);
                    if (this.CacheYUVFrame.uPlane != IntPtr.Zero)
                        Marshal.FreeHGlobal(this.CacheYUVFrame.uPlane);
                    if (this.CacheYUVFrame.vPlane != IntPtr.Zero)
                        Marshal.FreeHGlobal(this.CacheYUVFrame.vPlane);
                    this.CacheYUVFrame.yPlane = IntPtr.Zero;
                    this.CacheYUVFrame.uPlane = IntPtr.Zero;
                    this.CacheYUVFrame.vPlane = IntPtr.Zero;
                    this.CacheYUVFrame.height = 0;
                    this.CacheYUVFrame.width = 0;
                }
            }
        }

        /// <summary>
        /// Pulls the current frame from the native player on another thread and renders it into
        /// CacheFrame. It is used to refresh the picture while paused. YUV or RGB retrieval follows
        /// playerFrameFormat, and the frame buffers are released in finally even if rendering
        /// throws.
        /// </summary>
        public void FetchLatestFrame()
        {
            // 确保播放器和渲染器已初始化
            if (_handle == IntPtr.Zero || CacheFrame == null)
            {
                return;
            }

            FunctionInvoke.InvokeByThread(()=> {
                VideoFreamArgs frame = default;
                if (playerFrameFormat == FrameFormat.NV12)
                {
                    MediaTool.playerGetYUVFrame(_handle, ref frame);
                }
                else
                {
                    MediaTool.playerGetRGBFrame(_handle, ref frame);
                }
 
                // Frames with a non-positive size, or with neither a Y plane nor an RGB buffer,
                // are dropped before rendering.
                if (frame.Width <= 0 || frame.Height <= 0 ||
                   (frame.Yplane == System.IntPtr.Zero && frame.Buffer == System.IntPtr.Zero))
                {
                    return;
                }

                try
                {
                    if (frame.ColorFormat == ColorFormat.YV12 || playerFrameFormat == FrameFormat.NV12)
                    {
                        // 安全渲染YUV数据
                        CacheFrame.Render(frame.Yplane, frame.Ypitch, frame.Uplane, frame.Upitch, frame.Vplane, frame.Vpitch);
                    }
                    else
                    {
                        // 渲染RGB数据
                        CacheFrame.Render(frame.Buffer);
                    }
                }
                finally
                {
                    // 释放从播放器获取的帧缓冲区
                    if (frame.Yplane != System.IntPtr.Zero)
                        MediaTool.ReleaseFrameBuffer(frame.Yplane);

                    if (frame.Buffer != System.IntPtr.Zero)
                        MediaTool.ReleaseFrameBuffer(frame.Buffer);
                }
            });
           
        }

        /// <summary>
        /// Returns the current cache image at once. While paused, each call cancels the pending
        /// delay and starts a new 300 ms one, so only the last call in a burst fetches a frame.
        /// Example: five calls 100 ms apart lead to one fetch, 300 ms after the last call.
        /// </summary>
        public ImageSource GetFrame()
        {
            if(Paused)
            {
                if (_seekDebounceCts != null)
                    {
                        _seekDebounceCts.Cancel();
                        _seekDebounceCts.Dispose();
                    }
                    _seekDebounceCts = new CancellationTokenSource();
                    var token = _seekDebounceCts.Token;
                    Task.Delay(300, token).ContinueWith(t =>
                    {
                        if (!t.IsCanceled)
                        {
                            FetchLatestFrame();
                        }
                    }, TaskScheduler.Default);

            }
            return CacheFrame?.ImageSource;
        }

        /// <summary>
        /// Copies the cached frame into the caller's struct under the frame lock. When the caller's
        /// size or pitches differ, as with a default struct, new unmanaged planes are allocated
        /// into it and belong to the caller's struct from then on. For d3d11 frames only the
        /// texture fields are copied. Sizes are pitchY times height for Y and half of pitch times
        /// height for U and V.
        /// </summary>
        public void GetBuffer(ref Core.GFFmpegLib.YUV420PFrame buffer)
        {
            lock (this)
            {
                var yBytes = this.CacheYUVFrame.pitchY * this.CacheYUVFrame.height;
                var uBytes = (uint)(this.CacheYUVFrame.pitchU * this.CacheYUVFrame.height * 0.5);
                var vBytes = (uint)(this.CacheYUVFrame.pitchV * this.CacheYUVFrame.height * 0.5);
                if (buffer.width != this.CacheYUVFrame.width ||
                    buffer.height != this.CacheYUVFrame.height ||
                    buffer.pitchY != this.CacheYUVFrame.pitchY ||
                    buffer.pitchU != this.CacheYUVFrame.pitchU ||
                    buffer.pitchV != this.CacheYUVFrame.pitchV)
                {
                    buffer.yPlane = Marshal.AllocHGlobal((int)yBytes);
                    buffer.uPlane = Marshal.AllocHGlobal((int)uBytes);
                    buffer.vPlane = Marshal.AllocHGlobal((int)vBytes);
                    buffer.pitchY = this.CacheYUVFrame.pitchY;
                    buffer.pitchU = this.CacheYUVFrame.pitchU;
                    buffer.pitchV = this.CacheYUVFrame.pitchV;

                    buffer.height = this.CacheYUVFrame.height;
                    buffer.width = this.CacheYUVFrame.width;
                }
                buffer.colorSpace = this.CacheYUVFrame.colorSpace;
                buffer.d3d11_texture = this.CacheYUVFrame.d3d11_texture;
                buffer.texture_index = this.CacheYUVFrame.texture_index;
                if (buffer.colorSpace != ColorSpace.d3d11)
                {
                    NativeSharedMethods.CopyMemory(buffer.yPlane, this.CacheYUVFrame.yPlane, yBytes);
                    NativeSharedMethods.CopyMemory(buffer.uPlane, this.CacheYUVFrame.uPlane, uBytes);
                    NativeSharedMethods.CopyMemory(buffer.vPlane, this.CacheYUVFrame.vPlane, vBytes);
                }
            }

        }

        /// <summary>
        /// The same 300 ms debounced refresh as GetFrame while paused, but without returning an
        /// image.
        /// </summary>
        public void RefreshThumb()
        {
            if (Paused)
            {
                if (_seekDebounceCts != null)
                {
                    _seekDebounceCts.Cancel();
                    _seekDebounceCts.Dispose();
                }
                _seekDebounceCts = new CancellationTokenSource();
                var token = _seekDebounceCts.Token;
                Task.Delay(300, token).ContinueWith(t =>
                {
                    if (!t.IsCanceled)
                    {
                        FetchLatestFrame();
                    }
                }, TaskScheduler.Default);
            }

        }

        /// <summary>
        /// Returns null when no cache surface exists yet, otherwise the surface's pixels as a BGRA
        /// planar image.
        /// </summary>
        public PlanarImage GetPlanarImage()
        {
            return CacheFrame?.GetPlanarImage(PixelAlignmentType.BGRA);
        }
    }
}
