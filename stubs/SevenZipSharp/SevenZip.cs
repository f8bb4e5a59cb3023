// Stand-in for the SevenZipSharp library (not served): the members FolderToPackTool calls, handed on
// to the served SharpSevenZip package, which does the 7-zip work through its native 7z.dll.
using System;
using System.IO;
using SharpSevenZip;
using SharpSevenZip.EventArguments;

namespace SevenZip
{
    /// <summary>Archive formats carry SharpSevenZip's numbers.</summary>
    public enum InArchiveFormat { }

    public enum OutArchiveFormat { }

    public enum CompressionLevel { None, Fast, Low, Normal, High, Ultra }

    public class ProgressEventArgs : EventArgs
    {
        public ProgressEventArgs(byte percentDone) { PercentDone = percentDone; }

        public byte PercentDone { get; }
    }

    public class SevenZipCompressor
    {
        private readonly SharpSevenZipCompressor compressor = new SharpSevenZipCompressor();

        public SevenZipCompressor()
        {
            compressor.Compressing += (s, e) => Compressing?.Invoke(this, new ProgressEventArgs(e.PercentDone));
            compressor.CompressionFinished += (s, e) => CompressionFinished?.Invoke(this, e);
        }

        public event EventHandler<ProgressEventArgs> Compressing;
        public event EventHandler<EventArgs> CompressionFinished;

        public OutArchiveFormat ArchiveFormat
        {
            get => (OutArchiveFormat)(int)compressor.ArchiveFormat;
            set => compressor.ArchiveFormat = (SharpSevenZip.OutArchiveFormat)(int)value;
        }

        public CompressionLevel CompressionLevel
        {
            get => (CompressionLevel)(int)compressor.CompressionLevel;
            set => compressor.CompressionLevel = (SharpSevenZip.CompressionLevel)(int)value;
        }

        public void CompressFiles(string archiveName, params string[] fileFullNames) => compressor.CompressFiles(archiveName, fileFullNames);

        public void CompressDirectory(string directory, string archiveName) => compressor.CompressDirectory(directory, archiveName);

        public void CompressStream(Stream inStream, Stream outStream) => compressor.CompressStream(inStream, outStream);
    }

    public class SevenZipExtractor : IDisposable
    {
        private readonly SharpSevenZipExtractor extractor;

        public SevenZipExtractor(string archiveFullName, InArchiveFormat format)
        {
            extractor = new SharpSevenZipExtractor(archiveFullName, (SharpSevenZip.InArchiveFormat)(int)format);
            extractor.Extracting += (s, e) => Extracting?.Invoke(this, new ProgressEventArgs(e.PercentDone));
            extractor.ExtractionFinished += (s, e) => ExtractionFinished?.Invoke(this, e);
        }

        public event EventHandler<ProgressEventArgs> Extracting;
        public event EventHandler<EventArgs> ExtractionFinished;

        public void ExtractArchive(string directory) => extractor.ExtractArchive(directory);

        public void ExtractFile(string fileName, Stream stream) => extractor.ExtractFile(fileName, stream);

        public void Dispose() => extractor.Dispose();
    }
}
