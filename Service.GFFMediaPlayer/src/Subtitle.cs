/*
 * Holds one subtitle event for display: either the comma-separated fields of an ASS dialogue line
 * with its text, or a BGRA bitmap, together with its display window in seconds.
 */
using System.Windows.Media.Imaging;
using System.Windows.Media;

namespace Service.GFFMediaPlayer
{
    public class Subtitle
    {
        public string Format { get; set; }

        public string Layer { get; set; }

        public string Start { get; set; }

        public string End { get; set; }

        public string Style { get; set; }

        public string Name { get; set; }

        public string MarginL { get; set; }

        public string MarginR { get; set; }

        public string MarginV { get; set; }

        public string Effect { get; set; }

        public string? Text { get; set; }

        /// <summary>
        /// Seconds on the media timeline. GMediaPlayer clears the subtitle once a frame's time
        /// leaves this window.
        /// </summary>
        public double StartDisplayTime { get; set; }

        public double EndDisplayTime { get; set; }

        public BitmapSource? BitmapImage { get; set; }

        /// <summary>
        /// 格式{0}:{1},{2},{3},{4},{5},{6},{7},{8},{9},{10}
        /// </summary>
        public bool fromString(string ass)
        {
            // The first field holds format and layer separated by a colon, and the next eight hold
            // Start through Effect. An input with fewer than eight commas, or with no colon in the
            // first field, makes the indexing throw.
            var pars = ass.Split(',');
            this.Format = pars[0].Split(':')[0];
            this.Layer = pars[0].Split(':')[1];
            this.Start = pars[1];
            this.End = pars[2];
            this.Style = pars[3];
            this.Name = pars[4];
            this.MarginL = pars[5];
            this.MarginR = pars[6];
            this.MarginV = pars[7];
            this.Effect = pars[8];
            // Text is the input with that rebuilt prefix removed and \N turned into line breaks.
            // For example, "Dialogue:0,0:00:01.00,0:00:03.00,Default,,0,0,0,,Hi, you\Nthere"
            // yields "Hi, you", a newline, then "there"; commas inside the text survive.
            this.Text = ass.Replace(string.Format("{0}:{1},{2},{3},{4},{5},{6},{7},{8},{9},",
                this.Format, this.Layer, this.Start, this.End, this.Style, this.Name, this.MarginL, this.MarginR,
                this.MarginV, this.Effect), "").Replace(@"\N", "\n");
            return true;
        }

        public bool fromBGRA(byte[] buffer, int width, int height)
        {
            // buffer must hold width × height × 4 bytes, read with a stride of width × 4.
            BitmapImage = BitmapSource.Create(width, height, 96, 96, PixelFormats.Bgra32, BitmapPalettes.Gray256, buffer, width * 4);
            return true;
        }
    }
}
