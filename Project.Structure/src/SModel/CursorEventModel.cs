/*
 * Describes a cursor by id, by whether it is a system cursor, and by its standard size and
 * hotspot, with whole-number size and fractional hotspot coordinates.
 */
namespace Project.Structure.SModel
{
    public class CursorEventModel
    {
        public string id { get; set; }
        public bool systemCursor { get; set; }
        public CSize standardSize { get; set; }
        public CPoint hotSpot { get; set; }

        public class CSize
        {
            public int width { get; set; }
            public int height { get; set; }
        }

        public class CPoint
        {
            public double x { get; set; }
            public double y { get; set; }
        }
    }
}
