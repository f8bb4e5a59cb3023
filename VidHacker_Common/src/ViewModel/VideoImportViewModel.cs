/*
 * Imports a video file as a new project. It first checks that ffmpeg and ffprobe sit next to the
 * application, that the file is an MP4 container and that its video is H.264. It then creates a
 * project folder with a recording subfolder, splits the file into an AAC audio track and a
 * stream-copied video track, and probes their sizes and durations. Last, it writes metadata.json
 * plus empty input JSON files, registers the project and shows a loading window. CheckFile runs
 * these steps on a background task with cancellation checkpoints between them, while
 * CancelOperation sets a lock-guarded flag and kills the tracked ffmpeg/ffprobe processes. Results
 * go back on the UI dispatcher through ShowNotification and a tracing call.
 */
using Core.GA4Tracing;
using Core.Json;
using Newtonsoft.Json;
using Project.Structure.SModel;
using Project.Structure.SPrism;
using Service.ProjectManager;
using Service.ProjectManager.Model;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Utilities;
using Utilities.Converts;
using Utilities.Extensions;
using Utilities.FFmpeg;
using Utilities.FileOperation;
using Utilities.ThreadInvoke;
using VidHacker_Common.Model;
using VidHacker_Common.View;

namespace VidHacker_Common.ViewModel
{
    public class VideoImportViewModel : ModuleBase
    {
        /// <summary>
        /// Resolved from ServiceLocator only inside DoProject, just before the new project is
        /// inserted, so it stays null until the first successful import.
        /// </summary>
        private IProjectManager projectManager;
        private bool _hasThumbnail;
        private bool isLoading;
        public bool HasThumbnail
        {
            get => _hasThumbnail;
            set
            {
                _hasThumbnail = value;
                OnPropertyChanged(nameof(HasThumbnail));
            }
        }

        /// <summary>
        /// Set once by InitializeFFmpegPath. CheckFile refuses to run when this file or FFprobePath
        /// is missing, and the audio and video split steps launch this executable.
        /// </summary>
        public string FFmpegPath
        {
            get => _ffmpegPath;
            set
            {
                _ffmpegPath = value;
                OnPropertyChanged(nameof(FFmpegPath));
            }
        }

        /// <summary>
        /// Executable used by IsH264Encoded. GetVideoInfo is static and builds the same path again
        /// on its own instead of reading this property.
        /// </summary>
        public string FFprobePath
        {
            get => _ffprobePath;
            set
            {
                _ffprobePath = value;
                OnPropertyChanged(nameof(FFprobePath));
            }
        }

        /// <summary>
        /// Starts out as the localized text for the resource key and reaches the view through
        /// WarningStr.
        /// </summary>
        private string _warningStr = Resource.Utilities.ResourceManager.GetResourceValue("Import_Format_Illeagal");
        private string _ffmpegPath;
        private string _ffprobePath;
        /// <summary>
        /// Replaced at the start of every CheckFile run. Its token is passed only to Task.Run,
        /// which skips a task that is already cancelled but does not stop a delegate that is
        /// already running, so mid-run cancellation relies on the flag checkpoints and on killing
        /// processes.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;
        /// <summary>
        /// Filled by DoProject only when video extraction succeeded, and placed as the only session
        /// of the display recorder.
        /// </summary>
        private SessionsItemBase _DisplaySession = null;
        /// <summary>
        /// Filled by DoProject only when audio extraction succeeded, and used as the system-audio
        /// recorder's session.
        /// </summary>
        private SessionsItemBase _SystemAudioSession = null;
        private SessionsItemBase _RecordSession = null;
        /// <summary>
        /// Processes registered through AddProcessToMonitor, so CancelOperation can kill a running
        /// ffprobe/ffmpeg. Each process removes itself on exit, and CheckFile clears the list when
        /// a run starts.
        /// </summary>
        private List<Process> _runningProcesses = new List<Process>();
        /// <summary>
        /// True means idle or cancelled and false means a CheckFile run is in progress. It starts
        /// true, CheckFile sets it false, and both the end of a run and CancelOperation set it back
        /// to true.
        /// </summary>
        private volatile bool _isOperationCancelled = true;
        private readonly object _cancelLock = new object();
        /// <summary>
        /// Created once in the constructor and reused for every import. DoProject points it at the
        /// new project folder and shows it on the main thread.
        /// </summary>
        private VidHacker_Common.View.LoadingWindow _loading;
        public string WarningStr
        {
            get => _warningStr;
            set => SetProperty(ref _warningStr, value);
        }

