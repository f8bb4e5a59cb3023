using System.Diagnostics;

namespace Utilities.MonitorTool
{
    /// <summary>
    /// Immutable rectangle used as the bounding area (Threshold) of a RectFProxy.
    /// </summary>
    [DebuggerDisplay("({X}, {Y}) [{Width}, {Height}]")]
    public readonly struct ReadOnlyRectF
    {
        public ReadOnlyRectF(double x, double y, double width, double height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }

        public double X { get; }
        public double Y { get; }
        public double Width { get; }
        public double Height { get; }

        public double Left() => X;
        public double Top() => Y;
        public double Right() => X + Width;
        public double Bottom() => Y + Height;

        /// <summary>
        /// True when the given rectangle lies fully inside this one; touching edges count as inside.
        /// </summary>
        public bool Contains(double x, double y, double width, double height)
        {
            return x >= X && y >= Y && x + width <= Right() && y + height <= Bottom();
        }
    }
}
