/*
 * Wraps the SevenZip library to pack files, folders or streams and to unpack archives. Library
 * progress is forwarded as a percentage through Progress, and completion through Finished. Every
 * compressor and extractor created here is wired to the same handlers, so the events carry no hint
 * of which operation raised them.
 */
using System.Diagnostics;

namespace Utilities.ZIP
{
    public class FolderToPackTool
    {
        public event Action<double> Progress;
        public event Action Finished;

        public bool CompressFile(string source, string target, OperationOutType operation = OperationOutType.Tar)
        {
            var sevenZipCompressor = CreateSevenZipCompressor();
            // For an enum, GetHashCode yields its underlying integer, so each OperationOutType
            // value must equal the matching OutArchiveFormat value for this cast to pick the
            // intended format.
            sevenZipCompressor.ArchiveFormat = (SevenZip.OutArchiveFormat)operation.GetHashCode();
            sevenZipCompressor.CompressionLevel = SevenZip.CompressionLevel.High;
            sevenZipCompressor.CompressFiles(target, source);
            // Success is judged only by whether the target file exists once CompressFiles returns.
            return System.IO.File.Exists(target);
        }

        public bool CompressFolder(string sourcePath, string savePath, OperationOutType operation = OperationOutType.Tar)
        {
            var sevenZipCompressor = CreateSevenZipCompressor();
            sevenZipCompressor.ArchiveFormat = (SevenZip.OutArchiveFormat)operation.GetHashCode();
            sevenZipCompressor.CompressionLevel = SevenZip.CompressionLevel.High;
            sevenZipCompressor.CompressDirectory(sourcePath, savePath);
            return System.IO.File.Exists(savePath);
        }

        /// <summary>
        /// Compresses with the library's default format, since ArchiveFormat is not set here. The
        /// returned MemoryStream is rewound to position 0 so the caller can read it from the start,
        /// and the caller owns it.
        /// </summary>
        public System.IO.Stream CompressStream(System.IO.Stream stream)
        {
            var result = new System.IO.MemoryStream();
            var sevenZipCompressor = CreateSevenZipCompressor();
            sevenZipCompressor.CompressionLevel = SevenZip.CompressionLevel.High;
            sevenZipCompressor.CompressStream(stream, result);
            result.Position = 0;
            return result;
        }

        private SevenZip.SevenZipCompressor CreateSevenZipCompressor()
        {
            var sevenZipCompressor = new SevenZip.SevenZipCompressor();
            sevenZipCompressor.Compressing += new EventHandler<SevenZip.ProgressEventArgs>(SevenZipCompressor_Compressing);
            sevenZipCompressor.CompressionFinished += new EventHandler<EventArgs>(SevenZipCompressor_CompressionFinished);
            return sevenZipCompressor;
        }

        private void SevenZipCompressor_Compressing(object sender, SevenZip.ProgressEventArgs e)
        {
            this.Progress?.Invoke(e.PercentDone);
        }

        private void SevenZipCompressor_CompressionFinished(object? sender, EventArgs e)
        {
            this.Finished?.Invoke();
            return;
        }

        /// <summary>
        /// The extractor's format comes from OperationInType in the same way as in the compress
        /// methods, and the extractor is disposed once ExtractArchive returns.
        /// </summary>
        public void Extration(string sourcePath, string toFoler, OperationInType operation = OperationInType.Tar)
        {
            var sevenZipCompressor = new SevenZip.SevenZipExtractor(sourcePath, (SevenZip.InArchiveFormat)operation.GetHashCode());
            sevenZipCompressor.Extracting += new EventHandler<SevenZip.ProgressEventArgs>(SevenZipCompressor_Extracting);
            sevenZipCompressor.ExtractionFinished += new EventHandler<EventArgs>(SevenZipCompressor_ExtractionFinished);
            sevenZipCompressor.ExtractArchive(toFoler);
            sevenZipCompressor.Dispose();
        }

        public void ExtrationSignleFile(string sourcePath, string fileName, string toFolderPath)
        {
            var sevenZipCompressor = new SevenZip.SevenZipExtractor(sourcePath, (SevenZip.InArchiveFormat)0x11);
            sevenZipCompressor.Extracting += new EventHandler<SevenZip.ProgressEventArgs>(SevenZipCompressor_Extracting);
            sevenZipCompressor.ExtractionFinished += new EventHandler<EventArgs>(SevenZipCompressor_ExtractionFinished);

            // The callback extracts fileName into the stream it receives, while a null stream
            // skips extraction and raises Finished directly. The error callback only writes a
            // trace error, so no failure reaches the caller of this method.
            FileOperation.FileTool.CreateFile(toFolderPath, (stream) =>
            {
                if (stream != null)
                {
                    sevenZipCompressor.ExtractFile(fileName, stream);
                }
                else
                {
                    this.Finished?.Invoke();
                }
            }, (error) =>
            {
                Trace.TraceError($"extration <{fileName}> of <{sourcePath}> failed: {error.Message}");
            });

            sevenZipCompressor.Dispose();
        }


        private void SevenZipCompressor_Extracting(object sender, SevenZip.ProgressEventArgs e)
        {
            this.Progress?.Invoke(e.PercentDone);
        }

        private void SevenZipCompressor_ExtractionFinished(object? sender, EventArgs e)
        {
            this.Finished?.Invoke();
            return;
        }
    }
}
