/*
 * Turns an MP4 file into an HLS playlist plus numbered .ts segments by running an ffmpeg argument
 * string through FFmpegCovertTool, and reports each finished segment through OnSegmentCreated.
 * Every method scans ffmpeg's output lines with tsRegex. When a new segment opens, the previous
 * one is treated as complete and announced. The last segment is announced only after the
 * conversion call returns. Handler indices start at 1 and follow the order ffmpeg opened the
 * files, whatever numbers the file names carry.
 */
using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Utilities.FFmpeg;

namespace Service.RTUploader.ShareCloud
{
    public class ToHlsConverter
    {
        /// <summary>
        /// Handlers receive the 1-based order of the segment and its path rebuilt inside the output
        /// directory.
        /// </summary>
        public delegate void TsSegmentCreatedHandler(int idx, string tsFilePath);
        public event TsSegmentCreatedHandler OnSegmentCreated;
        /// <summary>
        /// Matches ffmpeg's log line for opening a segment file; group 1 captures the path ending
        /// in .ts between the single quotes.
        /// </summary>
        private readonly Regex tsRegex = new Regex(@"Opening '(.*\.ts)' for writing", RegexOptions.Compiled);
        public void ConvertToHls(string inputMp4Path, string outputDirectory, string playlistName = "playlist.m3u8", string tsFilenamePattern = "segment_%03d.ts")
        {
            if (!File.Exists(inputMp4Path))
            {
                throw new FileNotFoundException("Input MP4 file not found.", inputMp4Path);
            }

            if (!Directory.Exists(outputDirectory))
            {
                Directory.CreateDirectory(outputDirectory);
            }

            string outputM3u8Path = Path.Combine(outputDirectory, playlistName);
            string outputTsPath = Path.Combine(outputDirectory, tsFilenamePattern);

            var sb = new StringBuilder();
            sb.AppendFormat("-i \"{0}\" ", inputMp4Path);
            sb.Append("-c:v libx264 -preset veryfast -crf 23 ");
            // -g 125 caps the keyframe interval at 125 frames (5 seconds at 25 fps), and
            // -sc_threshold 0 turns off extra keyframes on scene changes, keeping segment lengths
            // regular.
            sb.Append("-g 125 -keyint_min 125 -sc_threshold 0 ");
            // n_forced counts the keyframes already forced, so a keyframe lands on the first frame
            // at or past 0, 5, 10 seconds and so on. Every 5-second segment can then start on a
            // keyframe whatever the frame rate.
            sb.Append("-force_key_frames \"expr:gte(t,n_forced*5)\" ");
            sb.Append("-c:a aac -b:a 128k ");
            sb.Append("-hls_time 5 -hls_list_size 0 -f hls ");
            sb.Append("-hls_flags independent_segments ");
            sb.AppendFormat("-hls_segment_filename \"{0}\" ", outputTsPath);
            sb.AppendFormat("\"{0}\"", outputM3u8Path);
            string lastTsFile = null;
            var _ffmpeg = new FFmpegCovertTool();
            int idx = 1;
            _ffmpeg.ConvertMp4ToTs(sb.ToString(), (data) =>
            {
                var match = tsRegex.Match(data);
                if (match.Success)
                {
                    var tsFilePath = match.Groups[1].Value;
                    // Only the file name from the log is kept and rejoined with outputDirectory,
                    // so the reported path does not depend on how ffmpeg printed it.
                    var newTsPath = Path.Combine(outputDirectory, Path.GetFileName(tsFilePath));

                    // 若已经记录过上一个 tsFile，则触发事件
                    if (lastTsFile != null)
                    {
                        // Segment n is announced only when segment n+1 opens, since ffmpeg has
                        // finished writing it by then; opening segment_001.ts raises index 1 for
                        // segment_000.ts.
                        OnSegmentCreated?.Invoke(idx++, lastTsFile);
                    }

                    lastTsFile = newTsPath; // 缓存当前 TS 文件，等待下次 or 结束触发
                }
            });

            // 最后一个 .ts 文件完成写入，也应该触发
            if (lastTsFile != null)
                OnSegmentCreated?.Invoke(idx++, lastTsFile);
        }


