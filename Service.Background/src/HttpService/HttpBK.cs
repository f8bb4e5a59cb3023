/*
 * Fetches the background-material and music catalogues, and their version records, from the
 * content server with HTTP GET requests and deserializes each JSON reply into BackgroundData or
 * BGMData. Each of the four methods builds its request the same way, with the headers version=2
 * and platform=win. Each returns null if the status is not 200 OK or if any step throws, and the
 * exception message only goes to the trace log. The endpoint properties are rebuilt on every read,
 * so a change to BaseUrl applies to the next request.
 */
using System;
using System.Diagnostics;
using System.Net;
using Core.Http;
using Core.Json;
using Service.Background.Entity;

namespace Service.Background.HttpService
{
    class HttpBK
    {

        /// <summary>
        /// Host only seeds the initial BaseUrl; the requests read BaseUrl, so a reassigned BaseUrl
        /// is used even though Host stays the same.
        /// </summary>
        public static readonly string Host = "content.example";

        /// <summary>
        /// Scheme and host of the catalogue server; a test points it at a server on this machine.
        /// </summary>
        public static string BaseUrl { get; set; } = $"https://{Host}";

        /// <summary>
        /// Expression-bodied, so each read joins the current BaseUrl with the path; after BaseUrl
        /// is changed, the next read returns the new scheme and host followed by
        /// /api/allazo/materials.
        /// </summary>
        public static string url_materials => $"{BaseUrl}/api/allazo/materials";

        public static string url_materials_version => $"{BaseUrl}/api/allazo/material/version";

        public static string url_music => $"{BaseUrl}/api/allazo/music";

        public static string url_music_version => $"{BaseUrl}/api/allazo/music/version";

        /// <summary>
        /// 请求素材列表
        /// </summary>
        /// <returns></returns>
        internal static BackgroundData RequestBackgroundData()
        {
            BackgroundData bkdata = null;
            try
            {
                var request = new HttpReqNetClient(url_materials, "GET");
                request.AddHead("version", "2");
                request.AddHead("platform", "win");
                HttpResponse response = request.GetHttpResponse("");
                // Only 200 OK is deserialized; any other status, including other 2xx codes, leaves
                // the result null, the same value a thrown exception produces.
                if (response.ResponseCode == HttpStatusCode.OK)
                {
                    bkdata = calriVioJsonConvert.DeserializeObject<BackgroundData>(response.ResponseBody);
                }
            }
            catch (Exception e)
            {
                // Only the message is logged, at information level, and the exception is not
                // rethrown, so the caller just receives null.
                Trace.TraceInformation("RequestBackgroundData error:" + e.Message);
            }
            return bkdata;
        }

        internal static BGMData RequestBGMData()
        {
            BGMData reData = null;
            try
            {
                var request = new HttpReqNetClient(url_music, "GET");
                request.AddHead("version", "2");
                request.AddHead("platform", "win");
                HttpResponse response = request.GetHttpResponse("");
                if (response.ResponseCode == HttpStatusCode.OK)
                {
                    reData = calriVioJsonConvert.DeserializeObject<BGMData>(response.ResponseBody);
                }
            }
            catch (Exception e)
            {
                Trace.TraceInformation("Request BGMData error:" + e.Message);
            }
            return reData;
        }

        /// <summary>
        /// 素材更新
        /// </summary>
        /// <returns></returns>
        internal static BackgroundData BackgroundUpdate()
        {
            BackgroundData bkdata = null;
            try
            {
                // Same request as RequestBackgroundData but sent to the version endpoint, and the
                // reply is still read as BackgroundData.
                var request = new HttpReqNetClient(url_materials_version, "GET");
                request.AddHead("version", "2");
                request.AddHead("platform", "win");
                HttpResponse response = request.GetHttpResponse("");
                if (response.ResponseCode == HttpStatusCode.OK)
                {
                    bkdata = calriVioJsonConvert.DeserializeObject<BackgroundData>(response.ResponseBody);
                }
            }
            catch (Exception e)
            {
                Trace.TraceInformation("UpdateBackground error:" + e.Message);
            }
            return bkdata;
        }

        internal static BGMData BGMUpdate()
        {
            BGMData bgmData = null;
            try
            {
                // Same request as RequestBGMData but sent to the music version endpoint, and the
                // reply is deserialized as BGMData.
                var request = new HttpReqNetClient(url_music_version, "GET");
                request.AddHead("version", "2");
                request.AddHead("platform", "win");
                HttpResponse response = request.GetHttpResponse("");
                if (response.ResponseCode == HttpStatusCode.OK)
                {
                    bgmData = calriVioJsonConvert.DeserializeObject<BGMData>(response.ResponseBody);
                }
            }
            catch (Exception e)
            {
                Trace.TraceInformation("UpdateBackground error:" + e.Message);
            }
            return bgmData;
        }
    }
}
