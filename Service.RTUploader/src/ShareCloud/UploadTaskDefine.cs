/*
 * Plain data holders for uploading segmented output: one record per segment file, a per-upload
 * session tracking segments still to upload and those already uploaded, the state returned for an
 * upload, and an exception that carries the files that failed.
 */
using Core.UMS.Model.ShareModels;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace Service.RTUploader.ShareCloud
{
    public class TSSessionInfo
    {
        public int index { get; set; }
        public string filePath { get; set; }
        public double duration { get; set; }
        public string uploudKey { get; set; }
        public int isTail { get; set; }

        public int fileSize { get; internal set; }
        public string fileName { get; internal set; }
    }

    public class UploadState
    {
        public UploadResultEnum state { get; set; }
        public CreateItemData data { get; internal set; }
        public UploadSessionInfo session { get; internal set; }
    }

    public class UploadSessionInfo
    {
        public string UploadKey { get; set; }
        public string M3u8Url { get; set; }

        public int TotalTsCount { get; internal set; }

        /// <summary>
        /// Both dictionaries are keyed by segment index and allow updates from several threads.
        /// </summary>
        public ConcurrentDictionary<int, TSSessionInfo> WaitUploads = new ConcurrentDictionary<int, TSSessionInfo>();
        public ConcurrentDictionary<int, string> uploadedTsUrls = new ConcurrentDictionary<int, string>();

        public double totalMB;
        internal string m3u8Path;
    }
    public class UploadRetryException : Exception
    {
        public List<string> FailedFiles { get; }
        /// <summary>
        /// FailedFiles keeps the list that was passed in, not a copy.
        /// </summary>
        public UploadRetryException(List<string> failedFiles) : base("部分分片上传失败")
        {
            FailedFiles = failedFiles;
        }
    }

}
