/*
 * Sends a local audio file through a remote sound-enhancement task and saves the processed result.
 * The file is uploaded to a presigned storage URL, and the task is started with its storage URL
 * and duration. The task status is then polled until it leaves the pending state, and reported
 * points are copied into the shared UMSCenter.PointsInfo along the way. The returned int is 0 on
 * success and a parsed UMSCenter.LastErrorCode when the task cannot start. Every other failure or
 * cancellation returns 9999.
 */
using Core.Downloader.Business;
using Core.Http;
using Core.UMS;
using Core.UMS.Model;
using System.Diagnostics;
using Utilities.Extensions;

namespace Service.AudioToText
{
    public class SoundService : ISoundService
    {
        /// <summary>
        /// Callers cannot tell a cancellation from other failures, because both yield 9999.
        /// </summary>
        public async Task<int> ProcessSound(string soundPath, string savePath, int duration, CancellationToken token)
        {
            string downloadUrl;
            PresignedResponse response = await UMSCenter.CreateStoragePreSigned(Path.GetFileName(soundPath), token);
            if (response != null)
            {
                string? presignedUrl = response.Data.presigned_url;
                bool isUploaded = await UploadFileUtil.UploadAsync(soundPath, presignedUrl, response.Data.Headers, token);
                if (isUploaded)
                {
                    AISoundBeautyResponse.AISoundBeautyData soundData = await UMSCenter.SoundBeauty(duration, response.Data.storage_url, token);
                    if (soundData != null)
                    {
                        SoundBeautyRetrieveResponse soundResponse = null;
                        int time = 0;
                        // Polls every 10 seconds while the task status is 0; any other status ends
                        // the loop. A null response keeps polling at the same interval unless the
                        // token is cancelled.
                        while (true)
                        {
                            soundResponse = await UMSCenter.Retrieve<SoundBeautyRetrieveResponse>(soundData.CloudService, soundData.TaskId, token);
                            if (soundResponse != null)
                            {
                                // A missing Data ends polling; the success check below then fails,
                                // and the method returns 9999.
                                if (soundResponse.Data == null)
                                {
                                    break;
                                }
                                // Points are copied field by field into the shared static object
                                // on each poll, so other readers of UMSCenter.PointsInfo see the
                                // balance change while the task runs.
                                if (soundResponse.Data.PointsInfo != null)
                                {
                                    UMSCenter.PointsInfo.total = soundResponse.Data.PointsInfo.total;
                                    UMSCenter.PointsInfo.used = soundResponse.Data.PointsInfo.used;
                                    UMSCenter.PointsInfo.remain = soundResponse.Data.PointsInfo.remain;
                                }
                                Trace.TraceInformation($"Get soundResponse State:{soundResponse.Data.TaskStatus}");
                                if (soundResponse.Data.TaskStatus != 0)
                                {
                                    break;
                                }
                                else
                                {
                                    Trace.TraceInformation($"Get ProcessSound Retrieve Time:{time++}");
                                    await Task.Delay(10000);
                                }
                            }
                            else
                            {
                                if (token.IsCancellationRequested)
                                {
                                    break;
                                }
                                await Task.Delay(10000);
                            }
                        }
                        if (token.IsCancellationRequested)
                        {
                            Trace.TraceInformation("Sound Beauty Canceled When Retrieve!");
                            return 9999;
                        }
                        // soundResponse is non-null here, since the loop leaves with null only
                        // through the cancellation branch handled above. Only status 1 with a task
                        // response counts as success; any other non-zero status falls through to
                        // 9999.
                        if (soundResponse.Code == 200 && soundResponse.Data != null && soundResponse.Data.TaskStatus == 1 && soundResponse.Data.TaskResponse != null)
                        {
                            Trace.TraceInformation("Sound Beauty Data Save Success!");
                            SoundResultData soundResult = soundResponse.Data.TaskResponse;
                            // Only the first result URL is used; a null or empty ResultUrls gives
                            // null and skips the download.
                            downloadUrl = soundResult.ResultUrls?.FirstOrDefault();
                            if (!downloadUrl.IsNullOrEmpty())
                            {
                                // The download runs on a pool thread. Its outcome is judged only
                                // by whether a file exists at savePath afterwards.
                                await Task.Run(() =>
                                {
                                    Downloader downloader = new Downloader();
                                    downloader.Download(downloadUrl, savePath);
                                });
                                return File.Exists(savePath) ? 0 : 9999;
                            }
                            Trace.TraceInformation("Sound Beauty Data Save url is null!");
                        }
                    }
                    else
                    {
                        int errorCode;
                        // A failed start returns the server code when LastErrorCode parses as an
                        // int, for example 4100 from the text 4100; otherwise it returns 9999.
                        if (!int.TryParse(UMSCenter.LastErrorCode, out errorCode))
                        {
                            errorCode = 9999;
                        }
                        return errorCode;
                    }
                }
            }
            return 9999;
        }
    }
}
