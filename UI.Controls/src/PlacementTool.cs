/*
 * Works out where a popup should sit relative to a target element for a given PlacementEnum. It
 * returns an offset built from the target size, the popup size and a margin. The margin is first
 * scaled by the screen's DPI factor, which GetCurrentDpiScale reads from the screen device context
 * after marking the process DPI aware. Every placement has a left-to-right and a right-to-left
 * formula. In right-to-left, x equals the negated sum of the left-to-right x (before the margin)
 * and the popup width, minus the right margin instead of the left.
 */
using System;
using PointF = System.Drawing.PointF;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media;
using UI.Controls.Enum;

namespace UI.Controls
{
    public static class PlacementTool
    {
        /// <summary>
        /// Indexes passed to GetDeviceCaps to request horizontal and vertical logical pixels per
        /// inch.
        /// </summary>
        private const int LOGPIXELSX = 88;
        private const int LOGPIXELSY = 90;
        [DllImport("gdi32.dll")]
        public static extern int GetDeviceCaps(IntPtr hdc, int nIndex);

        [DllImport("user32.dll")]
        public static extern bool SetProcessDPIAware();

        [DllImport("user32.dll", CharSet = CharSet.Auto, ExactSpelling = false)]
        private static extern IntPtr GetDC(IntPtr ptr);


