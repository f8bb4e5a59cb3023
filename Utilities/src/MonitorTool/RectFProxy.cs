/*
 * Models an editable rectangle with three optional constraints: an aspect ratio, a minimum size
 * and a threshold rectangle that bounds placement. The constraint setters only store values, which
 * the move and resize methods read. Those methods then compute new X, Y, Width and Height and call
 * OnRectChanged, so RectChanged subscribers get all four together. Setting a constraint neither
 * raises the event nor adjusts the current rectangle. Move methods return an int code in which 2
 * means the full offset was applied and -1 means both axes were limited.
 */
using System;
using System.Windows;
using System.Diagnostics;

namespace Utilities.MonitorTool
{
    public delegate void RectFChangedEventHandler(double x, double y, double width, double height);

    [DebuggerDisplay("({X}, {Y}) [{Width}, {Height}]")]
    public class RectFProxy
    {
        public event RectFChangedEventHandler RectChanged;
        /// <summary>
        /// Width divided by height: resize code multiplies a height by it to get a width and
        /// divides a width by it to get a height. Nothing in the class clears it once set.
        /// </summary>
        public double? AspectRatio { get;private set; }
        /// <summary>
        /// Read only by SetbyThreshold, and by Set when an aspect ratio is set; the edge and corner
        /// Change methods can go below it.
        /// </summary>
        public Size? MinSize { get; private set; }
        public double X { get;private set; }
        public double Y { get; private set; }
        public double Width { get; private set; }
        public double Height { get; private set; }

        public double Right
        {
            get
            {
                return this.X + this.Width;
            }
        }
        public double Bottom
        {
            get
            {
                return this.Y + this.Height;
            }
        }
        /// <summary>
        /// Bounding rectangle read by the Offset methods, SetbyThreshold and the normalize/init
        /// pair; Set, Union and the edge Set/Change methods do not consult it.
        /// </summary>
        public ReadOnlyRectF? Threshold { get; private set; }

        /// <summary>
        /// Edges are inclusive: with X 10 and Width 20, both x 10 and x 30 count as inside.
        /// </summary>
        public bool Contains(int x, int y)
        {
            return this.X <= x && this.Y <= y && x <= this.X + this.Width && y <= this.Y + this.Height;
        }

        /// <summary>
        /// Converts the drag from (x1, y1) to (x2, y2) into the offset (x2 - x1, y2 - y1).
        /// </summary>
        public int OffsetAndForceThreshold(double x1, double y1, double x2, double y2)
        {
            return this.OffsetAndForceThreshold(new Vector(x2 - x1, y2 - y1));
        }

        /// <summary>
        /// Clamps each axis into the threshold instead of refusing the move, always applies the
        /// result and raises RectChanged. Codes: 2 nothing clamped, 0 only X clamped, 1 only Y
        /// clamped, -1 both clamped.
        /// </summary>
        public int OffsetAndForceThreshold(Vector offset)
        {
            if (!this.Threshold.HasValue)
            {
                this.X += offset.X;
                this.Y += offset.Y;
                this.OnRectChanged();
                return 2;
            }
            ReadOnlyRectF threshold = this.Threshold.Value;
            double requestedX = this.X + offset.X;
            double requestedY = this.Y + offset.Y;
            // Max is applied last, so a rectangle wider than the threshold is pinned to its left.
            // Example: Left() 0, Right() 100, Width 30, X 60, offset.X 20 gives requested 80,
            // Min(80, 70) = 70, Max(0, 70) = 70, so X counts as clamped.
            double clampedX = Math.Max(threshold.Left(), Math.Min(requestedX, threshold.Right() - this.Width));
            double clampedY = Math.Max(threshold.Top(), Math.Min(requestedY, threshold.Bottom() - this.Height));
            int result = 2;
            if (Math.Abs(clampedX - requestedX) > double.Epsilon || Math.Abs(clampedY - requestedY) > double.Epsilon)
            {
                if (Math.Abs(clampedX - requestedX) > double.Epsilon && Math.Abs(clampedY - requestedY) > double.Epsilon)
                {
                    result = -1;
                }
                else
                {
                    if (Math.Abs(clampedX - requestedX) > double.Epsilon)
                    {
                        result = 0;
                    }
                    else
                    {
                        result = 1;
                    }
                }
            }
            this.X = clampedX;
            this.Y = clampedY;
            this.OnRectChanged();
            return result;
        }

