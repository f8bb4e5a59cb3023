using System.Collections.Generic;
using System.Threading;

namespace Core.HttpLib.Model
{
    /// <summary>
    /// A batch transfer that can be paused, skipped or cancelled
    /// </summary>
    public class TaskModel
    {
        public int TransferDataType { get; set; }
        public bool IsSuspend { get; set; }
        public bool IsSkip { get; set; }
        /// <summary>A paused transfer waits on it</summary>
        public AutoResetEvent AutoReset { get; set; }
        public CancellationTokenSource cts { get; set; } = new CancellationTokenSource();
    }

    /// <summary>
    /// One file of a batch: local path, target url and form fields
    /// </summary>
    public class ImportRequestEntity
    {
        public string sourceUrl { get; set; }
        public string requestUrl { get; set; }
        public Dictionary<string, string> attributes { get; set; }
    }
}
