// Stand-in for the SharpVectors SVG-to-WPF library (not served): the settings and reader SvgHelper
// calls. The served Svg package parses and draws the document; the picture is handed back as a WPF
// drawing holding that image (not as vector geometry).
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace SharpVectors.Renderers.Wpf
{
    public class WpfDrawingSettings
    {
        public bool IncludeRuntime { get; set; }
        public bool TextAsGeometry { get; set; }
        public bool OptimizePath { get; set; }
    }
}

namespace SharpVectors.Converters
{
    using SharpVectors.Renderers.Wpf;

    public class FileSvgReader
    {
        /// <summary>The settings shape vector output, which this raster stand-in does not make.</summary>
        public FileSvgReader(WpfDrawingSettings settings, bool isEmbedded)
        {
        }

        /// <summary>The drawing of the last document read.</summary>
        public DrawingGroup Drawing { get; private set; }

        public DrawingGroup Read(Stream svgStream)
        {
            var document = Svg.SvgDocument.Open<Svg.SvgDocument>(svgStream);
            using (var bitmap = document.Draw())
            using (var png = new MemoryStream())
            {
                bitmap.Save(png, System.Drawing.Imaging.ImageFormat.Png);
                png.Position = 0;
                var image = BitmapFrame.Create(png, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
                Drawing = new DrawingGroup();
                Drawing.Children.Add(new ImageDrawing(image, new Rect(0, 0, image.Width, image.Height)));
                return Drawing;
            }
        }
    }
}
