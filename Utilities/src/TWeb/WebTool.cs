using System;
using System.Diagnostics;
using System.Net.Http;

namespace Utilities.TWeb
{
    public static class WebTool
    {
        /// <summary>
        /// The server whose clock GetWebDateTime reads.
        /// </summary>
        public static string TimeServerUrl { get; set; } = "https://www.calrivio-resource.example/";

        /// <summary>
        /// Opens the address in the default browser.
        /// </summary>
        public static void OpenWebPage(string url)
        {
            try
            {
                Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
            }
            catch (Exception ex)
            {
                Trace.TraceWarning($"open web page <{url}> failed: {ex.Message}");
            }
        }

        /// <summary>
        /// The time in UTC by the time server's Date header, or null when it can't be had.
        /// </summary>
        public static DateTime? GetWebDateTime()
        {
            try
            {
                using var client = new HttpClient { Timeout = TimeSpan.FromSeconds(5) };
                using var response = client.Send(new HttpRequestMessage(HttpMethod.Head, TimeServerUrl));
                return response.Headers.Date?.UtcDateTime;
            }
            catch (Exception ex)
            {
                Trace.TraceWarning($"get web time failed: {ex.Message}");
                return null;
            }
        }
    }
}
