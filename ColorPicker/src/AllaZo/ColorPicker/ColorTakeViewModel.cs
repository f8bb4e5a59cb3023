/*
 * Samples the screen around the cursor for a color picker. A 100 ms dispatcher timer copies an 11
 * by 11 block centred on Mouse into WriImage for the preview, and stores the centre pixel as
 * ImgColor and as the current color. RefreshMouse fills Mouse and places the preview, and the
 * window calls it on its own faster timer, so each capture uses the last position it stored.
 * Screens must be set before RefreshMouse runs, and SetDpiScale before the margins are meant to be
 * in WPF units. GetResult sets Stop, and the next tick stops the timer.
 */
namespace AllaZo.ColorPicker
{
    using Project.Structure.SModel;

    using System;
    using System.Drawing.Imaging;
    using System.Linq;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using System.Windows.Threading;

    using Utilities.Win32;

    using Color = System.Windows.Media.Color;
    using PixelFormat = System.Drawing.Imaging.PixelFormat;
    using SystemFonts = System.Drawing.SystemFonts;

    public class ColorTakeViewModel : ViewModelBase
    {
        /// <summary>
        /// 屏幕坐标
        /// </summary>
        public Native.POINT Mouse;
        /// <summary>
        /// Device pixels per WPF unit, taken from the window's transform; it stays 1 until
        /// SetDpiScale is called, so margins are in raw pixels until then.
        /// </summary>
        private double _dpiScale = 1;

        /// <summary>
        /// Set by GetResult; the next timer tick sees it and stops the timer that raised the tick.
        /// </summary>
        private bool Stop;



        private WriteableBitmap _wriImage;
        public WriteableBitmap WriImage
        {
            get => _wriImage;
            set => SetProperty(ref _wriImage, value);
        }

        private SolidColorBrush imgColor;
        /// <summary>
        /// 取色预览
        /// </summary>
        public SolidColorBrush ImgColor
        {
            get => imgColor;
            set => SetProperty(ref imgColor, value);
        }

        private Color _currentColor;
        public Color CurrentColor
        {
            get => _currentColor;
            set => SetProperty(ref _currentColor, value);
        }

        private System.Windows.Thickness _previewBorderMargin = new System.Windows.Thickness(0, 0, 0, 0);
        public System.Windows.Thickness PreviewBorderMargin
        {
            get => _previewBorderMargin;
            set => SetProperty(ref _previewBorderMargin, value);
        }

        private string _coordinate;
        public string Coordinate
        {
            get => _coordinate;
            set => SetProperty(ref _coordinate, value);
        }

        private Visibility _previewBorderVisibility = Visibility.Collapsed;

        public Visibility PreviewBorderVisibility
        {
            get => _previewBorderVisibility;
            set => SetProperty(ref _previewBorderVisibility, value);
        }

        /// <summary>
        /// Bounds of every monitor in screen pixels; RefreshMouse finds the cursor's monitor here
        /// and uses the smallest Left and Top as the window origin.
        /// </summary>
        public Native.RECT[] Screens { get; internal set; }

        public ColorTakeViewModel()
        {
            // Capture starts as soon as the view model exists, before RefreshMouse has read any
            // cursor position.
            this.StartTimer();
        }

