/*
 * Feeds video frames and PCM audio into a native media muxer, and passes the muxer's native
 * callbacks for output files and playlist duration on to caller-supplied actions. InitFFMpeg
 * builds the native parameters and creates the muxer, Start launches a background encoding thread,
 * PushVideo, PushVideoYuv and PushAudio feed data, Close stops the thread and then the muxer, and
 * Release frees the kept-alive disk-space callback. Asynchronous video frames are copied into
 * unmanaged buffers and pass through a queue of at most five frames to EncodingLoop.
 * _videoQueueLock guards the queue and the thread flag, and _closeLock guards the muxer handle,
 * the start and close flags, both timelines and every native append.
 */
using Core.Contracts.JsonContracts;
using Core.GFFmpegLib;
using NamePipe.Core.IPC;
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using Utilities.Disk;

namespace Service.RTUploader
{
    public class RTMPEncodingByFFMPEGService : IRTMPEncodingByFFMPEGService
    {
        /// <summary>
        /// Guards _videoQueue and the handoff of _isEncodingRunning; it is pulsed after every
        /// enqueue, dequeue, clear and flag change so EncodingLoop wakes up and re-checks.
        /// </summary>
        readonly object _videoQueueLock = new object();
        Queue<VideoFrame> _videoQueue = new Queue<VideoFrame>();
        /// <summary>
        /// True while EncodingLoop should keep running. Start sets it, and stopping or the first
        /// recorded error clears it. While it is false, EncodingLoop drains the queue and exits,
        /// and EnqueueFrame refuses new frames.
        /// </summary>
        private volatile bool _isEncodingRunning;
        private int _tsIndex = 0;//桶的序号

        // Video Timestamp 第几个视频帧
        ulong _v_timestamp = 0;

        // Audio Timestamp 第几个音频帧
        ulong _a_timestamp = 0;

        private string fileName;
        private string DirPath;
        /// <summary>
        /// Set by Close before the muxer is stopped. Every append checks it, and output-file
        /// callbacks report it as isTail.
        /// </summary>
        private bool _isClose = false;
        /// <summary>
        /// Native muxer handle from mediamuxer_init; IntPtr.Zero means creation failed or has not
        /// run, and video and audio pushes then fail.
        /// </summary>
        private IntPtr mediamuxer;

        /// <summary>
        /// Receives one TSIOContext for each output file that the native outfile callback reports.
        /// </summary>
        Action<TSIOContext> _ffmpegfileOutputEvent;

        Action<DiskNoticeContext> _diskNoticeEvent;
        Action<long> _updateM3u8TsEvent;

        /// <summary>
        /// Kept as a field so the delegates inside it stay referenced for as long as this instance
        /// lives, while native code holds a marshalled copy.
        /// </summary>
        mediaio_callbacks_s callbacks;
        SpaceLowCallback _noticeCallback;
        /// <summary>
        /// Keeps _noticeCallback from being collected while native code can call it; Release frees
        /// it.
        /// </summary>
        GCHandle _noticeCallbackHandle;
        IntPtr _callbacksPtr;
        IntPtr _diskCallbacksPtr;

        // 添加成员变量
        private volatile bool _start = false;
        /// <summary>
        /// Lock order: EnqueueFrame takes _closeLock while holding _videoQueueLock, and no path
        /// here takes them in the reverse order; keep it that way so the two locks cannot deadlock
        /// each other.
        /// </summary>
        private object _closeLock = new object();
        private MediaMuxerParams _param;

        // 视频编码线程
        private Thread _videoEncodeThread;

        // 最大缓冲帧数
        private const int MAX_BUFFER_FRAMES = 5;
        /// <summary>
        /// First negative code returned by a video append; 0 means no error. A later error never
        /// overwrites it, and InitFFMpeg and Start reset it to 0.
        /// </summary>
        private volatile int _lastVideoEncodeError;


