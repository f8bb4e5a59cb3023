/*
 * Carries one cursor snapshot: the rendered image, hotspot, tick-count stamp and the flags and ID
 * set by the poller.
 */
using System;
using System.Drawing;

namespace Service.InputDeviceCapture
{
    public class CursorEventArgs
    {
        public Bitmap IconImage { get; internal set; }

        public Point HotSpot { get; internal set; }

        public ulong TimeStamp { get; internal set; }

        /// <summary>
        /// Converts the stored tick count to wall time by subtracting elapsed milliseconds from
        /// now; unchecked keeps the subtraction valid across TickCount wraparound, e.g. stamp 1000
        /// and tick 1500 gives now minus 500 ms.
        /// </summary>
        public DateTimeOffset EventTime => DateTimeOffset.Now.Subtract(TimeSpan.FromMilliseconds(unchecked(Environment.TickCount - (int)TimeStamp)));

        public string ID { get; internal set; }

        public bool IsArrow { get; internal set; }

        public bool IsSystem { get; internal set; }

        public string Description { get; set; } = "No Description";

        public override string ToString()
            => $"Curosr Event:[Description:]{Description};[ImageSize:]{IconImage.Width}x{IconImage.Height};[HotSpot:]X:{HotSpot}";
    }
}