        public bool IsLoading
        {
            get => isLoading;
            set => SetProperty(ref isLoading, value);
        }

        /// <summary>
        /// Sends the tracing event for opening the import dialog, resolves the tool paths and
        /// creates the loading window before any import can start.
        /// </summary>
        public VideoImportViewModel(VideoImportView videoImportView)
        {
            _gA4.Tracing("import_video_create_project", "Open_Import_Video", "");
            InitializeFFmpegPath();
            _loading = new VidHacker_Common.View.LoadingWindow();
        }

        private void InitializeFFmpegPath()
        {
            // The tools are expected in an FFmpeg subfolder of the application base directory, so
            // the paths become <base>\FFmpeg\ffmpeg.exe and <base>\FFmpeg\ffprobe.exe.
            string ffmpegPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "FFmpeg");
            FFmpegPath = Path.Combine(ffmpegPath, "ffmpeg.exe");
            FFprobePath = Path.Combine(ffmpegPath, "ffprobe.exe");
        }

        /// <summary>
        /// Returns true when no run is active, because the flag is already true, and false once
        /// cancellation has been requested. The flag is set before the token is cancelled so that
        /// the next checkpoint in CheckFile sees it even while a killed process is still unwinding.
        /// </summary>
        public bool CancelOperation()
        {
            if (_isOperationCancelled)
            {
                return true;
            }
            if (_cancellationTokenSource != null)
            {
                lock (_cancelLock)
                {
                    _isOperationCancelled = true;
                }

                _cancellationTokenSource.Cancel();

                // 终止所有正在运行的 FFmpeg 进程
                foreach (var process in _runningProcesses.ToArray())
                {
                    try
                    {
                        if (!process.HasExited)
                        {
                            process.Kill();
                        }
                    }
                    catch (Exception ex)
                    {
                        Trace.TraceError($"终止进程失败: {ex.Message}");
                    }
                }
                _runningProcesses.Clear();
            }
            return false;
        }

        /// <summary>
        /// Every checkpoint reads the flag under the same lock that CheckFile and CancelOperation
        /// use to write it.
        /// </summary>
        private bool CheckOperationCancelled()
        {
            lock (_cancelLock)
            {
                return _isOperationCancelled;
            }
        }
        public bool IsOperationCancelled()
        {
            return CheckOperationCancelled();
        }