        /// <summary>
        /// Free-space threshold in bytes handed to the native muxer: 200 × 1024 × 1024 =
        /// 209,715,200. CreateParams multiplies it by five when the output is on the system drive.
        /// </summary>
        ulong _noticeSize = 200 * 1024 * 1024;

        // Unmanaged memory copy helper
        unsafe private IntPtr CopyMemory(IntPtr source, int length)
        {
            // For a null source or a non-positive length, returns IntPtr.Zero without allocating.
            // Otherwise the caller owns the AllocHGlobal block, which VideoFrame.Dispose frees.
            if (source == IntPtr.Zero || length <= 0) return IntPtr.Zero;
            IntPtr dest = Marshal.AllocHGlobal(length);
            Buffer.MemoryCopy(source.ToPointer(), dest.ToPointer(), length, length);
            return dest;
        }

        /// <summary>
        /// Returns the recorded encoder error, or -1 when a frame was refused without one, for
        /// example after Stop.
        /// </summary>
        private int GetVideoEncodeFailureCode()
        {
            lock (_closeLock)
            {
                return _lastVideoEncodeError != 0 ? _lastVideoEncodeError : -1;
            }
        }

        /// <summary>
        /// Disposes every queued frame so its unmanaged buffers are freed, then pulses so any
        /// waiter re-checks the now empty queue.
        /// </summary>
        private void ClearPendingVideoFrames()
        {
            lock (_videoQueueLock)
            {
                while (_videoQueue.Count > 0)
                {
                    _videoQueue.Dequeue().Dispose();
                }
                Monitor.PulseAll(_videoQueueLock);
            }
        }

        /// <summary>
        /// Ignores non-negative codes. For a negative code it keeps only the first error, then
        /// clears _isEncodingRunning, so EncodingLoop stops and EnqueueFrame refuses further frames
        /// with that code. The two locks are taken one after the other, never nested.
        /// </summary>
        private void RecordVideoEncodeError(int errorCode)
        {
            if (errorCode >= 0)
            {
                return;
            }

            lock (_closeLock)
            {
                if (_lastVideoEncodeError == 0)
                {
                    _lastVideoEncodeError = errorCode;
                }
            }

            lock (_videoQueueLock)
            {
                _isEncodingRunning = false;
                Monitor.PulseAll(_videoQueueLock);
            }
        }

        /// <summary>
        /// Returns the current video timeline position and then advances it by the caller's pts,
        /// which is treated as an increment: three calls with 40 get targetPts 0, 40 and 80. A
        /// recorded error takes precedence. Otherwise it fails with -1 when not started, without a
        /// muxer, or after Close. The slot is reserved before queuing, so a frame later dropped
        /// from a full queue still advances the timeline.
        /// </summary>
        private bool TryReserveVideoTimestamp(ulong pts, out ulong targetPts, out int errorCode)
        {
            lock (_closeLock)
            {
                if (_lastVideoEncodeError != 0)
                {
                    targetPts = 0;
                    errorCode = _lastVideoEncodeError;
                    return false;
                }

                if (!_start || mediamuxer == IntPtr.Zero || _isClose)
                {
                    targetPts = 0;
                    errorCode = -1;
                    return false;
                }

                targetPts = _v_timestamp;
                _v_timestamp += pts;
                errorCode = 0;
                return true;
            }
        }

