/*
 * Uploads local files over HTTP in three styles: per-chunk requests, streamed multipart form
 * posts, and plain PUTs. UploadFile and the UploadEntity overload of UploadFilelist send each
 * chunk as its own HttpReqNetClient request, and caller callbacks can change the URL, add headers
 * or stop the run. FormUploadAsync, FormUploadAsynclist and the batch UploadFilelist open one
 * request body through TryConnect and ReallyConnect with a precomputed Content-Length. They then
 * write the multipart header, the file bytes and the closing boundary in that order. UploadData
 * and UploadAsync PUT the raw file bytes, and progress reaches callers through delegates.
 */
using Core.HttpLib.Model;
using HeyRed.Mime;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Utilities.AppTool;

namespace Core.Http
{
    /// <summary>
    /// 分块上传
    /// </summary>
    public class UploadFileUtil
    {
        #region 分块上传
        /// <summary>
        /// 上传请求
        /// </summary>
        /// <param name="uploadEntity"></param>
        /// <param name="fixedHeader"></param>
        /// <param name="unfixed">分块上传时，需要传递的额外信息，由外部调用者负责自定义处理</param>
        /// <param name="process">第一个参数：当前处理数据进度；第二个参数：当前上传文件大小；第三个参数：传输速度反馈(KB/s)</param>
        /// <param name="option"></param>
        /// <param name="response">请求响应结果</param>
        /// <returns></returns>
        public async Task<bool> UploadFile(
            UploadEntity uploadEntity,
            IDictionary<string, string> fixedHeader,
            Action<HttpReqNetClient, UnfixedHeadInfo, byte[]> unfixed,
            Action<double, long, double, string> process, int option = 0, Action<HttpResponse, UploadProceed> response = null)
        {
            // Reads the file in chunkSize blocks and sends each block as a separate request,
            // returning up.Proceed. The caller's unfixed callback gets each request before it is
            // sent, and the response callback gets each reply. Either can end the run: the first
            // through unfixedInfo.NewUrl and headers, the second by clearing up.Proceed. A run is
            // reported as successful only if every chunk got a non-null response and Proceed
            // stayed set.
            var url = uploadEntity.Url;
            long fileSize = uploadEntity.FileSize;
            int chunkSize = uploadEntity.ChunkSize;
            string filePath = uploadEntity.SourcePath;

            // Rounds up so a partial last block counts as a chunk. For example, 10,485,761 bytes
            // in 1,048,576-byte chunks gives 11. The count comes from uploadEntity.FileSize, not
            // from the file on disk.
            int numChunks = (int)Math.Ceiling((double)fileSize / chunkSize);

            long offset = 0;
            string taskId = uploadEntity.TaskId;

            // One UnfixedHeadInfo is shared by every chunk and its fields are overwritten each
            // iteration. A callback that keeps a reference will see later values, not the ones
            // from its own chunk.
            UnfixedHeadInfo unfixedInfo = new UnfixedHeadInfo() { FileSize = fileSize };
            var method = "";
            // A null or empty Method falls back to POST, and the same verb is used for every
            // chunk.
            if (string.IsNullOrEmpty(uploadEntity.Method))
            {
                method = "POST";
            }
            else
            {
                method = uploadEntity.Method;
            }
            // Created outside the try so the catch can clear it. The loop reads up.Proceed before
            // each request, so its starting value decides whether the first chunk is sent.
            UploadProceed up = new UploadProceed();
            try
            {
                // FileShare.ReadWrite lets other processes keep the file open, even for writing,
                // while it is uploaded.
                using (FileStream fs = new(uploadEntity.SourcePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    int bytesRead;
                    // One buffer serves every full-size read. A full chunk is sent as this same
                    // array, which the next Read then overwrites.
                    byte[] bytes = new byte[chunkSize];
                    int i = 1;
                    // The loop ends when Read returns 0 at end of file. An empty file sends no
                    // request and returns up.Proceed unchanged.
                    while ((bytesRead = fs.Read(bytes, 0, chunkSize)) > 0)
                    {
                        // Cancellation is checked after a block is read but before it is sent, so
                        // a cancelled run sends nothing further and returns false.
                        if (uploadEntity.CancelToken.IsCancellationRequested || !up.Proceed)
                        {
                            up.Proceed = false;
                            break;
                        }
                        // A new request is built for every chunk. A NewUrl set by the unfixed
                        // callback during one chunk therefore redirects only the chunks after it,
                        // because the current request already has its URL.
                        var req = new HttpReqNetClient(string.IsNullOrEmpty(unfixedInfo.NewUrl) ? uploadEntity.Url : unfixedInfo.NewUrl, method);
                        if (fixedHeader != null)
                        {
                            foreach (var header in fixedHeader.Keys)
                            {
                                req.AddHead(header, fixedHeader[header]);
                            }
                        }
                        // Worked values for 1 MiB chunks on the third block: Offset is 2,097,152
                        // (bytes already sent) and NumChunk is 3. BlockSize is the bytes actually
                        // read.
                        unfixedInfo.Offset = offset;
                        unfixedInfo.IsAdd = true;
                        unfixedInfo.BlockSize = bytesRead;
                        unfixedInfo.NumChunk = i;
                        unfixedInfo.NumChunks = numChunks;
                        byte[] sendBytes = null;
                        // A short read, normally only the last block, is copied into an exact-size
                        // array so the request carries no stale bytes from the earlier chunk.
                        if (bytesRead != chunkSize)
                        {
                            sendBytes = new byte[bytesRead];
                            Array.Copy(bytes, sendBytes, bytesRead);
                        }
                        else
                        {
                            sendBytes = bytes;
                        }
                        // Runs after the fixed headers are added and before the send, so the
                        // caller can add per-chunk headers or replace the URL for the following
                        // chunks.
                        unfixed?.Invoke(req, unfixedInfo, sendBytes);

                        // The stopwatch covers only the GetHttpResponse call, so the speed figure
                        // is send-and-reply time for this one chunk.
                        var watch = new System.Diagnostics.Stopwatch();
                        watch.Start();

                        #region 计算传输速度，兆速度阈值
                        long speedBZ = chunkSize / 1048576  /*1M=1048576Byte*/;
                        speedBZ = speedBZ < 1 ? 1 : speedBZ;
                        #endregion
                        // Sends the chunk body and waits for the reply.
                        var res = req.GetHttpResponse(sendBytes);
                        watch.Stop();
                        // A null response ends the loop and clears up.Proceed, so the upload is
                        // reported as failed.
                        if (res == null)
                        {
                            up.Proceed = false;
                            break;
                        }

                        // The caller inspects each reply and may clear up.Proceed. Breaking here
                        // leaves offset and the last reported progress at the previous chunk, and
                        // the method returns false.
                        response?.Invoke(res, up);
                        if (!up.Proceed)
                            break;
                        offset += bytesRead;
                        // Elapsed time in fractional seconds, for example 250 ms gives 0.25.
                        double times = watch.ElapsedMilliseconds / 1000.0;

                        // Despite its name, this is percent complete, not a speed. An offset of 3
                        // MiB of a 10 MiB FileSize gives 30.
                        double speed = (offset / (double)fileSize) * 100;
                        double httpSpeed = 0;
                        // A chunk timed at 0 ms reports a speed of 0 instead of dividing by zero.
                        if (times > 0)
                        {
                            // bytesRead / 1024 is integer division, so 1,048,576 bytes gives 1024.
                            // Over 0.25 s that makes 4096 KB/s, while 1,500 bytes counts as 1 KB.
                            httpSpeed = bytesRead / 1024 / times;
                        }


                        // The chunk number advances only after a chunk is accepted, so NumChunk in
                        // the next callback is the next block's 1-based index.
                        i++;
                        //传输进度
                        process?.Invoke(speed, fileSize, httpSpeed, taskId);
                    }
                }
            }
            catch (Exception )
            {
                // Any exception, including failure to open the file or an exception thrown by a
                // callback, makes the method return false.
                up.Proceed = false;
            }
            return up.Proceed;
        }

        /// <summary>
        /// 上传请求
        /// </summary>
        /// <param name="uploadEntity"></param>
        /// <param name="fixedHeader"></param>
        /// <param name="unfixed">分块上传时，需要传递的额外信息，由外部调用者负责自定义处理</param>
        /// <param name="process">第一个参数：当前处理数据进度；第二个参数：上传文件总大小；第三个参数：传输速度反馈(KB/s)</param>
        /// <param name="option"></param>
        /// <param name="response">请求响应结果</param>
        /// <returns></returns>
        public async Task<bool> UploadFilelist(
            UploadEntity uploadEntity,
            IDictionary<string, string> fixedHeader, long loadsize,
            Action<HttpReqNetClient, UnfixedHeadInfo, byte[]> unfixed,
            Action<double, long, double, string> process, int option = 0, Action<HttpResponse, UploadProceed> response = null)
        {
            // Same chunk-per-request upload as UploadFile, but progress is measured against a
            // multi-file total. loadsize is the bytes already sent by earlier files and Totalsize
            // comes from the entity, and process receives Totalsize instead of this file's size.
            // loadsize is passed by value, so the caller's running total is not advanced here.
            var url = uploadEntity.Url;
            long fileSize = uploadEntity.FileSize;
            long Totalsize = uploadEntity.Totalsize;
            int chunkSize = uploadEntity.ChunkSize;
            string filePath = uploadEntity.SourcePath;

            int numChunks = (int)Math.Ceiling((double)fileSize / chunkSize);

            long offset = 0;
            string taskId = uploadEntity.TaskId;

            UnfixedHeadInfo unfixedInfo = new UnfixedHeadInfo() { FileSize = fileSize };
            var method = "";
            if (string.IsNullOrEmpty(uploadEntity.Method))
            {
                method = "POST";
            }
            else
            {
                method = uploadEntity.Method;
            }
            try
            {
                using (FileStream fs = new(uploadEntity.SourcePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    int bytesRead;
                    byte[] bytes = new byte[chunkSize];
                    int i = 1;
                    // Created inside the using block, so an exception skips the return below and
                    // the catch path returns false.
                    UploadProceed up = new UploadProceed();
                    while ((bytesRead = fs.Read(bytes, 0, chunkSize)) > 0)
                    {
                        if (uploadEntity.CancelToken.IsCancellationRequested || !up.Proceed)
                        {
                            up.Proceed = false;
                            break;
                        }
                        var req = new HttpReqNetClient(string.IsNullOrEmpty(unfixedInfo.NewUrl) ? uploadEntity.Url : unfixedInfo.NewUrl, method);
                        if (fixedHeader != null)
                        {
                            foreach (var header in fixedHeader.Keys)
                            {
                                req.AddHead(header, fixedHeader[header]);
                            }
                        }
                        unfixedInfo.Offset = offset;
                        unfixedInfo.IsAdd = true;
                        unfixedInfo.BlockSize = bytesRead;
                        unfixedInfo.NumChunk = i;
                        unfixedInfo.NumChunks = numChunks;
                        byte[] sendBytes = null;
                        if (bytesRead != chunkSize)
                        {
                            sendBytes = new byte[bytesRead];
                            Array.Copy(bytes, sendBytes, bytesRead);
                        }
                        else
                        {
                            sendBytes = bytes;
                        }
                        unfixed?.Invoke(req, unfixedInfo, sendBytes);

                        var watch = new System.Diagnostics.Stopwatch();
                        watch.Start();

                        #region 计算传输速度，兆速度阈值
                        long speedBZ = chunkSize / 1048576  /*1M=1048576Byte*/;
                        speedBZ = speedBZ < 1 ? 1 : speedBZ;
                        #endregion
                        var res = req.GetHttpResponse(sendBytes);
                        watch.Stop();
                        // A null response ends the loop and the upload is reported as failed.
                        if (res != null)
                        {
                            response?.Invoke(res, up);
                            if (!up.Proceed)
                                break;
                            offset += bytesRead;
                            loadsize += bytesRead;
                            // Integer seconds: 800 ms gives 0 and 2,500 ms gives 2. A chunk that
                            // finishes in under a second therefore reports speed 0.
                            long times = watch.ElapsedMilliseconds / 1000;

                            // Batch-wide percent. With 30 MiB sent of a 120 MiB Totalsize the
                            // result is 25.
                            double speed = ((double)loadsize / Totalsize) * 100;
                            double httpSpeed = 0;
                            if (times > 0)
                            {
                                httpSpeed = bytesRead / 1024 / times;
                            }


                            i++;
                            //传输进度
                            process?.Invoke(speed, Totalsize, httpSpeed, taskId);
                        }
                        else
                        {
                            up.Proceed = false;
                            break;
                        }
                    }

                    // Returned inside the using block, so the file is closed before the result
                    // reaches the caller.
                    return up.Proceed;
                }

            }
            catch (Exception )
            {
            }
            // Reached only through the catch, so any exception reports failure.
            return false;
        }


        #endregion
        /// <summary>
        /// Uploads a list of files one after another, each as its own multipart POST streamed
        /// through an HttpWebRequest. Events report the current file name, batch-wide progress,
        /// per-file success or failure, and the files that were skipped or failed. Results are
        /// recorded in ResultDataManager. Returns the body of the last response that was read
        /// successfully, or an empty string if none was.
        /// </summary>
        public async Task<string> UploadFilelist(List<ImportRequestEntity> imports,
            Action<bool, int, int> TransferSuccessEvent,
            Action<double> ProgressEvent,
            Action<string> SingleTransferItemEvent,
            Action<int, object> FailedDataEvent, Core.HttpLib.Model.TaskModel task
            )
        {
            string ss = "";
            int count = 0;
            //计算文件大小总和
            long patchUploadData = 0;
            // Only files that exist add to the total. Missing files add nothing here and later
            // fail when opened.
            foreach (var itemImport in imports)
            {
                if (File.Exists(itemImport.sourceUrl))
                {
                    FileInfo fileInfo = new FileInfo(itemImport.sourceUrl);
                    patchUploadData += fileInfo.Length;
                }
            }
            // Carried across all files, so progress covers the whole batch rather than each file.
            long alreadyUploadData = 0;
            foreach (var itemImport in imports)
            {
                var url = itemImport.requestUrl;
                string fileName = "";
                try
                {
                    //传输文件未为大小为0的文件时跳过该目标文件
                    fileName = System.IO.Path.GetFileName(itemImport.sourceUrl);
                    SingleTransferItemEvent?.Invoke(fileName);
                    // Empty files are not sent. They are recorded as CompletionWithoutData but are
                    // still passed to FailedDataEvent.
                    if (File.Exists(itemImport.sourceUrl) && new FileInfo(itemImport.sourceUrl).Length == 0)
                    {
                        FailedDataEvent?.Invoke(task.TransferDataType, itemImport.sourceUrl);
                        ResultDataManager.Instance.Record(TransmissionType.Upload, EnumTransferResult.CompletionWithoutData, System.IO.Path.GetFileName(fileName));
                        continue;
                    }
                    //暂停及等待
                    if (task.AutoReset != null && task.IsSuspend)
                    {
                        task.AutoReset.WaitOne();
                    }
                    // Checked after the pause wait, so a skip or cancel issued while paused takes
                    // effect before the next file is sent.
                    if (task.IsSkip || task.cts.IsCancellationRequested)
                    {
                        FailedDataEvent?.Invoke(task.TransferDataType, itemImport.sourceUrl);
                        ResultDataManager.Instance.Record(TransmissionType.Upload, EnumTransferResult.Skip, System.IO.Path.GetFileName(fileName));
                        continue;
                    }
                    // The URL-encoded name goes in a "filename" request header. The multipart part
                    // below carries the raw, unencoded name.
                    var httpReq = (HttpWebRequest)WebRequest.Create(url);
                    // Timeout is in milliseconds, which is 20 seconds here.
                    httpReq.Timeout = 20000;
                    httpReq.Headers.Add("filename", RequestUrlEncode(fileName));
                    using var sourceStream = new FileStream(itemImport.sourceUrl, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                    long contentLength = sourceStream.Length;
                    #region 封装数据写入格式
                    // A fresh GUID boundary is made per file. The body is laid out as one part per
                    // attribute, then the file part header, the file bytes, and finally the
                    // closing delimiter.
                    string boundary = Guid.NewGuid().ToString();
                    Dictionary<string, string> textUploadData = new Dictionary<string, string>();
                    textUploadData = itemImport.attributes;
                    var formDataStringBuilder = new StringBuilder();
                    if (textUploadData != null && textUploadData.Count > 0)
                    {
                        // Attribute parts are written in the dictionary's enumeration order, each
                        // followed by CRLF before the next boundary.
                        foreach (var key in textUploadData.Keys)
                        {
                            formDataStringBuilder.Append($"--{boundary}\r\n");
                            formDataStringBuilder.Append("Content-Disposition: form-data; name=\"" + key + "\"\r\n\r\n");
                            formDataStringBuilder.Append(textUploadData[key] + "\r\n");
                        }
                    }
                    formDataStringBuilder.Append($"--{boundary}\r\n");
                    formDataStringBuilder.Append("Content-Disposition: form-data; name=\"file\"; filename=\"" + fileName + "\"\r\n");
                    formDataStringBuilder.Append("Content-Type: text/plain; charset=utf-8\r\n\r\n");
                    var fileHeaderString = formDataStringBuilder.ToString();

                    var startBytes = Encoding.UTF8.GetBytes(fileHeaderString);
                    var closeString = $"\r\n--{boundary}--\r\n";
                    byte[] endBytes = Encoding.UTF8.GetBytes(closeString);
                    // The exact body length announced as Content-Length. For example, a 180-byte
                    // header plus a 5,000-byte file plus a 42-byte closing string gives 5,222.
                    // ReallyConnect turns off write buffering, so the bytes written must add up to
                    // this value.
                    var newTotalDataLength = startBytes.Length + contentLength + endBytes.Length;
                    long currentSize = 0;
                    #endregion
                    // The URL is passed as TryConnect's accessToken argument, so ReallyConnect
                    // places it after "Bearer " in the Authorization header. The request stream is
                    // disposed at the end of this block, before the response is read.
                    using (System.IO.Stream responseStream = await TryConnect(boundary, newTotalDataLength, "POST", httpReq, url))
                    {
                        // If no request stream could be opened, the file is reported only to
                        // FailedDataEvent and nothing is recorded in ResultDataManager.
                        if (responseStream == null)
                        {
                            FailedDataEvent?.Invoke(task.TransferDataType, itemImport.sourceUrl);
                            continue;
                        }
                        responseStream.Write(startBytes, 0, startBytes.Length);

                        // The file is copied into the request in 1 MiB reads.
                        int uploadeDataSize = 1024 * 1024;
                        byte[] uploadedData = new byte[uploadeDataSize];
                        //实际传输数据中单个字节数据大小
                        int partUploadDataSize = 0;
                        while ((partUploadDataSize = sourceStream.Read(uploadedData, 0, uploadeDataSize)) > 0)
                        {
                            responseStream.Write(uploadedData, 0, partUploadDataSize);
                            currentSize += partUploadDataSize;
                            alreadyUploadData += partUploadDataSize;
                            // Rounding to two decimals before multiplying reports progress in
                            // whole-percent steps. For example, 1 MiB sent of 4 MiB gives 0.25 and
                            // then 25.
                            var progress = Math.Round(alreadyUploadData / (double)patchUploadData, 2) * 100;
                            //报告进度
                            ProgressEvent?.Invoke(progress);
                            // A skip or cancel stops copying mid-file but still writes the closing
                            // boundary. currentSize stays below contentLength, so the success test
                            // below cannot pass for this file.
                            if (task.IsSkip || task.cts.IsCancellationRequested)
                            {
                                ResultDataManager.Instance.Record(TransmissionType.Upload, EnumTransferResult.Skip, System.IO.Path.GetFileName(fileName));
                                FailedDataEvent?.Invoke(task.TransferDataType, itemImport.sourceUrl);
                                break;
                            }
                        }
                        responseStream.Write(endBytes, 0, endBytes.Length);
                    }
                    // The response is read only after the request stream is disposed. Errors here
                    // set responseFailed instead of reaching the outer catch, so the file is
                    // counted as a TransferError.
                    bool responseFailed = false;
                    if (httpReq != null)
                    {
                        try
                        {
                            using (var webResponse = httpReq.GetResponse())
                            using (var reader = new System.IO.StreamReader(webResponse.GetResponseStream()))
                            {
                                ss = reader.ReadToEnd();
                            }
                        }
                        catch (Exception )
                        {
                            responseFailed = true;
                        }
                    }
                    Trace.WriteLine("currentSize:" + currentSize.ToString() + "===fileSize:" + contentLength.ToString());
                    // Success means every byte read from the file was written and the server reply
                    // was read without error.
                    if (currentSize == contentLength && !responseFailed)
                    {
                        // Reports success per file as (true, 1, total). The failure branch sends
                        // (false, 0, total).
                        count++;
                        TransferSuccessEvent?.Invoke(true, 1, imports.Count);
                    }
                    else
                    {
                        FailedDataEvent?.Invoke(task.TransferDataType, itemImport.sourceUrl);
                        ResultDataManager.Instance.Record(TransmissionType.Upload, EnumTransferResult.TransferError, fileName);
                        TransferSuccessEvent?.Invoke(false, 0, imports.Count);
                    }
                    startBytes = null;
                    endBytes = null;
                }
                catch (Exception ex)
                {
                    // Any other exception, such as a file that vanished before FileStream opened
                    // it, is recorded as Unknown together with the exception, and the loop
                    // continues with the next file.
                    FailedDataEvent?.Invoke(task.TransferDataType, itemImport.sourceUrl);
                    ResultDataManager.Instance.Record(TransmissionType.Upload, EnumTransferResult.Unknown, fileName, ex);
                }
            }
            // ss is overwritten by each successful response, so only the last one is returned.
            return ss;

        }
        #region POST请求上传文件（已弃用）
        /// <summary>
        /// PUTs a stream's bytes and returns a code. It returns 0 on success, -5 for a null stream
        /// and -6 for cancellation. On a WebException it returns the HTTP status, or 404 when there
        /// was no response. Any other exception returns the exception's hash code.
        /// </summary>
        public int UploadData(string filename, System.IO.Stream stream, string url, Action<double> progressEvent, CancellationToken task)
        {
            if (stream == null)
                return -5;

            var req = (HttpWebRequest)WebRequest.Create(url);
            req.Method = "PUT";
            // The Content-Type comes from the file name's extension through MimeTypesMap, for
            // example ".png" gives image/png.
            req.ContentType = MimeTypesMap.GetMimeType(System.IO.Path.GetExtension(filename));

            // Copies 204,800 bytes at a time and sleeps 20 ms after each chunk, so a
            // 2,048,000-byte stream (10 chunks) spends at least 200 ms sleeping.
            var chunkLength = 102400 * 2;
            long currentSize = 0;
            long fileSize = 0;
            var result = -1;

            try
            {
                fileSize = stream.Length;
                // Content-Length is taken from stream.Length, so the stream must support Length.
                // Otherwise the exception falls to the generic catch.
                req.ContentLength = fileSize;
                using (System.IO.Stream rst = req.GetRequestStream())
                {
                    var chunk = new byte[chunkLength];
                    var r = 0;
                    while ((r = stream.Read(chunk, 0, chunkLength)) > 0)
                    {
                        // currentSize counts bytes written, and progress is reported as a fraction
                        // from 0 to 1, not as a percent.
                        currentSize += r;
                        rst.Write(chunk, 0, r);
                        if (task.IsCancellationRequested)
                        {
                            // Returns before requesting the response. The finally block still
                            // closes the caller's stream.
                            return -6;
                        }
                        //报告进度
                        if (progressEvent != null)
                            progressEvent((double)currentSize / (double)fileSize);
                        System.Threading.Thread.Sleep(20);
                    }
                    rst.Flush();
                    rst.Close();
               
                }
                // The response body is only traced. Reaching this point without an exception sets
                // the result to 0.
                var resp = req.GetResponse();
                using (var LStreamReader = new System.IO.StreamReader(resp.GetResponseStream()))
                {
                    string responseString = LStreamReader.ReadToEnd();
                    Trace.WriteLine("RES: " + responseString);
                    result = 0;
                }
                resp.Close();
            }
            catch (WebException ex)
            {
                // With no response at all, for example when the connection fails, the result is
                // 404.
                if (ex.Response == null)
                {
                    HttpResponse res = new HttpResponse(null, HttpStatusCode.NotFound, null, null, null);
                    result = 404;
                }
                else
                {
                    var hres = ex.Response as HttpWebResponse;
                    // With an error response, its status code becomes the result, and its body is
                    // read as UTF-8.
                    result = (int)hres.StatusCode;
                    using (Stream stream_exception = hres.GetResponseStream())
                    {
                        using (StreamReader reader_exception =
                        new StreamReader(stream_exception, Encoding.UTF8))
                        {
                            string exceptionmsg = reader_exception.ReadToEnd();

                            HttpResponse res = new HttpResponse(hres, hres.StatusCode, exceptionmsg, null, null);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The hash code of any non-web exception becomes the result, and the exception is
                // logged as a trace warning.
                result = ex.GetHashCode();
                Trace.TraceWarning("Upload File Warning:" + ex.ToString());
            }
            finally
            {
                // Every path past the null check closes and disposes the caller's stream, so the
                // stream cannot be reused after this call.
                stream.Close();
                stream.Dispose();
            }
            return result;
        }
        /// <summary>
        /// 表单提交文件
        /// </summary>
        /// <param name="accessToken"></param>
        /// <param name="attributes"></param>
        /// <param name="syncFileEntity"></param>
        /// <param name="process"></param>
        /// <param name="response"></param>
        /// <returns></returns>
        public async Task<bool> FormUploadAsync(string accessToken, Dictionary<string, string> attributes, UploadEntity syncFileEntity, Action<double, long, double, string> process, Action<string> response)
        {
            // Sends one multipart form post whose file part is streamed in chunkSize writes to the
            // request stream opened by TryConnect. If at least one block was read and nothing
            // threw, the reply is read and passed to response. result becomes true only inside the
            // read loop, so an empty file returns false and no response is requested.
            var url = syncFileEntity.Url;
            string filePath = syncFileEntity.SourcePath;

            long fileSize = syncFileEntity.FileSize;
            int chunkSize = syncFileEntity.ChunkSize;
            string method = "";
            if (string.IsNullOrEmpty(syncFileEntity.Method))
            {
                method = "POST";
            }
            else
            {
                method = syncFileEntity.Method;
            }
            string taskId = syncFileEntity.TaskId;
            bool result = false;
            var request = (HttpWebRequest)WebRequest.Create(url);
            try
            {
                string boundary = Guid.NewGuid().ToString();
                StringBuilder bd = new StringBuilder();
                bd.Append($"--{boundary}\r\n");
                // The Content-Type line sits in the first part's header. With attributes, the
                // firstPart flag makes the first attribute's Content-Disposition share that part
                // instead of opening a new boundary. Without attributes, that part ends straight
                // at the next boundary.
                bd.Append("Content-Type: text/plain; charset=utf-8\r\n");

                if (attributes != null && attributes.Count > 0)
                {
                    bool firstPart = true;
                    foreach (var key in attributes.Keys)
                    {
                        if (!firstPart)
                            bd.Append($"--{boundary}\r\n");
                        firstPart = false;
                        bd.Append("Content-Disposition: form-data; name=\"" + key + "\"\r\n\r\n");
                        bd.Append(attributes[key] + "\r\n");
                    }
                }
                bd.Append($"--{boundary}\r\n");
                // The part's filename is SourceName, and the file part carries no Content-Type
                // line of its own.
                bd.Append("Content-Disposition: form-data; name=\"file\"; filename=\"" + syncFileEntity.SourceName + "\"\r\n\r\n");
                string fileHeaderString = bd.ToString();

                byte[] startBytes = Encoding.UTF8.GetBytes(fileHeaderString);
                string closeString = $"\r\n--{boundary}--\r\n";
                byte[] endBytes = Encoding.UTF8.GetBytes(closeString);

                long offset = 0;
                // Uses the entity's FileSize, not the file's length on disk. Because buffering is
                // off, the two must match for the body to fill this length exactly.
                long TotalDataLength = startBytes.Length + syncFileEntity.FileSize + endBytes.Length;

                using FileStream fs = new(syncFileEntity.SourcePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                // The request stream is opened before any data is written. Method, Content-Length,
                // Bearer token and multipart type are set inside ReallyConnect.
                using var sendStream = await TryConnect(boundary, TotalDataLength, method, request, accessToken);
                await sendStream.WriteAsync(startBytes, 0, startBytes.Length);
                byte[] bytes = new byte[chunkSize];

                int size = 0;
                while ((size = fs.Read(bytes, 0, chunkSize)) > 0)
                {
                    // Set on every read, so cancelling after the first block still leaves result
                    // true. The closing boundary is then written and the response is requested.
                    result = true;
                    if (syncFileEntity.CancelToken.IsCancellationRequested)
                    {
                        break;
                    }
                    byte[] sendBytes;
                    if (size != chunkSize)
                    {
                        sendBytes = new byte[size];
                        Array.Copy(bytes, sendBytes, size);
                    }
                    else
                    {
                        sendBytes = bytes;
                    }

                    var watch = new System.Diagnostics.Stopwatch();
                    watch.Start();
                    #region 计算传输速度，兆速度阈值
                    long speedBZ = chunkSize / 1048576  /*1M=1048576Byte*/;
                    speedBZ = speedBZ < 1 ? 1 : speedBZ;
                    #endregion
                    await sendStream.WriteAsync(sendBytes, 0, sendBytes.Length);

                    watch.Stop();
                    offset += sendBytes.Length;
                    //传输用时（秒）
                    long times = watch.ElapsedMilliseconds / 1000;
                    //传输进度
                    double speed = ((double)offset / fileSize) * 100;
                    //传输速度（KB）
                    double httpSpeed = 0;
                    if (times > 0)
                    {
                        httpSpeed = size / 1024 / times;
                    }
                    process?.Invoke(speed, fileSize, httpSpeed, taskId);
                }
                await sendStream.WriteAsync(endBytes, 0, endBytes.Length);
            }
            catch (Exception )
            {
                result = false;
            }


            // Task.FromResult only wraps result, so re always equals result.
            var re = await Task.FromResult(result);
            if (re && request != null)
            {
                // Exceptions from GetResponseAsync or reading the reply are not caught here and
                // reach the caller.
                using var webResponse = await request.GetResponseAsync();
                using Stream sendStream = webResponse.GetResponseStream();
                // A single ReadAsync fills some of the 16 MiB buffer, and only the bytes returned
                // by that one call are decoded as UTF-8.
                byte[] responseBytes = new byte[1024 * 1024 * 16];
                int readCount = await sendStream.ReadAsync(responseBytes, 0, responseBytes.Length);
                string sr = Encoding.UTF8.GetString(responseBytes, 0, readCount);
                // Invoked without a null check, so response must be non-null whenever the upload
                // reports success.
                response.Invoke(sr);
            }
            return re;
        }
        #endregion

        /// <summary>
        /// The same streamed multipart post as FormUploadAsync, but percent progress is taken
        /// against the batch: loadsize (passed by value) plus this file's bytes, over Totalsize.
        /// process still receives this file's size. Time here is a fractional second, so short
        /// writes still yield a non-zero speed.
        /// </summary>
        public async Task<bool> FormUploadAsynclist(string accessToken, Dictionary<string, string> attributes, UploadEntity syncFileEntity, long loadsize, Action<double, long, double, string> process, Action<string> response)
        {
            var url = syncFileEntity.Url;
            string filePath = syncFileEntity.SourcePath;

            long fileSize = syncFileEntity.FileSize;
            long Totalsize = syncFileEntity.Totalsize;
            int chunkSize = syncFileEntity.ChunkSize;
            string method = "";
            if (string.IsNullOrEmpty(syncFileEntity.Method))
            {
                method = "POST";
            }
            else
            {
                method = syncFileEntity.Method;
            }
            string taskId = syncFileEntity.TaskId;
            bool result = false;
            var request = (HttpWebRequest)WebRequest.Create(url);
            try
            {
                string boundary = Guid.NewGuid().ToString();
                StringBuilder bd = new StringBuilder();
                bd.Append($"--{boundary}\r\n");
                bd.Append("Content-Type: text/plain; charset=utf-8\r\n");

                if (attributes != null && attributes.Count > 0)
                {
                    bool firstPart = true;
                    foreach (var key in attributes.Keys)
                    {
                        if (!firstPart)
                            bd.Append($"--{boundary}\r\n");
                        firstPart = false;
                        bd.Append("Content-Disposition: form-data; name=\"" + key + "\"\r\n\r\n");
                        bd.Append(attributes[key] + "\r\n");
                    }
                }
                bd.Append($"--{boundary}\r\n");
                bd.Append("Content-Disposition: form-data; name=\"file\"; filename=\"" + syncFileEntity.SourceName + "\"\r\n\r\n");
                string fileHeaderString = bd.ToString();

                byte[] startBytes = Encoding.UTF8.GetBytes(fileHeaderString);
                string closeString = $"\r\n--{boundary}--\r\n";
                byte[] endBytes = Encoding.UTF8.GetBytes(closeString);
                int numChunks = (int)Math.Ceiling((double)fileSize / chunkSize);

                long offset = 0;
                long TotalDataLength = startBytes.Length + syncFileEntity.FileSize + endBytes.Length;

                using FileStream fs = new(syncFileEntity.SourcePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                using var sendStream = await TryConnect(boundary, TotalDataLength, method, request, accessToken);
                await sendStream.WriteAsync(startBytes, 0, startBytes.Length);
                byte[] bytes = new byte[chunkSize];

                int size = 0;
                while ((size = fs.Read(bytes, 0, chunkSize)) > 0)
                {
                    result = true;
                    if (syncFileEntity.CancelToken.IsCancellationRequested)
                    {
                        break;
                    }
                    byte[] sendBytes;
                    if (size != chunkSize)
                    {
                        sendBytes = new byte[size];
                        Array.Copy(bytes, sendBytes, size);
                    }
                    else
                    {
                        sendBytes = bytes;
                    }

                    var watch = new System.Diagnostics.Stopwatch();
                    watch.Start();
                    #region 计算传输速度，兆速度阈值
                    long speedBZ = chunkSize / 1048576  /*1M=1048576Byte*/;
                    speedBZ = speedBZ < 1 ? 1 : speedBZ;
                    #endregion
                    await sendStream.WriteAsync(sendBytes, 0, sendBytes.Length);

                    watch.Stop();
                    offset += sendBytes.Length;
                    loadsize += sendBytes.Length;
                    //传输用时（秒）
                    double times = watch.ElapsedMilliseconds / 1000.0;
                    //传输进度
                    double speed = ((double)loadsize / Totalsize) * 100;
                    //传输速度（KB）
                    double httpSpeed = 0;
                    if (times > 0)
                    {
                        // size / 1024 is integer division, so 1,048,576 bytes over 0.5 s reports
                        // 2048 KB/s.
                        httpSpeed = size / 1024 / times;
                    }
                    process?.Invoke(speed, fileSize, httpSpeed, taskId);

                }
                await sendStream.WriteAsync(endBytes, 0, endBytes.Length);
            }
            catch (Exception )
            {
                result = false;
            }


            var re = await Task.FromResult(result);
            if (re && request != null)
            {
                using (var webResponse = await request.GetResponseAsync())
                {
                    using Stream sendStream = webResponse.GetResponseStream();
                    byte[] responseBytes = new byte[1024 * 1024 * 16];
                    int readCount = await sendStream.ReadAsync(responseBytes, 0, responseBytes.Length);
                    string sr = Encoding.UTF8.GetString(responseBytes, 0, readCount);
                    response.Invoke(sr);
                }
            }
            return re;
        }

        /// <summary>
        /// Tries ReallyConnect once inside the loop, since tryCount is 1. After any exception it
        /// waits one second. If no stream was obtained, it calls ReallyConnect again outside any
        /// try, so a second failure propagates to the caller.
        /// </summary>
        private async Task<Stream> TryConnect(string boundary, long contentLength, string method, System.Net.HttpWebRequest request, string accessToken)
        {
            Stream sendStream = null;
            int tryCount = 1;
            for (int i = 0; i < tryCount; i++)
            {
                try
                {
                    sendStream = await ReallyConnect(boundary, contentLength, method, request, accessToken);
                    if (sendStream != null)
                    {
                        return sendStream;
                    }
                }
                catch (WebException )
                {
                    if (sendStream != null)
                    {
                        sendStream.Dispose();
                        sendStream = null;
                    }
                    // The wait uses Thread.Sleep, which blocks the calling thread for the whole
                    // second.
                    System.Threading.Thread.Sleep(1000 * (tryCount));
                }
                catch (Exception )
                {
                    if (sendStream != null)
                    {
                        sendStream.Dispose();
                        sendStream = null;
                    }
                    System.Threading.Thread.Sleep(1000 * (tryCount));
                }
            }
            if (sendStream == null)
            {
                sendStream = await ReallyConnect(boundary, contentLength, method, request, accessToken);
            }
            return sendStream;
        }

        /// <summary>
        /// Configures the request and opens its body stream. This must happen before any write,
        /// because the properties cannot change once GetRequestStreamAsync has been called. With
        /// AllowWriteStreamBuffering off, the body is sent as it is written and must total exactly
        /// contentLength bytes.
        /// </summary>
        private async Task<Stream> ReallyConnect(string boundary, long contentLength, string method, System.Net.HttpWebRequest request, string accessToken)
        {
            request.Method = method;
            request.ContentLength = contentLength;
            // Headers.Add appends, so a second call on the same request adds another Authorization
            // value instead of replacing the first.
            request.Headers.Add("Authorization", string.Format("Bearer {0}", accessToken));
            request.Headers.Add("Accept-Encoding", "gzip, deflate");
            request.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
            request.AllowWriteStreamBuffering = false;
            // The boundary is quoted in the header but written unquoted in the body delimiters,
            // which follows the multipart syntax.
            request.ContentType = string.Format("multipart/form-data; boundary=\"{0}\"", boundary);
            return await request.GetRequestStreamAsync();
        }
        protected string RequestUrlEncode(string url)
        {
            // A null input returns null. Otherwise the name is form-URL-encoded, so "a b.txt"
            // becomes "a+b.txt".
            if (url == null)
                return null;
            return System.Web.HttpUtility.UrlEncode(url);
        }

        /// <summary>
        /// PUT请求上传文件
        /// </summary>
        /// <param name="audioFilePath"></param>
        /// <param name="uploadUrl"></param>
        /// <param name="headers"></param>
        /// <param name="token"></param>
        /// <returns></returns>
        public static async Task<bool> UploadAsync(string audioFilePath, string uploadUrl, Dictionary<string, string> headers, CancellationToken token)
        {
            // PUTs the whole file with HttpClient and returns true only for a success status.
            // Cancellation before the send or after the reply returns false. A non-success status,
            // a cancelled send or an I/O error throws, because the catch rethrows every exception.
            if (token.IsCancellationRequested)
                return false;
            try
            {
                using HttpClient client = new();
                using var stream = System.IO.File.OpenRead(audioFilePath);
                StreamContent streamContent = new(stream);
                // StreamContent reads from the open file stream as the request body is sent, so
                // the whole file is not loaded into memory first.
                var response = await client.PutAsync(uploadUrl, streamContent, token);
                if (token.IsCancellationRequested)
                    return false;
                response.EnsureSuccessStatusCode();
                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
