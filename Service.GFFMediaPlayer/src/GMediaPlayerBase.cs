/*
 * Abstract base that drives a native player handle without any rendering of its own. createPlayer
 * creates the handle through the overridable CreatePlayerHandle, registers private callbacks and
 * starts playback. Each callback does the shared bookkeeping of duration, SampleTime, PositionP,
 * toEnd and Paused, then calls the protected abstract hook of the same name that a subclass
 * implements. Callbacks run on whatever thread the native side uses; nothing here switches to a UI
 * thread. Seek and SetPaused work together so that resuming after the end restarts from 0.
 */
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Media;
using Core.GFFmpegLib;
using Colors = System.Windows.Media.Colors;
using PixelFormat = System.Drawing.Imaging.PixelFormat;

namespace Service.GFFMediaPlayer;

public abstract class GMediaPlayerBase : INotifyPropertyChanged, IDisposable
{
    /// <summary>
    /// Built in the constructor and kept in fields so the delegates stay reachable while native
    /// code can still call them.
    /// </summary>
    private FreamCallBack freamCallBack;

    private ProgressCallback standbyProgressCallBack;

    private FilmOnLoadCallBack filmOnLoadCallBack;

    private FilmOnEndCallBack filmOnEndCallBack;

    private SubtitleCallBack subtitleCallBack;

    private bool log;
    public bool toEnd = false;
    protected IntPtr player = IntPtr.Zero;
    
    protected bool _isAudio;
    public double _duration_internal = 0;

    private double _positionP = 0;

    private bool isDisposed;

    #region
    
    /// <summary>
    /// Called with false and default info when loading fails, and otherwise with the parsed load
    /// info after the properties are set.
    /// </summary>
    protected abstract void OnFilmOnLoadCallBack(bool success, MediaLoadedInfo info);

    protected abstract void OnSubtitleCallBack(int length, IntPtr subtitle, int subtitleType, int x, int y, int w,
        int h, double start_display_time, double end_display_time);

    /// <summary>
    /// Receives each frame after SampleTime has been updated.
    /// </summary>
    protected abstract void OnFreamCallBack(VideoFreamArgs args);
    
    protected abstract void OnFilmOnEnd();

    public bool Paused { get; private set; }

    public int MediaWidth { get; private set; }

    public int MediaHeight { get; private set; }

    public bool HasBFrame { get; private set; }

    public int Gop { get; private set; }

    public double AudioVolume { get; private set; }

    public float Framerate { get; private set; }

    public double Duration_internal
    {
        get => _duration_internal;

        set
        {
            _duration_internal = value;

            this.Duration = TimeSpan.FromSeconds(value);
        }
    }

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

    #endregion

    public event PropertyChangedEventHandler? PropertyChanged;

    private void OnPropertyChanged([CallerMemberName] string propertyName = "")
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    private TimeSpan _duration = TimeSpan.Zero;

    private TimeSpan _sampleTime = TimeSpan.Zero;

    /// <summary>
    /// These method groups bind to the private overloads whose signatures match the delegate types
    /// (with the IntPtr user pointer), not to the abstract hooks of the same name. Only
    /// OnSubtitleCallBack goes straight to the subclass.
    /// </summary>
    public GMediaPlayerBase(bool log)
    {
        this.log = log;
        freamCallBack = new FreamCallBack(OnFreamCallBack);
        standbyProgressCallBack = new ProgressCallback(OnStandbyProgressCallBack);
        filmOnLoadCallBack = new FilmOnLoadCallBack(OnFilmOnLoadCallBack);
        subtitleCallBack = new SubtitleCallBack(OnSubtitleCallBack);
        filmOnEndCallBack = new FilmOnEndCallBack(OnFilmOnEnd);
    }

    /// <summary>
    /// Returns the handle, or IntPtr.Zero on failure. Frame and progress callbacks get the handle
    /// as user data, and the others get zero. Paused mirrors isAutoPlay.
    /// </summary>
    public IntPtr createPlayer(string film, Codec videoCodec, bool isAutoPlay = false, bool isAutoReplay = false)
    {
        player = CreatePlayerHandle(film, videoCodec, isAutoPlay, isAutoReplay);
        this.Paused = !isAutoPlay;
        if (player != IntPtr.Zero)
        {
            MediaTool.playerSetD3D11Device(player, IntPtr.Zero);
            
            MediaTool.playerRegisterVideoFreamCallBack(player, freamCallBack, player);
            MediaTool.playerRegisterStandbyPrpgressCallBack(player, standbyProgressCallBack, player);
            MediaTool.playerFilmOnLoad(player, filmOnLoadCallBack, IntPtr.Zero);
            MediaTool.playerFilmOnEnd(player, filmOnEndCallBack, IntPtr.Zero);
            MediaTool.playerRegisterSubtitleCallBack(player, subtitleCallBack, IntPtr.Zero);
            MediaTool.playerStart(player);
        }

        return player;
    }

    /// <summary>
    /// Override to create the handle differently; film is passed in as UTF-8 bytes.
    /// </summary>
    protected virtual IntPtr CreatePlayerHandle(string film, Codec videoCodec, bool isAutoPlay = false,
        bool isAutoReplay = false)
    {
        var filmBytes = Encoding.UTF8.GetBytes(film);
        FilmPlaypParameter fpp = new FilmPlaypParameter()
        {
            auto_play = isAutoPlay ? 1 : 0,
            auto_replay = isAutoReplay ? 1 : 0,
        };
        return MediaTool.createPlayer(filmBytes, videoCodec, MediaTool.StructToIntPtr(fpp));
    }
    public virtual bool Start()
    {
        if (player == IntPtr.Zero)
            return false;
        var result = MediaTool.playerStart(player);
        return result == 0;
    }