        // 视频编码线程函数
        private void EncodingLoop()
        {
            // Returns only when the queue is empty and _isEncodingRunning is false, so a normal
            // stop still encodes every frame left in the queue. An append error instead breaks out
            // after discarding the rest.
            while (true)
            {
                VideoFrame frame = null;

                // 从队列中获取帧
                lock (_videoQueueLock)
                {
                    while (_videoQueue.Count == 0 && _isEncodingRunning)
                    {
                        // The 100 ms timeout makes the loop re-check the flag even if it misses a
                        // pulse.
                        Monitor.Wait(_videoQueueLock, 100);
                    }

                    if (_videoQueue.Count == 0 && !_isEncodingRunning)
                        return;

                    frame = _videoQueue.Dequeue();
                    Monitor.PulseAll(_videoQueueLock);
                }

                // 编码帧
                int result = 0;
                // The append runs under _closeLock so Close cannot stop the muxer in the middle of
                // it. A muxer that is already closed yields -1, which ends the loop.
                lock (_closeLock)
                {
                    if (mediamuxer == IntPtr.Zero || _isClose)
                    {
                        result = -1;
                    }
                    else if (frame.IsYUV)
                    {
                        result = FFMPEGTSApi.appendYUV420PExt(
                            mediamuxer,
                            frame.YPlan,
                            frame.UPlan,
                            frame.VPlan,
                            frame.YPitch,
                            frame.UPitch,
                            frame.VPitch,
                            frame.Height,
                            frame.Timestamp);
                    }
                    else
                    {
                        result = FFMPEGTSApi.appendRGB(
                            mediamuxer,
                            frame.Data,
                            frame.Stride,
                            frame.Width,
                            frame.Height,
                            frame.Timestamp);
                    }
                }

                // 释放帧
                frame.Dispose();

                // The first failure stops this thread for good: the error is recorded and queued
                // frames are freed, and only a new Start launches the loop again.
                if (result < 0)
                {
                    RecordVideoEncodeError(result);
                    ClearPendingVideoFrames();
                    break;
                }
            }
        }
        /// <summary>
        /// Last result copied from the native audio reencoding calls; it becomes a default struct
        /// when the native call returns IntPtr.Zero.
        /// </summary>
        public audio_reencoding_t audio_Reencoding { get; protected set; }




        /// <summary>
        /// Resets the per-session state (output index, flags, recorded error and queued frames)
        /// before building parameters, so the same instance can open a new output. Returns the
        /// muxer handle, or IntPtr.Zero when every attempt fails.
        /// </summary>
        public IntPtr InitFFMpeg(string dirPath, string fileName, int width, int height, int frameRate, VideoQuality quality, int sampleRate, int channelCount, int insertFrame, bool enableM3u8, int segmentTime, EncoderInfo info, Action<TSIOContext> produceAction, Action<long> updateTsAction)
        {
            // The same lock object is kept across sessions, so callers of the previous session are
            // serialized with this one.
            _ffmpegfileOutputEvent = produceAction;
            _updateM3u8TsEvent = updateTsAction;
            if (!Directory.Exists(dirPath)) Directory.CreateDirectory(dirPath);
            this.fileName = fileName;
            this.DirPath = dirPath;
            _isClose = false;
            _tsIndex = 0;
            _start = false;
            _isEncodingRunning = false;
            _lastVideoEncodeError = 0;
            ClearPendingVideoFrames();
            //创建参数
            int attempt_count = 0;
            string file = Path.Combine(dirPath, fileName);
            _param = CreateParams(file, width, height, frameRate, quality, sampleRate, channelCount, 1, 0, enableM3u8, segmentTime, info, insertFrame);

            // Tries mediamuxer_init up to six times: the post-increment compares 0 through 5
            // against 5, so the loop ends after the sixth failure, or earlier if Close sets
            // _isClose in the meantime.
            do
            {
                mediamuxer = FFMPEGTSApi.mediamuxer_init(ref _param);
                if (mediamuxer != IntPtr.Zero) break;
            } while (attempt_count++ < 5 && !_isClose);

            return mediamuxer;
        }