        /// <summary>
        /// Unlike OffsetAndForceThreshold, this refuses rather than clamps. When threshold.Contains
        /// rejects the moved rectangle, it tries each axis alone. Codes: 2 both axes moved, 0 only
        /// X moved, 1 only Y moved, -1 nothing moved and no event. Here 0 and 1 name the axis that
        /// moved, not the one that was limited.
        /// </summary>
        public int Offset(double x1, double y1, double x2, double y2)
        {
            int result = 2;
            if (this.Threshold.HasValue)
            {
                double newX = this.X + x2 - x1;
                double newY = this.Y + y2 - y1;
                if (!this.Threshold.Value.Contains(newX, newY, this.Width, this.Height))
                {
                    // Both single-axis moves rejected gives -1. If only the X move is rejected,
                    // only Y moves (1). Otherwise X moves (0), which also covers the case where
                    // each axis alone would fit.
                    if (!this.Threshold.Value.Contains(this.X, newY, this.Width, this.Height)
                        && !this.Threshold.Value.Contains(newX, this.Y, this.Width, this.Height))
                    {
                        result = -1;
                    }
                    else if (!this.Threshold.Value.Contains(newX, this.Y, this.Width, this.Height))
                    {
                        result = 1;
                    }
                    else
                    {
                        result = 0;
                    }
                }
            }
            if (result >= 0)
            {
                if(result == 2)
                {
                    this.X = this.X + x2 - x1;
                    this.Y = this.Y + y2 - y1;
                }
                else if(result == 1)
                {
                    this.Y = this.Y + y2 - y1;
                }
                else if(result == 0)
                {
                    this.X = this.X + x2 - x1;
                }
                this.OnRectChanged();
            }
            return result;
        }

        /// <summary>
        /// Same decision as the four-argument Offset, with offset.X and offset.Y in place of x2 -
        /// x1 and y2 - y1.
        /// </summary>
        public int Offset(Vector offset)
        {
            int result = 2;
            if (this.Threshold.HasValue)
            {
                double newX = this.X + offset.X;
                double newY = this.Y + offset.Y;
                if (!this.Threshold.Value.Contains(newX, newY, this.Width, this.Height))
                {
                    if (!this.Threshold.Value.Contains(this.X, newY, this.Width, this.Height)
                        && !this.Threshold.Value.Contains(newX, this.Y, this.Width, this.Height))
                    {
                        result = -1;
                    }
                    else if (!this.Threshold.Value.Contains(newX, this.Y, this.Width, this.Height))
                    {
                        result = 1;
                    }
                    else
                    {
                        result = 0;
                    }
                }
            }
            if (result >= 0)
            {
                if (result == 2)
                {
                    this.X = this.X + offset.X;
                    this.Y = this.Y + offset.Y;
                }
                else if (result == 1)
                {
                    this.Y = this.Y + offset.Y;
                }
                else if (result == 0)
                {
                    this.X = this.X + offset.X;
                }
                this.OnRectChanged();
            }
            return result;
        }

        /// <summary>
        /// Grows the rectangle just enough to include the point. Width and Height must be computed
        /// before X and Y are lowered, since both formulas read the old X and Y. Example: X 10,
        /// Width 20, x 5 gives Width max(20, 10 - 5 + 20) = 25 and X 5, spanning 5 to 30; x 40
        /// gives Width 30, spanning 10 to 40.
        /// </summary>
        public void Union(int x, int y)
        {
            this.Width = Math.Max(this.Width, (this.X < (double)x) ? (x - this.X) : (this.X - x + this.Width));
            this.Height =Math.Max(this.Height, (this.Y < (double)y) ? (y - this.Y) : (this.Y - y + this.Height));
            this.X = Math.Min(this.X, (double)x);
            this.Y = Math.Min(this.Y, (double)y);
            this.OnRectChanged();
        }

        /// <summary>
        /// Corner 0 matches none of the corner cases, so the given x and y are kept until the
        /// threshold step.
        /// </summary>
        public void SetbyThreshold(double x, double y, double width, double height)
        {
            this.SetbyThreshold(x, y, width, height, 0);
        }

