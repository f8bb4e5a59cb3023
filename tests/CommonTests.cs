using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Module.FeedBack.Uitilites;
using Utilities.AppTool;
using Utilities.Config;
using VidHacker_Common.Model;
using VidHacker_Common.UpdateConfig;
using VidHacker_Common.Utilities;
using VidHacker_Common.Utilities.EventClass;
using VidHacker_Common.Utilities.Events;
using Xunit;

namespace Tests
{
    /// <summary>026 common: update check, crash recovery check, feedback upload, event hub.</summary>
    public class CommonTests : IDisposable
    {
        private readonly string dir = Directory.CreateTempSubdirectory("common-").FullName;
        private readonly LocalServer server;
        private readonly string url;
        private int status = 200;
        private string answer = "";
        private byte[] body, file;

        public CommonTests()
        {
            server = new LocalServer(ctx =>
            {
                var ms = new MemoryStream();
                ctx.Request.InputStream.CopyTo(ms);
                body = ms.ToArray();
                ctx.Response.StatusCode = status;
                ctx.Response.OutputStream.Write(file ?? Encoding.UTF8.GetBytes(answer));
            });
            url = server.Url;
        }

        public void Dispose() => server.Dispose();

        [Fact]
        public void UpdateCheckReadsTheServedPlistOrFails()
        {
            // The offer decision after this reads WPF resources, so the check is run up to the parse.
            AutoUpdate._configUrl = url + "config.plist";
            answer = "<?xml version=\"1.0\"?><plist version=\"1.0\"><dict><key>win</key><dict><key>update</key><dict>"
                + "<key>product</key><dict><key>version</key><string>2.5.1</string><key>isNotify</key><string>false</string><key>min</key><string>20240101</string></dict>"
                + "<key>text</key><array><dict><key>language</key><string>en-US</string><key>packageUrl</key><string>http://x/setup.7z</string>"
                + "<key>text</key><array><string>Fixes</string></array></dict></array></dict></dict></dict></plist>";
            var info = new UpdateInfo();
            AutoUpdate.Instance.QueryServerUpdateInfo(info);
            Assert.Equal(UpdateStatueEnum.Success, info.UpdateState);
            Assert.Equal(new Version(2, 5, 1), info.AppVersion);
            Assert.False(info.IsNotify);
            Assert.Equal("20240101", info.MinTime);
            Assert.Equal("http://x/setup.7z", info.ReleaseLogList[0].NewExeDownloadUrl);
            Assert.Equal(new[] { "Fixes" }, info.ReleaseLogList[0].Details);

            status = 404;
            info = new UpdateInfo();
            AutoUpdate.Instance.QueryServerUpdateInfo(info);
            Assert.Equal(UpdateStatueEnum.Failed, info.UpdateState);
        }

        [Fact]
        public void ASkippedVersionIsNotOfferedAgainUntilANewerOneOrAnUpdate()
        {
            // As the update window saves "skip this version" (CheckUpdateViewModel.OnSkipCommand).
            ConfigTool.Instance.SetValueOfSecondNode(CRootKey.Setting, CSecondNodeKey.IsNotAccepetUpdate, true, false);
            ConfigTool.Instance.SetValueOfSecondNode(CRootKey.Setting, CSecondNodeKey.NotAccepetUpdateVersion, "2.5.1", false);
            Assert.True(AutoUpdate.IsSkippedVersion(new Version(2, 5, 1)));
            Assert.False(AutoUpdate.IsSkippedVersion(new Version(2, 6, 0)));

            // Choosing to update clears the skip.
            ConfigTool.Instance.SetValueOfSecondNode(CRootKey.Setting, CSecondNodeKey.IsNotAccepetUpdate, false, false);
            Assert.False(AutoUpdate.IsSkippedVersion(new Version(2, 5, 1)));
        }