        /// <summary>
        /// Builds the native parameter block. The URL string and the callbacks copy stored in the
        /// result are AllocHGlobal blocks that FreeParams releases, and the notice callback stays
        /// alive through its handle until Release.
        /// </summary>
        public MediaMuxerParams CreateParams(
            string url,
            int width, int height,
            int fps,
            VideoQuality quality,
            int sampleRate, int channelCount,
            int hardwareAccel,
            int logging,
            bool enableM3u8,
            int segmentTime,
            EncoderInfo info,
            int frameInsertion)
        {
            // 分配非托管内存给url参数 注意结尾的零
            byte[] urlBytes = Encoding.UTF8.GetBytes(url + (char)0);
            IntPtr unmanagedString = Marshal.AllocHGlobal(urlBytes.Length);
            Marshal.Copy(urlBytes, 0, unmanagedString, urlBytes.Length);

            // 分配限制
            callbacks = new mediaio_callbacks_s();

            _callbacksPtr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(mediaio_callbacks_s)));
            // cls carries only this instance's hash code; none of the handlers in this class read
            // it.
            callbacks.cls = new IntPtr(this.GetHashCode());
            callbacks.outfile = OnFFmpegOutputFileCreate;
            callbacks.complete = OnFFmpegComplete;
            callbacks.update_ts = OnFFmpegUpdateTS;

            Marshal.StructureToPtr(callbacks, _callbacksPtr, true);

            IntPtr callsHandlePtr = Marshal.AllocHGlobal(Marshal.SizeOf(callbacks));
            Marshal.StructureToPtr(callbacks, callsHandlePtr, false);


            _noticeSize = 200 * 1024 * 1024;
            // Without a disk-notice listener no space-low callback is created, so notice_callback
            // stays null.
            if (_diskNoticeEvent != null)
            {
                // On the system drive the threshold becomes 209,715,200 × 5 = 1,048,576,000 bytes.
                if (DiskTool.IsSystemDriveAdvanced(url)) _noticeSize = _noticeSize * 5;
                _noticeCallback = new SpaceLowCallback(OnSpaceLowCallBack);
                _noticeCallbackHandle = GCHandle.Alloc(_noticeCallback);
            }
            else
            {
                _noticeCallback = null;
            }

