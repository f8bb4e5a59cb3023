/*
 * Converts an MP4 to HLS, uploads every .ts segment and then the rewritten playlist to cloud
 * storage through presigned URLs, and reports the outcome as an UploadState. RunFullUploadAsync
 * drives the job: ToHlsConverter fills session.WaitUploads as segments appear, and UMSCenter
 * supplies an upload key and per-file presigned URLs. UploadWithRetryAsync removes each uploaded
 * segment from WaitUploads and records its cloud URL. The playlist's .ts lines are then swapped
 * for those URLs before it is uploaded and registered. A partly failed session is handed back so
 * RetryFailedUploadsAsync can finish it later, and Dispose deletes the whole output directory.
 */
using Core.UMS;
using Core.UMS.Model;
using Core.UMS.Model.ShareModels;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Utilities;
using Utilities.Exceptions;
using Utilities.FileOperation;
using Utilities.FFmpeg;
using Utilities.UnitConversion;
using System.Runtime.InteropServices;

namespace Service.RTUploader.ShareCloud
{
    public class UploadManager : IDisposable
    {
        /// <summary>
        /// Kept so RetryFailedUploadsAsync can build a fresh semaphore of the same size.
        /// </summary>
        private readonly int concurrency;
        public Action<int, double> OnSliceProgress { get; set; }
        public event Action<int, double> OnUploadProgress;
        /// <summary>
        /// Counts total attempts per file, not extra retries: three tries with waits of 1 and 2
        /// seconds between them.
        /// </summary>
        private readonly int maxRetry = 3;
        private bool disposed = false;
        /// <summary>
        /// Shared by every segment upload of RunFullUploadAsync, so at most concurrency PUT
        /// requests run at once.
        /// </summary>
        private SemaphoreSlim semaphore;
        private string outputDir;
        private readonly Regex tsRegex = new Regex(@"Opening '(.*\.ts)' for writing", RegexOptions.Compiled);
        /// <summary>
        /// concurrency must be positive: a negative value makes SemaphoreSlim throw, and zero
        /// leaves every upload waiting.
        /// </summary>
        public UploadManager(string outputDir, int concurrency = 4)
        {
            this.concurrency = concurrency;
            semaphore = new SemaphoreSlim(concurrency);
            this.outputDir = outputDir;
        }
        public async Task RunFullUploadAsync(string inputMp4Path, Func<UploadState, Task> reportDone, CancellationToken cancellationToken)
        {
            var session = new UploadSessionInfo();
            //  outputDir 自动创建
            if (string.IsNullOrEmpty(outputDir))
            {
                // The random folder replaces the field, so Dispose later deletes it as well.
                outputDir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            }
            if (!Directory.Exists(outputDir))
            {
                Directory.CreateDirectory(outputDir);
            }

            var m3u8Filename = Path.GetFileNameWithoutExtension(inputMp4Path) + ".m3u8";
            session.m3u8Path = Path.Combine(outputDir, m3u8Filename);


            var _converter = new ToHlsConverter();
            session.totalMB = 0;
            // Runs once per finished segment. An exception here, including cancellation, is only
            // logged, so that segment is left out of WaitUploads while the conversion carries on.
            _converter.OnSegmentCreated += (idx, tsFile) =>
            {
                var tsSession = new TSSessionInfo
                {
                    index = idx,
                    filePath = tsFile,
                    uploudKey = session.UploadKey
                };
                try
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    // The size in MB is summed unrounded into totalMB but stored rounded up per
                    // segment, so 2.3 MB is sent to the presign call as 3.
                    var fileSize = UnitTool.GetFileSize(tsFile, UnitType.MByte);
                    session.totalMB += fileSize;
                    tsSession.fileSize = (int)System.Math.Ceiling(fileSize);
                    tsSession.fileName = Path.GetFileName(tsFile);
                    session.WaitUploads[idx] = tsSession;
                    // Assumes 5-second segments against a 300-second scale: index 12 gives 60/300
                    // = 0.2, and from index 60 on the value stays at 1.
                    var value = System.Math.Min(1, idx * 5 / (300 * 1.0));
                    OnSliceProgress?.Invoke(idx, value);

                }
                catch (Exception ex)
                {
                    Trace.TraceWarning($"Create TS Segment Error:{ex}!");
                }
            };