        [Fact]
        public void RecoveryIsOfferedOnlyForAnUnfinishedRecordingWithSegments()
        {
            string project = Path.Combine(dir, "Project1"), recording = Path.Combine(project, "recording");
            Directory.CreateDirectory(recording);
            ConfigTool.Instance.SetValueOfSecondNode(CRootKey.BaseSetting, CSecondNodeKey.AllaZoProjectCacheFolder, project);
            bool repair = false, noCache;
            double size = 0;

            RecordErrorRecoveryUtil.CheckRecordErrorSpace(ref repair, ref size, out var model, out noCache);
            Assert.False(repair);
            Assert.True(noCache);
            Assert.Equal(project, model.FilePath);

            File.WriteAllText(Path.Combine(recording, "display-0.mp4.m3u8"), "#EXTM3U\nseg0.ts\n");
            File.WriteAllBytes(Path.Combine(recording, "seg0.ts"), new byte[100]);
            RecordErrorRecoveryUtil.CheckRecordErrorSpace(ref repair, ref size, out model, out noCache);
            Assert.True(repair);
            Assert.Equal((100 + 16) * 2, size);

            File.WriteAllText(Path.Combine(recording, "metadata.json"), "{\"sessions\":[{\"durationMs\":5000}]}");
            RecordErrorRecoveryUtil.CheckRecordErrorSpace(ref repair, ref size, out model, out noCache);
            Assert.False(repair);
            Assert.Null(model);
        }

        [Fact]
        public void WelcomeResourceIsUnpackedOnceDownloadedAndFetchedAgainAfterAFailure()
        {
            var zip = new MemoryStream();
            using (var archive = new ZipArchive(zip, ZipArchiveMode.Create, true))
            using (var writer = new StreamWriter(archive.CreateEntry("res/intro.txt").Open()))
                writer.Write("hello");
            var welcome = new DownloadResouce();

            status = 404;
            Assert.False(welcome.DownLoadFile(url + "res.zip"));
            (status, file) = (200, zip.ToArray());
            Assert.True(welcome.DownLoadFile(url + "res.zip"));
            Assert.Equal("hello", File.ReadAllText(Path.Combine(ApplicationTool.GetAppDataTempPath(), "welcome", "res", "intro.txt")));
        }

        [Fact]
        public async Task FeedbackIsPostedAsMultipartWithTheLogs()
        {
            FeedbackUpload.uploadUrl = url + "feedback";
            string logs = Path.Combine(dir, "logs.zip");
            File.WriteAllText(logs, "LOGDATA");
            answer = "{\"code\":0}";
            string result = null;
            await new FeedbackUpload().FormUploadAsync(new Dictionary<string, string> { ["email"] = "a@b.c", ["body"] = "It broke" },
                new FBUploadModel(logs, null), null, r => result = r);
            Assert.Equal(answer, result);
            string sent = Encoding.UTF8.GetString(body);
            Assert.Contains("name=\"body\"\r\n\r\nIt broke\r\n", sent);
            Assert.Contains("filename=\"logs.zip\"\r\n\r\nLOGDATA\r\n--", sent);

            status = 422;
            await new FeedbackUpload().FormUploadAsync(null, new FBUploadModel(null, null), null, r => result = r);
            Assert.Equal("422", result);
        }

        [Fact]
        public void EventHubDeliversToSubscribersUntilUnsubscribed()
        {
            var hub = new EventAggregator();
            Assert.Same(hub.GetEvent<ApplyPresetMeaasge>(), hub.GetEvent<ApplyPresetMeaasge>());
            var got = new List<string>();
            Action<string> handler = got.Add;
            var preset = hub.GetEvent<ApplyPresetMeaasge>();
            preset.Subscribe(handler, VidHacker_Common.Utilities.Event.ThreadOption.PublisherThread, true);
            preset.Publish("dir1");
            preset.Unsubscribe(handler);
            preset.Publish("dir2");
            Assert.Equal(new[] { "dir1" }, got);
        }
    }
}