        /// <summary>
        /// Applies the constraints in order: aspect ratio, minimum size, clipping to the threshold,
        /// then minimum size again with the rectangle pushed back inside the threshold. Corners 1
        /// and 2 move Y so the bottom edge stays where the caller put it. Corners 1 and 4 move X so
        /// the right edge stays.
        /// </summary>
        public void SetbyThreshold(double x, double y, double width, double height, int corner)
        {
            double x2 = x;
            double y2 = y;
            double width2 = width;
            double height2 = height;
            if (this.AspectRatio.HasValue)
            {
                double aspectRatio = this.AspectRatio.Value;
                // The shorter side is grown, never the longer one shrunk. Example: ratio 2, width
                // 100, height 40: 100 > 80, so height2 = 50 and, for corner 1 or 2, y2 = y + 40 -
                // 50 = y - 10.
                if (width > aspectRatio * height)
                {
                    height2 = width / aspectRatio;
                    if(corner == 1 || corner == 2)
                    {
                        y2 = y + height - height2;
                    }
                }
                else
                {
                    width2 = height * aspectRatio;
                    if (corner == 1 || corner == 4)
                    {
                        x2 = x + width - width2;
                    }
                }
            }
            if (this.MinSize.HasValue)
            {
                if (width2 < this.MinSize.Value.Width)
                {
                    if (corner == 1 || corner == 4)
                    {
                        // width2 - MinWidth is negative, so x2 moves left by the shortfall and the
                        // right edge stays in place.
                        x2 += (width2 - this.MinSize.Value.Width);
                        width2 = this.MinSize.Value.Width;
                    }
                    else
                    {
                        width2 = this.MinSize.Value.Width;
                    }
                }
                if (height2 < this.MinSize.Value.Height)
                {
                    if (corner == 1 || corner == 2)
                    {
                        y2 += (height2 - this.MinSize.Value.Height);
                        height2 = this.MinSize.Value.Height;
                    }
                    else
                    {
                        height2 = this.MinSize.Value.Height;
                    }
                }
            }
            if (this.Threshold.HasValue)
            {
                ReadOnlyRectF threshold = this.Threshold.Value;
                // Each axis is clipped on its own, so the ratio from the first step can be lost
                // here. Far edges are trimmed first, with size floored at 0; then a rectangle
                // starting before the threshold is cut from the near side.
                if (x2 + width2 > threshold.X + threshold.Width)
                {
                    width2 = threshold.X + threshold.Width - x2;
                    if (width2 < 0.0)
                    {
                        width2 = 0.0;
                    }
                }
                if (y2 + height2 > threshold.Y + threshold.Height)
                {
                    height2 = threshold.Y + threshold.Height - y2;
                    if (height2 < 0.0)
                    {
                        height2 = 0.0;
                    }
                }
                if (x2 < threshold.X)
                {
                    width2 -= threshold.X - x2;
                    x2 = threshold.X;
                }
                if (y2 < threshold.Y)
                {
                    height2 -= threshold.Y - y2;
                    y2 = threshold.Y;
                }
            }
            // The minimum is restored after clipping but capped at the threshold's own size, so a
            // smaller threshold wins. The position is then shifted, keeping the size, until the
            // rectangle lies inside.
            if (this.MinSize.HasValue)
            {
                if (width2 < this.MinSize.Value.Width)
                {
                    width2 = this.MinSize.Value.Width;
                }
                if (height2 < this.MinSize.Value.Height)
                {
                    height2 = this.MinSize.Value.Height;
                }
                if (this.Threshold.HasValue)
                {
                    ReadOnlyRectF threshold = this.Threshold.Value;
                    if (width2 > threshold.Width)
                    {
                        width2 = threshold.Width;
                    }
                    if (height2 > threshold.Height)
                    {
                        height2 = threshold.Height;
                    }
                    if (x2 < threshold.X)
                    {
                        x2 = threshold.X;
                    }
                    if (y2 < threshold.Y)
                    {
                        y2 = threshold.Y;
                    }
                    if (x2 + width2 > threshold.X + threshold.Width)
                    {
                        x2 = threshold.X + threshold.Width - width2;
                    }
                    if (y2 + height2 > threshold.Y + threshold.Height)
                    {
                        y2 = threshold.Y + threshold.Height - height2;
                    }
                }
            }
            this.X = x2;
            this.Y = y2;
            this.Width = width2;
            this.Height = height2;
            this.OnRectChanged();
        }

        public void Set(double x, double y, double width, double height)
        {
            this.Set(x, y, width, height, 0);
        }

