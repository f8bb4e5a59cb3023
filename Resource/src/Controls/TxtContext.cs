/*
 * Carries the font, culture, flow direction, brush and wrap width used to shape text; maxWidth can
 * be set only inside its own assembly, and fontformatID starts at -1.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Media;

namespace Resource.Controls;

public class TxtContext
{
    public CultureInfo culture { get; set; }
    public FlowDirection flowDirection { get; set; }
    public Typeface typeface { get; set; }
    public string fontfamily { get; set; }
    public double fontSize { get; set; }
    public Brush foreground { get; set; }
    public double maxWidth { get; internal set; }
    public Thickness thickness { get; set; }
    public int fontformatID { get; set; } = -1;
}
