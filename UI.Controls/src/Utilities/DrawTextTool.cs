/*
 * Builds rounded highlight rectangles behind the text of a FormattedText, stacked in rows. The
 * text is turned into geometry, and each child geometry either starts a new row or, when it
 * vertically overlaps the last one, widens the last rectangle. Rows are placed by count at
 * multiples of the line height rather than at the glyphs' own y. Both methods set the caller's
 * FormattedText.LineHeight. RenderFotmattedText returns the rectangles as a shifted GeometryGroup;
 * RenderFotmattedText1 runs the same steps and returns them as a list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
namespace UI.Controls.Utilities
{
    public static class DrawTextTool
    {

        /// <summary>
        /// Returns an empty group when the text yields no GeometryGroup.
        /// </summary>
        public static Geometry RenderFotmattedText(FormattedText ft, Typeface typeface, double fontSize, double InnerPadding, double lineSpace)
        {
            // Row height is the font's ascent in pixels plus padding above and below; fontSize 20,
            // Baseline 0.9 and padding 2 give 18 + 4 = 22.
            var Height = fontSize * typeface.FontFamily.Baseline + InnerPadding * 2;
            // Each line slot becomes one row plus the gap, 26 with lineSpace 4 in the example;
            // this changes the FormattedText passed in.
            ft.LineHeight = Height + lineSpace;
            // Vertical shift between text geometry and row slots; fontSize cancels in the first
            // term. With LineSpacing 1.2 and StrikethroughPosition 0.3: 18*26/24 - 6 - 13 = 0.5.
            var addHeight = typeface.FontFamily.Baseline * fontSize * ft.LineHeight / (typeface.FontFamily.LineSpacing * fontSize) - typeface.StrikethroughPosition * fontSize - ft.LineHeight * 0.5;

            var gp = ft.BuildGeometry(new Point(0, 0)) as GeometryGroup;
            // Rectangles get +addHeight in their y and the group is shifted by -addHeight, so rows
            // render at LineHeight*I + lineSpace/2.
            var gt = new GeometryGroup { Transform = new TranslateTransform(0, -addHeight) };
            // Row counter; it advances once per new rectangle and never on a merge.
            var I = 0;
            // Parallel record of each row, used only to test whether the next child lies on the
            // same line.
            List<Rect> rectList = new List<Rect>();

            for (var i = 0; gp != null && i < gp.Children.Count; i++)
            {
                var geo = gp.Children[i];
                Geometry geoNext = null;
                if (i + 1 < gp.Children.Count)
                {
                    geoNext = gp.Children[i + 1];
                }
                // After the first row, a child whose top is above the last recorded bottom joins
                // the current row.
                if (gt.Children.Any())
                {
                    var oldRect = rectList.LastOrDefault();
                    if (geo != null)
                    {
                        if (oldRect.Bottom > geo.Bounds.Y)
                        {
                            var oldGeo = gt.Children.LastOrDefault();
                            // The row record gets the old drawn rectangle's width plus one
                            // padding, while the drawn rectangle below is widened to the new
                            // child's right edge plus padding.
                            rectList[rectList.Count-1] = new Rect(oldGeo.Bounds.X, Math.Min(oldGeo.Bounds.Y, geo.Bounds.Y), oldGeo.Bounds.Right - oldGeo.Bounds.Left + InnerPadding, oldGeo.Bounds.Height);
                            // Corner radius is 15% of the row height, 3.3 in the example.
                            gt.Children[gt.Children.Count - 1] = new RectangleGeometry(new Rect(oldGeo.Bounds.X, oldGeo.Bounds.Y, geo.Bounds.Right - oldGeo.Bounds.Left + InnerPadding, oldGeo.Bounds.Height), Height * 0.15, Height * 0.15);
                            continue;
                        }
                    }
                    // New row in slot I; in the example I=1 gives y = 26 + 2 + 0.5 = 28.5, drawn
                    // at 28 after the group shift.
                    gt.Children.Add(new RectangleGeometry(new Rect(geo.Bounds.X - InnerPadding, ft.LineHeight * I + lineSpace * 0.5 + addHeight, geo.Bounds.Width + InnerPadding * 2, Height), Height * 0.15, Height * 0.15));
                    rectList.Add(new Rect(geo.Bounds.X - InnerPadding,geo.Bounds.Y, geo.Bounds.Width + InnerPadding * 2, ft.Baseline));
                    I++;
                }
                else {

                    // First row only: if the next child overlaps this one vertically, one
                    // rectangle covers both and the next child is skipped.
                    if (geoNext!= null)
                    {
                        if (geo.Bounds.Bottom > geoNext.Bounds.Y)
                        {
                            // Width runs from this child's left edge to the next child's right
                            // edge; x takes the smaller left edge of the two.
                            var width = geoNext.Bounds.Right - geo.Bounds.X;
                            var height = Height;
                            var y = ft.LineHeight * I + lineSpace * 0.5;
                            var x = Math.Min(geo.Bounds.X, geoNext.Bounds.X);
                            rectList.Add(new Rect(geo.Bounds.X - InnerPadding, y, width + InnerPadding * 2, ft.Baseline));
                            gt.Children.Add(new RectangleGeometry(new Rect(x - InnerPadding, y+ addHeight, width + InnerPadding * 2, height), Height * 0.15, Height * 0.15));
                            // Advancing i here, plus the loop's own increment, consumes both
                            // children.
                            i++;
                            I++;
                            continue;
                        }
                    }
                    // With no next child or no overlap, the first row covers this child alone.
                    rectList.Add(new Rect(geo.Bounds.X - InnerPadding, ft.LineHeight * I + lineSpace * 0.5, geo.Bounds.Width + InnerPadding * 2, ft.Baseline));
                    gt.Children.Add(new RectangleGeometry(new Rect(geo.Bounds.X - InnerPadding, ft.LineHeight * I + lineSpace * 0.5 + addHeight, geo.Bounds.Width + InnerPadding * 2, Height), Height * 0.15, Height * 0.15));
                    I++;
                }
            }
            // Returned with its -addHeight transform, so rows come out in the text's coordinates.
            return gt;
        }


        /// <summary>
        /// Same row building as RenderFotmattedText. The list holds one rectangle per child of the
        /// built group, in the same order, and is replaced on the same merges.
        /// </summary>
        public static List<Rect> RenderFotmattedText1(FormattedText ft, Typeface typeface, double fontSize, double InnerPadding, double lineSpace)
        {
            var Height = fontSize * typeface.FontFamily.Baseline + InnerPadding * 2;
            ft.LineHeight = Height + lineSpace;
            var addHeight = typeface.FontFamily.Baseline * fontSize * ft.LineHeight / (typeface.FontFamily.LineSpacing * fontSize) - typeface.StrikethroughPosition * fontSize - ft.LineHeight * 0.5;

            var gp = ft.BuildGeometry(new Point(0, 0)) as GeometryGroup;
            var gt = new GeometryGroup { Transform = new TranslateTransform(0, -addHeight) };
            var I = 0;
            var rectList = new List<Rect>();
            // Untransformed rectangles that include +addHeight; subtracting addHeight from each Y
            // gives where RenderFotmattedText draws them.
            var rectRealList = new List<Rect>();
            for (var i = 0; gp != null && i < gp.Children.Count; i++)
            {
                var geo = gp.Children[i];
                Geometry geoNext = null;
                if (i + 1 < gp.Children.Count)
                {
                    geoNext = gp.Children[i + 1];
                }
                if (gt.Children.Any())
                {
                    var oldRect = rectList.LastOrDefault();
                    if (geo != null)
                    {
                        if (oldRect.Bottom > geo.Bounds.Y)
                        {
                            var oldGeo = gt.Children.LastOrDefault();
                            rectList[rectList.Count - 1] = new Rect(oldGeo.Bounds.X, Math.Min(oldGeo.Bounds.Y, geo.Bounds.Y), oldGeo.Bounds.Right - oldGeo.Bounds.Left + InnerPadding, oldGeo.Bounds.Height);
                            rectRealList[rectRealList.Count - 1] = new Rect(oldGeo.Bounds.X, oldGeo.Bounds.Y, geo.Bounds.Right - oldGeo.Bounds.Left + InnerPadding, oldGeo.Bounds.Height);
                            gt.Children[gt.Children.Count - 1] = new RectangleGeometry(new Rect(oldGeo.Bounds.X, oldGeo.Bounds.Y, geo.Bounds.Right - oldGeo.Bounds.Left + InnerPadding, oldGeo.Bounds.Height), Height * 0.15, Height * 0.15);
                            continue;
                        }
                    }
                    gt.Children.Add(new RectangleGeometry(new Rect(geo.Bounds.X - InnerPadding, ft.LineHeight * I + lineSpace * 0.5 + addHeight, geo.Bounds.Width + InnerPadding * 2, Height), Height * 0.15, Height * 0.15));
                    rectRealList.Add(new Rect(geo.Bounds.X - InnerPadding, ft.LineHeight * I + lineSpace * 0.5 + addHeight, geo.Bounds.Width + InnerPadding * 2, Height));
                    rectList.Add(new Rect(geo.Bounds.X - InnerPadding, geo.Bounds.Y, geo.Bounds.Width + InnerPadding * 2, ft.Baseline));
                    I++;
                }
                else
                {

                    if (geoNext != null)
                    {
                        if (geo.Bounds.Bottom > geoNext.Bounds.Y)
                        {
                            var width = geoNext.Bounds.Right - geo.Bounds.X;
                            var height = Height;
                            var y = ft.LineHeight * I + lineSpace * 0.5;
                            var x = Math.Min(geo.Bounds.X, geoNext.Bounds.X);
                            rectList.Add(new Rect(geo.Bounds.X - InnerPadding, y, width + InnerPadding * 2, ft.Baseline));
                            gt.Children.Add(new RectangleGeometry(new Rect(x - InnerPadding, y + addHeight, width + InnerPadding * 2, height), Height * 0.15, Height * 0.15));
                            rectRealList.Add(new Rect(x - InnerPadding, y+ addHeight, width + InnerPadding * 2, height));
                            i++;
                            I++;
                            continue;
                        }
                    }
                    rectList.Add(new Rect(geo.Bounds.X - InnerPadding, ft.LineHeight * I + lineSpace * 0.5, geo.Bounds.Width + InnerPadding * 2, ft.Baseline));
                    gt.Children.Add(new RectangleGeometry(new Rect(geo.Bounds.X - InnerPadding, ft.LineHeight * I + lineSpace * 0.5 + addHeight, geo.Bounds.Width + InnerPadding * 2, Height), Height * 0.15, Height * 0.15));
                    rectRealList.Add(new Rect(geo.Bounds.X - InnerPadding, ft.LineHeight * I + lineSpace * 0.5 + addHeight, geo.Bounds.Width + InnerPadding * 2, Height));
                    I++;
                }
            }
            // The group built alongside is discarded; only the list is returned.
            return rectRealList;
        }

    }
}
