namespace Utilities.FFmpeg
{
    public enum GifQuality
    {
        Fast,
        High,
    }

    /// <summary>
    /// Reads the time an ffmpeg progress line has reached, in seconds; false when it has none.
    /// </summary>
    public delegate bool ExtractFFmpegTime(string line, out double seconds);
}
