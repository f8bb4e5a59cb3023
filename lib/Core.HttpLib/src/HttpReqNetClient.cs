using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;

namespace Core.Http
{
    /// <summary>
    /// One HTTP request: url, method and headers, sent synchronously. Any transport error gives a
    /// null response; an error status still gives a response with that code.
    /// </summary>
    public class HttpReqNetClient
    {
        private static readonly HttpClient client = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };
        private readonly string _url;
        private readonly string _method;
        private readonly Dictionary<string, string> _heads = new Dictionary<string, string>();

        public HttpReqNetClient(string url, string method)
        {
            _url = url;
            _method = method;
        }

        public void AddHead(string name, string value)
        {
            _heads[name] = value;
        }

        public HttpResponse GetHttpResponse(string data)
        {
            return GetHttpResponse(string.IsNullOrEmpty(data) ? null : Encoding.UTF8.GetBytes(data));
        }

        public HttpResponse GetHttpResponse(byte[] data)
        {
            return Send(_url, _method, data, 100000);
        }

        protected HttpResponse Send(string url, string method, byte[] data, int timeout)
        {
            try
            {
                using var request = new HttpRequestMessage(new HttpMethod(method), url);
                if (data != null)
                {
                    request.Content = new ByteArrayContent(data);
                }
                foreach (var head in _heads)
                {
                    // Content headers such as Content-Type belong to the body.
                    if (!request.Headers.TryAddWithoutValidation(head.Key, head.Value))
                    {
                        request.Content?.Headers.TryAddWithoutValidation(head.Key, head.Value);
                    }
                }
                using var cts = new CancellationTokenSource(timeout);
                using var response = client.Send(request, HttpCompletionOption.ResponseContentRead, cts.Token);
                using var body = new MemoryStream();
                response.Content.ReadAsStream(cts.Token).CopyTo(body);
                var bytes = body.ToArray();
                return new HttpResponse(null, response.StatusCode, Encoding.UTF8.GetString(bytes), response.Headers, bytes);
            }
            catch (Exception ex)
            {
                Trace.TraceWarning("Http request " + url + " failed: " + ex.Message);
                return null;
            }
        }
    }

    public class HttpReqNetClientExtend : HttpReqNetClient
    {
        public HttpReqNetClientExtend(string url) : base(url, "GET")
        {
        }

        /// <summary>
        /// GET url, or POST postData when it is given; the body bytes of a 200 answer, else null.
        /// </summary>
        public byte[] RequestHttpByteData(string url, int timeout, string postData, string contentType)
        {
            if (!string.IsNullOrEmpty(contentType))
            {
                AddHead("Content-Type", contentType);
            }
            bool post = !string.IsNullOrEmpty(postData);
            var response = Send(url, post ? "POST" : "GET", post ? Encoding.UTF8.GetBytes(postData) : null, timeout);
            return response?.ResponseCode == System.Net.HttpStatusCode.OK ? response.ResponseData : null;
        }
    }
}
