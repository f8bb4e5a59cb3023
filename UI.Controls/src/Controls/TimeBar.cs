/*
 * Scrolling strip of vertical lines drawn in a Grid. Each TimeBar is a Path that its own
 * DispatcherTimer shifts left every tick while it appends a line whose height comes from a static
 * stack fed by AddLine. When a bar's drawing position passes the right edge, it creates a
 * successor and stops drawing. It then removes itself once it has scrolled fully out, and Stop
 * flags the whole chain.
 */
using System;
using System.Collections.Concurrent;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;

namespace UI.Controls.Controls
{
    internal class TimeBar
    {
        private const double strokeThickness = 2;
        private const double pixPerSec = 30.0;
        /// <summary>
        /// Per tick the bar moves left by this amount and the next line is placed this much further
        /// right, so each new line lands at the same screen x, parent width minus 4.
        /// </summary>
        private const double space = 4.0;
        private double _width;
        private double _cacheHeight = 0;
        private TranslateTransform _translate;
        private Path _bar;
        private Grid _parent;
        private GeometryGroup _geometryGroup;
        private double _x;
        private bool _isRunning = false;
        private double _moreWidth = 0;
        private TimeBar _nextBar;
        private bool _isStop = false;
        private Brush _brush;
        public Path Bar => _bar;
        public TimeBar(Grid parent, Brush brush) : this(parent, 0, brush)
        {
        }
        private double _time = 60;
        private bool _isAvailable = true;
        private TimeBar(Grid parent, double moreWidth, Brush brush)
        {
            _brush = brush;
            _moreWidth = moreWidth;
            _parent = parent;
            // Two parent widths plus the carried-over overshoot: one width for drawing while
            // sliding in, one more for scrolling out.
            _width = _parent.ActualWidth * 2 + moreWidth;
            _translate = new TranslateTransform() { X = _parent.ActualWidth - moreWidth };
            _geometryGroup = new GeometryGroup();
            _bar = new Path()
            {
                Width = _width,
                VerticalAlignment = VerticalAlignment.Center,
                RenderTransformOrigin = new Point(0.5, 0),
                RenderTransform = _translate,
                Data = _geometryGroup,
                StrokeThickness = strokeThickness,
                Stroke = _brush,
                Height = parent.ActualHeight
            };
            _time = _parent.ActualWidth / pixPerSec;
            if (moreWidth > 0)
            {
                // A successor draws its first line midway into the overshoot left by its
                // predecessor.
                CreateLine(moreWidth / 2);
            }
            _parent.Children.Add(_bar);
        }

        public void BegionSlide()
        {
            if (_isRunning)
            {
                return;
            }
            var timer = new DispatcherTimer
            {
                Interval = TimeSpan.FromMilliseconds(1000.0 / 30)
            };
            timer.Tick += Timer_Tick;
            timer.Start();
            _isRunning = true;
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            if (_isStop)
            {
                if (sender is DispatcherTimer timer)
                {
                    timer.Tick -= Timer_Tick;
                    timer.Stop();
                }
                return;
            }

            _translate.X -= space;
            double x = _x + space + strokeThickness;
            CreateLine(_x);
            // With a 300-wide parent, the 75th tick draws at 296 and x becomes 302, so a successor
            // is built with moreWidth 2. _isAvailable allows only one successor per bar.
            if (x >= _parent.ActualWidth + _moreWidth && _isAvailable)
            {
                _isAvailable = false;
                _nextBar = new TimeBar(_parent, x - _parent.ActualWidth, _brush);
                _nextBar.BegionSlide();
            }
            // For a first bar in a 300-wide parent, X goes from 300 to -300, which takes 150
            // ticks.
            if (_translate.X <= -(_width - _parent.ActualWidth))
            {
                if (sender is DispatcherTimer timer)
                {
                    timer.Tick -= Timer_Tick;
                    timer.Stop();
                }
                _parent.Children.Remove(_bar);
                return;
            }
            // Removes at most one line per tick, checking index 1 so the first geometry stays. A
            // line has scrolled off when its local x is below the shift.
            if (_translate.X < 0 && _geometryGroup.Children.Count > 1)
            {
                if (_geometryGroup.Children[1] is LineGeometry line)
                {
                    if (line.StartPoint.X < Math.Abs(_translate.X))
                    {
                        _geometryGroup.Children.RemoveAt(1);
                    }
                }
            }
        }

        private void CreateLine(double x)
        {
            if (!_isAvailable) return;
            // The stack is shared by all bars, so the most recently pushed height is drawn first.
            // An empty stack repeats the last height, which starts at 0.
            if (!_data.TryPop(out double value))
            {
                value = _cacheHeight;
            }
            else
            {
                _cacheHeight = value;
            }
            _geometryGroup.Children.Add(new LineGeometry()
            {
                StartPoint = new Point(x, (_bar.Height - value) / 2),
                EndPoint = new Point(x, (_bar.Height - value) / 2 + value)
            });
            _x = x + space;
        }

        public void Stop()
        {
            // Only sets flags. Each timer detaches on its next tick, and the bars stay in the
            // Grid.
            var bar = this;
            while (bar != null)
            {
                bar._isStop = true;
                bar = bar._nextBar;
            }
        }

        private static ConcurrentStack<double> _data = new ConcurrentStack<double>();

        public static bool AddLine(double height)
        {
            // Heights below 2 are raised to 2, and the method always returns true.
            _data.Push(Math.Max(2, height));
            return true;
        }
    }
}