        /// <summary>
        /// Runs the whole import for one file. IsLoading is raised and a one-second delay happens
        /// on the caller's context, then all checks and ffmpeg work run on a thread-pool task. Each
        /// failed check, and each cancellation detected at a checkpoint, picks a NotificationType.
        /// That type later decides the notification, the clean-up and the tracing result.
        /// Exceptions other than OperationCanceledException, such as a directory creation failure,
        /// propagate out of the awaited task.
        /// </summary>
        internal async Task CheckFile(string filePath)
        {
            // 创建新的取消令牌源
            _cancellationTokenSource = new CancellationTokenSource();
            // Cleared so that a later cancel only kills processes started by this run.
            _runningProcesses.Clear();

            // 设置操作未被取消的状态
            lock (_cancelLock)
            {
                _isOperationCancelled = false;
            }
            IsLoading = true;
            await Task.Delay(1000);
            ServiceLocator.GetInstance<IGA4Service>();
            try
            {
               // Moves the blocking process waits off the caller's thread. IsLoading is still set
               // from inside this task in the error branches, and the dispatcher block below sets
               // it again.
               await Task.Run(async () =>
                {
                    // Each branch of the if/else chain below assigns msgType exactly once. Only
                    // the first failing check or detected cancellation decides the outcome.
                    NotificationType msgType = NotificationType.ThreadCancled;
                    string proPath = null, recordingPath = null;
                    string timeStr = "";
                    if (!File.Exists(FFmpegPath) || !File.Exists(FFprobePath))
                    {
                        msgType = NotificationType.FFmpegFileError;
                        IsLoading = false;
                    }
                    #region 取消操作检查点 - 1
                    else if (CheckOperationCancelled())
                    {
                        msgType = NotificationType.ThreadCancled;
                    }
                    #endregion
                    #region 判断视频类型
                    else if (!IsMP4Muxer(filePath))
                    {
                        msgType = NotificationType.FormatError;
                        IsLoading = false;
                    }
                    #endregion
                    #region 取消操作检查点 - 2
                    else if (CheckOperationCancelled())
                    {
                        msgType = NotificationType.ThreadCancled;
                    }
                    #endregion
                    else if (!IsH264Encoded(filePath) && !CheckOperationCancelled())
                    {
                        msgType = NotificationType.FormatError;
                        IsLoading = false;
                    }
                    #region 取消操作检查点 - 3
                    else if (CheckOperationCancelled())
                    {
                        msgType = NotificationType.ThreadCancled;
                    }
                    #endregion
                    else if (!DoProjectInitDir(filePath, out proPath, out recordingPath) || proPath == null || recordingPath == null)
                    {
                        msgType = NotificationType.CreateDirError;
                    }
                    #region 取消操作检查点 - 4
                    else if (CheckOperationCancelled())
                    {
                        msgType = NotificationType.ThreadCancled;
                    }
                    #endregion
                    else
                    {
                        // Audio is written as recording\systemaudio-0.m4a. A failed extraction
                        // does not stop the import: audioRet only decides later whether DoProject
                        // adds the system-audio recorder.
                        string outAudio = "systemaudio-0.m4a";
                        string m4aPath = recordingPath + "\\" + outAudio;
                        bool audioRet = DoProjectGetM4a(filePath, m4aPath);

                        #region 取消操作检查点 - 5（分离音频后）
                        if (CheckOperationCancelled())
                        {
                            msgType = NotificationType.ThreadCancled;
                        }
                        #endregion
                        else
                        {
                            string outVideo = "display-0.mp4";
                            string mp4Path = recordingPath + "\\" + outVideo;
                            // The video track is copied to recording\display-0.mp4. A failure that
                            // was not caused by a cancel ends the import with FormatError.
                            bool videoRet = DoProjectGetVideo(filePath, mp4Path);
                            if (!videoRet && !CheckOperationCancelled())
                            {
                                msgType = NotificationType.FormatError;
                            }
                            #region 取消操作检查点 - 6（分离视频后）
                            else if (CheckOperationCancelled())
                            {
                                msgType = NotificationType.ThreadCancled;
                            }
                            #endregion
                            else
                            {
                                VideoInfo vvvvinfo = null;
                                try
                                {
                                    // Probes the extracted mp4, not the source file. Any probe
                                    // exception is swallowed so that a null result is routed to
                                    // the FormatError branch below, which also deletes the new
                                    // project folder.
                                    vvvvinfo = GetVideoInfo(mp4Path);
                                }
                                catch (Exception)
                                {
                                }
                                // The duration string is only used for the success tracing result.
                                // For example, 95000 ms becomes a 1 min 35 s TimeSpan before
                                // ToStringEX formats it, and a failed probe gives zero.
                                TimeSpan timeSpan = TimeSpan.FromMilliseconds(vvvvinfo?.DurationMs ?? 0);
                                timeStr = timeSpan.ToStringEX("m");
                                #region 取消操作检查点 - 7（获取视频信息后）
                                if (CheckOperationCancelled())
                                {
                                    msgType = NotificationType.ThreadCancled;
                                }
                                #endregion
                                else if (vvvvinfo == null)
                                {
                                    msgType = NotificationType.FormatError;
                                    try
                                    {
                                        if (Directory.Exists(proPath))
                                        {
                                            Directory.Delete(proPath, true);
                                        }
                                    }
                                    catch (Exception)
                                    {
                                    }
                                }
                                else
                                {
                                    // The audio length is measured on the extracted m4a. It
                                    // becomes the system-audio session length and competes with
                                    // the video length for the overall session duration.
                                    double durationMs = FFprobeTool.GetAudioDuration(m4aPath);

                                    #region 取消操作检查点 - 8（获取音频时长后）
                                    if (CheckOperationCancelled())
                                    {
                                        msgType = NotificationType.ThreadCancled;
                                    }
                                    #endregion
                                    else
                                    {
                                        DoProject(filePath, proPath, recordingPath, audioRet, videoRet, m4aPath, mp4Path, vvvvinfo, durationMs, vvvvinfo.DurationMs);
                                        msgType = NotificationType.ThreadEnd;
                                    }
                                }
                            }
                        }
                    }

                    // Notifications and tracing run on the UI thread. resultstr starts as a result
                    // of 0 with reason "unknown", and each case below replaces it where it has a
                    // more specific outcome.
                    await Application.Current.Dispatcher.InvokeAsync(() =>
                    {
                        string resultstr = "Result:{0}".FormatEx("0") + ";" + "reason:{0}".FormatEx("unknown");
                        switch (msgType)
                        {
                            case NotificationType.FFmpegFileError:
                                {
                                    IsLoading = false;
                                    ShowNotification?.Invoke($"Need files ffprobe.exe and ffmpeg.exe: " + FFmpegPath, nameof(NotificationType.FFmpegFileError), NotificationType.FFmpegFileError);
                                }
                                break;
                            case NotificationType.FormatError:
                                {
                                    IsLoading = false;
                                    resultstr = "Result:{0}".FormatEx("0") + ";" + "reason:{0}".FormatEx("format");
                                    ShowNotification?.Invoke($"Error video format", nameof(NotificationType.FormatError), NotificationType.FormatError);
                                }
                                break;
                            case NotificationType.CreateDirError:
                                {
                                    IsLoading = false;
                                    // A directory failure is traced with the same "format" reason
                                    // as a format error, and unlike the cancel case it leaves any
                                    // folders in place.
                                    resultstr = "Result:{0}".FormatEx("0") + ";" + "reason:{0}".FormatEx("format");
                                    ShowNotification?.Invoke($"Create dir error", nameof(NotificationType.CreateDirError), NotificationType.CreateDirError);
                                }
                                break;
                            // Removes the partly built project folder. If the cancel came before
                            // the directory step, proPath is still null, Directory.Exists returns
                            // false and nothing is deleted.
                            case NotificationType.ThreadCancled:
                                {
                                    try
                                    {
                                        if (Directory.Exists(proPath))
                                        {
                                            Directory.Delete(proPath, true);
                                        }
                                    }
                                    catch (Exception)
                                    {
                                    }
                                    IsLoading = false;
                                    ShowNotification?.Invoke($"User Cancled", nameof(NotificationType.ThreadCancled), NotificationType.ThreadCancled);
                                }
                                break;
                            case NotificationType.ThreadEnd:
                                {
                                    // On success IsLoading is not reset here, and the trace
                                    // carries result 1 with the formatted duration.
                                    resultstr = "Result:{0}".FormatEx("1") + ";" + "time:{0}".FormatEx(timeStr);
                                }
                                break;
                            default:
                                break;
                        }
                        _gA4.Tracing("import_video_create_project", "import_video_result", resultstr, false, "");
                    });

                    // Marks the run as finished only after the dispatcher work completes, so
                    // CancelOperation returns true (nothing running) from this point on.
                    lock (_cancelLock)
                    {
                        _isOperationCancelled = true;
                    }
                }, _cancellationTokenSource.Token);
            }
            catch (OperationCanceledException)
            {
                Trace.TraceError("Error:创建项目发生异常");
            }
        }

