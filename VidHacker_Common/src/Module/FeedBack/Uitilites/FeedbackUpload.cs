/*
 * Sends a user feedback report, with an optional attached file, as a multipart/form-data POST and
 * reports progress and the server reply through callbacks. UpLoadFile builds the form fields and
 * hands them to FormUploadAsync. FormUploadAsync computes the exact body length up front, opens
 * the request stream through TryConnect and ReallyConnect, and writes the header, file and footer.
 * It then reads the response in its finally block. The HttpWebRequest from ReallyConnect is kept
 * in the _request field, which is how that finally block finds the response, so uploads on one
 * instance must not overlap. The remaining classes are plain data holders and JSON contracts.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Utilities;
using Utilities.Win32;

namespace Module.FeedBack.Uitilites
{
    public class FeedbackUpload
    {
        internal static string uploadUrl = "https://feedback.example/api/user/feedback";
        /// <summary>
        /// Set by each ReallyConnect call and read after the body is written; a later connect
        /// replaces the earlier request.
        /// </summary>
        private HttpWebRequest _request;

        public async Task UpLoadFile(string title, string description, string language, string versionGA,
             FBUploadModel fbfile, Action<long, long, string> ProgressEvent, Action<string> CompleteEvent)
        {
             // The title field combines OS and build details: Windows 10 on a 64-bit OS with
             // versionGA "1.2" gives "FeedBack-FS-WIN(10-x64)-(1.2)". The title argument is sent
             // under the email key.
             var postData = new Dictionary<string, string>()
             {
                 {"email",title},
                 {"body",description},
                 {"title","FeedBack-FS-WIN("+GetWinOSInfo() + (Environment.Is64BitOperatingSystem? "-x64" : "-x32") +")-("+ versionGA +")"},
                 {"lang",language},
                 {"product_type","86"},
             };
             await this.FormUploadAsync(postData, fbfile, ProgressEvent, CompleteEvent);
        }


        /// <summary>
        /// Failures do not throw to the caller: errors while building or sending reach progress as
        /// (0, 0, message), and CompleteEvent is then called from the finally block with the
        /// response text, "422" or an empty string. The returned value is true on every path.
        /// </summary>
        public async Task<bool> FormUploadAsync(Dictionary<string, string> attributes, FBUploadModel fbfile, Action<long, long, string> progress, Action<string> CompleteEvent)
        {
            string method = "POST";
            bool result = true;
            try
            {
                string boundary = Guid.NewGuid().ToString();
                StringBuilder sb = new StringBuilder();
                sb.Append(string.Format("--{0}\r\n", boundary));
                // This Content-Type line is written once, so it precedes only the first form part.
                sb.Append("Content-Type: text/plain; charset=utf-8\r\n");
                if (attributes != null && attributes.Count > 0)
                {
                    // Each field is written as a disposition line, a blank line, the value and
                    // then a boundary line, so the builder ends on an open boundary ready for the
                    // next part, even when there are no fields.
                    foreach (string key in attributes.Keys)
                    {
                        sb.Append("Content-Disposition: form-data; name=\"" + key + "\"\r\n\r\n");
                        sb.Append(attributes[key] + "\r\n");
                        sb.Append(string.Format("--{0}\r\n", boundary));
                    }
                }

                long fileLength = 0;
                bool isFileExists = false;
                // With no path or a missing file, no file part is written and fileLength stays 0.
                if (!string.IsNullOrEmpty(fbfile.FilePath) && File.Exists(fbfile.FilePath))
                {
                    var fileInfo = new FileInfo(fbfile.FilePath);
                    sb.Append("Content-Disposition: form-data; name=\"file\"; filename=\"" + fileInfo.Name + "\"\r\n\r\n");

                    fileLength = fileInfo.Length;
                    isFileExists = true;
                }

                var header = sb.ToString();
                byte[] startBytes = Encoding.UTF8.GetBytes(header);

                var footer = "\r\n--" + boundary + "--\r\n";
                byte[] endBytes = Encoding.UTF8.GetBytes(footer);

                // ContentLength must equal the bytes actually written because write buffering is
                // off. For example, 300 header bytes, a 44-byte footer (4 + 36 GUID characters +
                // 4) and a 1,000,000-byte file give 1,000,344.
                long contentLength = startBytes.Length + endBytes.Length + fileLength;
                // Disposing the stream at the end of this block completes the request body before
                // the finally block asks for the response.
                using (Stream sendStream = await TryConnect(boundary, contentLength, method, uploadUrl))
                {
                    await sendStream.WriteAsync(startBytes, 0, startBytes.Length);
                    if (isFileExists)
                    {
                        using (var fs = new FileStream(fbfile.FilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                        {
                            // The file is sent in 1 MiB blocks: a 2.5 MiB file takes writes of 1,
                            // 1 and 0.5 MiB, with a progress call after each write.
                            int blockSize = 1024 * 1024;
                            byte[] readBlock = new byte[blockSize];
                            long readedLen = 0;
                            while (fs.Read(readBlock, 0, blockSize) is int len && len > 0)
                            {
                                await sendStream.WriteAsync(readBlock, 0, len);
                                readedLen += len;
                                progress?.Invoke(readedLen, fileLength, "");
                            }
                        }
                    }
                    await sendStream.WriteAsync(endBytes, 0, endBytes.Length);
                }
            }
            catch (Exception ex)
            {
                progress?.Invoke(0, 0, ex.Message);
            }
            finally
            {
                // _request is null when no connection was attempted on this instance, for example
                // when fbfile is null; the callback then gets an empty string.
                if (_request != null)
                {
                    try
                    {
                        // GetResponse waits for the server's reply to the finished request, and
                        // the body text goes to CompleteEvent unchanged.
                        using (HttpWebResponse response = _request.GetResponse() as HttpWebResponse)
                        {
                            using (StreamReader stream = new StreamReader(response.GetResponseStream()))
                            {
                                CompleteEvent?.Invoke(stream.ReadToEnd());
                            }
                        }
                    }
                    catch (WebException webEx)
                    {
                        HttpWebResponse response = webEx.Response as HttpWebResponse;
                        if (response != null && response.StatusCode == HttpStatusCode.UnprocessableEntity)
                        {
                            // Status 422 is passed on as "422"; other HTTP or network errors pass an
                            // empty string to the completion callback.
                            CompleteEvent?.Invoke("422");
                        }
                        else
                        {
                            CompleteEvent?.Invoke("");
                        }
                    }
                    catch (Exception ex)
                    {
                        progress?.Invoke(0, 0, ex.Message);
                        CompleteEvent?.Invoke("");
                    }
                }
                else
                {
                    CompleteEvent?.Invoke("");
                }
            }
            return result;
        }


        /// <summary>
        /// Makes at most two connection attempts. Failures of the first are logged with Trace and
        /// swallowed, while an exception from the second propagates to the catch in
        /// FormUploadAsync.
        /// </summary>
        private async Task<Stream> TryConnect(string boundary, long contentLength, string method, string uploadUrl)
        {
            Stream sendStream = null;
            try
            {
                sendStream = await ReallyConnect(boundary, contentLength, method, uploadUrl);
                if (sendStream != null)
                    return sendStream;
            }
            catch (WebException idkSometimesErrorsHappen)
            {
                Trace.TraceError("TryConnect failed:" + idkSometimesErrorsHappen.Message);
                if (sendStream != null)
                {
                    sendStream.Dispose();
                    sendStream = null;
                }
            }
            catch (Exception ex)
            {
                Trace.TraceError("TryConnect failed:" + ex.Message);
                if (sendStream != null)
                {
                    sendStream.Dispose();
                    sendStream = null;
                }
            }
            if (sendStream == null)
                sendStream = await ReallyConnect(boundary, contentLength, method, uploadUrl);
            return sendStream;
        }


        private async Task<Stream> ReallyConnect(string boundary, long contentLength, string method, string uploadUrl)
        {

            // Each call replaces _request, so the request whose stream is returned is the one
            // FormUploadAsync later reads the response from.
            _request = (HttpWebRequest)WebRequest.Create(uploadUrl);
            _request.Method = method;
            _request.ContentLength = contentLength;
            _request.Accept = "application/json";
            _request.Headers.Add("Accept-Encoding", "application/json");
            _request.Headers.Add("X-Requested-With", "XMLHttpRequest");
            _request.Headers.Add("Version", "2");

            // This boundary must match the one written in the body, which is why it is passed in
            // rather than generated here.
            _request.ContentType = string.Format("multipart/form-data; boundary=\"{0}\"", boundary);
            // Timeout is in milliseconds, so this is 100 seconds.
            _request.Timeout = 100000;
            // With buffering off, bytes go straight to the connection, which needs ContentLength
            // to be set beforehand, as done above.
            _request.AllowWriteStreamBuffering = false;
            return await _request.GetRequestStreamAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Maps the Version string to "7", "10" or "11". For example, 10.0.22631 gives "11" and
        /// 10.0.19045 gives "10". Both 6.1.7601 and 10.0.17763 give "7", the latter because build
        /// 17763 is below 18362.
        /// </summary>
        private string GetWinOSInfo()
        {
            var ver = new Version(WindowsTool.GetOSInfo("Version"));
            string osVersion = "";
            if (ver.Major < 10 || ver.Build < 18362)
            {
                //win7
                osVersion = "7";
            }
            else if (ver.Major == 10 && ver.Build >= 22000)
            {
                osVersion = "11";
            }
            else
            {
                //win10
                osVersion = "10";
            }
            return osVersion;
        }
    }

    /// <summary>
    /// Carries the optional attachment path; an empty or nonexistent path sends the report without
    /// a file.
    /// </summary>
    public class FBUploadModel
    {
        public FBUploadModel(string filePath, CancellationTokenSource cancelToken)
        {
            FilePath = filePath;
            CancelToken = cancelToken;
        }
        public String FilePath
        {
            set;
            get;
        }
        public CancellationTokenSource CancelToken
        {
            set;
            get;
        }
    }

    /// <summary>
    /// DataMember names set the JSON keys; the useerid property maps to the user_id key.
    /// </summary>
    [DataContract]
    public class Feedbackfile
    {
        [DataMember(Name = "file")]
        public string file { set; get; }

        [DataMember(Name = "title")]
        public string title { set; get; }

        [DataMember(Name = "body")]
        public string body { set; get; }

        [DataMember(Name = "user_id")]
        public string useerid { set; get; }
    }

    [DataContract]
    public class FileModel
    {
        [DataMember(Name = "name")]
        public string name { set; get; }

        [DataMember(Name = "url")]
        public string url { set; get; }
    }

    /// <summary>
    /// Holds a code, a message and a Feedbackfile payload under the data key.
    /// </summary>
    public class DataModel
    {
        [DataMember(Name = "code")]
        public int Code { set; get; }

        [DataMember(Name = "message")]
        public string Message { set; get; }

        [DataMember(Name = "data")]
        public Feedbackfile Data { set; get; }
    }
}
