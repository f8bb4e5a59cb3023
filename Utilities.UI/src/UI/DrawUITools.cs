/*
 * Paints a soft black shadow around a rounded rectangle into a caller-supplied WPF DrawingContext.
 * It pushes three things in order: a clip that leaves out the rectangle's own area, an opacity and
 * a small downward shift. It then fills four straight edge strips with linear gradients and four
 * quarter-ring corner pieces with radial gradients. Every gradient stop is black, with its alpha
 * taken from two static byte tables. Stop offsets are fractions built from unscaled constants, so
 * scale changes only the geometry. The three pushes are popped in reverse at the end, so push and
 * pop stay balanced on the caller's context.
 */
using System;
using System.Windows;
using System.Windows.Media;
using static Utilities.UI.UI.DrawUITools;

namespace Utilities.UI.UI
{
    /// <summary>
    /// Stateless helpers; the only shared state is the two static alpha tables, which DrawShadow
    /// only reads.
    /// </summary>
    public static class DrawUITools
    {
        /// <summary>
        /// 绘制阴影效果。支持自定义边缘圆角半径
        /// </summary>
        public static void DrawShadow(DrawingContext groupDc, Rect shadowRect, CornerRadius cornerRadius, double shadowRadiusOpacity, double scale = 1)
        {
            // Count of stops placed inward of the shadow's edge line for the top, bottom and
            // corner gradients. It is an unscaled int because it serves as a loop bound and a
            // table index.
            int ShadowRadiusUp = 5;
            // How far the straight strips reach inside the rectangle edge, in drawing units; it is
            // scaled so it grows with the geometry.
            double ShadowRadiusDown = 5 * scale;
            // Unscaled outer extent, used only in stop counts and offset divisors so that offsets
            // stay fractions of the strip whatever the scale.
            double ShadowRadiusSumupRaw = 35;
            // Scaled outer extent, which is how far the shadow reaches outside shadowRect on each
            // side. With scale 2 this is 70 units, while stop offsets still divide by 35 plus the
            // inner count.
            double ShadowRadiusSumup = 35 * scale;
            // shadowRect grown by the outer extent on every side; the rounded rectangle is cut
            // from it below, so the clip is a ring and nothing paints over the element's own area.
            RectangleGeometry hole = new RectangleGeometry(new Rect(shadowRect.Left - ShadowRadiusSumup,
                                                                    shadowRect.Top - ShadowRadiusSumup,
                                                                    shadowRect.Width + 2 * ShadowRadiusSumup,
                                                                    shadowRect.Height + 2 * ShadowRadiusSumup));
            // Both radii of the cut-out come from cornerRadius.TopLeft, so all four corners of the
            // excluded area share that radius.
            RectangleGeometry clip = new RectangleGeometry(shadowRect, cornerRadius.TopLeft, cornerRadius.TopLeft);
            CombinedGeometry combinedGeometry = new CombinedGeometry(GeometryCombineMode.Exclude, hole, clip);
            // The clip is pushed before the translate, so it stays on the unshifted rectangle
            // while everything drawn afterwards is shifted.
            groupDc.PushClip(combinedGeometry);
            // Multiplies the alpha of every piece drawn below by shadowRadiusOpacity, on top of
            // each stop's own alpha.
            groupDc.PushOpacity(shadowRadiusOpacity);
            // Shifts every shadow piece 5 units down (unscaled), which makes the visible ring
            // thicker below than above.
            groupDc.PushTransform(new TranslateTransform(0, 5));

            // radius is how far the left and right strips reach inside the rectangle, capped by
            // the top-left corner radius; radiusInt is the matching count of inner stops, at most
            // 5. Example: TopLeft 2 at scale 1 gives radius 2 and radiusInt 2, and TopLeft 0 gives
            // 0 and 0.
            double radius = Math.Min(ShadowRadiusDown, cornerRadius.TopLeft);
            int radiusInt = (int)Math.Ceiling(Math.Min(ShadowRadiusUp, cornerRadius.TopLeft));

            // Strip down the left side between the top-left and bottom-left arcs, from Sumup
            // outside the edge to radius inside it. Math.Max keeps width and height non-negative
            // because Rect throws on negative sizes, for example when the two corner radii exceed
            // the height.
            var topRect = new RectangleGeometry(new Rect(shadowRect.X - ShadowRadiusSumup,
                                                        shadowRect.Y + cornerRadius.TopLeft,
                                                        Math.Max(0, ShadowRadiusSumup + radius),
                                                        Math.Max(0, shadowRect.Height - cornerRadius.BottomLeft - cornerRadius.TopLeft)), 0, 0);
            // Strip along the top between the top-left and top-right arcs; it reaches
            // ShadowRadiusDown inside the edge whatever the corner radius.
            var leftRect = new RectangleGeometry(new Rect(shadowRect.X + cornerRadius.TopLeft,
                                                        shadowRect.Y - ShadowRadiusSumup,
                                                        Math.Max(0, shadowRect.Width - cornerRadius.TopRight - cornerRadius.TopLeft),
                                                        Math.Max(0, ShadowRadiusSumup + ShadowRadiusDown)), 0, 0);
            // Mirror of the left-side strip, starting radius inside the right edge and extending
            // Sumup beyond it.
            var rightRect = new RectangleGeometry(new Rect(shadowRect.Right - radius,
                                                        shadowRect.Y + cornerRadius.TopRight,
                                                        Math.Max(0, ShadowRadiusSumup + radius),
                                                        Math.Max(0, shadowRect.Height - cornerRadius.TopRight - cornerRadius.BottomRight)), 0, 0);
            // Bottom strip between the lower corners, starting ShadowRadiusDown above the bottom
            // edge and extending Sumup below it.
            var downRect = new RectangleGeometry(new Rect(shadowRect.X + cornerRadius.BottomLeft,
                                                        shadowRect.Bottom - ShadowRadiusDown,
                                                        Math.Max(0, shadowRect.Width - cornerRadius.BottomLeft - cornerRadius.BottomRight),
                                                        Math.Max(0, ShadowRadiusSumup + ShadowRadiusDown)), 0, 0);
            // Stops for the left and right strips: radiusInt inner stops plus 35 outer ones.
            // Example with radiusInt 5: the divisor is 40, inner stops land at offsets 0 to 0.1,
            // and outer stops at 5/40 through 39/40.
            var LinearOpacityList = new GradientStopCollection();
            for (int i = 0; i < ShadowRadiusSumupRaw + radiusInt; i++)
            {
                // Inner stops are inserted at the front, so the collection ends in ascending
                // offset order: i = 0 goes to offset (radiusInt-1)/total, and the last one
                // inserted goes to offset 0.
                if (i < radiusInt)
                {
                    LinearOpacityList.Insert(0, new GradientStop()
                    {
                        Color = Color.FromArgb(linearOpacityUp[i], 0, 0, 0),
                        Offset = (radiusInt - 1 - i) / (ShadowRadiusSumupRaw + radiusInt)
                    });
                }
                else if (i < 29 + radiusInt)
                {
                    // The bound 29 + radiusInt makes the largest index, i - radiusInt + 1, equal
                    // 29, which is the table's last entry.
                    LinearOpacityList.Add(new GradientStop()
                    {
                        Color = Color.FromArgb(linearOpacityDown[i - radiusInt + 1], 0, 0, 0),
                        Offset = (i) / (ShadowRadiusSumupRaw + radiusInt)
                    });
                }
                else
                {
                    // The remaining stops repeat the last alpha up to i = 34 + radiusInt, so the
                    // stop count is always 35 + radiusInt.
                    LinearOpacityList.Add(new GradientStop()
                    {
                        Color = Color.FromArgb(linearOpacityDown[29], 0, 0, 0),
                        Offset = (i) / (ShadowRadiusSumupRaw + radiusInt)
                    });
                }
            }
            // Same construction for the top and bottom strips, but with the fixed inner count of
            // 5, which matches their fixed inner reach of ShadowRadiusDown.
            var LinearOpacityList_1 = new GradientStopCollection();
            for (int i = 0; i < ShadowRadiusSumupRaw + ShadowRadiusUp; i++)
            {
                if (i < ShadowRadiusUp)
                {
                    LinearOpacityList_1.Insert(0, new GradientStop()
                    {
                        Color = Color.FromArgb(linearOpacityUp[i], 0, 0, 0),
                        Offset = (ShadowRadiusUp - 1 - i) / (ShadowRadiusSumupRaw + ShadowRadiusUp)
                    });
                }
                else if (i < 29 + ShadowRadiusUp)
                {
                    LinearOpacityList_1.Add(new GradientStop()
                    {
                        Color = Color.FromArgb(linearOpacityDown[i - ShadowRadiusUp + 1], 0, 0, 0),
                        Offset = (i) / (ShadowRadiusSumupRaw + ShadowRadiusUp)
                    });
                }
                else
                {
                    LinearOpacityList_1.Add(new GradientStop()
                    {
                        Color = Color.FromArgb(linearOpacityDown[29], 0, 0, 0),
                        Offset = (i) / (ShadowRadiusSumupRaw + ShadowRadiusUp)
                    });
                }
            }
            // Stretches the horizontal gradient to span Sumup + ShadowRadiusDown although the
            // strip is only Sumup + radius wide. Example at scale 1 with TopLeft 2: 40 / 37 is
            // about 1.081, so offset 0 falls 3 units past the strip's inner edge. With TopLeft at
            // least 5 the ratio is 1.
            var verticalRadius = radiusInt == 0 ? 1 : 1 * (ShadowRadiusSumup + ShadowRadiusDown) / (ShadowRadiusSumup + radius);
            // Brush points are relative to the filled strip's bounds; offset 0 sits toward the
            // inner side and offset 1 at the outer left edge.
            var linearGradient1 = new LinearGradientBrush()
            {
                StartPoint = new Point(verticalRadius, 0),
                EndPoint = new Point(0, 0),
                GradientStops = LinearOpacityList,
            };
            // Mirror of the previous brush: it starts at 1 - verticalRadius, which is zero or
            // negative, and ends at the strip's outer right edge.
            var linearGradient2 = new LinearGradientBrush()
            {
                StartPoint = new Point(1 - verticalRadius, 0),
                EndPoint = new Point(1, 0),
                GradientStops = LinearOpacityList,
            };
            // Vertical brushes for the top and bottom strips: offset 0 is at the strip's inner
            // edge, and offset 1 is at its outer edge, the top here and the bottom in the next
            // brush.
            var linearGradient3 = new LinearGradientBrush()
            {
                StartPoint = new Point(0, 1),
                EndPoint = new Point(0, 0),
                GradientStops = LinearOpacityList_1,
            };
            var linearGradient4 = new LinearGradientBrush()
            {
                StartPoint = new Point(0, 0),
                EndPoint = new Point(0, 1),
                GradientStops = LinearOpacityList_1,
            };
            // Each strip gets the brush whose direction fits it: topRect, the left-side strip,
            // takes the leftward gradient, and leftRect, the top strip, takes the upward one.
            groupDc.DrawGeometry(linearGradient1, null, topRect);
            groupDc.DrawGeometry(linearGradient3, null, leftRect);
            groupDc.DrawGeometry(linearGradient2, null, rightRect);
            groupDc.DrawGeometry(linearGradient4, null, downRect);
            linearGradient1 = null;
            linearGradient3 = null;
            linearGradient2 = null;
            linearGradient4 = null;

            topRect = null;
            rightRect = null;
            leftRect = null;
            downRect = null;

            LinearOpacityList = null;
            LinearOpacityList_1 = null;

            // Each corner piece is one figure: an outer quarter arc of radius Sumup plus the
            // corner radius, a line back toward the rectangle, and an inner arc of the corner
            // radius. The fill treats the figure as closed, which gives the ring-like region the
            // radial brush covers.
            PathGeometry cornerTopLeft = new PathGeometry
            {
                Figures = new PathFigureCollection
                {
                    new PathFigure
                    {
                        // Starts where the left-side strip's top ends and sweeps clockwise to
                        // where the top strip's left end begins, so the piece joins both strips.
                        StartPoint = new Point(shadowRect.X - ShadowRadiusSumup, shadowRect.Y + cornerRadius.TopLeft),
                        Segments = new PathSegmentCollection
                        {
                            new ArcSegment(new Point(shadowRect.X + cornerRadius.TopLeft, shadowRect.Y - ShadowRadiusSumup),
                            new Size(ShadowRadiusSumup + cornerRadius.TopLeft, ShadowRadiusSumup + cornerRadius.TopLeft), 0,
                            false, SweepDirection.Clockwise, false),
                            new LineSegment(new Point(shadowRect.X + cornerRadius.TopLeft, shadowRect.Y + Math.Min(cornerRadius.TopLeft, ShadowRadiusDown)), false),
                            new ArcSegment(new Point(shadowRect.X + Math.Min(cornerRadius.TopLeft, ShadowRadiusDown), shadowRect.Y + cornerRadius.TopLeft),
                            new Size(cornerRadius.TopLeft, cornerRadius.TopLeft), 0,
                            false, SweepDirection.Counterclockwise, false)
                        }
                    }
                }
            };
            // Top-right piece, running from the top strip's right end round to the right strip's
            // top.
            PathGeometry cornerTopRight = new PathGeometry
            {
                Figures = new PathFigureCollection
                {
                    new PathFigure
                    {
                        StartPoint = new Point(shadowRect.Right - cornerRadius.TopRight, shadowRect.Y - ShadowRadiusSumup),
                        Segments = new PathSegmentCollection
                        {
                            new ArcSegment(new Point(shadowRect.Right + ShadowRadiusSumup, shadowRect.Y + cornerRadius.TopRight),
                            new Size(ShadowRadiusSumup + cornerRadius.TopRight, ShadowRadiusSumup + cornerRadius.TopRight), 0,
                            false, SweepDirection.Clockwise, false),
                            new LineSegment(new Point(shadowRect.Right - Math.Min(cornerRadius.TopRight, ShadowRadiusDown), shadowRect.Y + cornerRadius.TopRight), false),
                            new ArcSegment(new Point(shadowRect.Right - cornerRadius.TopRight, shadowRect.Y + Math.Min(cornerRadius.TopRight, ShadowRadiusDown)),
                            new Size(cornerRadius.TopRight, cornerRadius.TopRight), 0,
                            false, SweepDirection.Counterclockwise, false)
                        }
                    }
                }
            };

            // Bottom-right piece, running from the right strip's lower end round to the bottom
            // strip's right end.
            PathGeometry cornerDownRight = new PathGeometry
            {
                Figures = new PathFigureCollection
                {
                    new PathFigure
                    {
                        StartPoint = new Point(shadowRect.Right + ShadowRadiusSumup, shadowRect.Bottom - cornerRadius.BottomRight),
                        Segments = new PathSegmentCollection
                        {
                            new ArcSegment(new Point(shadowRect.Right - cornerRadius.BottomRight, shadowRect.Bottom + ShadowRadiusSumup),
                            new Size(ShadowRadiusSumup + cornerRadius.BottomRight, ShadowRadiusSumup + cornerRadius.BottomRight + ShadowRadiusUp),
                            0, false, SweepDirection.Clockwise, false),
                            new LineSegment(new Point(shadowRect.Right - cornerRadius.BottomRight, shadowRect.Bottom - Math.Min(ShadowRadiusDown, cornerRadius.BottomRight)), false),
                            new ArcSegment(new Point( shadowRect.Right - Math.Min(ShadowRadiusDown, cornerRadius.BottomRight), shadowRect.Bottom - cornerRadius.BottomRight),
                            new Size(cornerRadius.BottomRight, cornerRadius.BottomRight), 0,
                            false, SweepDirection.Counterclockwise, false)
                        }
                    }
                }
            };
            // Bottom-left piece, running from the bottom strip's left end round to the left-side
            // strip's lower end.
            PathGeometry cornerDownLeft = new PathGeometry
            {
                Figures = new PathFigureCollection
                {
                    new PathFigure
                    {
                        StartPoint = new Point(shadowRect.X + cornerRadius.BottomLeft, shadowRect.Bottom + ShadowRadiusSumup),
                        Segments = new PathSegmentCollection
                        {
                            new ArcSegment(new Point(shadowRect.X - ShadowRadiusSumup, shadowRect.Bottom - cornerRadius.BottomLeft),
                            new Size(ShadowRadiusSumup + cornerRadius.BottomLeft, ShadowRadiusSumup + cornerRadius.BottomLeft), 0,
                            false, SweepDirection.Clockwise, false),
                            new LineSegment(new Point(shadowRect.X + Math.Min(ShadowRadiusDown, cornerRadius.BottomLeft), shadowRect.Bottom - cornerRadius.BottomLeft), false),
                            new ArcSegment(new Point( shadowRect.X + cornerRadius.BottomLeft,shadowRect.Bottom - Math.Min(ShadowRadiusDown, cornerRadius.BottomLeft)),
                            new Size(cornerRadius.BottomLeft, cornerRadius.BottomLeft), 0,
                            false, SweepDirection.Counterclockwise, false)
                        }
                    }
                }
            };
            // Fraction of the radial brush radius that lies inside the curved edge; it is taken
            // from the bottom-right radius and used by all four corner brushes. Example at scale
            // 1: BottomRight 10 gives (10 - 5) / 45, about 0.111, and BottomRight 0 gives about
            // -0.143.
            var smallCornerBottomRightRatio = (cornerRadius.BottomRight - ShadowRadiusDown) / (ShadowRadiusSumup + cornerRadius.BottomRight);
            // Same stops as the top and bottom strips, but each offset f is remapped to f * (1 -
            // ratio) + ratio, so offset 0 lands ShadowRadiusDown inside the curve. Example with
            // ratio 0.111: 0 becomes 0.111 and 39/40 becomes about 0.978.
            var LinearOpacityList_2 = new GradientStopCollection();
            for (int i = 0; i < ShadowRadiusSumupRaw + ShadowRadiusUp; i++)
            {
                if (i < ShadowRadiusUp)
                {
                    LinearOpacityList_2.Insert(0, new GradientStop()
                    {
                        Color = Color.FromArgb(linearOpacityUp[i], 0, 0, 0),
                        Offset = (ShadowRadiusUp - 1 - i) / (ShadowRadiusSumupRaw + ShadowRadiusUp) * (1 - smallCornerBottomRightRatio) + smallCornerBottomRightRatio
                    });
                }
                else if (i < 29 + ShadowRadiusUp)
                {
                    LinearOpacityList_2.Add(new GradientStop()
                    {
                        Color = Color.FromArgb(linearOpacityDown[i - ShadowRadiusUp + 1], 0, 0, 0),
                        Offset = i / (ShadowRadiusSumupRaw + ShadowRadiusUp) * (1 - smallCornerBottomRightRatio) + smallCornerBottomRightRatio
                    });
                }
                else
                {
                    LinearOpacityList_2.Add(new GradientStop()
                    {
                        Color = Color.FromArgb(linearOpacityDown[29], 0, 0, 0),
                        Offset = i / (ShadowRadiusSumupRaw + ShadowRadiusUp) * (1 - smallCornerBottomRightRatio) + smallCornerBottomRightRatio
                    });
                }
            }
            // Coordinates are relative to each corner piece's bounds, whose far corner is the arc
            // centre; with radius 1 the gradient reaches the full bound, Sumup plus that corner's
            // radius. Here (1,1) is the centre of the top-left piece.
            var radial1 = new RadialGradientBrush()
            {
                GradientOrigin = new Point(1, 1),
                Center = new Point(1, 1),
                RadiusX = 1,
                RadiusY = 1,
                GradientStops = LinearOpacityList_2,
            };
            // The same rule sets the other centres: (0,1) for the top-right piece, (1,0) for the
            // bottom-left and (0,0) for the bottom-right.
            var radial2 = new RadialGradientBrush()
            {
                GradientOrigin = new Point(0, 1),
                Center = new Point(0, 1),
                RadiusX = 1,
                RadiusY = 1,
                GradientStops = LinearOpacityList_2,
            };
            var radial3 = new RadialGradientBrush()
            {
                GradientOrigin = new Point(1, 0),
                Center = new Point(1, 0),
                RadiusX = 1,
                RadiusY = 1,
                GradientStops = LinearOpacityList_2,
            };
            var radial4 = new RadialGradientBrush()
            {
                GradientOrigin = new Point(0, 0),
                Center = new Point(0, 0),
                RadiusX = 1,
                RadiusY = 1,
                GradientStops = LinearOpacityList_2,
            };

            // Brushes are matched to corners by centre rather than by number order: radial3 goes
            // on the bottom-left piece and radial4 on the bottom-right.
            groupDc.DrawGeometry(radial1, null, cornerTopLeft);
            groupDc.DrawGeometry(radial2, null, cornerTopRight);
            groupDc.DrawGeometry(radial3, null, cornerDownLeft);
            groupDc.DrawGeometry(radial4, null, cornerDownRight);
            radial1 = null;
            radial2 = null;
            radial3 = null;
            radial4 = null;
            LinearOpacityList_2 = null;

            GC.Collect();

            // The three pops undo the translate, the opacity and the clip in reverse push order;
            // dropping one would leave state on the caller's context for whatever it draws next.
            groupDc.Pop();
            groupDc.Pop();
            groupDc.Pop();
        }

        /// <summary>
        /// Alpha bytes for the inner stops, indexed by the loop counter; because those stops are
        /// inserted at the front, a higher index ends up nearer offset 0.
        /// </summary>
        static byte[] linearOpacityUp = new byte[30] { 122, 132, 139, 149, 157, 166, 174, 181, 189, 195, 201, 208, 214, 219, 223, 228,
        232, 235, 238, 240, 242, 244, 247, 248, 249, 251, 251, 251, 251, 253 };
        /// <summary>
        /// Alpha bytes for the outer stops, read at i minus the inner count plus 1; entry 29 also
        /// fills every stop after that index reaches the end of the table.
        /// </summary>
        static byte[] linearOpacityDown = new byte[30] { 122, 114, 103, 95, 86, 78, 72, 64, 57, 51, 45, 40, 35, 30, 26, 21,
        19, 16, 13, 11, 9, 7, 5, 4, 4, 3, 2, 1, 1, 0 };
    }
}
