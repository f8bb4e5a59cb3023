using System;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Threading;

namespace Core.Downloader.Business
{
    public class DownloadingInfoEventArgs : EventArgs
    {
        public DownloadingInfoEventArgs(double currentProgressInPercent)
        {
            CurrentProgressInPercent = currentProgressInPercent;
        }

        public double CurrentProgressInPercent { get; }
    }

    /// <summary>
    /// Downloads one url to a file, blocking. A failed or stopped download returns false and
    /// leaves no file behind.
    /// </summary>
    public class Downloader
    {
        private static readonly HttpClient client = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };
        private readonly CancellationTokenSource _cts = new CancellationTokenSource();

        public event EventHandler<DownloadingInfoEventArgs> DownloadingCallback;

        public bool Download(string url, string path)
        {
            bool done = false, opened = false;
            try
            {
                using var response = client.GetAsync(url, HttpCompletionOption.ResponseHeadersRead, _cts.Token).GetAwaiter().GetResult();
                response.EnsureSuccessStatusCode();
                long total = response.Content.Headers.ContentLength ?? -1;
                using (var source = response.Content.ReadAsStream(_cts.Token))
                using (var target = new FileStream(path, FileMode.Create, FileAccess.Write))
                {
                    opened = true;
                    var buffer = new byte[81920];
                    long received = 0;
                    int read;
                    while ((read = source.ReadAsync(buffer, 0, buffer.Length, _cts.Token).GetAwaiter().GetResult()) > 0)
                    {
                        target.Write(buffer, 0, read);
                        received += read;
                        if (total > 0)
                        {
                            DownloadingCallback?.Invoke(this, new DownloadingInfoEventArgs(received * 100.0 / total));
                        }
                    }
                }
                if (total <= 0)
                {
                    DownloadingCallback?.Invoke(this, new DownloadingInfoEventArgs(100));
                }
                done = true;
            }
            catch (Exception ex)
            {
                Trace.TraceWarning("Download " + url + " failed: " + ex.Message);
            }
            if (!done && opened)
            {
                File.Delete(path);
            }
            return done;
        }

        public void Stop()
        {
            _cts.Cancel();
        }
    }
}
