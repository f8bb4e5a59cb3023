using System.Threading;

namespace Core.HttpLib.Model
{
    /// <summary>
    /// One file to upload in chunks
    /// </summary>
    public class UploadEntity
    {
        public string Url { get; set; }
        public string Method { get; set; }
        public string SourcePath { get; set; }
        public string SourceName { get; set; }
        public long FileSize { get; set; }
        /// <summary>Size of the whole batch the file belongs to</summary>
        public long Totalsize { get; set; }
        public int ChunkSize { get; set; }
        public string TaskId { get; set; }
        public CancellationToken CancelToken { get; set; }
    }

    /// <summary>
    /// The chunk about to be sent, for the caller's per-chunk headers
    /// </summary>
    public class UnfixedHeadInfo
    {
        public long FileSize { get; set; }
        public long Offset { get; set; }
        public int BlockSize { get; set; }
        public int NumChunk { get; set; }
        public int NumChunks { get; set; }
        public bool IsAdd { get; set; }
        /// <summary>Once set, later chunks go to this address</summary>
        public string NewUrl { get; set; }
    }

    /// <summary>
    /// Set Proceed to false to stop an upload
    /// </summary>
    public class UploadProceed
    {
        public bool Proceed { get; set; } = true;
    }
}
