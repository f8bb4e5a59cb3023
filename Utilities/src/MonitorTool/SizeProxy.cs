/*
 * Holds a width and height with an optional aspect ratio (width divided by height) and raises
 * SizeChanged with both values after every Set or Change call. SetAspectRatio stores the ratio
 * without adjusting the size or raising the event.
 */
using System;
using System.Diagnostics;

namespace Utilities.MonitorTool
{
    public delegate void SizeChangedEventHandler(double width, double height);

    [DebuggerDisplay("[{Width}, {Height}]")]
    public class SizeProxy
    {
        public event SizeChangedEventHandler SizeChanged;
        public double? AspectRatio { get; private set; }

        public double Width { get; private set; }

        public double Height { get; private set; }

        public void Set(double width, double height)
        {
            // With a ratio, a negative argument means derive it from the other one, and then the
            // smaller side is grown to fit. Example: ratio 2, Set(100, 80) gives width 160;
            // Set(-1, 30) gives width 60 and height 30.
            if (this.AspectRatio.HasValue)
            {
                if (width < 0.0)
                {
                    width = height * this.AspectRatio.Value;
                }
                if (height < 0.0)
                {
                    height = width / this.AspectRatio.Value;
                }
                if (height * this.AspectRatio.Value > width)
                {
                    width = height * this.AspectRatio.Value;
                }
                else
                {
                    height = width / this.AspectRatio.Value;
                }
            }
            // A value still negative here, or passed negative without a ratio, is skipped and the
            // old value kept, while the event still fires.
            if (width >= 0.0)
            {
                this.Width = width;
            }
            if (height >= 0.0)
            {
                this.Height = height;
            }
            this.OnSizeChanged();
        }

        public void Change(double width, double height)
        {
            if (this.AspectRatio.HasValue)
            {
                // The larger delta, measured in width units, drives the other. Example: ratio 2,
                // Change(3, -4): |-8| > 3, so width changes by -8 and height by -4.
                if (Math.Abs(height * this.AspectRatio.Value) > Math.Abs(width))
                {
                    width = height * this.AspectRatio.Value;
                }
                else
                {
                    height = width / this.AspectRatio.Value;
                }
            }
            this.Width += width;
            this.Height += height;
            this.OnSizeChanged();
        }

        public void ChangeWidth(double width)
        {
            this.Width += width;
            if (this.AspectRatio.HasValue)
            {
                // The height follows by width / ratio so the proportion is kept.
                double heightChange = width / this.AspectRatio.Value;
                this.Height += heightChange;
            }
            this.OnSizeChanged();
        }

        public void ChangeHeight(double height)
        {
            this.Height += height;
            if (this.AspectRatio.HasValue)
            {
                double widthChange = height * this.AspectRatio.Value;
                this.Width += widthChange;
            }
            this.OnSizeChanged();
        }

        protected virtual void OnSizeChanged()
        {
            SizeChangedEventHandler sizeChanged = this.SizeChanged;
            if (sizeChanged != null)
            {
                sizeChanged(this.Width, this.Height);
            }
        }
        public override string ToString()
        {
            return string.Format("[{0}, {1}]"
                , this.Width
                , this.Height
                );
        }

        public void SetAspectRatio(double aspectratio)
        {
            this.AspectRatio = new double?(aspectratio);
        }

    }
}