            // 获取优化后的参数
            long bitrate;
            int qmin, qmax;
            // Bitrate and quantizer bounds come from VideoQualityManager: for example, 1920×1080
            // at 30 fps with Medium gives 10,000,000 with qmin 14 and qmax 19.
            VideoQualityManager.CalculateQuality(width, height, fps, quality, out bitrate, out qmin, out qmax);
            string qualityStr = quality switch
            {
                VideoQuality.Low => "Medium",
                VideoQuality.Medium => "High",
                _ => "Low"
            };
            Trace.TraceInformation($"Software Export quality: {qualityStr}, bitrate: {bitrate}, qmin: {qmin}, qmax: {qmax}");
            return new MediaMuxerParams
            {
                url = unmanagedString,
                width = width,
                height = height,
                frames_per_second = fps,
                bitrate = bitrate,
                qmin = qmin,
                qmax = qmax,
                sample_rate = sampleRate,
                channel_count = channelCount,
                enable_hardware = hardwareAccel,
                enable_log = logging,
                insert_frame = frameInsertion,
                enable_m3u8 = enableM3u8 ? 1 : 0,
                segment_time = segmentTime,
                available = info.available,
                vendor = info.vendor,
                callbacks = callsHandlePtr,
                notice_size = _noticeSize,
                notice_callback = _noticeCallback
            };

        }

        /// <summary>
        /// Forwards the playlist duration total reported by the native side to the update action.
        /// </summary>
        private void OnFFmpegUpdateTS(IntPtr cls, long totalDuraion)
        {
            _updateM3u8TsEvent?.Invoke(totalDuraion);
        }

        /// <summary>
        /// Wraps the native low-space report for the disk-notice listener; the drive argument is
        /// not passed on.
        /// </summary>
        private void OnSpaceLowCallBack(string drive, ulong freeSpace, int level)
        {
            _diskNoticeEvent?.Invoke(new DiskNoticeContext { freeSpace = freeSpace, Level = level });
        }

        /// <summary>
        /// Frees the two AllocHGlobal blocks that CreateParams stored in the parameters and zeroes
        /// the fields, so a repeated call skips them.
        /// </summary>
        public static void FreeParams(ref MediaMuxerParams param)
        {
            if (param.url != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(param.url);
                param.url = IntPtr.Zero;
            }
            if (param.callbacks != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(param.callbacks);
                param.callbacks = IntPtr.Zero;
            }
        }

        public void ReadSystemAudioFile(string audioFilePath, double headoffset, double tailoffset)
        {

        }

        public void ReadAudioFile(string audioFilePath, double headoffset, double tailoffset, int idx)
        {
            Console.WriteLine("Read Audio 1");
            // Both offsets are truncated to integers before the native call, so 2.9 becomes 2. The
            // path goes in as UTF-8 bytes with a trailing zero to end the native string.
            IntPtr audioResult = FFMPEGTSApi.reencoding_audio_read(mediamuxer, Encoding.UTF8.GetBytes(audioFilePath + "\0"), (int)headoffset, (int)tailoffset,idx);
            if (audioResult != IntPtr.Zero)
            {
                audio_Reencoding = (audio_reencoding_t)Marshal.PtrToStructure(audioResult, typeof(audio_reencoding_t));
            }
            else
            {
                audio_Reencoding = new audio_reencoding_t();
            }
        }

        /// <summary>
        /// bgmTrack is passed by reference, and the native result, when there is one, is copied
        /// into audio_Reencoding.
        /// </summary>
        public void SetBGM(string bgmFilePath, BgmTrackConfig bgmTrack)
        {
            IntPtr bgmResult = FFMPEGTSApi.reencoding_set_bgm_audio(mediamuxer, Encoding.UTF8.GetBytes(bgmFilePath + "\0"), ref bgmTrack);
            if (bgmResult != IntPtr.Zero)
            {
                audio_Reencoding = (audio_reencoding_t)Marshal.PtrToStructure(bgmResult, typeof(audio_reencoding_t));
            }
            else
            {
                audio_Reencoding = new audio_reencoding_t();
            }
        }

        /// <summary>
        /// audio_Reencoding is reset first, so a mix that returns IntPtr.Zero leaves a default
        /// result rather than the previous one.
        /// </summary>
        public void MixAllAudioFile()
        {
            audio_Reencoding = new audio_reencoding_t();
            // 同步混音，直接返回 reencoding_result
            IntPtr result = FFMPEGTSApi.mix_microphone_system1(mediamuxer);
            if (result != IntPtr.Zero)
            {
                audio_Reencoding = (audio_reencoding_t)Marshal.PtrToStructure(result, typeof(audio_reencoding_t));
            }
        }

        /// <summary>
        /// The duration is truncated to an integer before the native call, so 12.7 becomes 12.
        /// </summary>
        public void CreateMuteFile(double duration)
        {
            audio_Reencoding = new audio_reencoding_t();
            IntPtr result = FFMPEGTSApi.reencoding_audio_create(mediamuxer, (int)duration);
            if (result != IntPtr.Zero)
            {
                audio_Reencoding = (audio_reencoding_t)Marshal.PtrToStructure(result, typeof(audio_reencoding_t));
            }
        }

        /// <summary>
        /// Blocks until the native call returns. value is invoked for each progress report the
        /// native side makes, and completed then receives the count it returned.
        /// </summary>
        public void AddAudioClips(List<clip_s> clipList, Action<float> value, Action<long> completed)
        {
            // 同步混音，直接返回处理数量
            long processedCount = FFMPEGTSApi.reencoding_audio_proc(mediamuxer, clipList.ToArray(), clipList.Count, (float propa) =>
            {
                value.Invoke(propa);
            });

            // 完成回调
            completed.Invoke(processedCount);
        }

        /// <summary>
        /// Returns the native readiness code for clip idx unchanged.
        /// </summary>
        public int ClipReady(int idx)
        {
            return FFMPEGTSApi.reencoding_audio_ready(mediamuxer, idx);
        }


        void OnFFmpegComplete(IntPtr cls)
        {
        }

        /// <summary>
        /// Decodes the len-byte UTF-8 path and reports it with the next output index, which
        /// InitFFMpeg resets to 0. The duration is divided by one million, so 6,000,000 becomes
        /// 6.0. isTail is 1 once Close has set _isClose, so files reported after that point are
        /// marked as the tail.
        /// </summary>
        unsafe void OnFFmpegOutputFileCreate(IntPtr cls, IntPtr filePah, int len, long duraion)
        {
            string path = Encoding.UTF8.GetString((byte*)filePah, len);
            _ffmpegfileOutputEvent?.Invoke(new TSIOContext
            {
                duration = duraion / 1000000.0,
                filePath = path,
                index = _tsIndex++,
                isTail = _isClose ? 1 : 0,
            });
        }

        /// <summary>
        /// Each PCM block is stamped with the running audio position, which then advances by
        /// timestamp: blocks pushed with 1024 each are stamped 0, 1024 and 2048. Returns -1 before
        /// Start, without a muxer or after Close, and otherwise the native result. Audio errors are
        /// not recorded and do not stop video.
        /// </summary>
        public int PushAudio(byte[] frame, ulong timestamp)
        {
            lock (_closeLock)
            {
                if (!_start)
                {
                    return -1;
                }

                if (mediamuxer == IntPtr.Zero)
                {
                    return -1;
                }

                if (_isClose)
                {
                    return -1;
                }

                int result = FFMPEGTSApi.appendPCMB(mediamuxer, frame, frame.Length, (long)_a_timestamp);
                _a_timestamp += timestamp;
                return result;
            }
        }

        // 修改PushVideo方法
        public int PushVideo(IntPtr data, int stride, ulong pts, int width, int height, bool isAsync = true)
        {
            // The timestamp is reserved before any copying, so a push refused here leaves the
            // timeline untouched.
            if (!TryReserveVideoTimestamp(pts, out ulong targetPts, out int reserveError))
                return reserveError;

            if (isAsync)
            {
                // 异步处理：复制数据并加入队列
                IntPtr copiedData = CopyMemory(data, stride * height);

                // The frame holds its own copy of stride × height bytes (stride 7680 with height
                // 1080 copies 8,294,400), so the caller may reuse its buffer as soon as this
                // returns.
                var frame = new VideoFrame
                {
                    IsYUV = false,
                    Timestamp = targetPts,
                    Width = width,
                    Height = height,
                    Stride = stride,
                    Data = copiedData
                };

                // Returns 0 once the frame is queued, or the failure code when the encoding thread
                // is not running.
                return EnqueueFrame(frame);
            }
            else
            {
                // 同步处理：直接应用
                int result = 0;
                // The synchronous path appends the caller's buffer directly, so the buffer must
                // stay valid until this returns. An error here also stops the asynchronous
                // encoding thread.
                lock (_closeLock)
                {
                    if (mediamuxer == IntPtr.Zero || _isClose)
                    {
                        result = -1;
                    }
                    else
                    {
                        result = FFMPEGTSApi.appendRGB(
                            mediamuxer,
                            data,
                            stride,
                            width,
                            height,
                            targetPts);
                    }
                }
                if (result < 0)
                {
                    RecordVideoEncodeError(result);
                }
                return result;
            }
        }

        // 修改PushVideoYuv方法
        public int PushVideoYuv(IntPtr yplan, IntPtr uplan, IntPtr vplan, int ypitch, int upitch, int vpitch, int height, ulong timestamp, bool isAsync = true)
        {
            if (!TryReserveVideoTimestamp(timestamp, out ulong targetPts, out int reserveError))
                return reserveError;

            if (isAsync)
            {
                // 异步处理：复制数据并加入队列
                IntPtr copiedY = CopyMemory(yplan, ypitch * height);
                // The U and V planes are copied at half height, as in 4:2:0: height 1080 with
                // pitch 960 copies 518,400 bytes per plane.
                IntPtr copiedU = CopyMemory(uplan, upitch * height / 2);
                IntPtr copiedV = CopyMemory(vplan, vpitch * height / 2);

                var frame = new VideoFrame
                {
                    IsYUV = true,
                    Timestamp = targetPts,
                    Height = height,
                    YPitch = ypitch,
                    UPitch = upitch,
                    VPitch = vpitch,
                    YPlan = copiedY,
                    UPlan = copiedU,
                    VPlan = copiedV
                };

                return EnqueueFrame(frame);
            }
            else
            {
                // 同步处理：直接应用
                int result = 0;
                // Same direct append and error recording as the synchronous RGB path, using the
                // caller's three planes in place.
                lock (_closeLock)
                {
                    if (mediamuxer == IntPtr.Zero || _isClose)
                    {
                        result = -1;
                    }
                    else
                    {
                        result = FFMPEGTSApi.appendYUV420PExt(
                            mediamuxer,
                            yplan, uplan, vplan,
                            ypitch, upitch, vpitch,
                            height,
                            targetPts);
                    }
                }
                if (result < 0)
                {
                    RecordVideoEncodeError(result);
                }
                return result;
            }
        }

        // 队列满时覆盖最旧的帧
        private int EnqueueFrame(VideoFrame frame)
        {
            // When the queue is full, the oldest frame is dropped so the newest one stays: with
            // five queued, a sixth push frees the first and the count stays at five. On success
            // the queue takes ownership of the frame; on refusal the frame is freed here and the
            // recorded error, or -1, is returned.
            lock (_videoQueueLock)
            {
                // 如果队列已满，丢弃最旧的帧
                if (_isEncodingRunning && _videoQueue.Count >= MAX_BUFFER_FRAMES)
                {
                    var oldFrame = _videoQueue.Dequeue();
                    oldFrame.Dispose();
                }

                if (!_isEncodingRunning)
                {
                    frame.Dispose();
                    return GetVideoEncodeFailureCode();
                }

                _videoQueue.Enqueue(frame);
                Monitor.PulseAll(_videoQueueLock);
            }

            return 0;
        }

        /// <summary>
        /// Returns false and changes nothing when InitFFMpeg produced no muxer. Otherwise it resets
        /// the recorded error, marks the session started, and launches EncodingLoop only when it is
        /// not already running.
        /// </summary>
        public bool Start()
        {
            var start = mediamuxer != IntPtr.Zero;
            if (start)
            {
                _lastVideoEncodeError = 0;
                _start = true;

                if (!_isEncodingRunning)
                {
                    _isEncodingRunning = true;
                    _videoEncodeThread = new Thread(EncodingLoop);
                    _videoEncodeThread.IsBackground = true;
                    _videoEncodeThread.Start();
                }
            }
            return start;
        }

        /// <summary>
        /// Clears the flag and waits for EncodingLoop to encode what is still queued and exit, then
        /// frees any frames left behind.
        /// </summary>
        private void StopVideoEncodingThread()
        {
            lock (_videoQueueLock)
            {
                _isEncodingRunning = false;
                Monitor.PulseAll(_videoQueueLock);
            }
            Trace.TraceInformation($"Dirty Frame Count:{_videoQueue.Count}");
            if (_videoEncodeThread != null && _videoEncodeThread.IsAlive)
            {
                _videoEncodeThread.Join();
            }
            _videoEncodeThread = null;
            ClearPendingVideoFrames();
        }

        /// <summary>
        /// _start is cleared first so new pushes fail in TryReserveVideoTimestamp instead of
        /// reaching a queue that is shutting down. The muxer itself stays open.
        /// </summary>
        public void Stop()
        {
            _start = false;
            StopVideoEncodingThread();
        }

        /// <summary>
        /// Stops video encoding, resets both timelines to 0 and calls mediamuxer_stop with 1.
        /// Unlike Close, it leaves _isClose false, so Start can be called again on the same handle.
        /// </summary>
        public void Restart()
        {
            _start = false;
            StopVideoEncodingThread();
            Thread.Sleep(300);
            _v_timestamp = 0;
            _a_timestamp = 0;
            FFMPEGTSApi.mediamuxer_stop(mediamuxer, 1);
        }

        /// <summary>
        /// Only the first call stops the muxer, returning its result divided by 1000 (4500 becomes
        /// 4.5); later calls return 0. The log shows the video total for names ending in mp4 and
        /// the audio total otherwise. It is written before the repeat check, so a later call logs
        /// 0.
        /// </summary>
        public double Close()
        {
            _start = false; // 先关闭start，防止新帧加入
            StopVideoEncodingThread();
            lock (_closeLock)
            {
                if (fileName != null)
                {
                    if (fileName.EndsWith("mp4"))
                        Trace.TraceInformation($"Close <{fileName}> Encoding .Total pts: <{_v_timestamp}>");
                    else
                        Trace.TraceInformation($"Close <{fileName}> Encoding .Total pts: <{_a_timestamp}>");
                }

                if (_isClose)
                {
                    return 0;
                }
                _v_timestamp = 0;
                _a_timestamp = 0;

                // _isClose is set before mediamuxer_stop, so output files reported from then on
                // are marked as the tail.
                _isClose = true;
                if (mediamuxer != IntPtr.Zero)
                {
                    var closespan = FFMPEGTSApi.mediamuxer_stop(mediamuxer, 0);
                    return closespan / 1000.0d;
                }
                return 0;
            }
        }

        /// <summary>
        /// Frees the handle that keeps the low-space callback alive. After that IsAllocated is
        /// false, so a second call does nothing. Call it only once the muxer can no longer invoke
        /// the callback.
        /// </summary>
        public void Release()
        {
            if (_noticeCallbackHandle.IsAllocated)
            {
                _noticeCallbackHandle.Free();
            }
        }

        /// <summary>
        /// Does nothing when no muxer exists.
        /// </summary>
        public void CreateAttachProperties(double enhancerVolumn, int idx)
        {
            if (mediamuxer != IntPtr.Zero)
            {
                FFMPEGTSApi.set_Attach_Properties(mediamuxer, enhancerVolumn, idx);
            }
        }

        public bool SaveModifiedAudioReencoding()
        {
            return false;
        }

        // 视频帧结构体
        internal class VideoFrame : IDisposable
        {
            /// <summary>
            /// A frame owns either Data for RGB or the three plane copies for YUV, depending on
            /// IsYUV. Timestamp holds the reserved timeline position, not the caller's increment.
            /// </summary>
            public bool IsYUV { get; set; }
            public ulong Timestamp { get; set; }
            public int Width { get; set; }
            public int Height { get; set; }
            public int Stride { get; set; }
            public int YPitch { get; set; }
            public int UPitch { get; set; }
            public int VPitch { get; set; }
            public IntPtr Data { get; set; } = IntPtr.Zero;  // 初始化为IntPtr.Zero
            public IntPtr YPlan  { get; set; } = IntPtr.Zero;
            public IntPtr UPlan  { get; set; } = IntPtr.Zero;
            public IntPtr VPlan  { get; set; } = IntPtr.Zero;

            /// <summary>
            /// Frees each non-zero buffer and zeroes it, so a second Dispose frees nothing twice.
            /// </summary>
            public void Dispose()
            {
                if (Data != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(Data);
                    Data = IntPtr.Zero;
                }
                if (YPlan != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(YPlan);
                    YPlan = IntPtr.Zero;
                }
                if (UPlan != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(UPlan);
                    UPlan = IntPtr.Zero;
                }
                if (VPlan != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(VPlan);
                    VPlan = IntPtr.Zero;
                }
            }
        }
    }
}
