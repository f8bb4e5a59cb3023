using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Core.UMS;
using Core.UMS.Model;
using NamePipe.Core.IPC;
using Service.RTUploader;
using Service.RTUploader.ShareCloud;
using Xunit;

namespace Tests
{
    /// <summary>Cloud share upload (015) through the account stand-in's loopback store, and the muxer's bitrate rule.</summary>
    public class ServicesTests : IDisposable
    {
        private readonly string dir = Directory.CreateTempSubdirectory("services-").FullName;

        public void Dispose() => Directory.Delete(dir, true);

        [Fact]
        public async Task FailedSegmentsUploadOnceThereIsSpaceAndThePlaylistBecomesAShare()
        {
            Assert.True(UMSCenter.Instance.UMSRegister("share@example.com", "pw", "pw", "Share", true));
            var key = (await UMSCenter.UploadInitAsync("clip", 0, CancellationToken.None)).upload.upload_key;
            var session = new UploadSessionInfo { UploadKey = key, TotalTsCount = 2, m3u8Path = Path.Combine(dir, "clip.m3u8") };
            File.WriteAllLines(session.m3u8Path, new[] { "#EXTM3U", "#EXTINF:5.0,", "segment_000.ts", "#EXTINF:2.5,", "segment_001.ts", "#EXT-X-ENDLIST" });
            for (int i = 1; i <= 2; i++)
            {
                var name = $"segment_00{i - 1}.ts";
                File.WriteAllText(Path.Combine(dir, name), "ts" + i);
                session.WaitUploads[i] = new TSSessionInfo { index = i, filePath = Path.Combine(dir, name), fileName = name, fileSize = 1 };
            }
            var manager = new UploadManager(dir);

            // A free account has no cloud space: the first segment stops the run and nothing is retried.
            Assert.Equal(UploadResultEnum.InsufficientSpace, (await manager.RetryFailedUploadsAsync(session, dir, CancellationToken.None)).state);
            Assert.Equal(2, session.WaitUploads.Count);

            UMSCenter.SetAccountPlan("share@example.com", UserType.Paid, 10, 0);
            var state = await manager.RetryFailedUploadsAsync(session, dir, CancellationToken.None);

            Assert.Equal(UploadResultEnum.Success, state.state);
            Assert.Empty(session.WaitUploads);
            Assert.Equal(session.M3u8Url, state.data.share_url);
            using var http = new HttpClient();
            Assert.Equal("ts2", await http.GetStringAsync(session.uploadedTsUrls[2]));
            var playlist = (await http.GetStringAsync(session.M3u8Url)).Split('\n').Select(l => l.Trim()).ToList();
            Assert.Equal(new[] { session.uploadedTsUrls[1], session.uploadedTsUrls[2] }, playlist.Where(l => l.StartsWith("http")));
            Assert.Equal("#EXT-X-ENDLIST", playlist.Last(l => l != ""));
        }

        [Fact]
        public void BitrateFollowsResolutionFrameRateAndQuality()
        {
            VideoQualityManager.CalculateQuality(1920, 1080, 30, VideoQuality.High, out long bitrate, out int qmin, out int qmax);
            Assert.Equal((12_000_000L, 10, 15), (bitrate, qmin, qmax));
            // 1280x720 is the 720p row; 22 fps is nearest 20.
            VideoQualityManager.CalculateQuality(1280, 720, 22, VideoQuality.Low, out bitrate, out qmin, out qmax);
            Assert.Equal((3_150_000L, 19, 24), (bitrate, qmin, qmax));
            VideoQualityManager.CalculateQuality(0, 1080, 30, VideoQuality.High, out bitrate, out qmin, out qmax);
            Assert.Equal((0L, 0, 0), (bitrate, qmin, qmax));
        }
    }
}