        /// <summary>
        /// Applies only the aspect ratio, with no threshold clipping, and anchors edges per corner
        /// as SetbyThreshold does. With corner 0, as the four-argument overload passes, no branch
        /// matches, so the size is stored as given unless the minimum-size branch applies.
        /// </summary>
        public void Set(double x, double y, double width, double height, int corner)
        {
            double x2 = x;
            double y2 = y;
            double width2 = width;
            double height2 = height;
            if (this.AspectRatio.HasValue)
            {
                // Example: ratio 2, corner 3, width 100, height 30: 100 > 60, so height becomes 50
                // and x, y stay.
                if (width > this.AspectRatio.Value * height)
                {
                    // This branch ignores x, y and corner. The size becomes the ratio-scaled
                    // minimum, and the position comes from the current rectangle so its present
                    // right and bottom edges stay fixed.
                    if (this.MinSize.HasValue && width < this.MinSize.Value.Width)
                    {
                        height2 = this.MinSize.Value.Width / this.AspectRatio.Value;
                        width2 = this.MinSize.Value.Width;
                        x2 = this.X + this.Width - width2;
                        y2 = this.Y + this.Height -height2;
                    }
                    else if (corner == 1)
                    {
                        height2 = width / this.AspectRatio.Value;
                        y2 = y + height - width / this.AspectRatio.Value;
                    }
                    else if (corner == 2)
                    {
                        y2 = y + height - width / this.AspectRatio.Value;
                        height2 = width / this.AspectRatio.Value;
                    }
                    else if (corner == 3)
                    {
                        height2 = width / this.AspectRatio.Value;
                    }
                    else if (corner == 4)
                    {
                        height2 = width / this.AspectRatio.Value;
                    }
                }
                else
                {
                    if (this.MinSize.HasValue && height < this.MinSize.Value.Height)
                    {
                        width2 = this.MinSize.Value.Height * this.AspectRatio.Value;
                        height2 = this.MinSize.Value.Height;
                        x2 = this.X + this.Width - width2;
                        y2 = this.Y + this.Height - height2;
                    }
                    else if (corner == 1)
                    {
                        width2 = this.AspectRatio.Value * height;
                        x2 = x + width - this.AspectRatio.Value * height;
                    }
                    else if (corner == 2)
                    {
                        width2 = this.AspectRatio.Value * height;
                    }
                    else if (corner == 3)
                    {
                        width2 = this.AspectRatio.Value * height;
                    }
                    else if (corner == 4)
                    {
                        x2 = x + width - this.AspectRatio.Value * height;
                        width2 = this.AspectRatio.Value * height;
                    }
                }
            }
            this.X = x2;
            this.Y = y2;
            this.Width = width2;
            this.Height = height2;
            this.OnRectChanged();
        }

        /// <summary>
        /// Moves the left edge while keeping the right one. Example: X 10, Width 20, left 15 gives
        /// Width 15 and X 15. A left of 30 gives Width 0, and anything beyond 30 is ignored without
        /// an event.
        /// </summary>
        public void SetLeft(int left)
        {
            if (left > this.X + this.Width)
            {
                return;
            }
            this.Width = this.X + this.Width - left;
            this.X = left;
            this.OnRectChanged();
        }

        /// <summary>
        /// A positive value moves the left edge right and shrinks the width. With a ratio, the
        /// height changes by left / ratio, split evenly top and bottom so the vertical center
        /// stays. Example: ratio 2, left 10: Width -10, Height -5, Y +2.5.
        /// </summary>
        public void ChangeLeft(double left)
        {
            this.Width -= left;
            this.X += left;
            if (this.AspectRatio.HasValue)
            {
                double heightChange = left / this.AspectRatio.Value;
                this.Height -= heightChange;
                this.Y += heightChange / 2.0;
            }
            this.OnRectChanged();
        }

        /// <summary>
        /// Same scheme for the top edge: the width changes by top * ratio and X shifts by half of
        /// that, keeping the horizontal center.
        /// </summary>
        public void ChangeTop(double top)
        {
            this.Height -= top;
            this.Y += top;
            if (this.AspectRatio.HasValue)
            {
                double widthChange = top * this.AspectRatio.Value;
                this.Width -= widthChange;
                this.X += widthChange / 2.0;
            }
            this.OnRectChanged();
        }

        /// <summary>
        /// A positive value grows the width rightward; with a ratio the height grows by right /
        /// ratio, half above and half below.
        /// </summary>
        public void ChangeRight(double right)
        {
            this.Width += right;
            if (this.AspectRatio.HasValue)
            {
                double heightChange = right / this.AspectRatio.Value;
                this.Height += heightChange;
                this.Y -= heightChange / 2.0;
            }
            this.OnRectChanged();
        }