        public async Task ConvertToHlsAsync(string inputMp4Path, string outputDirectory, string playlistName = "playlist.m3u8", string tsFilenamePattern = "segment_%03d.ts")
        {
            if (!File.Exists(inputMp4Path))
                throw new FileNotFoundException("Input MP4 file not found.", inputMp4Path);

            if (!Directory.Exists(outputDirectory))
                Directory.CreateDirectory(outputDirectory);

            string outputM3u8Path = Path.Combine(outputDirectory, playlistName);
            string outputTsPath = Path.Combine(outputDirectory, tsFilenamePattern);

            var sb = new StringBuilder();
            sb.AppendFormat("-i \"{0}\" ", inputMp4Path);
            // With streams copied, cuts can only fall on keyframes already in the MP4, so a
            // segment may run longer than the 5 seconds requested.
            sb.Append("-c:v copy -c:a copy ");                  // 不重新编码
            sb.Append("-start_number 0 ");                     // 保证 .ts 从 0 开始编号
            sb.Append("-hls_time 5 -hls_list_size 0 -f hls "); // 每段 5 秒
            sb.AppendFormat("-hls_segment_filename \"{0}\" ", outputTsPath);
            sb.AppendFormat("\"{0}\"", outputM3u8Path);            

            string lastTsFile = null;
            // The event index still starts at 1 although file numbering starts at 0 here, so index
            // 1 refers to segment_000.ts.
            int idx = 1;

            var _ffmpeg = new FFmpegCovertTool();
            await _ffmpeg.ConvertMp4ToTsAsync(sb.ToString(), (data) =>
            {
                var match = tsRegex.Match(data);
                if (match.Success)
                {
                    var tsFilePath = match.Groups[1].Value;
                    var newTsPath = Path.Combine(outputDirectory, Path.GetFileName(tsFilePath));

                    if (lastTsFile != null)
                    {
                        OnSegmentCreated?.Invoke(idx++, lastTsFile);
                    }

                    lastTsFile = newTsPath;
                }
            });

            // 最后一个 .ts 文件完成写入，补触发
            if (lastTsFile != null)
            {
                OnSegmentCreated?.Invoke(idx++, lastTsFile);
            }
        }

        public async Task ConvertToHlsAsync1(string inputMp4Path, string outputDirectory, string playlistName = "playlist.m3u8", string tsFilenamePattern = "segment_%03d.ts")
        {
            if (!File.Exists(inputMp4Path))
                throw new FileNotFoundException("Input MP4 file not found.", inputMp4Path);
            // 1. 检查磁盘空间
            var driveInfo = new DriveInfo(Path.GetPathRoot(Path.GetFullPath(outputDirectory)));
            // Requires 100 × 1024 × 1024 = 104,857,600 bytes free on the output drive; these
            // checks sit outside the try below, so their exceptions reach the caller without the
            // [HLS] log line.
            if (driveInfo.AvailableFreeSpace < 100 * 1024 * 1024) // 100MB
                throw new IOException("Insufficient disk space for HLS conversion.");

            // 2. 检查输出目录是否存在 & 可写
            try
            {
                if (!Directory.Exists(outputDirectory))
                    Directory.CreateDirectory(outputDirectory);

                // Writing and deleting a probe file shows the directory is writable before ffmpeg
                // starts; any failure, including from CreateDirectory, is wrapped in an
                // IOException with the original as inner exception.
                var testFile = Path.Combine(outputDirectory, ".write_test");
                File.WriteAllText(testFile, "test");
                File.Delete(testFile);
            }
            catch (Exception ex)
            {
                throw new IOException("Output directory is not writable.", ex);
            }

            string outputM3u8Path = Path.Combine(outputDirectory, playlistName);
            string outputTsPath = Path.Combine(outputDirectory, tsFilenamePattern);

            var sb = new StringBuilder();
            sb.AppendFormat("-i \"{0}\" ", inputMp4Path);
            sb.Append("-c:v libx264 -preset veryfast -crf 23 ");
            sb.Append("-g 125 -keyint_min 125 -sc_threshold 0 ");
            sb.Append("-force_key_frames \"expr:gte(t,n_forced*5)\" ");
            sb.Append("-c:a aac -b:a 128k ");
            sb.Append("-hls_time 5 -hls_list_size 0 -f hls ");
            sb.Append("-hls_flags independent_segments ");
            sb.AppendFormat("-hls_segment_filename \"{0}\" ", outputTsPath);
            sb.AppendFormat("\"{0}\"", outputM3u8Path);

            string lastTsFile = null;
            int idx = 1;
            var _ffmpeg = new FFmpegCovertTool();
            try
            {
                bool success = await _ffmpeg.ConvertMp4ToTsAsync1(sb.ToString(), (data) =>
                {
                    var match = tsRegex.Match(data);
                    if (match.Success)
                    {
                        var tsFilePath = match.Groups[1].Value;
                        var newTsPath = Path.Combine(outputDirectory, Path.GetFileName(tsFilePath));

                        if (lastTsFile != null)
                        {
                            OnSegmentCreated?.Invoke(idx++, lastTsFile);
                        }

                        lastTsFile = newTsPath;
                    }
                });

                // 3. 检查 ffmpeg 是否成功运行
                if (!success)
                    throw new Exception("FFmpeg process failed (non-zero exit code).");

                // 4. 检查 m3u8 是否生成
                if (!File.Exists(outputM3u8Path) || new FileInfo(outputM3u8Path).Length == 0)
                    throw new Exception("M3U8 file was not generated or is empty.");

                // 5. 最后补触发 TS 分段
                if (lastTsFile != null)
                {
                    // The last segment is announced only after both checks pass, so on a failed
                    // run handlers never see it.
                    OnSegmentCreated?.Invoke(idx++, lastTsFile);
                }
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("[HLS] Conversion failed: " + ex.Message);
                // A bare throw keeps the original exception type and stack, so callers can still
                // tell FileNotFound, IO and other errors apart after the log line.
                throw;
            }
        }
    }
}