        [DllImport("user32.dll", ExactSpelling = true)]
        public static extern IntPtr ReleaseDC(IntPtr hWnd, IntPtr hDc);
        /// <summary>
        /// Returns dots per inch divided by 96 on each axis, so 96 dpi gives 1.0 and 144 dpi gives
        /// 1.5.
        /// </summary>
        public static PointF GetCurrentDpiScale()
        {
            var scale = new PointF(1f,1f);
            try
            {
                // Runs on every call and changes DPI awareness for the whole process.
                SetProcessDPIAware();
                // IntPtr.Zero requests the device context of the entire screen; it is released
                // with the same zero window handle below.
                var hdc = GetDC(IntPtr.Zero);
                var dpiX = GetDeviceCaps(hdc, LOGPIXELSX);
                var dpiY = GetDeviceCaps(hdc, LOGPIXELSY);
                scale.X= dpiX / 96f;
                scale.Y= dpiY / 96f;
                ReleaseDC(IntPtr.Zero, hdc);
                return scale;

            }
            catch (Exception)
            {
            }
            // If any native call throws, the 1,1 scale set at the top is returned unchanged.
            return scale;
        }
        /// <summary>
        /// Returns the popup's top-left offset from the target's origin; the placement names the
        /// side of the target the popup goes on and how it aligns along it. An unlisted placement
        /// returns (0,0).
        /// </summary>
        public static Point GetPopupPoint(Size popupSize, Size targetSize, PlacementEnum placement,Thickness thickness, FlowDirection flowDirection)
        {
            var scale = GetCurrentDpiScale();
            // All four sides, Top and Bottom included, are multiplied by the horizontal factor;
            // Bottom is not read by any formula below.
            thickness = new Thickness(thickness.Left*scale.X, thickness.Top * scale.X, thickness.Right * scale.X, thickness.Bottom * scale.X);
            switch (placement)
            {


                // Centred on both axes. Example: target 100x40, popup 60x20 and zero margin give
                // (20,10) left-to-right, and x = -80 = -(20+60) right-to-left.
                case PlacementEnum.Center:
                    {
                        if (flowDirection == FlowDirection.RightToLeft)
                        {
                            return new Point(-((targetSize.Width + popupSize.Width) / 2 + thickness.Right), (targetSize.Height - popupSize.Height) / 2 - thickness.Top);
                        }
                        else
                        {
                            return new Point((targetSize.Width - popupSize.Width) / 2 - thickness.Left, (targetSize.Height - popupSize.Height) / 2 - thickness.Top);
                        }

                    }

                // Above the target, centred horizontally; y is the negated popup height.
                case PlacementEnum.TopCenter:
                    {
                        if (flowDirection == FlowDirection.RightToLeft)
                        {

                            return new Point(-((targetSize.Width + popupSize.Width) / 2 + thickness.Right), -popupSize.Height - thickness.Top);
                        }
                        else
                        {
                            return new Point((targetSize.Width - popupSize.Width) / 2 - thickness.Left, -popupSize.Height - thickness.Top);
                        }

                    }
                // Above the target, with left edges aligned in left-to-right.
                case PlacementEnum.Top:
                    {
                        if (flowDirection == FlowDirection.RightToLeft)
                        {

                            return new Point(-(popupSize.Width + thickness.Right), -popupSize.Height - thickness.Top);
                        }
                        else
                        {
                            return new Point(-thickness.Left, -popupSize.Height - thickness.Top);
                        }

                    }
                // Left of the target with top edges aligned; in right-to-left, x is just the
                // negated right margin.
                case PlacementEnum.Left:
                    {
                        if (flowDirection == FlowDirection.RightToLeft)
                        {

                            return new Point(-thickness.Right, -thickness.Top);
                        }
                        else
                        {
                            return new Point(-(popupSize.Width + thickness.Left), -thickness.Top);
                        }

                    }
                // Left of the target, centred vertically; y is half the height difference, e.g.
                // (40-20)/2 = 10.
                case PlacementEnum.LeftCenter:
                    {
                        if (flowDirection == FlowDirection.RightToLeft)
                        {
                            return new Point(-thickness.Right, (targetSize.Height - popupSize.Height) / 2 - thickness.Top);
                        }
                        else
                        {
                            return new Point(-(popupSize.Width + thickness.Left), (targetSize.Height - popupSize.Height) / 2 - thickness.Top);
                        }

                    }
                // Left of the target with bottom edges aligned: y = target height - popup height.
                case PlacementEnum.LeftBottom:

                    {
                        if (flowDirection == FlowDirection.RightToLeft)
                        {

                            return new Point(-thickness.Right, targetSize.Height - popupSize.Height - thickness.Top);
                        }
                        else
                        {
                            return new Point(-(popupSize.Width + thickness.Left), targetSize.Height - popupSize.Height - thickness.Top);
                        }

                    }

                // Right of the target with top edges aligned; in left-to-right, x starts at the
                // target's right edge.
                case PlacementEnum.Right:
                    {
                        if (flowDirection == FlowDirection.RightToLeft)
                        {

                            return new Point(-(targetSize.Width + thickness.Right + popupSize.Width), -thickness.Top);
                        }
                        else
                        {
                            return new Point(targetSize.Width - thickness.Left, -thickness.Top);
                        }

                    }
                case PlacementEnum.RightCenter:
                    {
                        if (flowDirection == FlowDirection.RightToLeft)
                        {
                            return new Point(-(targetSize.Width + thickness.Right + popupSize.Width), (targetSize.Height - popupSize.Height) / 2 - thickness.Top);
                        }

                        return new Point(targetSize.Width - thickness.Left, (targetSize.Height - popupSize.Height) / 2 - thickness.Top);


                    }

                // Right of the target with bottom edges aligned.
                case PlacementEnum.RightBottom:
                    {
                        if (flowDirection == FlowDirection.RightToLeft)
                        {
                            return new Point(-(targetSize.Width + thickness.Right + popupSize.Width), targetSize.Height - popupSize.Height - thickness.Top);
                        }
                        return new Point(targetSize.Width - thickness.Left, targetSize.Height - popupSize.Height - thickness.Top);
                    }
                // Below the target, so y starts at the target's height; left edges are aligned in
                // left-to-right.
                case PlacementEnum.Bottom:
                    {
                        if (flowDirection == FlowDirection.RightToLeft)
                        {

                            return new Point(-(popupSize.Width + thickness.Right), targetSize.Height - thickness.Top);
                        }
                        else
                        {
                            return new Point(-thickness.Left, targetSize.Height - thickness.Top);
                        }

                    }
                // Below the target, centred horizontally.
                case PlacementEnum.BottomCenter:
                    {
                        if (flowDirection == FlowDirection.RightToLeft)
                        {

                            return new Point(-((targetSize.Width + popupSize.Width) / 2 + thickness.Right), targetSize.Height - thickness.Top);
                        }
                        else
                        {
                            return new Point((targetSize.Width - popupSize.Width) / 2 - thickness.Left, targetSize.Height - thickness.Top);
                        }

                    }

            }
            return new Point();
        }
    }
}
