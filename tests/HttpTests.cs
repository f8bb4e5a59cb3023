using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Core.Downloader.Business;
using Core.Http;
using Xunit;

namespace Tests
{
    public class HttpTests : IDisposable
    {
        private readonly string dir = Directory.CreateTempSubdirectory("http-").FullName;
        private readonly LocalServer server;
        private readonly ManualResetEventSlim release = new ManualResetEventSlim();
        private readonly byte[] data = new byte[300000];
        private readonly string url;
        private byte[] received;

        public HttpTests()
        {
            new Random(1).NextBytes(data);
            server = new LocalServer(Serve);
            url = server.Url;
        }

        public void Dispose()
        {
            release.Set();
            server.Dispose();
            Directory.Delete(dir, true);
        }

        private void Serve(HttpListenerContext ctx)
        {
            var res = ctx.Response;
            switch (ctx.Request.Url.AbsolutePath)
            {
                case "/file":
                    res.ContentLength64 = data.Length;
                    res.OutputStream.Write(data);
                    break;
                case "/slow":
                    // Sends a first part, then the rest only when the test ends.
                    res.ContentLength64 = data.Length;
                    res.OutputStream.Write(data, 0, 1000);
                    res.OutputStream.Flush();
                    release.Wait(10000);
                    res.OutputStream.Write(data, 1000, data.Length - 1000);
                    break;
                case "/put":
                    var body = new MemoryStream();
                    ctx.Request.InputStream.CopyTo(body);
                    received = body.ToArray();
                    break;
                default:
                    res.StatusCode = 404;
                    break;
            }
        }

        [Fact]
        public void DownloadReportsProgressTo100AndWritesTheFile()
        {
            var path = Path.Combine(dir, "update.7z");
            var progress = new List<double>();
            var downloader = new Downloader();
            downloader.DownloadingCallback += (s, e) => progress.Add(e.CurrentProgressInPercent);

            Assert.True(downloader.Download(url + "file", path));
            Assert.Equal(100, progress[^1]);
            Assert.Equal(data, File.ReadAllBytes(path));
        }

        [Fact]
        public void StoppedOrFailedDownloadReturnsFalseAndLeavesNoFile()
        {
            var path = Path.Combine(dir, "source.zip");
            Assert.False(new Downloader().Download(url + "missing", path));
            Assert.False(File.Exists(path));

            var downloader = new Downloader();
            downloader.DownloadingCallback += (s, e) => downloader.Stop();
            Assert.False(downloader.Download(url + "slow", path));
            Assert.False(File.Exists(path));
        }

        [Fact]
        public async Task UploadAsyncPutsTheFileAndThrowsOnAnErrorStatus()
        {
            var path = Path.Combine(dir, "sound.wav");
            File.WriteAllBytes(path, data);

            Assert.True(await UploadFileUtil.UploadAsync(path, url + "put", new Dictionary<string, string>(), CancellationToken.None));
            Assert.Equal(data, received);
            await Assert.ThrowsAsync<HttpRequestException>(() => UploadFileUtil.UploadAsync(path, url + "missing", null, CancellationToken.None));
        }
    }
}