        private void StartTimer()
        {
            var _timer = new System.Windows.Threading.DispatcherTimer();

            _timer.Tick += this.GetScreenshot;
            // 100 ms limits the screen copy to about ten per second.
            _timer.Interval = new System.TimeSpan(0, 0, 0, 0, 100);
            _timer.Start();
        }
        /// <summary>
        /// 定时器
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void GetScreenshot(object sender, EventArgs e)
        {
            if (this.Stop)
            {
                // The sender is the timer that raised this tick, so stopping it here ends capture
                // without keeping a field for the timer.
                if (sender is DispatcherTimer _timer)
                {
                    _timer.Stop();
                    _timer = null;
                    GC.Collect();
                }
                return;
            }

            int userCoefficient = 1;
            if (userCoefficient == 0)
                userCoefficient = 1;

            if (this.WriImage == null)
            {
                // Created once at 11 by 11 pixels, the same size as each capture, so WritePixels
                // can fill it in place on each tick.
                this.WriImage = new WriteableBitmap(12 * Math.Abs(userCoefficient) - 1, 12 * Math.Abs(userCoefficient) - 1, 0, 0, PixelFormats.Bgra32, null);
            }
            try
            {
                using (var bitmap = new System.Drawing.Bitmap(12 * Math.Abs(userCoefficient) - 1, 12 * Math.Abs(userCoefficient) - 1, PixelFormat.Format32bppArgb))
                {
                    using (var grp = System.Drawing.Graphics.FromImage(bitmap))
                    {
                        Coordinate = "[" + this.Mouse.X.ToString() + "," + this.Mouse.Y.ToString() + "]";

                        // The copy starts 5 pixels up and left of the cursor: with the cursor at
                        // 100,200 the block spans 95..105 and 195..205, so the cursor pixel lands
                        // at 5,5 in the bitmap.
                        grp.CopyFromScreen(this.Mouse.X - (12 * Math.Abs(userCoefficient) / 2 - 1), this.Mouse.Y - (12 * Math.Abs(userCoefficient) / 2 - 1), 0, 0, bitmap.Size, System.Drawing.CopyPixelOperation.SourceCopy);

                        // 12 / 2 - 1 is 5, the centre of the 11-pixel block, which is the pixel
                        // under the cursor.
                        var color = bitmap.GetPixel(12 * Math.Abs(userCoefficient) / 2 - 1, 12 * Math.Abs(userCoefficient) / 2 - 1);

                        this.ImgColor = new SolidColorBrush(Color.FromRgb(color.R, color.G, color.B));

                        // The channels go onto the backing field, which GetResult returns; alpha
                        // is set to 255 because only RGB is sampled.
                        _currentColor.R = color.R;
                        _currentColor.G = color.G;
                        _currentColor.B = color.B;
                        _currentColor.A = 255;


                        if (userCoefficient > 0)
                        {
                            // Format32bppArgb is laid out in memory as B, G, R, A bytes, the same
                            // order as the Bgra32 WriImage, so the rows copy straight across with
                            // the same stride.
                            System.Drawing.Imaging.BitmapData bitmapdata = bitmap.LockBits(new System.Drawing.Rectangle(new System.Drawing.Point(0, 0), bitmap.Size), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
                            WriImage.WritePixels(new System.Windows.Int32Rect(0, 0, bitmap.Width, bitmap.Height), bitmapdata.Scan0, bitmapdata.Height * bitmapdata.Stride, bitmapdata.Stride, 0, 0);
                            // Scan0 is only valid while the bits are locked, so the unlock comes
                            // after the copy.
                            bitmap.UnlockBits(bitmapdata);
                        }
                    }
                }
            }
            catch (Exception)
            {
                // A failed capture leaves the last preview and color in place, and the next tick
                // tries again.
                return;
            }
        }

        internal void RefreshMouse(Size size)
        {
            // Reads the cursor into the shared Mouse field, which the capture timer uses on its
            // next tick.
            NativeSharedMethods.GetCursorPos(out Mouse);

            var currentScreen = this.Screens.FirstOrDefault(p => p.Left <= Mouse.X && p.Right >= Mouse.X && p.Top <= Mouse.Y && p.Bottom >= Mouse.Y);

            var offsetX = Mouse.X + 11;
            var offsetY = Mouse.Y + 9;

            // The preview is treated as 70 pixels square and placed 11 right and 9 below the
            // cursor; on a monitor whose Right is 1920, a cursor at x 1850 gives 1861 + 70 = 1931,
            // which is past the edge.
            var xOutOfScreen = offsetX + 70 > currentScreen.Right;
            var yOutOfScreen = offsetY + 70 > currentScreen.Bottom;

            // Each overflowing axis moves the preview to the other side of the cursor: with x
            // flipped, 1850 gives 1780; the upward flip takes off 42 more, and the left flip takes
            // off 5 more only when both axes overflow.
            if (xOutOfScreen && yOutOfScreen)
            {
                offsetX = Mouse.X - 70 - 5;
                offsetY = Mouse.Y - 70 - 42;
            }
            else if (xOutOfScreen)
            {
                offsetX = Mouse.X - 70;
            }
            else if (yOutOfScreen)
            {
                offsetY = Mouse.Y - 70 - 42;
            }

            // The window starts at the least left and top of all screens, so the position is
            // taken relative to that origin, then divided by the scale to get WPF units. At 150
            // percent, a cursor at x 300 with the origin at 0 gives a left margin of 311 / 1.5 ≈ 207.3.
            this.PreviewBorderMargin = new Thickness((offsetX - this.Screens.Min(s => s.Left)) / _dpiScale, (offsetY - this.Screens.Min(s => s.Top)) / _dpiScale, 0, 0);

            // The preview stays collapsed until a position has been computed, so it first appears
            // next to the cursor.
            if (this.PreviewBorderVisibility == Visibility.Collapsed)
            {
                this.PreviewBorderVisibility = Visibility.Visible;
            }
        }

        internal Color GetResult()
        {
            // Stopping here ends capture, so _currentColor keeps the last sample taken before the
            // click.
            this.Stop = true;
            return this._currentColor;
        }

        internal void SetDpiScale(double m11)
        {
            // m11 is the horizontal device transform, for example 1.5 at 144 DPI; the same factor
            // divides both margins.
            _dpiScale = m11;
        }
    }
}
