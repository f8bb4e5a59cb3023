using Core.Http;
using Core.Json;
using Service.FontService.Entity;
using System.Diagnostics;
using System.Net;

namespace Service.FontService
{
    /// <summary>
    /// Wraps the two GET calls to the font server: the full font list and its version. Both send
    /// the same version and platform headers, deserialize the body into FontData only on a 200
    /// response, and return null on any other status or exception, which callers treat as no data.
    /// </summary>
    internal class HttpFont
    {
        public static readonly string Host = "api.vendor.example";
        /// <summary>
        /// Both endpoint addresses are built once from Host.
        /// </summary>
        public static readonly string url_fonts = string.Format("https://{0}/api/allazo/font", Host);
        public static readonly string url_fonts_version = string.Format("https://{0}/api/allazo/font/version", Host);
        internal static FontData RequestFontData()
        {
            FontData fontData = null;
            try
            {
                // The font list request also repeats the platform as a query parameter.
                var http = new HttpReqNetClient(url_fonts+ "?platform=win","GET");
                http.AddHead("version", "2");
                http.AddHead("platform", "win");
                var response = http.GetHttpResponse("");
                if (response.ResponseCode == HttpStatusCode.OK)
                {
                    fontData = calriVioJsonConvert.DeserializeObject<FontData>(response.ResponseBody);

                }
            }
            catch (Exception ex)
            {
                // Failures are logged and swallowed, and null is returned.
                Trace.TraceInformation("RequestBackgroundData error:" + ex.Message);
            }
            return fontData;
        }

        internal static FontData FontUpdate()
        {
            FontData fontData = null;
            try
            {
                var http = new HttpReqNetClient(url_fonts_version, "GET");
                http.AddHead("version", "2");
                http.AddHead("platform", "win");
                var response = http.GetHttpResponse("");
                if (response.ResponseCode == HttpStatusCode.OK)
                {
                    // The version response is read into the same FontData shape; callers use only
                    // data.version from it.
                    fontData = calriVioJsonConvert.DeserializeObject<FontData>(response.ResponseBody);

                }
            }
            catch (Exception ex)
            {
                Trace.TraceInformation("UpdateBackground error:" + ex.Message);
            }
            return fontData;
        }
    }
}
