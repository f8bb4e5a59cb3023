/*
 * Holds a cursor's loaded state: id, source file path, index, image, hotspot, size, a D2D_ID value
 * and whether the source is SVG.
 */
using System.Windows;
using System.Windows.Media;

namespace Project.Structure.SModel
{
    public class CursorStateModel
    {
        public string id { get; set; }
        public string cursorFilePath { get; set; }

        public int idx;
        public ImageSource Icon { get; set; }

        public Point Hotspot { get; set; }

        public Size size { get; set; }

        public long D2D_ID { get; set; }

        public bool IsSVG { get; set; }
    }
}
