/*
 * Loads an SVG file, or a gzip-compressed one when the extension is .svgz, into a WPF drawing
 * through SharpVectors. SvgFileToWpfObject reads the whole file into an XDocument, rewrites its id
 * attributes with FixIds, saves the edited document into a memory stream and hands that stream to
 * a FileSvgReader. getSvgImage wraps the resulting DrawingGroup in a DrawingImage.
 */
namespace Utilities.UI.Svg
{
    using System.Linq;
    using System.Windows.Media;
    using System.Xml.Linq;

    using Utilities.UI;

    using Path = System.IO.Path;

    public static class SvgHelper
    {
        private static bool IsSvgz(string filepath)
        {

            // The comparison ignores case, so ".SVGZ" also selects the gzip path.
            return string.Equals(Path.GetExtension(filepath), ".svgz", System.StringComparison.OrdinalIgnoreCase);
        }
        private static void FixIds(XElement root)
        {
            // Collects every attribute named "id" in any letter case, on the root and on all its
            // descendants.
            var idAttributes = root.DescendantsAndSelf().SelectMany(d => d.Attributes())
                .Where(a => string.Equals(a.Name.LocalName, "Id", System.StringComparison.InvariantCultureIgnoreCase));

            foreach (var attribute in idAttributes)
            {
                // An empty id yields '\0' from FirstOrDefault, which is not a digit, so it stays
                // unchanged. For example, "1a/b" becomes "_1a_b".
                if (char.IsDigit(attribute.Value.FirstOrDefault()))
                {
                    attribute.Value = "_" + attribute.Value;
                }

                attribute.Value = attribute.Value.Replace("/", "_");
            }
        }

        public static DrawingImage getSvgImage(string filepath)
        {
            var drawing = SvgFileToWpfObject(filepath, null);
            return new DrawingImage(drawing);
        }

        internal static System.Windows.Media.DrawingGroup SvgFileToWpfObject(string filepath, SharpVectors.Renderers.Wpf.WpfDrawingSettings wpfDrawingSettings)
        {
            // When no settings are passed, defaults are used: no runtime, text kept as text, paths
            // optimized.
            if (wpfDrawingSettings == null)
            {
                wpfDrawingSettings = new SharpVectors.Renderers.Wpf.WpfDrawingSettings
                {
                    IncludeRuntime = false,
                    TextAsGeometry = false,
                    OptimizePath = true
                };
            }

            SharpVectors.Converters.FileSvgReader converter = new SharpVectors.Converters.FileSvgReader(wpfDrawingSettings, false);


            // A relative path is resolved against the current directory.
            filepath = Path.GetFullPath(filepath);
            System.IO.Stream fileStream;

            if (IsSvgz(filepath))
            {
                fileStream = new System.IO.Compression.GZipStream(System.IO.File.OpenRead(filepath), System.IO.Compression.CompressionMode.Decompress);
            }
            else
            {
                fileStream = System.IO.File.OpenRead(filepath);
            }

            // The whole document is loaded before the file stream is disposed, so the file is
            // closed before conversion starts.
            XDocument xDocument = XDocument.Load(fileStream);
            fileStream.Dispose();
            FixIds(xDocument.Root);

            using (var stream = new System.IO.MemoryStream())
            {

                xDocument.Save(stream);
                // Rewinds the stream after Save so the reader starts at the first byte.
                stream.Position = 0;
                converter.Read(stream);
                return converter.Drawing;
            }

        }

    }
}