            try
            {
                await _converter.ConvertToHlsAsync1(inputMp4Path, outputDir, m3u8Filename, "segment_%03d.ts");
            }
            catch (FileNotFoundException ex)
            {
                Trace.TraceWarning($"File Not Found: {ex.FileName}\n{ex.Message}");
                await reportDone?.Invoke(new UploadState { state = UploadResultEnum.FileNotFound });
                return;
            }
            catch (UnauthorizedAccessException ex)
            {
                Trace.TraceWarning($"UnauthorizedAccess EX: {ex.Message}");
                await reportDone?.Invoke(new UploadState { state = UploadResultEnum.UnauthorizedAccess });
                return;
            }
            catch (IOException ex)
            {
                Trace.TraceWarning($"IO Error: {ex.Message}");
                await reportDone?.Invoke(new UploadState { state = UploadResultEnum.IOError });
                return;
            }
            catch (OperationCanceledException ex)
            {
                Trace.TraceWarning($"User Canceled Ts !");
                await reportDone?.Invoke(new UploadState { state = UploadResultEnum.IOError });
                return;
            }
            catch (Exception ex)
            {
                Trace.TraceWarning($"HLS Convert Error: {ex.Message}");
                await reportDone?.Invoke(new UploadState { state = UploadResultEnum.UnknownError });
                return;
            }