    /// <summary>
    /// time is clamped to the duration; for example, 130 s on a 120 s film seeks to 120 s. When the
    /// native seek returns 0 and isPlaying is set after the end, playback is unpaused. The clamped
    /// time is returned whenever a handle exists, whatever the native result.
    /// </summary>
    public double Seek(double time, bool backward = false, bool isPlaying = false, bool forced = false)
    {
        time = Math.Min(time, this.Duration_internal);
        this.SampleTime = TimeSpan.FromSeconds(time);
        this.PositionP = time / this.Duration_internal;
        if (player != IntPtr.Zero)
        {
            if (MediaTool.playerSeek(player, time, backward ? 1 : 0, forced) == 0)
            {
                if (isPlaying && toEnd)
                {
                    toEnd = false;
                    MediaTool.playerSetPaused(player, 0);
                }
            }

            return time;
        }

        return 0;
    }

    public bool SetRate(float rate)
    {
        if (player == IntPtr.Zero)
            return false;
        var result = MediaTool.playerSetRate(player, rate);
        return result == 0;
    }

    /// <summary>
    /// After the end, unpausing first seeks to 0 so playback restarts from the beginning. Pausing
    /// at the end only clears toEnd and the position.
    /// </summary>
    public bool SetPaused(bool paused)
    {
        if (player == IntPtr.Zero)
            return false;
        if (this.toEnd)
        {
            this.toEnd = false;
            this.PositionP = 0;
            if (!paused)
                Seek(0);
        }

        var result = MediaTool.playerSetPaused(player, paused ? 1 : 0);
        if (result == 0)
        {
            this.Paused = paused;
            return true;
        }

        return false;
    }

    public virtual void Close()
    {
        if (player == IntPtr.Zero)
            return;
        MediaTool.playerClose(ref this.player);
    }

    /// <summary>
    /// A null info pointer returns before the result is checked, so a failure without info reaches
    /// no hook. On failure, Close and the hook run on the thread pool.
    /// </summary>
    private void OnFilmOnLoadCallBack(int success, IntPtr info, IntPtr user)
    {
        if (info == IntPtr.Zero)
            return;
        if (success != AVError.error_COMMON_SUCCESS)
        {
            Task.Run(() =>
            {
                this.Close();
                OnFilmOnLoadCallBack(false, default);
            });
            return;
        }

        var loadInfo = MediaTool.IntPtrTosStruct<MediaLoadedInfo>(info);
        this.Duration_internal = loadInfo.duration;
        this.AudioVolume = loadInfo.audioVolume;
        this.Framerate = loadInfo.framerate;
        this.MediaWidth = loadInfo.videoWidth;
        this.MediaHeight = loadInfo.videoHeight;
        this.HasBFrame = loadInfo.has_b_frames == 1;
        this.Gop = loadInfo.gop_size;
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
            Trace.TraceInformation($"Has B Frame:{HasBFrame}");
            Trace.TraceInformation($"Key Frame Size:{Gop}");
            Trace.TraceInformation("------------- Video Media Info End ------------");
        }

        OnFilmOnLoadCallBack(true, loadInfo);
    }

    /// <summary>
    /// Unlike frames, progress updates SampleTime even while paused, and it sets PositionP without
    /// a forward-only rule.
    /// </summary>
    private void OnStandbyProgressCallBack(double progress, IntPtr user)
    {
        this.SampleTime = TimeSpan.FromSeconds(Math.Min(progress, this.Duration_internal));
        if (Duration_internal > 0)
        {
            this.PositionP = Math.Min(1, progress / this.Duration_internal);
        }
    }

    /// <summary>
    /// SampleTime follows frames only while playing, clamped to the duration.
    /// </summary>
    private void OnFreamCallBack(IntPtr buffer, IntPtr user)
    {
        VideoFreamArgs loadInfo = MediaTool.IntPtrTosStruct<VideoFreamArgs>(buffer);

        if (!this.Paused)
            this.SampleTime = TimeSpan.FromSeconds(Math.Min(loadInfo.SampleTime, this.Duration_internal));

        OnFreamCallBack(loadInfo);
    }

    /// <summary>
    /// Moves the position to the end and sets Paused without calling native pause, then runs the
    /// subclass hook. An override that skips base loses this bookkeeping.
    /// </summary>
    protected virtual void OnFilmOnEnd(IntPtr user)
    {
        this.SampleTime = this.Duration;
        this.toEnd = true;
        this.PositionP = 1;
        this.Paused = true;
        OnFilmOnEnd();
    }
    
    public void Dispose()
    {
        Dispose(true);
    }

    /// <summary>
    /// Closes the native handle only once; isDisposed makes later calls do nothing.
    /// </summary>
    private void Dispose(bool disposing)
    {
        if (!this.isDisposed)
        {
            isDisposed = true;
            if (disposing)
            {
                if (this.player != IntPtr.Zero)
                {
                    MediaTool.playerClose(ref this.player);
                    Trace.TraceInformation("Player Disposed Susccess!");
                }
            }
        }
    }
    
}