        /// <summary>
        /// A positive value grows the height downward; with a ratio the width grows by bottom *
        /// ratio, centered horizontally.
        /// </summary>
        public void ChangeBottom(double bottom)
        {
            this.Height += bottom;
            if (this.AspectRatio.HasValue)
            {
                double widthChange = bottom * this.AspectRatio.Value;
                this.Width += widthChange;
                this.X -= widthChange / 2.0;
            }
            this.OnRectChanged();
        }

        /// <summary>
        /// The larger of the two deltas, measured in width units, sets the other one to keep the
        /// ratio. Positive values shrink the rectangle from the top-left corner.
        /// </summary>
        public void ChangeLeftTop(double left, double top)
        {
            if (this.AspectRatio.HasValue)
            {
                // Example: ratio 2, left 10, top 8: |8 * 2| = 16 > 10, so left becomes 16 and the
                // rectangle loses 16 in width and 8 in height.
                if (Math.Abs(top * this.AspectRatio.Value) > Math.Abs(left))
                {
                    left = top * this.AspectRatio.Value;
                }
                else
                {
                    top = left / this.AspectRatio.Value;
                }
            }
            this.Width -= left;
            this.Height -= top;
            this.X += left;
            this.Y += top;
            this.OnRectChanged();
        }

        /// <summary>
        /// Positive top shrinks while positive right grows, so the derived value is negated.
        /// Example: ratio 2, top -5, right 3: |-10| &gt; 3, so right = 10; height grows 5, width
        /// grows 10 and Y moves up 5.
        /// </summary>
        public void ChangeTopRight(double top, double right)
        {
            if (this.AspectRatio.HasValue)
            {
                if (Math.Abs(top * this.AspectRatio.Value) > Math.Abs(right))
                {
                    right = -top * this.AspectRatio.Value;
                }
                else
                {
                    top = -right / this.AspectRatio.Value;
                }
            }
            this.Height -= top;
            this.Width += right;
            this.Y += top;
           
            this.OnRectChanged();
        }

        /// <summary>
        /// Both deltas grow the rectangle from its fixed top-left, so the coupling keeps their
        /// signs.
        /// </summary>
        public void ChangeRightBottom(double right, double bottom)
        {
            if (this.AspectRatio.HasValue)
            {
                if (Math.Abs(bottom * this.AspectRatio.Value) > Math.Abs(right))
                {
                    right = bottom * this.AspectRatio.Value;
                }
                else
                {
                    bottom = right / this.AspectRatio.Value;
                }
            }
            this.Height += bottom;
            this.Width += right;
            this.OnRectChanged();
        }

        /// <summary>
        /// Positive bottom grows while positive left shrinks, hence the negation; X moves with left
        /// so the right edge stays.
        /// </summary>
        public void ChangeBottomLeft(double bottom, double left)
        {
            if (this.AspectRatio.HasValue)
            {
                if (Math.Abs(bottom * this.AspectRatio.Value) > Math.Abs(left))
                {
                    left = -bottom * this.AspectRatio.Value;
                }
                else
                {
                    bottom = -left / this.AspectRatio.Value;
                }
            }
            this.Height += bottom;
            this.Width -= left;
            this.X += left;
            
            this.OnRectChanged();
        }

        /// <summary>
        /// Keeps X and sets Width to right - X; a right left of X is ignored without an event.
        /// </summary>
        public void SetRight(int right)
        {
            if (right < this.X)
            {
                return;
            }
            this.Width = right - this.X;
            this.OnRectChanged();
        }

        /// <summary>
        /// Moves the top edge and keeps the bottom; a top below the bottom edge is ignored.
        /// </summary>
        public void SetTop(int top)
        {
            if (top > this.Y + this.Height)
            {
                return;
            }
            this.Height = this.Y + this.Height - top;
            this.Y = top;
            this.OnRectChanged();
        }

        public void SetBottom(int bottom)
        {
            if (bottom < this.Y)
            {
                return;
            }
            this.Height = bottom - this.Y;
            this.OnRectChanged();
        }

        public void SetCustomBottom(int customBottom, int currentHeight)
        {
            if (customBottom < this.Height + this.Y)
            {
                return;
            }
            double num = (double)currentHeight;
            double num2 = (double)customBottom - this.Height - this.Y;
        }