            // Upload info
            try
            {
                var value = Core.UMS.UMSCenter.CloudInfo.available;
                // Allows a margin of 10 below the rounded-up total: 123.4 MB of segments rounds to
                // 124, so an available value of 114 or more passes.
                if (value < System.Math.Ceiling(session.totalMB) - 10)
                {
                    await reportDone?.Invoke(new UploadState { state = UploadResultEnum.InsufficientSpace });
                    return;
                }
                // Fixed before any upload removes entries, so it stays the denominator for the
                // progress ratio in UploadWithRetryAsync.
                session.TotalTsCount = session.WaitUploads.Count;
                var updateFileName = Path.GetFileNameWithoutExtension(m3u8Filename);
                if (updateFileName?.Length > 64)
                {
                    updateFileName = updateFileName.Substring(0, 64);
                }
                // The size sent is the rounded-up segment total. If no data comes back, UploadKey
                // keeps its previous value and the uploads still proceed with it.
                var uploadData = await UMSCenter.UploadInitAsync(updateFileName, (int)System.Math.Ceiling(session.totalMB), cancellationToken);
                if (uploadData != null)
                {
                    session.UploadKey = uploadData.upload.upload_key;
                }
                var tsTasks = new List<Task>();
                // Each task starts as it is added and waits on the shared semaphore. The
                // cancellation check only stops new tasks from being added, and returning there
                // leaves the tasks already started running unawaited.
                foreach (var ts in session.WaitUploads)
                {
                    if (cancellationToken.IsCancellationRequested)
                    {
                        await reportDone?.Invoke(new UploadState { state = UploadResultEnum.UserCancel });
                        return;
                    }
                    tsTasks.Add(UploadWithRetryAsync(ts.Value, semaphore, session, cancellationToken));
                }
                await Task.WhenAll(tsTasks);

                // Successful uploads remove themselves from WaitUploads, so any entry left after
                // WhenAll failed; returning the session with PartFailed lets
                // RetryFailedUploadsAsync resume from these entries.
                if (session.WaitUploads.Count > 0)
                {
                    foreach (var ts in session.WaitUploads)
                    {
                        Console.WriteLine($"❌ 上传失败: {ts.Key}");
                    }
                    if (cancellationToken.IsCancellationRequested)
                    {
                        await reportDone?.Invoke(new UploadState { state = UploadResultEnum.UserCancel });
                        return;
                    }
                    await reportDone.Invoke(new UploadState { state = UploadResultEnum.PartFailed, session = session });
                    return;
                }
                // 1. 创建备份文件路径
                var tempFilePath = Path.Combine(outputDir, "Temp.m3u8");
                FileTool.DeleteFile(tempFilePath);
                // The original playlist is moved aside so the rewritten one can take its path; any
                // earlier Temp.m3u8 is deleted first because File.Move will not overwrite.
                File.Move(session.m3u8Path, tempFilePath);
                int oldtsIdx = 1;
                var modifiedLines = File.ReadLines(tempFilePath).Select(line =>
                {
                    if (line.EndsWith(".ts"))
                    {
                        // The counter starts at 1 and advances only on .ts lines, matching the
                        // 1-based indices the converter raised in the order segments were opened.
                        // For example, the second .ts line becomes uploadedTsUrls[2]. A line
                        // without a recorded URL is kept unchanged.
                        return session.uploadedTsUrls.TryGetValue(oldtsIdx++, out var newUrl) ? newUrl : line;
                    }
                    return line;
                });
                // ReadLines and Select are lazy, so the temp file is read while the new playlist
                // is written.
                File.WriteAllLines(session.m3u8Path, modifiedLines);
                var m3u8Size = UnitTool.GetFileSize(session.m3u8Path, UnitType.MByte);
                // Playlist size is added after the rewrite, so UploadCreateAsync receives segments
                // plus the final playlist, rounded up.
                session.totalMB += m3u8Size;
                var m3Data = await UMSCenter.GeUploadPresignedAsync(updateFileName, "application/vnd.apple.mpegurl", (int)System.Math.Ceiling(m3u8Size), session.UploadKey, cancellationToken);
                if (cancellationToken.IsCancellationRequested)
                {
                    await reportDone?.Invoke(new UploadState { state = UploadResultEnum.UserCancel });
                    return;
                }
                if (m3Data != null)
                {
                    await UploadFileWithRetryAsync(session.m3u8Path, m3Data.upload, session, cancellationToken);
                    if (cancellationToken.IsCancellationRequested)
                    {
                        await reportDone?.Invoke(new UploadState { state = UploadResultEnum.UserCancel });
                        return;
                    }
                    // UploadFileWithRetryAsync sets M3u8Url only after a successful PUT, so an
                    // empty value means the playlist upload failed or was cancelled.
                    if (!string.IsNullOrEmpty(session.M3u8Url))
                    {
                        var createResult = await UMSCenter.UploadCreateAsync(session.UploadKey, updateFileName, (int)System.Math.Ceiling(session.totalMB), session.M3u8Url, cancellationToken);
                        if (cancellationToken.IsCancellationRequested)
                        {
                            await reportDone?.Invoke(new UploadState { state = UploadResultEnum.UserCancel });
                            return;
                        }
                        await reportDone.Invoke(new UploadState { state = UploadResultEnum.Success, data = createResult });
                    }
                    else
                    {
                        await reportDone.Invoke(new UploadState { state = UploadResultEnum.PartFailed, session = session });
                    }
                }
                else
                {
                    await reportDone.Invoke(new UploadState { state = UploadResultEnum.PartFailed, session = session });
                } 
            }
            catch (InsufficientSpaceException ex)
            {
                // Reported with the session so the caller still holds the collected segment state.
                await reportDone.Invoke(new UploadState { state = UploadResultEnum.InsufficientSpace, session = session });
                return;
            }
            catch (Exception ex)
            {
                Trace.TraceWarning($"Upload Exception:{ex}");
                await reportDone.Invoke(new UploadState { state = UploadResultEnum.UnknownError, session = session });
                return;
            }

        }
        /// <summary>
        /// Finishes a session left by a PartFailed result: it re-uploads what remains in
        /// WaitUploads, then rewrites, uploads and registers the playlist as RunFullUploadAsync
        /// does. outputDir must be the folder holding the session's playlist, since Temp.m3u8 is
        /// created there.
        /// </summary>
        public async Task<UploadState> RetryFailedUploadsAsync(UploadSessionInfo session, string outputDir, CancellationToken cancellationToken)
        {
            try
            {
                // A new semaphore of the original size, separate from the field, limits this retry
                // batch.
                var semaphore = new SemaphoreSlim(this.concurrency);
                // 重试 TS 上传
                if (session.WaitUploads.Any())
                {
                    await Task.WhenAll(session.WaitUploads.Values.Select(tsName => UploadWithRetryAsync(tsName, semaphore, session, cancellationToken)).ToList());
                    if (cancellationToken.IsCancellationRequested)
                    {

                        return new UploadState { state = UploadResultEnum.UserCancel };
                    }
                }

                if (session.WaitUploads.Count > 0)
                {
                    if (cancellationToken.IsCancellationRequested)
                    {
                        return new UploadState { state = UploadResultEnum.UserCancel };
                    }
                    Console.WriteLine("⚠️ 重试后仍有失败的分片:");
                    foreach (var ts in session.WaitUploads)
                        Console.WriteLine($" - {ts.Key}");
                    return new UploadState { state = UploadResultEnum.PartFailed };
                }

                Console.WriteLine("✔ 所有失败分片重新上传成功。");
                var tempFilePath = Path.Combine(outputDir, "Temp.m3u8");
                // Unlike the full run, the presign name here keeps the .m3u8 extension, while
                // UploadCreateAsync below gets the name without it.
                var fileName = Path.GetFileName(session.m3u8Path);
                FileTool.DeleteFile(tempFilePath);
                File.Move(session.m3u8Path, tempFilePath);
                int oldtsIdx = 1;
                // 读取 tempFilePath，每一行作为ts 名称，然后替换为上传的URL
                var modifiedLines = File.ReadLines(tempFilePath).Select(line =>
                {
                    if (line.EndsWith(".ts"))
                    {
                        return session.uploadedTsUrls.TryGetValue(oldtsIdx++, out var newUrl) ? newUrl : line;
                    }
                    return line;
                });

                // ✅ 写入到原始 m3u8 文件
                File.WriteAllLines(session.m3u8Path, modifiedLines);

                if (cancellationToken.IsCancellationRequested)
                {
                    return new UploadState { state = UploadResultEnum.UserCancel };
                }
                var m3u8Size = UnitTool.GetFileSize(session.m3u8Path, UnitType.MByte);
                // Kept local, so session.totalMB is not changed and a repeated retry starts from
                // the same segment total.
                var TotalSize = session.totalMB + m3u8Size;
                var m3Data = await UMSCenter.GeUploadPresignedAsync(fileName,
                    "application/vnd.apple.mpegurl", (int)System.Math.Ceiling(m3u8Size), session.UploadKey, cancellationToken);
                if (cancellationToken.IsCancellationRequested)
                {
                    return new UploadState { state = UploadResultEnum.UserCancel };
                }
                if (m3Data != null)
                {
                    await UploadFileWithRetryAsync(session.m3u8Path, m3Data.upload, session, cancellationToken);
                    if (cancellationToken.IsCancellationRequested)
                    {
                        return new UploadState { state = UploadResultEnum.UserCancel };
                    }
                    if (!string.IsNullOrEmpty(session.M3u8Url))
                    {

                        var createResult = await UMSCenter.UploadCreateAsync(session.UploadKey, Path.GetFileNameWithoutExtension(session.m3u8Path), (int)System.Math.Ceiling(TotalSize), session.M3u8Url, cancellationToken);
                        if (cancellationToken.IsCancellationRequested)
                        {
                            return new UploadState { state = UploadResultEnum.UserCancel };
                        }
                        // This is the one place that reports a final value of 1; per-segment
                        // progress stops at 0.99.
                        this.OnUploadProgress?.Invoke(0, 1);
                        return new UploadState { state = UploadResultEnum.Success, data = createResult };
                    }
                    else
                    {
                        return new UploadState { state = UploadResultEnum.UnknownError, session = session };
                    }

                }
                else
                {
                    return new UploadState { state = UploadResultEnum.PartFailed, session = session };
                }               
            }
            catch (InsufficientSpaceException ex)
            {
                return new UploadState { state = UploadResultEnum.InsufficientSpace, session = session };
            }
            catch (Exception ex)
            {
                Trace.TraceWarning($"Retry Upload Exception:{ex}");
                return new UploadState { state = UploadResultEnum.UnknownError, session = session };
            }
        }
        /// <summary>
        /// Uploads one segment: fetches a presigned URL once, then PUTs the file up to maxRetry
        /// times. Success is signalled only through the session, by storing the cloud URL under the
        /// segment index and removing the entry from WaitUploads. A null presign response,
        /// cancellation or three failures return quietly and leave the entry for a later retry.
        /// </summary>
        private async Task UploadWithRetryAsync(TSSessionInfo tsSession, SemaphoreSlim semaphore, UploadSessionInfo session, CancellationToken token = default)
        {
            // WaitAsync is not given the token, so a cancelled upload still waits for a free slot
            // before returning; finally always releases the slot.
            await semaphore.WaitAsync();
            try
            {
                if (token.IsCancellationRequested)
                {
                    return;
                }
                var data = await UMSCenter.GeUploadPresignedAsync(tsSession.fileName,
                    "video/mp2t", tsSession.fileSize, session.UploadKey, token);
                if (data == null)
                {
                    return;
                };

                var tsUrl = data.upload.presigned_url;

                int attempt = 1;
                while (attempt <= maxRetry)
                {
                    if (token.IsCancellationRequested)
                    {
                        return;
                    }

                    try
                    {
                        // A fresh client and file stream are made for each attempt, since a send
                        // consumes the stream content and it cannot be resent.
                        using var client = new HttpClient();
                        using var stream = File.OpenRead(tsSession.filePath);
                        var request = new HttpRequestMessage(HttpMethod.Put, tsUrl)
                        {
                            Content = new StreamContent(stream)
                        };

                        var resp = await client.SendAsync(request, token);
                        if (token.IsCancellationRequested)
                        {
                            return;
                        }
                        resp.EnsureSuccessStatusCode();
                        session.uploadedTsUrls[tsSession.index] = data.upload.cloud_url;
                        session.WaitUploads.TryRemove(tsSession.index, out _);
                        // Scaled by 0.99 so segment progress never reaches 1 before the playlist
                        // is done: 3 of 10 segments gives 0.3 × 0.99 = 0.297.
                        var value = session.uploadedTsUrls.Count * 1.0 / session.TotalTsCount * 0.99;
                        OnUploadProgress?.Invoke(tsSession.index, value);
                        Console.WriteLine($"✔ Uploaded: {tsSession.index}");
                        break; // 成功就退出循环
                    }
                    catch (InsufficientSpaceException ex)
                    {
                        throw; // ← 不再重试！
                    }
                    catch (Exception ex)
                    {
                        Trace.TraceWarning($" Upload failed (attempt {attempt}) for {tsSession.index}: {ex.Message}");
                        if (attempt == maxRetry || token.IsCancellationRequested)
                        {
                            break;
                        }

                        // Backoff grows with the attempt: 1 s after the first failure, 2 s after
                        // the second. Cancellation during this delay throws out of the method, and
                        // a WhenAll caller sees it as an exception.
                        await Task.Delay(1000 * attempt, token);
                    }
                    attempt++;
                }

            }
            catch (InsufficientSpaceException ex)
            {
                throw; // ← 不再重试！
            }
            finally
            {
                semaphore.Release();
            }
        }
        /// <summary>
        /// Uploads the playlist with the same retry and backoff as segments. Success is signalled
        /// only by setting session.M3u8Url; failure or cancellation just returns.
        /// </summary>
        private async Task UploadFileWithRetryAsync(string filePath, Upload2 upload, UploadSessionInfo session, CancellationToken cancellationToken)
        {
            int attempt = 1;
            while (attempt <= maxRetry)
            {
                if (cancellationToken.IsCancellationRequested)
                {
                    return;
                }
                try
                {
                    using var client = new HttpClient();
                    using var stream = File.OpenRead(filePath);
                    var request = new HttpRequestMessage(HttpMethod.Put, upload.presigned_url)
                    {
                        Content = new StreamContent(stream)
                    };

                    var resp = await client.SendAsync(request, cancellationToken);
                    if (cancellationToken.IsCancellationRequested)
                    {
                        break;
                    }
                    resp.EnsureSuccessStatusCode();
                    session.M3u8Url = upload.cloud_url;
                    Console.WriteLine("✔ m3u8 uploaded.");
                    break;
                }
                catch (Exception ex)
                {
                    Console.WriteLine($"❌ m3u8 upload failed (attempt {attempt}): {ex.Message}");
                    if (attempt == maxRetry || cancellationToken.IsCancellationRequested)
                    {
                        return;
                    }
                    await Task.Delay(1000 * attempt, cancellationToken);
                }
                attempt++;
            }
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// The output directory is deleted whenever this runs, with disposing true or false; only
        /// releasing the semaphore depends on disposing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    semaphore?.Dispose();
                    semaphore = null;
                }
                CleanupOutputDirectory(outputDir);
                disposed = true;
            }
        }
        private void CleanupOutputDirectory(string outputDir)
        {
            try
            {
                // DeleteFolder's callback logs delete errors, and the outer catch covers anything
                // it throws, so cleanup errors do not escape Dispose.
                if (DirectoryTool.DeleteFolder(outputDir, (ex) =>
                {
                    Trace.TraceWarning($"Delete Temp Output File Ex:{ex}");
                }))
                {
                    Console.WriteLine($"✔ 已删除输出目录：{outputDir}");
                }

            }
            catch (Exception ex)
            {
                Console.WriteLine($"⚠ 删除输出目录失败：{outputDir} - {ex.Message}");
            }
        }
    }
}
