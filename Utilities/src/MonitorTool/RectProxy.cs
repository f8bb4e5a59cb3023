using System.Diagnostics;
using System.Windows;

namespace Utilities.MonitorTool
{
    public delegate void RectChangedEventHandler(int x, int y, int width, int height);

    /// <summary>
    /// Integer rectangle that raises RectChanged after each change.
    /// </summary>
    [DebuggerDisplay("({X}, {Y}) [{Width}, {Height}]")]
    public class RectProxy
    {
        public event RectChangedEventHandler RectChanged;

        public int X { get; private set; }
        public int Y { get; private set; }
        public int Width { get; private set; }
        public int Height { get; private set; }

        public void Set(int x, int y, int width, int height)
        {
            this.X = x;
            this.Y = y;
            this.Width = width;
            this.Height = height;
            this.RectChanged?.Invoke(this.X, this.Y, this.Width, this.Height);
        }

        public Rect ToRect()
        {
            return new Rect(this.X, this.Y, this.Width, this.Height);
        }
    }
}
