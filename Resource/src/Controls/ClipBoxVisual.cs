/*
 * Draws a selection rectangle on a WPF element: a semi-transparent mask either over the rectangle
 * or around it, plus a white outline. The drawing goes into the base control's drawing visual at
 * index ClipBoxIndex. The rectangle comes from a RectFProxy. Its RectChanged event, size changes
 * and changes to the drawing flags, corner radius or Shade all lead to RefreshClipBox, which
 * re-renders everything through DrawClipBox1. A PointProxy in DpiInfo supplies the point handed to
 * ScaleEX1, and a (1, 1) proxy is created on the first draw if none is set. DrawShadow paints a
 * band that fades over shadowRadius around a given rectangle and follows its corner radii.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Utilities;
using Utilities.Extensions;
using Utilities.MonitorTool;
using static Utilities.Extensions.Extensions;

namespace Resource.Controls
{
    class ClipBoxVisual : DrawingControlBase
    {
        /// <summary>
        /// UIVisibleGeo has no change callback, so setting it does not redraw by itself. The
        /// geometry only takes effect as a clip on the next RefreshClipBox.
        /// </summary>
        public static readonly DependencyProperty UIVisibleGeoProperty = DependencyProperty.Register(nameof(UIVisibleGeo), typeof(Geometry), typeof(ClipBoxVisual), new PropertyMetadata(null, null));

        /// <summary>
        /// A new RectProxy is drawn at once and takes over the RectChanged subscription from the
        /// previous proxy (see OnRectProxyChanged).
        /// </summary>
        public static readonly DependencyProperty RectProxyProperty =
            DependencyProperty.Register(nameof(RectProxy), typeof(RectFProxy), typeof(ClipBoxVisual), new PropertyMetadata(null, OnRectProxyChanged));

        /// <summary>
        /// Changing DpiInfo only rewires the PointChanged subscription. Unlike the other
        /// properties, it does not trigger a redraw.
        /// </summary>
        public static readonly DependencyProperty DpiInfoProperty = DependencyProperty.Register(nameof(DpiInfo),typeof(PointProxy),typeof(ClipBoxVisual),new(null, OnMonitorInfoChanged));

        /// <summary>
        /// IsDrawBorder, IsDrawMask, IsDrawShadow and IsDrawMaskToWindow share OnDrawBorderChanged,
        /// which ignores the new value and calls RefreshClipBox. That works because the redraw
        /// reads every property afresh.
        /// </summary>
        public static readonly DependencyProperty IsDrawBorderProperty =
           DependencyProperty.Register(nameof(IsDrawBorder), typeof(bool), typeof(ClipBoxVisual),
               new PropertyMetadata(true, OnDrawBorderChanged));

        public static readonly DependencyProperty IsDrawMaskProperty =
         DependencyProperty.Register(nameof(IsDrawMask), typeof(bool), typeof(ClipBoxVisual),
             new PropertyMetadata(true, OnDrawBorderChanged));

        public static readonly DependencyProperty IsDrawShadowProperty =
         DependencyProperty.Register(nameof(IsDrawShadow), typeof(bool), typeof(ClipBoxVisual),
             new PropertyMetadata(false, OnDrawBorderChanged));

        /// <summary>
        /// While drawing, only CornerRadius.TopLeft is read. Any positive value selects the
        /// DrawRoundedRectangle branch in DrawClipBox1.
        /// </summary>
        public static readonly DependencyProperty CornerRadiusProperty =
           DependencyProperty.Register(nameof(CornerRadius), typeof(CornerRadius), typeof(ClipBoxVisual),
               new PropertyMetadata(new CornerRadius(0), OnCornerRadiusChanged));

        public static readonly DependencyProperty ShadeProperty =
         DependencyProperty.Register(nameof(Shade), typeof(int), typeof(ClipBoxVisual),
             new PropertyMetadata(0, OnShadeChanged));

        private static void OnDrawBorderChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            d.UpdateDependencyProperty<ClipBoxVisual, bool>(e, (self, newValue) => self.RefreshClipBox());
        }

        private static void OnShadeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            d.UpdateDependencyProperty<ClipBoxVisual, int>(e, (self, newValue) => self.RefreshClipBox());
        }

        private static void OnCornerRadiusChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            d.UpdateDependencyProperty<ClipBoxVisual, CornerRadius>(e, (self, newValue) => self.RefreshClipBox());
        }

        /// <summary>
        /// Defaults to true and is tested before IsDrawMask in DrawClipBox1, so IsDrawMask changes
        /// the output only once this flag is false.
        /// </summary>
        public static readonly DependencyProperty IsDrawMaskToWindowProperty =
                                          DependencyProperty.Register(nameof(IsDrawMaskToWindow), typeof(bool), typeof(ClipBoxVisual),
                              new PropertyMetadata(true, OnDrawBorderChanged));

        private static void OnRectProxyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The new proxy's current values are drawn once before subscribing, so the control
            // shows the rectangle even if RectChanged is never raised again. The second lambda
            // detaches the handler from the old proxy, so a replaced proxy no longer causes
            // redraws here.
            d.UpdateDependencyProperty<ClipBoxVisual, RectFProxy>(e, (self, newValue) =>
            {
                self.OnRectChanged(newValue.X, newValue.Y, newValue.Width, newValue.Height);
                newValue.RectChanged += self.OnRectChanged;
            },
             (self, oldValue) => { oldValue.RectChanged -= self.OnRectChanged; });
        }

        private static void OnMonitorInfoChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Only the subscription changes here. _primaryPen is not rebuilt from the new proxy
            // until that proxy raises PointChanged.
            d.UpdateDependencyProperty<ClipBoxVisual, PointProxy>(e, (self, newValue) =>
            {
                newValue.PointChanged += self.NewValue_PointChanged;
            },
             (self, oldValue) => { oldValue.PointChanged -= self.NewValue_PointChanged; });

        }

        /// <summary>
        /// Rebuilds _primaryPen from the x component alone. y is not used, and no redraw is
        /// requested.
        /// </summary>
        private void NewValue_PointChanged(double x, double y)
        {
            _primaryPen = ClipBox.CreatePrimaryPen(x);
        }

        public bool IsDrawBorder
        {
            get { return (bool)GetValue(IsDrawBorderProperty); }
            set { SetValue(IsDrawBorderProperty, value); }
        }

        public bool IsDrawMask
        {
            get { return (bool)GetValue(IsDrawMaskProperty); }
            set { SetValue(IsDrawMaskProperty, value); }
        }

        public bool IsDrawMaskToWindow
        {
            get { return (bool)GetValue(IsDrawMaskToWindowProperty); }
            set { SetValue(IsDrawMaskToWindowProperty, value); }
        }

        public RectFProxy RectProxy
        {
            get { return (RectFProxy)GetValue(RectProxyProperty); }
            set { SetValue(RectProxyProperty, value); }
        }

        public Geometry UIVisibleGeo
        {
            get { return (Geometry)GetValue(UIVisibleGeoProperty); }
            set { SetValue(UIVisibleGeoProperty, value); }
        }

        public bool IsDrawShadow
        {
            get { return (bool)GetValue(IsDrawShadowProperty); }
            set { SetValue(IsDrawShadowProperty, value); }
        }

        public CornerRadius CornerRadius
        {
            get { return (CornerRadius)GetValue(CornerRadiusProperty); }
            set { SetValue(CornerRadiusProperty, value); }
        }


        public int Shade
        {
            get { return (int)GetValue(ShadeProperty); }
            set { SetValue(ShadeProperty, value); }
        }

        public PointProxy DpiInfo
        {
            get { return (PointProxy)GetValue(DpiInfoProperty); }
            set { SetValue(DpiInfoProperty, value); }
        }

        // 定义 11 个 Color 变量，表示不同的透明度，颜色保持为 #FF222222
        Color shadowColor1 = Color.FromArgb(127, 34, 34, 34); // 50% 透明度
        /// <summary>
        /// Alpha falls step by step from 127 in shadowColor1 to 0 in shadowColor11, while RGB stays
        /// 34, 34, 34. In DrawShadow these become stops at offsets 0.0 to 1.0, so a shadow is
        /// darkest at the rectangle edge and fully transparent at its outer limit.
        /// </summary>
        Color shadowColor2 = Color.FromArgb(102, 34, 34, 34); // 40% 透明度
        Color shadowColor3 = Color.FromArgb(81, 34, 34, 34);  // 32% 透明度
        Color shadowColor4 = Color.FromArgb(62, 34, 34, 34);
        Color shadowColor5 = Color.FromArgb(45, 34, 34, 34);
        Color shadowColor6 = Color.FromArgb(31, 34, 34, 34);
        Color shadowColor7 = Color.FromArgb(20, 34, 34, 34);
        Color shadowColor8 = Color.FromArgb(11, 34, 34, 34);
        Color shadowColor9 = Color.FromArgb(5, 34, 34, 34);
        Color shadowColor10 = Color.FromArgb(1, 34, 34, 34);
        Color shadowColor11 = Color.FromArgb(0, 34, 34, 34);

        /// <summary>
        /// The pen starts from 1.0 because no DpiInfo exists yet. The control redraws on every size
        /// change because the outside mask spans ActualWidth by ActualHeight.
        /// </summary>
        public ClipBoxVisual() : base(2)
        {
            _primaryPen = ClipBox.CreatePrimaryPen(1);
            this.SizeChanged += ClipBoxVisual_SizeChanged;
        }

        private void ClipBoxVisual_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            RefreshClipBox();
        }


        /// <summary>
        /// Replaced whenever DpiInfo raises PointChanged, using a pen built from the x value.
        /// </summary>
        private System.Windows.Media.Pen _primaryPen;

        /// <summary>
        /// Slot numbers passed to GetDrawingVisual. RefreshClipBox renders only into slot
        /// ClipBoxIndex.
        /// </summary>
        private const int BackgroundIndex = 0;
        private const int ClipBoxIndex = 1;
        /// <summary>
        /// The coordinates are ignored because the redraw reads RectProxy again. Dispatcher.Invoke
        /// runs RefreshClipBox on the control's dispatcher thread and blocks the raising thread
        /// until it finishes, so a RectChanged raised on another thread still draws on the UI
        /// thread.
        /// </summary>
        private void OnRectChanged(double x, double y, double w, double h)
        {
            Dispatcher.Invoke(RefreshClipBox);
        }

        /// <summary>
        /// Each refresh redraws the whole clip box. The Using extension supplies a DrawingContext
        /// for slot ClipBoxIndex to DrawClipBox1.
        /// </summary>
        private void RefreshClipBox()
        {
            this.GetDrawingVisual(ClipBoxIndex).Using(DrawClipBox1);
        }

        /// <summary>
        /// Order matters: the guideline set is pushed first and the optional clip second, and the
        /// two Pop calls at the end undo them in reverse. Mask and border are drawn in between, so
        /// both are pixel-snapped and clipped.
        /// </summary>
        private void DrawClipBox1(DrawingContext dc)
        {
            var halfThickness = ClipBox.WhitePen.Thickness / 2;
            // Assigning DpiInfo goes through OnMonitorInfoChanged, so the fallback proxy is
            // already subscribed when Set(1.0, 1.0) runs. ScaleEX1 then receives the point (1, 1).
            if (null == DpiInfo)
            {
                DpiInfo = new PointProxy();
                DpiInfo.Set(1.0, 1.0);
            }

            // With no rectangle, nothing is drawn in this pass. No Pop is needed because nothing
            // has been pushed yet.
            if (null == RectProxy)
            {
                return;
            }

            // ScaleEX1 applies the DpiInfo point to the proxy rectangle. Its last two results,
            // named right and bottom, are used below as the Rect's width and height.
            var (left, top, right, bottom) = RectProxy.ScaleEX1(DpiInfo.ToPoint());

            // Rect throws ArgumentException for a negative width or height, so both are clamped at
            // 0. For example, right = -5 gives a zero-width rect at left instead of an exception.
            var right2 = Math.Max(right, 0);
            var bottom2 = Math.Max(bottom, 0);

            // With WhitePen.Thickness 2 and rect (10, 10, 100, 50), outRect is (11, 11, 98, 48).
            // The stroke centred on that outline covers x 10..12 and 108..110, ending exactly at
            // rect's edges. Math.Max keeps the size non-negative when rect is thinner than the
            // pen.
            var rect = new Rect(left, top, right2, bottom2);
            //向内收缩半个线宽创建矩形，保证边框完整地画在矩形内侧
            var outRect = new Rect(left + halfThickness, top + halfThickness, Math.Max(0, right2 - ClipBox.WhitePen.Thickness), Math.Max(0, bottom2 - ClipBox.WhitePen.Thickness));
            // Guidelines on rect's left, right, top and bottom make WPF snap those edges to device
            // pixels, so the mask edge and outline stay crisp instead of blurring across two
            // pixels.
            var guideSet = new GuidelineSet(
               new double[] { rect.Left, rect.Right },
               new double[] { rect.Top, rect.Bottom });

            dc.PushGuidelineSet(guideSet);

            // Used as both the X and Y radius in the DrawRoundedRectangle call below.
            var empty = 0;

            // The optional clip limits mask and border to UIVisibleGeo. The same null test is
            // repeated before Pop so that push and pop stay paired.
            if (this.UIVisibleGeo != null)
            {
                dc.PushClip(this.UIVisibleGeo);
            }
            // Covers the control's own bounds, so the outside mask reaches exactly to its edges.
            // It is rebuilt on every redraw, including each SizeChanged.
            RectangleGeometry windowGeo = new RectangleGeometry(new Rect(0, 0, ActualWidth, ActualHeight));
            RectangleGeometry excludedRect = new RectangleGeometry(rect);
            // Exclude mode subtracts rect from the window area, leaving a frame-shaped region with
            // a hole where the selection is.
            PathGeometry windowWithHoleGeometry = Geometry.Combine(windowGeo, excludedRect, GeometryCombineMode.Exclude, null);
            // When IsDrawMaskToWindow is true, MaskBrush covers the selection itself and the
            // surroundings stay clear. Otherwise, if IsDrawMask is true, MaskBrush covers
            // everything outside the selection. With both false, no mask is drawn.
            if (IsDrawMaskToWindow)
            {
                dc.DrawGeometry(ClipBox.MaskBrush, null, excludedRect);
            }
            else if (IsDrawMask)
            {

                dc.DrawGeometry(ClipBox.MaskBrush, null, windowWithHoleGeometry);
            }

            // A Transparent fill, unlike a null brush, takes part in hit testing, so the inside of
            // the outline is hit-testable and not just the stroke.
            if (IsDrawBorder)
            {
                // Both branches stroke outRect with ClipBox.WhitePen. The rounded branch passes
                // empty (0) for both radii.
                if (CornerRadius.TopLeft > 0)
                    dc.DrawRoundedRectangle(Brushes.Transparent, ClipBox.WhitePen, outRect, empty, empty);
                else
                    dc.DrawRectangle(Brushes.Transparent, ClipBox.WhitePen, outRect);
            }

            // Removes the clip pushed above. This must happen before the final Pop, which removes
            // the guideline set.
            if (this.UIVisibleGeo != null)
            {
                dc.Pop();
            }

            dc.Pop();
        }

        /// <summary>
        /// 使用渐变画刷绘制环绕矩形的阴影，四边为线性渐变，四角为径向渐变
        /// </summary>
        /// <param name="groupDc">DrawingContext</param>
        /// <param name="shadowRadius">阴影半径/扩展范围</param>
        private void DrawShadow(Rect shadowRect, CornerRadius cornerRadius, int shadowRadius, DrawingContext groupDc)
        {
            // 顶部阴影
            RectangleGeometry topShadowRect = new RectangleGeometry(new Rect(shadowRect.X - shadowRadius, shadowRect.Y + cornerRadius.TopLeft,
                                                                             Math.Max(0, shadowRadius),
                                                                            Math.Max(0, shadowRect.Height - cornerRadius.BottomLeft - cornerRadius.TopLeft)));

            // 左侧阴影
            RectangleGeometry leftShadowGeometry = new RectangleGeometry(new Rect(shadowRect.X + cornerRadius.TopLeft,
                                                                                  shadowRect.Y - shadowRadius,
                                                                                  Math.Max(0, shadowRect.Width - cornerRadius.TopRight - cornerRadius.TopLeft),
                                                                                  Math.Max(0, shadowRadius)));
            // 右侧阴影
            RectangleGeometry rightShadowRect = new RectangleGeometry(new Rect(shadowRect.Right, shadowRect.Y + cornerRadius.TopRight,
                                                                               Math.Max(0, shadowRadius),
                                                                              Math.Max(0, shadowRect.Height - cornerRadius.TopRight - cornerRadius.BottomRight)));

            // 底部阴影
            RectangleGeometry bottomShadowRect = new RectangleGeometry(new Rect(shadowRect.X + cornerRadius.BottomLeft,
                                                                                shadowRect.Bottom,
                                                                                Math.Max(0, shadowRect.Width - cornerRadius.BottomLeft - cornerRadius.BottomRight),
                                                                               Math.Max(0, shadowRadius)));

            // 定义梯度的颜色和透明度 (模拟阴影渐变效果)
            var gradientStops = new GradientStopCollection
            {
                new GradientStop(shadowColor1, 0.0),
                new GradientStop(shadowColor2, 0.1),
                new GradientStop(shadowColor3, 0.2),
                new GradientStop(shadowColor4, 0.3),
                new GradientStop(shadowColor5, 0.4),
                new GradientStop(shadowColor6, 0.5),
                new GradientStop(shadowColor7, 0.6),
                new GradientStop(shadowColor8, 0.7),
                new GradientStop(shadowColor9, 0.8),
                new GradientStop(shadowColor10, 0.9),
                new GradientStop(shadowColor11, 1.0)
            };

            // 顶部阴影渐变
            LinearGradientBrush topShadowBrush = new LinearGradientBrush
            {
                GradientStops = gradientStops,
                StartPoint = new Point(1, 0), // 从右至左
                EndPoint = new Point(0, 0),
                Opacity = 0.5
            };

            // 左侧阴影渐变
            LinearGradientBrush leftShadowBrush = new LinearGradientBrush
            {
                GradientStops = gradientStops,
                StartPoint = new Point(0, 1), // 从下至上
                EndPoint = new Point(0, 0),
                Opacity = 0.5
            };

            // 右侧阴影渐变
            LinearGradientBrush rightShadowBrush = new LinearGradientBrush
            {
                GradientStops = gradientStops,
                StartPoint = new Point(0, 0), // 从左至右
                EndPoint = new Point(1, 0),
                Opacity = 0.5
            };

            // 底部阴影渐变
            LinearGradientBrush bottomShadowBrush = new LinearGradientBrush
            {
                GradientStops = gradientStops,
                StartPoint = new Point(0, 0), // 从上至下
                EndPoint = new Point(0, 1),
                Opacity = 0.5
            };

            // 绘制所有阴影
            groupDc.DrawGeometry(topShadowBrush, null, topShadowRect);
            // The geometry named topShadowRect, drawn just before this, lies left of shadowRect:
            // it is shadowRadius wide and runs between the top-left and bottom-left radii. Its
            // brush puts stop 0, the darkest, at the strip's right edge against the rectangle.
            // leftShadowGeometry lies above shadowRect, between the top-left and top-right radii,
            // and is darkest along its bottom edge.
            groupDc.DrawGeometry(leftShadowBrush, null, leftShadowGeometry);
            // rightShadowRect starts at shadowRect.Right and fades outward to the right. Linear
            // brushes map StartPoint and EndPoint relative to each strip's bounding box, so every
            // fade spans exactly shadowRadius.
            groupDc.DrawGeometry(rightShadowBrush, null, rightShadowRect);
            // bottomShadowRect starts at shadowRect.Bottom and fades downward. Each size is
            // clamped with Math.Max because Rect rejects negatives. For example, a 30-high
            // shadowRect with TopLeft and BottomLeft of 20 gives 30 - 20 - 20 = -10, so the
            // left-hand strip collapses to zero height.
            groupDc.DrawGeometry(bottomShadowBrush, null, bottomShadowRect);

            // 定义四个角的 Geometry（形状）
            var topLeftGeometry = new PathGeometry();
            // Each corner is a quarter ring around the corner's arc centre, here (X + TopLeft, Y +
            // TopLeft). It is built from an outer arc of radius shadowRadius + TopLeft, an
            // unstroked line inward, and an inner arc of radius TopLeft back toward the start;
            // filling closes the figure. The ring fills exactly the gap the straight strips leave
            // at the corner, meeting them along shared edges.
            topLeftGeometry.Figures = new PathFigureCollection
            {
                new PathFigure
                {
                    // Example: X = Y = 100, TopLeft = 10, shadowRadius = 20. The figure starts at
                    // (80, 110), arcs out to (110, 80), lines to (110, 100), then arcs back to
                    // (100, 110). Both arcs are centred at (110, 110).
                    StartPoint = new Point(shadowRect.X -shadowRadius, shadowRect.Y + cornerRadius.TopLeft),
                    Segments = new PathSegmentCollection
                    {
                        new ArcSegment(new Point(shadowRect.X + cornerRadius.TopLeft, shadowRect.Y -shadowRadius), new Size(shadowRadius + cornerRadius.TopLeft, shadowRadius + cornerRadius.TopLeft), 0, false, SweepDirection.Counterclockwise, false),
                        new LineSegment(new Point(shadowRect.X + cornerRadius.TopLeft,shadowRect.Y), false),
                        new ArcSegment(new Point(shadowRect.X, shadowRect.Y + cornerRadius.TopLeft), new Size(cornerRadius.TopLeft, cornerRadius.TopLeft), 0, false, SweepDirection.Clockwise, false)

                    }
                }
            };

            // The same quarter ring mirrored to the top-right, centred at (Right - TopRight, Y +
            // TopRight).
            var topRightGeometry = new PathGeometry();
            topRightGeometry.Figures = new PathFigureCollection
            {
                new PathFigure
                {
                    // Starts on the outer edge of the band above the rectangle and sweeps out to
                    // the band on its right. Segments are unstroked because only the fill is
                    // drawn.
                    StartPoint =new Point(shadowRect.Right - cornerRadius.TopRight, shadowRect.Y -shadowRadius),
                    Segments = new PathSegmentCollection
                    {
                        new ArcSegment(new Point(shadowRect.Right + shadowRadius, shadowRect.Y + cornerRadius.TopRight), new Size(shadowRadius + cornerRadius.TopRight, shadowRadius + cornerRadius.TopRight), 0, false, SweepDirection.Counterclockwise, false),
                        new LineSegment(new Point(shadowRect.Right,shadowRect.Y + cornerRadius.TopRight), false),
                        new ArcSegment(new Point(shadowRect.Right - cornerRadius.TopRight, shadowRect.Y), new Size(cornerRadius.TopRight, cornerRadius.TopRight), 0, false, SweepDirection.Clockwise, false)

                    }
                }
            };

            // The bottom-right ring, centred at (Right - BottomRight, Bottom - BottomRight).
            var bottomRightGeometry = new PathGeometry();
            bottomRightGeometry.Figures = new PathFigureCollection
            {
                new PathFigure
                {
                    StartPoint =new Point(shadowRect.Right +shadowRadius, shadowRect.Bottom - cornerRadius.BottomRight),
                    Segments = new PathSegmentCollection
                    {
                        new ArcSegment(new Point(shadowRect.Right - cornerRadius.BottomRight , shadowRect.Bottom+shadowRadius), new Size(shadowRadius + cornerRadius.BottomRight, shadowRadius + cornerRadius.BottomRight), 0, false, SweepDirection.Counterclockwise, false),
                        new LineSegment(new Point(shadowRect.Right - cornerRadius.BottomRight,shadowRect.Bottom), false),
                        new ArcSegment(new Point(shadowRect.Right,shadowRect.Bottom - cornerRadius.BottomRight), new Size(cornerRadius.BottomRight, cornerRadius.BottomRight), 0, false, SweepDirection.Clockwise, false)

                    }
                }
            };

            // The bottom-left ring, centred at (X + BottomLeft, Bottom - BottomLeft).
            var bottomLeftGeometry = new PathGeometry();
            bottomLeftGeometry.Figures = new PathFigureCollection
            {
                new PathFigure
                {
                    StartPoint =new Point(shadowRect.X + cornerRadius.BottomLeft, shadowRect.Bottom +shadowRadius),
                    Segments = new PathSegmentCollection
                    {
                        new ArcSegment(new Point(shadowRect.X -shadowRadius, shadowRect.Bottom - cornerRadius.BottomLeft), new Size(shadowRadius + cornerRadius.BottomLeft, shadowRadius + cornerRadius.BottomLeft), 0, false, SweepDirection.Counterclockwise, false),
                        new LineSegment(new Point(shadowRect.X ,shadowRect.Bottom - cornerRadius.BottomLeft), false),
                        new ArcSegment(new Point(shadowRect.X + cornerRadius.BottomLeft,shadowRect.Bottom), new Size(cornerRadius.BottomLeft, cornerRadius.BottomLeft), 0, false, SweepDirection.Clockwise, false)
                    }
                }
            };

            #region 计算四个角的GradientOrigin

            // The share of the ring's outer radius that lies inside the inner arc. With TopLeft 10
            // and shadowRadius 20 it is 10 / 30 ≈ 0.333, which is where the inner arc sits on the
            // brush's relative radius. A zero corner radius gives 0. If both values are 0, the
            // double division yields NaN rather than throwing.
            var topLeftGradientOrigin = (cornerRadius.TopLeft / (shadowRadius + cornerRadius.TopLeft));
            var topRightGradientOrigin = (cornerRadius.TopRight / (shadowRadius + cornerRadius.TopRight));
            var bottomRightGradientOrigin = (cornerRadius.BottomRight / (shadowRadius + cornerRadius.BottomRight));
            var bottomLeftGradientOrigin = (cornerRadius.BottomLeft / (shadowRadius + cornerRadius.BottomLeft));
            // Each offset o becomes o * (1 - r) + r, squeezing the 0..1 stops into r..1. For r =
            // 0.333, offset 0.0 moves to 0.333, 0.5 moves to 0.667, and 1.0 stays. The ring
            // therefore fades from the inner arc to the outer arc over the same shadowRadius as
            // the straight strips.
            var gradientStops1 = new GradientStopCollection
            {
                new GradientStop(shadowColor1, 0.0 * (1 - topLeftGradientOrigin) + topLeftGradientOrigin),
                new GradientStop(shadowColor2, 0.1 * (1 - topLeftGradientOrigin) + topLeftGradientOrigin),
                new GradientStop(shadowColor3, 0.2 * (1 - topLeftGradientOrigin) + topLeftGradientOrigin),
                new GradientStop(shadowColor4, 0.3 * (1 - topLeftGradientOrigin) + topLeftGradientOrigin),
                new GradientStop(shadowColor5, 0.4 * (1 - topLeftGradientOrigin) + topLeftGradientOrigin),
                new GradientStop(shadowColor6, 0.5 * (1 - topLeftGradientOrigin) + topLeftGradientOrigin),
                new GradientStop(shadowColor7, 0.6 * (1 - topLeftGradientOrigin) + topLeftGradientOrigin),
                new GradientStop(shadowColor8, 0.7 * (1 - topLeftGradientOrigin) + topLeftGradientOrigin),
                new GradientStop(shadowColor9, 0.8 * (1 - topLeftGradientOrigin) + topLeftGradientOrigin),
                new GradientStop(shadowColor10, 0.9 * (1 - topLeftGradientOrigin) + topLeftGradientOrigin),
                new GradientStop(shadowColor11, 1.0)
            };

            // Same remapping as gradientStops1, here with the top-right ratio. Each corner needs
            // its own collection because the offsets depend on that corner's radius.
            var gradientStops2 = new GradientStopCollection
            {
                new GradientStop(shadowColor1, 0.0 * (1 - topRightGradientOrigin) + topRightGradientOrigin),
                new GradientStop(shadowColor2, 0.1 * (1 - topRightGradientOrigin) + topRightGradientOrigin),
                new GradientStop(shadowColor3, 0.2 * (1 - topRightGradientOrigin) + topRightGradientOrigin),
                new GradientStop(shadowColor4, 0.3 * (1 - topRightGradientOrigin) + topRightGradientOrigin),
                new GradientStop(shadowColor5, 0.4 * (1 - topRightGradientOrigin) + topRightGradientOrigin),
                new GradientStop(shadowColor6, 0.5 * (1 - topRightGradientOrigin) + topRightGradientOrigin),
                new GradientStop(shadowColor7, 0.6 * (1 - topRightGradientOrigin) + topRightGradientOrigin),
                new GradientStop(shadowColor8, 0.7 * (1 - topRightGradientOrigin) + topRightGradientOrigin),
                new GradientStop(shadowColor9, 0.8 * (1 - topRightGradientOrigin) + topRightGradientOrigin),
                new GradientStop(shadowColor10, 0.9 * (1 - topRightGradientOrigin) + topRightGradientOrigin),
                new GradientStop(shadowColor11, 1.0)
            };

            var gradientStops3 = new GradientStopCollection
            {
                new GradientStop(shadowColor1, 0.0 * (1 - bottomRightGradientOrigin) + bottomRightGradientOrigin),
                new GradientStop(shadowColor2, 0.1 * (1 - bottomRightGradientOrigin) + bottomRightGradientOrigin),
                new GradientStop(shadowColor3, 0.2 * (1 - bottomRightGradientOrigin) + bottomRightGradientOrigin),
                new GradientStop(shadowColor4, 0.3 * (1 - bottomRightGradientOrigin) + bottomRightGradientOrigin),
                new GradientStop(shadowColor5, 0.4 * (1 - bottomRightGradientOrigin) + bottomRightGradientOrigin),
                new GradientStop(shadowColor6, 0.5 * (1 - bottomRightGradientOrigin) + bottomRightGradientOrigin),
                new GradientStop(shadowColor7, 0.6 * (1 - bottomRightGradientOrigin) + bottomRightGradientOrigin),
                new GradientStop(shadowColor8, 0.7 * (1 - bottomRightGradientOrigin) + bottomRightGradientOrigin),
                new GradientStop(shadowColor9, 0.8 * (1 - bottomRightGradientOrigin) + bottomRightGradientOrigin),
                new GradientStop(shadowColor10, 0.9 * (1 - bottomRightGradientOrigin) + bottomRightGradientOrigin),
                new GradientStop(shadowColor11, 1.0)
            };

            var gradientStops4 = new GradientStopCollection
            {
                new GradientStop(shadowColor1, 0.0 * (1 - bottomLeftGradientOrigin) + bottomLeftGradientOrigin),
                new GradientStop(shadowColor2, 0.1 * (1 - bottomLeftGradientOrigin) + bottomLeftGradientOrigin),
                new GradientStop(shadowColor3, 0.2 * (1 - bottomLeftGradientOrigin) + bottomLeftGradientOrigin),
                new GradientStop(shadowColor4, 0.3 * (1 - bottomLeftGradientOrigin) + bottomLeftGradientOrigin),
                new GradientStop(shadowColor5, 0.4 * (1 - bottomLeftGradientOrigin) + bottomLeftGradientOrigin),
                new GradientStop(shadowColor6, 0.5 * (1 - bottomLeftGradientOrigin) + bottomLeftGradientOrigin),
                new GradientStop(shadowColor7, 0.6 * (1 - bottomLeftGradientOrigin) + bottomLeftGradientOrigin),
                new GradientStop(shadowColor8, 0.7 * (1 - bottomLeftGradientOrigin) + bottomLeftGradientOrigin),
                new GradientStop(shadowColor9, 0.8 * (1 - bottomLeftGradientOrigin) + bottomLeftGradientOrigin),
                new GradientStop(shadowColor10, 0.9 * (1 - bottomLeftGradientOrigin) + bottomLeftGradientOrigin),
                new GradientStop(shadowColor11, 1.0)
            };

            #endregion

            // 创建每个角的 Brush 样式（径向渐变）
            var topLeftBrush = new RadialGradientBrush
            {
                GradientOrigin = new Point(1, 1),  // 渐变起点位于右下方
                Center = new Point(1, 1),           // 渐变中心
                RadiusX = 1,
                RadiusY = 1,
                GradientStops = gradientStops1,
                Opacity = 0.5
            };

            // Center and GradientOrigin are relative to the bounding box of the matching ring, a
            // square with side shadowRadius + radius. Here (1, 0), the box's top-right corner, is
            // the bottom-left arc centre (X + BottomLeft, Bottom - BottomLeft), and a radius of 1
            // reaches the outer arc. topLeftBrush uses (1, 1) for the same reason.
            var bottomLeftBrush = new RadialGradientBrush
            {
                GradientOrigin = new Point(1, 0),  // 渐变起点位于右上方
                Center = new Point(1, 0),           // 渐变中心
                RadiusX = 1,
                RadiusY = 1,
                GradientStops = gradientStops4,
                Opacity = 0.5
            };

            // (0, 1), the bottom-left of the top-right ring's box, is its arc centre (Right -
            // TopRight, Y + TopRight).
            var topRightBrush = new RadialGradientBrush
            {
                GradientOrigin = new Point(0, 1),  // 渐变起点位于左下方
                Center = new Point(0, 1),           // 渐变中心
                RadiusX = 1,
                RadiusY = 1,
                GradientStops = gradientStops2,
                Opacity = 0.5
            };

            // (0, 0), the top-left of the bottom-right ring's box, is its arc centre (Right -
            // BottomRight, Bottom - BottomRight).
            var bottomRightBrush = new RadialGradientBrush
            {
                GradientOrigin = new Point(0, 0),  // 渐变起点位于左上方
                Center = new Point(0, 0),           // 渐变中心
                RadiusX = 1,
                RadiusY = 1,
                GradientStops = gradientStops3,
                Opacity = 0.5
            };

            // 使用 DrawGeometry 绘制四个角的曲线阴影
            groupDc.DrawGeometry(topLeftBrush, null, topLeftGeometry);  // 左上角阴影
            // The corners are drawn after the strips. Every brush has Opacity 0.5 on top of stop
            // alphas of at most 127, so the darkest point reaches about 63 of 255 alpha.
            groupDc.DrawGeometry(topRightBrush, null, topRightGeometry);   // 右上角阴影
            groupDc.DrawGeometry(bottomLeftBrush, null, bottomLeftGeometry);  // 左下角阴影
            groupDc.DrawGeometry(bottomRightBrush, null, bottomRightGeometry); // 右下角阴影
        }
    }
}