        // 添加进程到监控列表
        private void AddProcessToMonitor(Process process)
        {
            _runningProcesses.Add(process);
            process.EnableRaisingEvents = true;
            process.Exited += (sender, e) => _runningProcesses.Remove(process);
        }

        /// <summary>
        /// Reads the configured work place folder. If that folder does not exist, it picks a backup
        /// location on the disk with the most free space and writes it back to configuration, so
        /// later imports reuse it. ValidateAndAdjustPath then gives the project folder inside it,
        /// and its second result is discarded. Returns true only when both the project folder and
        /// its recording subfolder exist afterwards.
        /// </summary>
        internal bool DoProjectInitDir(string filePath, out string proPath, out string recordingPath)
        {
            proPath = null;
            recordingPath = null;
            var savePath = global::Utilities.Config.ConfigTool.Instance.GetValueOfNode<string>(global::Utilities.Config.CRootKey.BaseSetting, global::Utilities.Config.CSecondNodeKey.WorkPlace);
            if (!savePath.IsExistsFolder())
            {
                savePath = Path.Combine(DirectoryTool.GetMaximumDiskSpaceBackupPath("AllaZo"), "AllaZo Projects");
                global::Utilities.Config.ConfigTool.Instance.SetValueOfSecondNode(global::Utilities.Config.CRootKey.BaseSetting, global::Utilities.Config.CSecondNodeKey.WorkPlace, savePath);
            }

            (proPath, var _) = DirectoryTool.ValidateAndAdjustPath(savePath, "AllaZo Project");
            // Every extracted media file and JSON file of the project goes into this recording
            // subfolder.
            recordingPath = proPath + "\\recording";
            if (!Directory.Exists(proPath))
            {
                Directory.CreateDirectory(proPath);
            }
            if (!Directory.Exists(recordingPath))
            {
                Directory.CreateDirectory(recordingPath);
            }
            if (Directory.Exists(proPath) && Directory.Exists(recordingPath))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Builds the project metadata from the extraction results and writes it. The display
        /// recorder is added only when videoRet is true, and the system-audio recorder only when
        /// audioRet is true. No files are written and no project is registered unless at least one
        /// of them is true. Runs on the background task from CheckFile, so its UI work is
        /// marshalled to the main thread.
        /// </summary>
        internal void DoProject(string filePath, string proPath, string recordingPath, bool audioRet, bool videoRet,
            string outAudio, string outVideo, VideoInfo vinfo, double audioDuration, double videoDuration)
        {
            if (videoRet)
            {
                // The probed width, height, average fps and duration describe the display session,
                // with process and unix time ranges both running from 0 to the duration.
                _DisplaySession = new SessionsItemBase()
                {
                    bounds = new Bounds()
                    {
                        width = vinfo.Width,
                        height = vinfo.Height,
                    },
                    outputFilename = "display-0.mp4",
                    displayRefreshRate = vinfo.Avgfps,
                    recordingScale = 1,
                    durationMs = vinfo.DurationMs,
                    processTimeStartMs = 0.0,
                    processTimeEndMs = vinfo.DurationMs,
                    unixStartMs = 0.0,
                    unixEndMs = vinfo.DurationMs
                };
            }
            if (audioRet)
            {
                _SystemAudioSession = new SessionsItemBase()
                {
                    outputFilename = "systemaudio-0.m4a",
                    durationMs = audioDuration,
                    processTimeStartMs = 0.0,
                    processTimeEndMs = audioDuration,
                    unixStartMs = 0.0,
                    unixEndMs = audioDuration
                };
            }

            //Session
            metadata metadata = new metadata()
            {
                polyrecorderVersion = Resource.Utilities.ResourceManager.GetResourceValue("Product_Version_GA"),
                uniqueID = Guid.NewGuid().ToString("D"),
                projectType = "import",
                sessions = new List<SessionsItemBase>()
                {
                    new SessionsItemBase()
                    {
                        // The top-level session spans the longer of the two tracks. For example,
                        // video 60000 ms and audio 60021.3 ms give 60021.3 ms for the duration and
                        // both end times.
                        durationMs = videoDuration > audioDuration ? videoDuration : audioDuration,
                        processTimeStartMs = 0.0,
                        processTimeEndMs = videoDuration > audioDuration ? videoDuration : audioDuration,
                        unixStartMs = 0.0,
                        unixEndMs = videoDuration > audioDuration ? videoDuration : audioDuration
                    }
                },
                recorders = new List<RecordersItemBase>()
                {
                    new RecordersItemBase()
                    {
                        // The cursor and input recorders point at cursor.json and the three input
                        // JSON files. Those files are written below as empty arrays, and the input
                        // session has zero length.
                        id = "channel-0-cursor",
                        type = "cursor",
                        cursorImagesFolder = "cursors",
                        cursorsInfoFile = "cursor.json"
                    },
                    new RecordersItemBase()
                    {
                        configuration = new Configuration(){captureKeyStrokes=true},
                        id = "channel-0-input",
                        type = "input",
                        sessions = new List<SessionsItemBase>()
                        {
                            new SessionsItemBase()
                            {
                                durationMs = 0.0,
                                processTimeStartMs = 0.0,
                                processTimeEndMs = 0.0,
                                unixStartMs = 0.0,
                                unixEndMs = 0.0,
                                keyStrokesFilename = "keystrokes-0.json",
                                mouseClicksFilename = "mouseclicks-0.json",
                                mouseMovesFilename = "mousemoves-0.json",
                                recordingScale = 1,
                            }
                        }
                    },
                    new RecordersItemBase()
                    {
                        configuration = new Configuration()
                        {
                            deviceId = "123123",
                            captureKeyStrokes = false
                        },
                        id = "channel-2-microphone",
                        type = "microphone",
                        sessions= new List<SessionsItemBase>()
                        {
                            null,
                        }
                    },
                    new RecordersItemBase()
                    {
                        configuration = new Configuration()
                        {
                            deviceId = "123123",
                            captureKeyStrokes = false
                        },
                        id = "channel-3-webcam",
                        type = "webcam",
                        sessions= new List<SessionsItemBase>()
                        {
                            null,
                        }
                    }
                }
            };
            // Appended after the four fixed recorders, so the order is cursor, input, microphone,
            // webcam, then display, then system audio, depending on which tracks were extracted.
            if (videoRet)
            {
                metadata.recorders.Add(
                    new RecordersItemBase()
                    {
                        configuration = new Configuration()
                        {
                            displayId = "123123"
                        },
                        id = "channel-1-legacy-display",
                        type = "legacyDisplay",
                        sessions = new List<SessionsItemBase>()
                        {
                            _DisplaySession
                        }
                    }
                );
            }
            if (audioRet)
            {
                metadata.recorders.Add(
                    new RecordersItemBase()
                    {
                        configuration = new Configuration()
                        {
                            displayId = "123123"
                        },
                        id = "channel-4-systemAudio",
                        type = "systemAudio",
                        sessions = new List<SessionsItemBase>()
                        {
                            _SystemAudioSession
                        }
                    }
                );
            }
            // The non-short-circuit | on two bools gives the same result as ||. Each referenced
            // JSON file is created as "[]" so that it exists and holds an empty array.
            if (audioRet | videoRet)
            {
                File.WriteAllText(Path.Combine(recordingPath, "cursor.json"), "[]");
                File.WriteAllText(Path.Combine(recordingPath, "keystrokes-0.json"), "[]");
                File.WriteAllText(Path.Combine(recordingPath, "mouseclicks-0.json"), "[]");
                File.WriteAllText(Path.Combine(recordingPath, "mousemoves-0.json"), "[]");
                // The metadata is serialized with calriVioJsonConvert and saved as
                // recording\metadata.json next to the media files it names.
                var filecontent = calriVioJsonConvert.SerializeObject(metadata);
                File.WriteAllText(Path.Combine(recordingPath, "metadata.json"), filecontent);
                ProjectModel model = new ProjectModel();
                model.FilePath = proPath;
                DirectoryInfo directoryInfo = new DirectoryInfo(proPath);
                model.Filename = directoryInfo.Name;
                // Creation and modification stamps come from the same timestamp source, so a fresh
                // project has them equal.
                model.CreateData = ConvertDateTime.GetTimeStamp;
                model.ModifyData = ConvertDateTime.GetTimeStamp;
                this.projectManager = ServiceLocator.GetInstance<IProjectManager>();
                this.projectManager.InsertProject(model);
                // The loading window is a WPF window and this method runs on a thread-pool thread,
                // so showing it goes through the main thread. A Closed handler is attached on each
                // call.
                FunctionInvoke.InvokeByMainThread(
                    () =>
                    {
                        _loading.SetPath(proPath);
                        _loading.Closed += _loading_Closed;
                        _loading.Show();
                    });

            }
        }

        /// <summary>
        /// When the loading window closes, the import-success notification is raised on the main
        /// thread.
        /// </summary>
        private void _loading_Closed(object? sender, EventArgs e)
        {
            FunctionInvoke.InvokeByMainThread(() =>
            {
                ShowNotification?.Invoke($"Import success", nameof(NotificationType.ImportSuccess), NotificationType.ImportSuccess);
            });
        }

        /// <summary>
        /// Closes the shared loading window on the main thread when the process it is attached to
        /// exits.
        /// </summary>
        private void EditorProc_Exited(object? sender, EventArgs e)
        {
            FunctionInvoke.InvokeByMainThread(() =>
            {
                _loading.Close();
            });
        }

        /// <summary>
        /// Clears IsLoading on every output line it receives. When a line starts with "Rendered!",
        /// it detaches both handlers from the sending process so the later exit no longer closes
        /// the loading window, then raises the success notification.
        /// </summary>
        private void EditorProc_OutputDataReceived(object sender, DataReceivedEventArgs e)
        {
            IsLoading = false;
            if (e != null && !e.Data.IsNullOrEmpty() && e.Data.StartsWith("Rendered!"))
            {
                (sender as Process).Exited -= EditorProc_Exited;
                (sender as Process).OutputDataReceived -= EditorProc_OutputDataReceived;
                FunctionInvoke.InvokeByMainThread(() =>
                {
                    ShowNotification?.Invoke($"Import success", nameof(NotificationType.ImportSuccess), NotificationType.ImportSuccess);
                });
            }
        }
        /// <summary>
        /// Returns true only when CheckVideoFormat returns exactly "mp4" in lowercase. Any other
        /// string, or null, counts as not MP4.
        /// </summary>
        public bool IsMP4Muxer(string filePath)
        {
            var format = VidHacker_Common.Model.VideoImportModel.CheckVideoFormat(filePath);
            if (format == "mp4")
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Asks ffprobe for the codec name of every video stream, one per line without keys. The
        /// trimmed output has to equal "h264" ignoring case, so a file whose only video stream is
        /// H.264 passes. Extra lines, no video stream, a killed process or any exception all return
        /// false.
        /// </summary>
        public bool IsH264Encoded(string filePath)
        {
            try
            {
                ProcessStartInfo startInfo = new ProcessStartInfo
                {
                    FileName = FFprobePath,
                    ArgumentList = { "-i", filePath, "-v", "error", "-select_streams", "v", "-show_entries", "stream=codec_name", "-of", "default=noprint_wrappers=1:nokey=1" },
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    CreateNoWindow = true
                };
                using (Process process = new Process())
                {
                    process.StartInfo = startInfo;
                    AddProcessToMonitor(process);
                    process.Start();
                    // Standard output is read to the end before WaitForExit so that ffprobe cannot
                    // block on a full output pipe.
                    string codec = process.StandardOutput.ReadToEnd().Trim();
                    process.WaitForExit();
                    return codec.Equals("h264", StringComparison.OrdinalIgnoreCase);
                }
            }
            catch (Exception ex)
            {
            }
            return false;
        }

        /// <summary>
        /// Drops the video, re-encodes the audio to 192 kbit/s stereo AAC and writes it to
        /// outAudio. Success means exit code 0. Errors are collected asynchronously from stderr and
        /// echoed to the console, and any exception returns false.
        /// </summary>
        public bool DoProjectGetM4a(string filePath, string outAudio)
        {
            try
            {
                ProcessStartInfo startInfo = new ProcessStartInfo
                {
                    FileName = FFmpegPath,
                    ArgumentList = { "-v", "error", "-i", filePath, "-vn", "-c:a", "aac", "-b:a", "192k", "-ac", "2", outAudio },
                    UseShellExecute = false,
                    RedirectStandardError = true,
                    RedirectStandardOutput = true,
                    CreateNoWindow = true,
                    WindowStyle = ProcessWindowStyle.Hidden,
                };
                using (Process process = new Process())
                {
                    // 捕获错误输出
                    StringBuilder errorOutput = new StringBuilder();
                    process.ErrorDataReceived += (sender, e) =>
                    {
                        if (e.Data != null)
                            errorOutput.AppendLine(e.Data);
                    };

                    process.StartInfo = startInfo;
                    AddProcessToMonitor(process);
                    process.Start();
                    // Asynchronous stderr reading has to start after Start. It keeps ffmpeg from
                    // blocking on a full error pipe while this thread waits for exit.
                    process.BeginErrorReadLine();
                    process.WaitForExit();

                    // 打印错误信息
                    Console.WriteLine($"错误码: {process.ExitCode}");
                    Console.WriteLine($"错误信息: {errorOutput}");

                    return process.ExitCode == 0;
                }
            }
            catch (Exception ex)
            {
            }
            return false;
        }
        /// <summary>
        /// Drops the audio and copies the video stream without re-encoding into the file given by
        /// outAudio, which here is the display-0.mp4 path. Success means exit code 0, and any
        /// exception returns false.
        /// </summary>
        public bool DoProjectGetVideo(string filePath, string outAudio)
        {
            try
            {
                ProcessStartInfo startInfo = new ProcessStartInfo
                {
                    FileName = FFmpegPath,
                    ArgumentList = { "-v", "error", "-i", filePath, "-an", "-c:v", "copy", outAudio },
                    UseShellExecute = false,
                    RedirectStandardError = true,
                    RedirectStandardOutput = true,
                    CreateNoWindow = true,
                    WindowStyle = ProcessWindowStyle.Hidden,
                };
                using (Process process = new Process())
                {
                    // 捕获错误输出
                    StringBuilder errorOutput = new StringBuilder();
                    process.ErrorDataReceived += (sender, e) =>
                    {
                        if (e.Data != null)
                            errorOutput.AppendLine(e.Data);
                    };

                    process.StartInfo = startInfo;
                    AddProcessToMonitor(process);
                    process.Start();
                    process.BeginErrorReadLine();
                    process.WaitForExit();

                    // 打印错误信息
                    Console.WriteLine($"错误码: {process.ExitCode}");
                    Console.WriteLine($"错误信息: {errorOutput}");

                    return process.ExitCode == 0;
                }
            }
            catch (Exception ex)
            {
            }
            return false;
        }

        public event Action<string, string, NotificationType> ShowNotification;
        /// <summary>
        /// 获取视频的分辨率、avgfps和时长
        /// </summary>
        /// <param name="videoPath">视频文件路径</param>
        /// <returns>包含视频信息的对象</returns>
        public static VideoInfo GetVideoInfo(string videoPath)
        {
            VideoInfo videoInfo = new VideoInfo();
            string ffprobePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "FFmpeg", "ffprobe.exe");
            if (!File.Exists(ffprobePath))
            {
                throw new FileNotFoundException("ffprobe.exe not found");
            }

            Process process = new Process();
            process.StartInfo.FileName = ffprobePath;
            foreach (string argument in new[] { "-v", "error", "-select_streams", "v:0", "-show_entries", "stream=width,height,avg_frame_rate", "-show_entries", "format=duration", "-of", "default=noprint_wrappers=1:nokey=1", videoPath })
            {
                process.StartInfo.ArgumentList.Add(argument);
            }
            process.StartInfo.UseShellExecute = false;
            process.StartInfo.RedirectStandardOutput = true;
            process.StartInfo.CreateNoWindow = true;

            try
            {
                process.Start();
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();

                string[] lines = output.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
                if (lines.Length >= 4)
                {
                    videoInfo.Width = int.Parse(lines[0]);
                    videoInfo.Height = int.Parse(lines[1]);

                    string[] frameRateParts = lines[2].Split('/');
                    // A frame rate without exactly one slash is skipped, so Avgfps stays 0.
                    if (frameRateParts.Length == 2)
                    {
                        double num = double.Parse(frameRateParts[0], CultureInfo.InvariantCulture);
                        double den = double.Parse(frameRateParts[1], CultureInfo.InvariantCulture);
                        videoInfo.Avgfps = Math.Round(num / den, 1);
                    }

                    videoInfo.DurationMs = Math.Round(double.Parse(lines[3], CultureInfo.InvariantCulture) * 1000d, 1);
                }
                else
                {
                    throw new Exception("无法解析视频信息");
                }
            }
            catch (Exception ex)
            {
                Trace.TraceError($"获取视频信息失败: {ex.Message}");
                throw;
            }
            finally
            {
                // Runs on both success and failure, so the process handle is released even when
                // parsing throws.
                process.Close();
                process.Dispose();
            }
            return videoInfo;
        }

        private string _filePath;
        /// <summary>
        /// Stores the path that CheckUrl later imports. A null or empty value makes CheckUrl do
        /// nothing.
        /// </summary>
        public void setUrl(string url)
        {
            _filePath = url;
        }
        internal void CheckUrl()
        {
            if (!string.IsNullOrEmpty(_filePath))
            {
                // Starts CheckFile without awaiting it, so this method returns as soon as
                // CheckFile reaches its first await and the run continues in the background.
                CheckFile(_filePath);
            }
        }
    }

    /// <summary>
    /// Filled by GetVideoInfo. Any field it could not parse keeps its default of 0.
    /// </summary>
    public class VideoInfo
    {
        public int Width { get; set; }
        public int Height { get; set; }
        public double DurationMs { get; set; }
        public double Avgfps { get; set; }
    }
}
