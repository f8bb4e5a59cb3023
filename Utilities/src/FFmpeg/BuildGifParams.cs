/*
 * Builds the ffmpeg argument lists for a two-pass GIF conversion. GetTempArgs writes a colour
 * palette image to TempPath, and GetGifArgs reads the video and that palette back as two inputs to
 * render the GIF at GifPath, so the palette pass must run first. Both passes use the same Fps and
 * scale filter, so the palette is computed from the same frames it is later applied to.
 */
namespace Utilities.FFmpeg
{
    public class BuildGifParams
    {
        public string VideoPath { get; set; }
        public string TempPath { get; set; }
        public string GifPath { get; set; }
        public int Fps { get; set; }
        public int Scale { get; set; }
        public bool ScaleWidthOrHeight { get; set; }
        public GifQuality GifQuality { get; set; }
        public BuildGifParams(string videoPath, string tempPath, string gifPath, GifQuality gifQuality, int fps, int scale, bool scaleWidthOrHeight)
        {
            VideoPath = videoPath;
            TempPath = tempPath;
            GifPath = gifPath;
            Fps = fps;
            Scale = scale;
            ScaleWidthOrHeight = scaleWidthOrHeight;
            GifQuality = gifQuality;
        }
        /// <summary>
        /// A -1 makes ffmpeg derive that side from the aspect ratio, e.g. Scale 480 gives "-1:480"
        /// (fixed height) when ScaleWidthOrHeight is false and "480:-1" (fixed width) when true.
        /// </summary>
        private string GetScaleFilter()
        {
            if (!ScaleWidthOrHeight)
            {
                return $"-1:{Scale}";
            }
            else
            {
                return $"{Scale}:-1";
            }
        }
        public string[] GetTempArgs()
        {
            // Only High analyses every pixel with stats_mode=full; Fast and any other value build
            // the palette from frame differences.
            string maxColors = GifQuality switch
            {
                GifQuality.High => $"palettegen=stats_mode=full:max_colors=256",
                GifQuality.Fast => $"palettegen=stats_mode=diff:max_colors=256",
                _ => $"palettegen=stats_mode=diff:max_colors=256"
            };
            // E.g. Fps 10, Scale 320, height mode and Fast give
            // "fps=10,scale=-1:320,palettegen=stats_mode=diff:max_colors=256".
            string filterParams = $"fps={Fps},scale={GetScaleFilter()},{maxColors}";
            return [
                "-i", VideoPath,
                "-vf", filterParams,
                "-y", TempPath
            ];
        }
        public string[] GetGifArgs()
        {
            string filterOptions = GifQuality switch
            {
                GifQuality.High => "paletteuse=dither=floyd_steinberg:diff_mode=rectangle",
                GifQuality.Fast => "paletteuse=dither=none",
                _ => "paletteuse=dither=bayer:bayer_scale=5"
            };
            // Input 0 is the video, filtered and labelled [v], and input 1 is the palette from the
            // first pass; paletteuse maps [v] onto it.
            string filterParams = $"[0:v]fps={Fps},scale={GetScaleFilter()}[v];[v][1:v]{filterOptions}";
            return [
                "-i", VideoPath,
                "-i", TempPath,
                "-filter_complex", filterParams,
                "-y", GifPath
            ];
        }
    }
}
