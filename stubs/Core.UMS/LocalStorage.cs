// Stand-in for the account service's cloud storage (part of the Core.UMS stand-in): the upload links
// point at a small HTTP server on this machine's loopback, started on first use, that keeps PUT files
// under UMSStorage in the app's config folder and serves them back on GET while the process runs.
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Utilities.AppTool;

namespace Core.UMS
{
    internal static class LocalStorage
    {
        static readonly object Gate = new object();
        static HttpListener listener;
        static string prefix;
        static string Root => Path.Combine(ApplicationTool.GetAppConfigSaveFolderPath(), "UMSStorage");

        /// <summary>The upload/download URL of a stored file; key is a relative path like "cloud/id/name".</summary>
        internal static string Url(string key)
        {
            lock (Gate)
            {
                if (listener == null)
                {
                    var probe = new TcpListener(IPAddress.Loopback, 0);
                    probe.Start();
                    int port = ((IPEndPoint)probe.LocalEndpoint).Port;
                    probe.Stop();
                    prefix = $"http://localhost:{port}/";
                    listener = new HttpListener();
                    listener.Prefixes.Add(prefix);
                    listener.Start();
                    Task.Run(async () =>
                    {
                        while (true)
                        {
                            var c = await listener.GetContextAsync();
                            _ = Task.Run(() => Handle(c));
                        }
                    });
                }
            }
            return prefix + string.Join("/", Array.ConvertAll(key.Split('/'), Uri.EscapeDataString));
        }

        internal static bool Exists(string url) => prefix != null && url != null && url.StartsWith(prefix) && File.Exists(PathOf(new Uri(url).AbsolutePath));

        internal static void Delete(string key)
        {
            var dir = PathOf(key);
            if (dir != null && Directory.Exists(dir)) Directory.Delete(dir, true);
        }

        static string PathOf(string urlPath)
        {
            var rel = Uri.UnescapeDataString(urlPath).TrimStart('/');
            return rel.Contains("..") ? null : Path.Combine(Root, rel);
        }

        static void Handle(HttpListenerContext c)
        {
            var path = PathOf(c.Request.Url.AbsolutePath);
            try
            {
                if (path != null && c.Request.HttpMethod == "PUT")
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(path));
                    using var f = File.Create(path);
                    c.Request.InputStream.CopyTo(f);
                }
                else if (path != null && c.Request.HttpMethod == "GET" && File.Exists(path))
                {
                    using var f = File.OpenRead(path);
                    c.Response.ContentLength64 = f.Length;
                    f.CopyTo(c.Response.OutputStream);
                }
                else
                {
                    c.Response.StatusCode = 404;
                }
                c.Response.Close();
            }
            catch (Exception ex)
            {
                Trace.TraceWarning($"UMS storage: {c.Request.HttpMethod} {path}: {ex.Message}");
                c.Response.Abort();
            }
        }
    }
}
