using System.Net;
using System.Net.Http.Headers;

namespace Core.Http
{
    /// <summary>
    /// 请求响应结果: status code and the body, as text and as bytes
    /// </summary>
    public class HttpResponse
    {
        public HttpResponse(HttpWebResponse response, HttpStatusCode responseCode, string responseBody, HttpResponseHeaders headers, byte[] responseData)
        {
            ResponseCode = responseCode;
            ResponseBody = responseBody;
            ResponseData = responseData;
        }

        public HttpStatusCode ResponseCode { get; }

        public string ResponseBody { get; }

        public byte[] ResponseData { get; }
    }
}
