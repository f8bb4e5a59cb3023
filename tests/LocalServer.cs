using System;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace Tests
{
    /// <summary>An HTTP server on 127.0.0.1 at a free port; the handler answers each request in turn.</summary>
    public sealed class LocalServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();

        /// <summary>Such as "http://127.0.0.1:40123/".</summary>
        public string Url { get; }

        public LocalServer(Action<HttpListenerContext> handle)
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Url = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/";
            probe.Stop();
            listener.Prefixes.Add(Url);
            listener.Start();
            Task.Run(async () =>
            {
                while (listener.IsListening)
                {
                    try
                    {
                        var ctx = await listener.GetContextAsync();
                        handle(ctx);
                        ctx.Response.Close();
                    }
                    catch (Exception)
                    {
                    }
                }
            });
        }

        public void Stop() => listener.Stop();

        public void Dispose() => listener.Close();
    }
}