        public void SetCustomRight(int customRight, int curentWidth)
        {
            if (customRight < this.Width + this.X)
            {
                return;
            }
            double num = (double)curentWidth;
            double num2 = (double)customRight - this.Width - this.X;
        }

        /// <summary>
        /// Stores the bound without moving the rectangle or raising RectChanged, so the current
        /// rectangle may lie outside it until the next move or SetbyThreshold.
        /// </summary>
        public void SetThreshold(ReadOnlyRectF rect)
        {
            this.Threshold = new ReadOnlyRectF?(rect);
        }

        protected virtual void OnRectChanged()
        {
            RectFChangedEventHandler rectChanged = this.RectChanged;
            if (rectChanged != null)
            {
                rectChanged(this.X, this.Y, this.Width, this.Height);
            }
        }
        public override string ToString()
        {
            return string.Format("({0}, {1}) [{2}, {3}]"
                , this.X
                , this.Y
                , this.Width
                , this.Height
                );
        }

        public void SetAspectRatio(double aspectratio)
        {
            this.AspectRatio = new double?(aspectratio);
        }

        public void SetMinSize(double minWidth, double minHeight)
        {
            this.MinSize = new Size?(new Size(minWidth, minHeight));
        }

        /// <summary>
        /// Sets a new height, derives the width from the ratio when one is set, and moves X and Y
        /// by half the size change so the center stays. Example: Width 100, Height 50, ratio 2,
        /// height 60: width 120, X -10, Y -5.
        /// </summary>
        public (double,double) ChangedHeight(double height)
        {
            double width = this.Width;
            if (this.AspectRatio.HasValue) 
                width = height * this.AspectRatio.Value;

            if(this.Threshold.HasValue)
            {
                var th = this.Threshold.Value.Contains(this.X,this.Y,width,height);
            }
            
            this.X -= ((width - this.Width) / 2);
            this.Y -= ((height - this.Height) / 2);
            this.Width = width;
            this.Height = height;
            OnRectChanged();
            return (this.Width, this.Height);
        }
        public (double, double) ChangedWidth(double width)
        {
            // The local Height carries the result: it starts as the current height and takes width
            // / ratio when a ratio is set, while this.Height keeps the old value for the centering
            // lines until assigned.
            double Height = this.Height;
            if (this.AspectRatio.HasValue)
                Height = width / this.AspectRatio.Value;

            if (this.Threshold.HasValue)
            {
                var th = this.Threshold.Value.Contains(this.X, this.Y, width, Height);
            }

            this.X -= ((width - this.Width) / 2);
            this.Y -= ((Height - this.Height) / 2);
            this.Width = width;
            this.Height = Height;
            OnRectChanged();
            return (this.Width, this.Height);
        }
        /// <summary>
        /// Raises RectChanged with the current values, for example after changing a constraint,
        /// which does not raise it.
        /// </summary>
        public void CallChange()
        {
            OnRectChanged();
        }
        /// <summary>
        /// Expresses the rectangle in threshold units, 0 to 1 when it lies inside. Example:
        /// threshold (100, 50, 400, 200), rectangle (200, 100, 100, 50) gives (0.25, 0.25, 0.25,
        /// 0.25); without a threshold the result is Rect.Empty.
        /// </summary>
        public Rect GetNormalizeRect()
        {
            if (this.Threshold.HasValue) 
            {
                var t = this.Threshold.Value;
                double xx = (this.X - t.X) / t.Width;
                double yy = (this.Y - t.Y) / t.Height;
                double wid = this.Width / t.Width;
                double hei = this.Height / t.Height;
                return new Rect(xx, yy, wid, hei);
            }
            return Rect.Empty;
        }
        /// <summary>
        /// Inverse of GetNormalizeRect: (0.25, 0.25, 0.25, 0.25) with the threshold above gives
        /// (200, 100, 100, 50). Without a threshold nothing changes and no event is raised.
        /// </summary>
        public void InitByThreshold(Rect showRect)
        {
            if (this.Threshold.HasValue)
            {
                var t = this.Threshold.Value;
                this.X =t.X + t.Width * showRect.X;
                this.Y = t.Y + t.Height * showRect.Y;
                this.Width = t.Width * showRect.Width;
                this.Height = t.Height * showRect.Height;
                OnRectChanged();
            }
        }
    }
}
