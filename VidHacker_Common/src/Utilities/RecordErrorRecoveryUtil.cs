/*
 * Detects a recording that stopped before finishing, in the folder stored in config as
 * StartRecordPath, and either rebuilds it or deletes it. IsRepairNeeded decides from
 * recording/metadata.json whether recovery applies. CheckRecordErrorSpace reports the disk space a
 * rebuild would take. CheckRecordErrorProject asks the user through a callback, registers the
 * project and then runs ExecuteRecovery or ExecuteDrop. ExecuteRecovery remuxes each HLS playlist
 * into one file with FFmpeg on its own thread, repairs the truncated input-event JSON, rewrites
 * the metadata durations from the produced files and removes the playlists and segments it
 * converted. Each step logs through Trace and catches its own errors instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Utilities.Config;
using Utilities.Converts;
using Utilities.FFmpeg;
using Service.ProjectManager;
using Service.ProjectManager.Model;
using Project.Structure.SPrism;
using Project.Structure.SEnum;
using Newtonsoft.Json.Linq;
using System.Text.RegularExpressions;
using Utilities.ThreadInvoke;

namespace VidHacker_Common.Utilities
{
    /// <summary>
    /// 录屏异常恢复工具
    /// </summary>
    public static class RecordErrorRecoveryUtil
    {
        /// <summary>
        /// Return codes of ExecuteRecovery: 0 on success and -1 when an exception is caught; any
        /// other value it returns is an FFmpeg exit code passed through unchanged.
        /// </summary>
        public const int ERROR_SUCCESS = 0;
        public const int ERROR_GENERAL_EXCEPTION = -1;

        /// <summary>
        /// 检查未完成录屏磁盘空间（带状态标记）
        /// </summary>
        public static void CheckRecordErrorSpace(ref bool needRepair, ref double needBytesSize, out ProjectModel project, out bool hasNoCacheFile, bool forceMerge = false)
        {
            // Outputs are reset first, so the empty-path return and any exception before the check
            // report no repair, no project and zero bytes.
            needRepair = false;
            needBytesSize = 0;
            project = null;
            hasNoCacheFile = false;

            try
            {
                // Same config node that CheckRecordErrorProject reads, so both look at the same
                // recording folder.
                string StartRecordPath = ConfigTool.Instance.GetValueOfNode<string>((CRootKey)ClientCRootKey.StartRecordPath,
                    (CSecondNodeKey)ClientCSecondNodeKey.StartRecordPath);

                // With no stored recording path there is nothing to check, so all outputs stay at
                // their reset values.
                if (string.IsNullOrEmpty(StartRecordPath)) return;

                string recordingDirPath = Path.Combine(StartRecordPath, "recording");
                string metadataPath = Path.Combine(recordingDirPath, "metadata.json");

                // forceMerge skips the metadata test but not the empty-path check above.
                if (IsRepairNeeded(StartRecordPath, metadataPath) || forceMerge)
                {
                    // Playlist names the recorder may leave behind, one per capture source;
                    // ExecuteRecovery uses the same list, so both must change together.
                    string[] targets = new string[] {
                        "display-0.mp4.m3u8",
                        "webcam-0.mp4.m3u8",
                        "microphone-0.m4a.m3u8",
                        "systemaudio-0.m4a.m3u8",
                        "external_device.m4a.m3u8",
                        "external_device.mp4.m3u8"
                    };

                    // One existing playlist is enough to count as recoverable; with none there is
                    // nothing to remux.
                    bool hasValidCache = targets.Any(m3u8Name => File.Exists(Path.Combine(recordingDirPath, m3u8Name)));

                    // Always build project object if a valid folder structure exists
                    ProjectModel _ProjectModel = new ProjectModel
                    {
                        FilePath = StartRecordPath,
                        Filename = new DirectoryInfo(StartRecordPath).Name
                    };
                    // project is set in both branches, so the caller can still drop the folder
                    // when there is no cache to rebuild.
                    project = _ProjectModel;

                    if (hasValidCache)
                    {
                        needRepair = true;
                        // Remuxing writes a full copy next to the segments before they are
                        // deleted, so the estimate is twice the current folder size: a 1.5 GB
                        // recording folder asks for 3 GB.
                        needBytesSize = GetDirectorySize(recordingDirPath) * 2;
                    }
                    else
                    {
                        // hasNoCacheFile true with needRepair false tells the caller to discard
                        // the folder instead of offering a rebuild.
                        hasNoCacheFile = true;
                        System.Diagnostics.Trace.TraceWarning("Project recovery triggered but no m3u8 cache files found in " + recordingDirPath + ". Mark for silent drop.");
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure, such as an unreadable directory, keeps whatever outputs were set
                // before it and is only logged.
                System.Diagnostics.Trace.TraceError("CheckRecordErrorSpace Exception: " + ex.Message);
            }
        }

        /// <summary>
        /// 检查未完成录屏项目是否需要修复并引导用户修复或清除（传入业务渲染回调）
        /// </summary>
        /// <param name="onConfirmRecovery">触发修复或清除前的用户二次确认弹窗回调</param>
        /// <param name="onRecoveryCompleted">修复完成后的业务回调</param>
        /// <param name="onDeleted">删除项目后的 UI 交互回调</param>
        public static void CheckRecordErrorProject(Action<Action<bool>> onConfirmRecovery, Action<ProjectModel, int> onRecoveryCompleted, Action onDeleted)
        {
            string StartRecordPath = ConfigTool.Instance.GetValueOfNode<string>((CRootKey)ClientCRootKey.StartRecordPath,
                (CSecondNodeKey)ClientCSecondNodeKey.StartRecordPath);
            Trace.TraceInformation("Unfinished record latest project path: " + StartRecordPath);
            if (string.IsNullOrEmpty(StartRecordPath)) return;

            string recordingDirPath = Path.Combine(StartRecordPath, "recording");
            string metadataPath = Path.Combine(recordingDirPath, "metadata.json");
            // Resolved before the repair test and captured by the callbacks below, which run
            // later.
            var projectManager = ServiceLocator.GetInstance<IProjectManager>();

            // A missing folder, or metadata whose first session already has a positive duration,
            // ends the check without prompting.
            if (!IsRepairNeeded(StartRecordPath, metadataPath))
            {
                return;
            }

            // With no confirm callback nothing is prompted, inserted or deleted.
            if (onConfirmRecovery != null)
            {
                // The confirm callback receives a continuation and must invoke it with the user's
                // choice: true rebuilds, false deletes.
                onConfirmRecovery(isConfirm =>
                {
                    // The database insert, the FFmpeg runs and the file deletion are handed to
                    // FunctionInvoke.InvokeByThread, and each result callback goes back through
                    // InvokeByMainThread.
                    FunctionInvoke.InvokeByThread(() =>
                    {
                        // Created and inserted before the choice is acted on, so both branches
                        // work on a stored project: recovery updates it and drop deletes it.
                        ProjectModel _ProjectModel = new ProjectModel
                        {
                            FilePath = StartRecordPath,
                            Filename = new DirectoryInfo(StartRecordPath).Name,
                            CreateData = ConvertDateTime.GetTimeStamp,
                            ModifyData = ConvertDateTime.GetTimeStamp
                        };

                        int OptionalTrackNumber = 0;
                        _ProjectModel.OptionalTrackType = OptionalTrackNumber > 0 ? OptionalTrackType.SingleTrackOptional.ToString() : OptionalTrackType.MultipleTracks.ToString();
                        projectManager.InsertProject(_ProjectModel);

                        if (isConfirm)
                        {
                            // errorCode is 0, -1 or an FFmpeg exit code, passed on so the caller
                            // can tell success from failure.
                            int errorCode = ExecuteRecovery(_ProjectModel, recordingDirPath, metadataPath, projectManager);
                            FunctionInvoke.InvokeByMainThread(() =>
                            {
                                onRecoveryCompleted?.Invoke(_ProjectModel, errorCode);
                            });
                        }
                        else
                        {
                            ExecuteDrop(_ProjectModel, projectManager);
                            FunctionInvoke.InvokeByMainThread(() =>
                            {
                                onDeleted?.Invoke();
                            });
                        }
                    });
                });
            }
        }

        /// <summary>
        /// 执行合并修复
        /// </summary>
        public static int ExecuteRecovery(dynamic latestProject, string recordingDirPath, string metadataPath, IProjectManager projectManager)
        {
            try
            {
                Trace.TraceInformation("User confirmed project recovery. Executing FFmpeg streams merge.");

                // Must match the list in CheckRecordErrorSpace; each name's media type comes from
                // its .m4a or .mp4 part.
                string[] targets = new string[] {
                    "display-0.mp4.m3u8",
                    "webcam-0.mp4.m3u8",
                    "microphone-0.m4a.m3u8",
                    "systemaudio-0.m4a.m3u8",
                    "external_device.m4a.m3u8",
                    "external_device.mp4.m3u8"
                };

                // Keyed by playlist name, so the main-video check and the cleanup below can look
                // up each conversion's exit code.
                var tasks = new Dictionary<string, System.Threading.Tasks.Task<int>>();

                foreach (var m3u8Name in targets)
                {
                    string m3u8Path = Path.Combine(recordingDirPath, m3u8Name);
                    if (File.Exists(m3u8Path))
                    {
                        // Adds the end marker that an interrupted recording never wrote, so the
                        // playlist reads as finished.
                        FixM3u8EndList(m3u8Path);

                        bool isAudio = m3u8Name.Contains(".m4a");
                        string ext = isAudio ? ".m4a" : ".mp4";
                        string codecFlag = "-c";
                        // Strips the playlist suffix and keeps the media extension:
                        // "microphone-0.m4a.m3u8" becomes "microphone-0.m4a" and
                        // "display-0.mp4.m3u8" becomes "display-0.mp4".
                        string outputPath = Path.Combine(recordingDirPath, m3u8Name.Replace(isAudio ? ".m4a.m3u8" : ".mp4.m3u8", ext));

                        // -allowed_extensions ALL lets the HLS reader open segments whatever their
                        // file extension, -c copy remuxes without re-encoding, and -y overwrites
                        // an output left by an earlier attempt.
                        var ffmpegParamsList = new System.Collections.Generic.List<string> {
                            "-allowed_extensions", "ALL", "-i", m3u8Path
                        };
                        ffmpegParamsList.Add("-thread_queue_size");
                        ffmpegParamsList.Add("8192");
                        ffmpegParamsList.Add("-loglevel");
                        ffmpegParamsList.Add("error");
                        ffmpegParamsList.Add("-bufsize");
                        ffmpegParamsList.Add("10M");
                        ffmpegParamsList.Add(codecFlag);
                        ffmpegParamsList.Add("copy");
                        ffmpegParamsList.Add("-y");
                        ffmpegParamsList.Add(outputPath);

                        // A thread has no return value, so the TaskCompletionSource turns its
                        // FFmpeg exit code into a Task that WaitAll and the checks below can read.
                        var tcs = new System.Threading.Tasks.TaskCompletionSource<int>();
                        // Each playlist converts on its own thread, so all sources run at once;
                        // the argument list is declared inside the loop, so each thread keeps its
                        // own copy.
                        var thread = new Thread(param =>
                        {
                            System.Diagnostics.Stopwatch sw = System.Diagnostics.Stopwatch.StartNew();
                            string targetName = param.ToString();
                            System.Diagnostics.Trace.TraceInformation("Starting concurrent FFmpeg conversion for " + targetName);
                            // The value returned here is treated as the exit code, with 0 meaning
                            // success in the checks below.
                            int result = FFmpegExecutor.Execute(ffmpegParamsList.ToArray(), null);
                            sw.Stop();
                            System.Diagnostics.Trace.TraceInformation($"concurrent FFmpeg conversion for {targetName} End,conversion Cost:{sw.Elapsed:g}");
                            tcs.SetResult(result);
                        });
                        thread.Name = "FFmpegConversion" + m3u8Name;
                        // The playlist name is passed as the thread parameter and is used only for
                        // logging.
                        thread.Start(m3u8Name);
                        tasks.Add(m3u8Name, tcs.Task);
                    }
                }

                if (tasks.Count > 0)
                {
                    // Blocks until every started conversion has set its result.
                    System.Threading.Tasks.Task.WaitAll(tasks.Values.ToArray());
                    System.Diagnostics.Trace.TraceInformation("FFmpeg streams merge finished");

                    // The recording counts as usable if either the screen video or the
                    // external-device video converted with exit code 0.
                    bool mainVideoSucceeded = false;
                    foreach (var kv in tasks)
                    {
                        if ((kv.Key == "display-0.mp4.m3u8" || kv.Key == "external_device.mp4.m3u8") && kv.Value.Result == 0)
                        {
                            mainVideoSucceeded = true;
                            break;
                        }
                    }

                    // Without a usable main video, the first failing conversion the loop reaches
                    // decides the return value, and the method returns before touching the JSON,
                    // the metadata or the segments. If nothing failed (for example an audio-only
                    // recording), it carries on.
                    if (!mainVideoSucceeded)
                    {
                        foreach (var kv in tasks)
                        {
                            int exitCode = kv.Value.Result;
                            if (exitCode != 0)
                            {
                                Trace.TraceError($"FFmpeg conversion failed with code {exitCode} for {kv.Key}");
                                return exitCode;
                            }
                        }
                    }
                    else
                    {
                        // Main video succeeded, we can ignore failures of optional auxiliary tracks (webcam, microphone, etc.)
                        foreach (var kv in tasks)
                        {
                            if (kv.Value.Result != 0)
                            {
                                Trace.TraceWarning($"FFmpeg conversion failed with code {kv.Value.Result} for {kv.Key}, but ignored due to main video success.");
                            }
                        }
                    }
                }

                // Fix truncated JSON files
                string mouseClicksPath = Path.Combine(recordingDirPath, "mouseclicks-0.json");
                string mouseMovesPath = Path.Combine(recordingDirPath, "mousemoves-0.json");
                string keystrokesPath = Path.Combine(recordingDirPath, "keystrokes-0.json");

                // These calls run even when no playlist existed; a missing file returns at once
                // inside FixTruncatedJsonArrayFile.
                FixTruncatedJsonArrayFile(mouseClicksPath);
                FixTruncatedJsonArrayFile(mouseMovesPath);
                FixTruncatedJsonArrayFile(keystrokesPath);

                // Synchronize Metadata Durations dynamically from physical files
                SyncMetadataDurations(targets, recordingDirPath, metadataPath, mouseClicksPath);

                // Segments are deleted only for conversions that succeeded, so a failed track
                // keeps its playlist and segments. Targets that were never converted have no
                // playlist and return at once in CleanupM3u8AndTs.
                foreach (string target in targets)
                {
                    System.Threading.Tasks.Task<int> convTask;
                    if (tasks.TryGetValue(target, out convTask) && convTask.Result != 0) continue;
                    string m3u8Path = Path.Combine(recordingDirPath, target);
                    CleanupM3u8AndTs(m3u8Path);
                }

                // latestProject is dynamic, so UpdateProject is bound at run time to the overload
                // for the object's actual type.
                projectManager.UpdateProject(latestProject);
                Trace.TraceInformation("Error project recovered successfully.");
                return ERROR_SUCCESS;
            }
            catch (Exception ex)
            {
                // Exceptions from starting threads, file access or the JSON steps end here, and -1
                // is returned in place of an exit code.
                Trace.TraceError("ExecuteRecovery failed: " + ex.Message);
                return ERROR_GENERAL_EXCEPTION;
            }
        }

        /// <summary>
        /// 执行删除清理
        /// </summary>
        public static void ExecuteDrop(dynamic latestProject, IProjectManager projectManager)
        {
            string str = "User cancelled recovery or requested removal. Dropping project ID: {0}";
            // The cast to object keeps string.Format bound at compile time although id is read
            // from a dynamic value.
            Trace.TraceInformation(string.Format(str, (object)latestProject.id));
            // The stored record goes first, then the folder; DeleteDirectory logs its own errors,
            // so a failure there does not stop this method.
            projectManager.DeleteProjectFile(latestProject.id);
            DeleteDirectory(latestProject.FilePath);
            Trace.TraceInformation("Error project catalog and directories dropped completely.");
        }

        /// <summary>
        /// Finds the frame rate of the session whose outputFilename equals the playlist name
        /// without .m3u8, e.g. "display-0.mp4". deviceFrameRate wins over displayRefreshRate, and
        /// missing or zero values or any error fall back to 30.
        /// </summary>
        private static double GetTargetFrameRate(JObject metaObj, string m3u8Name)
        {
            double fallbackFps = 30.0;
            if (metaObj == null) return fallbackFps;

            try
            {
                var recorders = metaObj["recorders"] as JArray;
                if (recorders == null) return fallbackFps;

                string targetSuffix = m3u8Name.Replace(".m3u8", "");
                foreach (var recorder in recorders)
                {
                    var sessions = recorder["sessions"] as JArray;
                    if (sessions != null)
                    {
                        foreach (var sess in sessions)
                        {
                            // The comparison ignores case. The first match with a positive rate
                            // ends the search, and a match with neither rate lets the search
                            // continue to later sessions.
                            if (string.Equals(sess["outputFilename"]?.Value<string>(), targetSuffix, StringComparison.OrdinalIgnoreCase))
                            {
                                double devFps = sess["deviceFrameRate"]?.Value<double>() ?? 0;
                                if (devFps > 0) return devFps;
                                double dispFps = sess["displayRefreshRate"]?.Value<double>() ?? 0;
                                if (dispFps > 0) return dispFps;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.TraceWarning("Extract frame rate from metadata failed for " + m3u8Name + ": " + ex.Message);
            }

            return fallbackFps;
        }

        /// <summary>
        /// Sums file lengths in bytes over all subfolders; a missing folder or any access error
        /// gives 0, which makes the space estimate 0.
        /// </summary>
        private static double GetDirectorySize(string directoryPath)
        {
            if (!Directory.Exists(directoryPath)) return 0;
            try
            {
                DirectoryInfo di = new DirectoryInfo(directoryPath);
                return di.GetFiles("*", SearchOption.AllDirectories).Sum(file => file.Length);
            }
            catch (Exception ex)
            {
                Trace.TraceWarning("Failed to calculate directory size for " + directoryPath + ": " + ex.Message);
                return 0;
            }
        }

        /// <summary>
        /// 检查项目是否达到恢复阈值（无 Metadata 或 metadata 时长为 0）
        /// </summary>
        public static bool IsRepairNeeded(string projectPath, string metadataPath)
        {
            // A missing project folder never needs repair; an existing folder without a metadata
            // file always does.
            if (!Directory.Exists(projectPath)) return false;
            if (!File.Exists(metadataPath)) return true;

            try
            {
                // A parse error is logged and falls through to true, so corrupt metadata is
                // treated like unfinished metadata.
                JObject meta = JObject.Parse(File.ReadAllText(metadataPath));
                var sessions = meta["sessions"] as JArray;
                if (sessions != null && sessions.Count > 0)
                {
                    // Only the first top-level session is read: a durationMs that is absent, 0 or
                    // negative means the recording never closed. An empty or missing sessions
                    // array also returns true.
                    double duration = sessions.First["durationMs"]?.Value<double>() ?? 0;
                    if (duration > 0)
                    {
                        Trace.TraceInformation($"Project metadata already contains valid duration ({duration}ms). Skip recovery.");
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.TraceWarning("Check metadata repetition skipped due to analysis failure: " + ex.Message);
            }

            return true;
        }

        /// <summary>
        /// Appends the end tag only when it is absent, so running recovery twice adds no second
        /// one; read or write errors are logged and the playlist stays as it was.
        /// </summary>
        private static void FixM3u8EndList(string m3u8Path)
        {
            try
            {
                if (!File.Exists(m3u8Path)) return;
                string content = File.ReadAllText(m3u8Path);
                if (!content.Contains("#EXT-X-ENDLIST"))
                {
                    File.AppendAllText(m3u8Path, "\n#EXT-X-ENDLIST\n");
                }
            }
            catch (Exception ex)
            {
                Trace.TraceError("Fix M3U8 Error: " + ex.Message);
            }
        }

        /// <summary>
        /// Runs the tool at FFmpegCovertTool.ffmpegtool with only -i, which prints the input's
        /// header to standard error, and parses the Duration line from it. A missing file, a failed
        /// start or no match gives 0.
        /// </summary>
        private static double GetMediaFileDurationMs(string filePath)
        {
            if (!File.Exists(filePath)) return 0;
            try
            {
                System.Diagnostics.ProcessStartInfo startInfo = new System.Diagnostics.ProcessStartInfo
                {
                    FileName = FFmpegCovertTool.ffmpegtool,
                    Arguments = "-i \"" + filePath + "\"",
                    UseShellExecute = false,
                    RedirectStandardError = true,
                    CreateNoWindow = true
                };
                using (System.Diagnostics.Process p = System.Diagnostics.Process.Start(startInfo))
                {
                    if (p == null) return 0;
                    // Standard error is read to the end before WaitForExit, so the process cannot
                    // stall on a full pipe buffer.
                    string output = p.StandardError.ReadToEnd();
                    p.WaitForExit();
                    // Example: "Duration: 00:01:30.50" gives 0 hours, 1 minute and 30.5 seconds,
                    // so 90500 ms; "Duration: N/A" does not match and yields 0.
                    var match = Regex.Match(output, @"Duration:\s+(\d+):(\d+):(\d+\.\d+)");
                    if (match.Success)
                    {
                        int hours = int.Parse(match.Groups[1].Value);
                        int mins = int.Parse(match.Groups[2].Value);
                        // Invariant culture keeps the decimal point readable on systems whose
                        // culture uses a comma.
                        double secs = double.Parse(match.Groups[3].Value, System.Globalization.CultureInfo.InvariantCulture);
                        return (new TimeSpan(0, hours, mins, 0) + TimeSpan.FromSeconds(secs)).TotalMilliseconds;
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.TraceWarning("Read duration from file " + Path.GetFileName(filePath) + " failed: " + ex.Message);
            }
            return 0;
        }

        /// <summary>
        /// Deletes every segment listed in the playlist, resolving relative names against the
        /// playlist's folder, then the playlist itself; comment lines and blank lines are skipped.
        /// </summary>
        private static void CleanupM3u8AndTs(string m3u8Path)
        {
            try
            {
                if (!File.Exists(m3u8Path)) return;
                string dir = Path.GetDirectoryName(m3u8Path);
                var lines = File.ReadAllLines(m3u8Path);
                foreach (var line in lines)
                {
                    if (!string.IsNullOrWhiteSpace(line) && !line.StartsWith("#"))
                    {
                        string segPath = Path.IsPathRooted(line) ? line : Path.Combine(dir, line.Trim());
                        if (File.Exists(segPath))
                        {
                            File.Delete(segPath);
                        }
                    }
                }
                // An error on any segment jumps to the catch, so later segments and the playlist
                // stay on disk.
                File.Delete(m3u8Path);
            }
            catch (Exception ex)
            {
                Trace.TraceError("Cleanup Error for " + m3u8Path + ": " + ex.Message);
            }
        }

        /// <summary>
        /// Rewrites a JSON array file cut off mid-write so that it parses. Whitespace-only content
        /// becomes [], a valid array is left untouched, and otherwise the objects read before the
        /// break are kept.
        /// </summary>
        private static void FixTruncatedJsonArrayFile(string filePath)
        {
            try
            {
                if (!File.Exists(filePath)) return;

                string content = File.ReadAllText(filePath).Trim();
                if (string.IsNullOrEmpty(content))
                {
                    File.WriteAllText(filePath, "[]");
                    return;
                }

                // If it already parses perfectly, skip
                try
                {
                    JArray.Parse(content);
                    return;
                }
                catch { }

                // Example: [{"x":1},{"x":2},{"x" keeps the first two objects and writes
                // [{"x":1},{"x":2}]. Tokens other than objects are read past without being kept.
                JArray results = new JArray();
                using (var sr = new StringReader(content))
                using (var jsonReader = new Newtonsoft.Json.JsonTextReader(sr))
                {
                    try
                    {
                        // Content that does not start with an array yields no items, and the file
                        // becomes [].
                        if (jsonReader.Read() && jsonReader.TokenType == Newtonsoft.Json.JsonToken.StartArray)
                        {
                            while (jsonReader.Read())
                            {
                                if (jsonReader.TokenType == Newtonsoft.Json.JsonToken.EndArray)
                                {
                                    break;
                                }

                                if (jsonReader.TokenType == Newtonsoft.Json.JsonToken.StartObject)
                                {
                                    JObject jobj = JObject.Load(jsonReader);
                                    results.Add(jobj);
                                }
                            }
                        }
                    }
                    catch (Newtonsoft.Json.JsonException)
                    {
                        // The reader throws on the truncated tail; objects loaded before that
                        // point stay in results.
                        System.Diagnostics.Trace.TraceInformation($"JSON truncated at item count: {results.Count}. Salvaged successfully.");
                    }
                }

                // Written compact, without indentation.
                File.WriteAllText(filePath, results.ToString(Newtonsoft.Json.Formatting.None));
                System.Diagnostics.Trace.TraceInformation("Successfully fixed truncated json file: " + Path.GetFileName(filePath));
            }
            catch (Exception ex)
            {
                Trace.TraceError("Fix Broken JSON File Error (" + Path.GetFileName(filePath) + "): " + ex.Message);
                // Any other failure resets the file to an empty array, discarding its events.
                File.WriteAllText(filePath, "[]");
            }
        }

        /// <summary>
        /// Deletes the files first, clearing attributes so read-only ones can be removed, then
        /// recurses into subfolders, then removes the now-empty folder. An error is logged in the
        /// call where it occurs.
        /// </summary>
        private static void DeleteDirectory(string target_dir)
        {
            try
            {
                if (!Directory.Exists(target_dir)) return;

                string[] files = Directory.GetFiles(target_dir);
                string[] dirs = Directory.GetDirectories(target_dir);

                foreach (string file in files)
                {
                    File.SetAttributes(file, FileAttributes.Normal);
                    File.Delete(file);
                }

                foreach (string item in dirs)
                {
                    DeleteDirectory(item);
                }

                // Non-recursive delete is enough because files and subfolders are already gone; it
                // fails if anything remains.
                Directory.Delete(target_dir, false);
            }
            catch (Exception ex)
            {
                Trace.TraceError("DeleteDirectory Exception on path " + target_dir + ": " + ex.Message);
            }
        }

        /// <summary>
        /// Overwrites durations and end times in metadata.json with values measured from the
        /// remuxed files; a missing metadata file leaves nothing to update.
        /// </summary>
        private static void SyncMetadataDurations(string[] targets, string recordingDirPath, string metadataPath, string mouseClicksPath)
        {
            try
            {
                if (!File.Exists(metadataPath)) return;

                // Keyed by output name, e.g. "webcam-0.mp4", which is the form a recorder
                // session's outputFilename is matched against.
                var durations = new Dictionary<string, double>();
                double mainDuration = 0;

                foreach (string t in targets)
                {
                    bool isAudio = t.Contains(".m4a");
                    string targetExt = isAudio ? ".m4a" : ".mp4";
                    string outputName = t.Replace(isAudio ? ".m4a.m3u8" : ".mp4.m3u8", targetExt);
                    string outputPath = Path.Combine(recordingDirPath, outputName);
                    if (File.Exists(outputPath))
                    {
                        double dur = GetMediaFileDurationMs(outputPath);
                        durations[outputName] = dur;
                        // mainDuration is the longest file: with a 62000 ms display and a 61800 ms
                        // microphone it is 62000.
                        if (dur > mainDuration) mainDuration = dur;
                    }
                }

                // With no readable media duration, the span between the first and last click
                // timestamps is used: 5000 to 65000 gives 60000 ms.
                if (mainDuration <= 0 && File.Exists(mouseClicksPath))
                {
                    try
                    {
                        JArray jsonArr = JArray.Parse(File.ReadAllText(mouseClicksPath));
                        if (jsonArr.Count > 0)
                        {
                            double first = jsonArr.First["processTimeMs"]?.Value<double>() ?? 0;
                            double last = jsonArr.Last["processTimeMs"]?.Value<double>() ?? 0;
                            mainDuration = last - first;
                        }
                    }
                    catch { }
                }

                // The last fallback of 1000 ms also covers a negative click span and keeps every
                // duration positive, which is what IsRepairNeeded checks, so the project is not
                // offered for recovery again.
                if (mainDuration <= 0) mainDuration = 1000;

                JObject json = JObject.Parse(File.ReadAllText(metadataPath));
                var sessions = json["sessions"] as JArray;
                if (sessions != null)
                {
                    foreach (var sess in sessions)
                    {
                        // A missing start value counts as 0, so the end then equals the duration
                        // alone.
                        long oldPtStart = sess["processTimeStartMs"]?.Value<long>() ?? 0L;
                        long oldUnixStart = sess["unixStartMs"]?.Value<long>() ?? 0L;
                        sess["durationMs"] = mainDuration;
                        // processTimeEndMs is always the start plus the duration in milliseconds.
                        sess["processTimeEndMs"] = oldPtStart + (long)mainDuration;
                        // Top-level sessions add the duration in milliseconds to a millisecond
                        // start, and as seconds to a second-based start.
                        if (oldUnixStart > 1000000000000L)
                        {
                            sess["unixEndMs"] = oldUnixStart + (long)mainDuration;
                        }
                        else
                        {
                            sess["unixEndMs"] = oldUnixStart + (long)(mainDuration / 1000.0);
                        }
                    }
                }

                var recorders = json["recorders"] as JArray;
                if (recorders != null)
                {
                    foreach (var rec in recorders)
                    {
                        var sess_arr = rec["sessions"] as JArray;
                        if (sess_arr != null)
                        {
                            foreach (var sess in sess_arr)
                            {
                                string outputName = sess["outputFilename"]?.Value<string>();
                                // A recorder session whose file was measured gets that file's
                                // length; an unmatched name or a zero measurement uses
                                // mainDuration.
                                double effDur = mainDuration;
                                if (!string.IsNullOrEmpty(outputName) && durations.ContainsKey(outputName))
                                {
                                    effDur = durations[outputName];
                                    if (effDur <= 0) effDur = mainDuration;
                                }
                                long oldPtStart = sess["processTimeStartMs"]?.Value<long>() ?? 0L;
                                long oldUnixStart = sess["unixStartMs"]?.Value<long>() ?? 0L;
                                sess["durationMs"] = effDur;
                                sess["processTimeEndMs"] = oldPtStart + (long)effDur;
                                // Example with 62000 ms: unixStartMs 2000000000000 is above 10^12
                                // and gets 62000 added, while 2000000000 is below and gets 62
                                // added, with any fraction dropped by the cast.
                                if (oldUnixStart > 1000000000000L)
                                {
                                    sess["unixEndMs"] = oldUnixStart + (long)effDur;
                                }
                                else
                                {
                                    sess["unixEndMs"] = oldUnixStart + (long)(effDur / 1000.0);
                                }
                            }
                        }
                        // Audio sessions always take mainDuration, not their own file's length.
                        var audio_sess_arr = rec["audioSessions"] as JArray;
                        if (audio_sess_arr != null)
                        {
                            foreach (var sess in audio_sess_arr)
                            {
                                long oldPtStart = sess["processTimeStartMs"]?.Value<long>() ?? 0L;
                                long oldUnixStart = sess["unixStartMs"]?.Value<long>() ?? 0L;
                                sess["durationMs"] = mainDuration;
                                sess["processTimeEndMs"] = oldPtStart + (long)mainDuration;
                                if (oldUnixStart > 1000000000000L)
                                {
                                    sess["unixEndMs"] = oldUnixStart + (long)mainDuration;
                                }
                                else
                                {
                                    sess["unixEndMs"] = oldUnixStart + (long)(mainDuration / 1000.0);
                                }
                            }
                        }
                    }
                }

                // Written indented. A parse or write error before this point is logged and leaves
                // the file as it was.
                File.WriteAllText(metadataPath, json.ToString(Newtonsoft.Json.Formatting.Indented));
                Trace.TraceInformation("metadata.json recovered based on physical assets successfully.");
            }
            catch (Exception ex)
            {
                Trace.TraceError("Failed to modify metadata.json state: " + ex.Message);
            }
        }
    }
}
