/*
 * Fetches the mobile picture catalogue and its version record as DeviceData, following the same
 * pattern as HttpBK. Each request is a GET with the headers version=2 and platform=win, and the
 * JSON reply is deserialized only on 200 OK. Any other status, or any exception, gives null, and
 * the exception message goes to the trace log.
 */
using System;
using System.Diagnostics;
using System.Net;
using Core.Http;
using Core.Json;
using Service.Background.Entity;

namespace Service.Background.HttpService
{
    class HttpDevice
    {
        public static readonly string Host = "content.example";

        /// <summary>
        /// Unlike the HttpBK endpoints, these URLs are readonly fields built from Host once when
        /// the type is initialized, so they do not follow HttpBK.BaseUrl.
        /// </summary>
        public static readonly string url_materials = $"https://{Host}/api/allazo/mobile/picture";

        public static readonly string url_materials_version = $"https://{Host}/api/allazo/mobile/picture/version";

        /// <summary>
        /// 请求素材列表
        /// </summary>
        /// <returns></returns>
        internal static DeviceData RequestDeviceData()
        {
            DeviceData bkdata = null;
            try
            {
                var request = new HttpReqNetClient(url_materials, "GET");
                request.AddHead("version", "2");
                request.AddHead("platform", "win");
                HttpResponse response = request.GetHttpResponse("");
                if (response.ResponseCode == HttpStatusCode.OK)
                {
                    bkdata = calriVioJsonConvert.DeserializeObject<DeviceData>(response.ResponseBody);
                }
            }
            catch (Exception e)
            {
                Trace.TraceInformation("RequestDeviceData error:" + e.Message);
            }
            return bkdata;
        }

        /// <summary>
        /// 素材更新
        /// </summary>
        /// <returns></returns>
        internal static DeviceData DeviceUpdate()
        {
            DeviceData bkdata = null;
            try
            {
                // The version endpoint's reply is deserialized into the same DeviceData type as
                // the full list.
                var request = new HttpReqNetClient(url_materials_version, "GET");
                request.AddHead("version", "2");
                request.AddHead("platform", "win");
                HttpResponse response = request.GetHttpResponse("");
                // A non-200 status skips deserialization and the method returns the initial null.
                if (response.ResponseCode == HttpStatusCode.OK)
                {
                    bkdata = calriVioJsonConvert.DeserializeObject<DeviceData>(response.ResponseBody);
                }
            }
            catch (Exception e)
            {
                Trace.TraceInformation("DeviceUpdate error:" + e.Message);
            }
            return bkdata;
        }
    }
}
