/*
 * Data contracts for annotations on a track. AnnotationTrackItem extends ConfigTrackBase with a
 * type string, a z-order and optional groups for rectangle placement, line endpoints, text, shape
 * stroke and mask settings. Groups left null are dropped from the output through EmitDefaultValue
 * = false, so an item carries only the groups it fills. The two factories turn a SpotLightTrack or
 * MosaicTrack into a rectangle-plus-mask annotation typed spotlight or mosaic, copying begin, end
 * and duration.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace VidHacker_Common.Model;

[DataContract]
public class RectAnnotationPosition
{
    /// <summary>
    /// Frame and Position are both optional and left out when null, so a rectangle annotation may
    /// carry either one.
    /// </summary>
    [DataMember(Name = "frame", EmitDefaultValue = false)] public CRect Frame { get; set; }

    [DataMember(Name = "position", EmitDefaultValue = false)] public CPoint Position { get; set; }

    [DataMember(Name = "anchorPoint")] public CPoint AnchorPoint { get; set; }

    [DataMember(Name = "zRotation")] public double ZRotation { get; set; }

    /// <summary>
    /// Starts at 1 when built with new, and has no EmitDefaultValue setting, so it is written even
    /// at its default.
    /// </summary>
    [DataMember(Name = "scale")] public double Scale { get; set; } = 1;

    /// <summary>
    /// Nullable, so EmitDefaultValue = false drops only null; an explicit 0 is still written.
    /// </summary>
    [DataMember(Name = "cornerRadius", EmitDefaultValue = false)]
    public double? CornerRadius { get; set; }
}

[DataContract]
public class LineAnnotationPosition
{
    [DataMember(Name = "startPoint")]
    public CPoint StartPoint { get; set; }

    [DataMember(Name = "endPoint")]
    public CPoint EndPoint { get; set; }
}

[DataContract]
public class AnnotationTextAttributes
{
    [DataMember(Name = "text")] public string Text { get; set; }

    [DataMember(Name = "fontName")] public string FontName { get; set; }

    [DataMember(Name = "fontType")] public string FontType { get; set; }

    [DataMember(Name = "fontSize")] public double FontSize { get; set; }

    [DataMember(Name = "textColorStrings")]
    public List<string> TextColorStrings { get; set; }

    [DataMember(Name = "textOpacity")] public double TextOpacity { get; set; } = 1;

    [DataMember(Name = "backgroundColorStrings", EmitDefaultValue = false)]
    public List<string> BackgroundColorStrings { get; set; }

    /// <summary>
    /// Has no EmitDefaultValue setting, so a null value is written as an explicit null rather than
    /// left out.
    /// </summary>
    [DataMember(Name = "backgroundOpacity")]
    public double? BackgroundOpacity { get; set; }

    [DataMember(Name = "borderColorStrings", EmitDefaultValue = false)]
    public List<string> BorderColorStrings { get; set; }

    [DataMember(Name = "borderWidth", EmitDefaultValue = false)]
    public double? BorderWidth { get; set; }

    /// <summary>
    /// Serialized under the key indicatorPosition though the property is TailPos; -1 is its value
    /// when built with new.
    /// </summary>
    [DataMember(Name = "indicatorPosition")]
    public int TailPos { get; set; } = -1;
}

[DataContract]
public class AnnotationShapeAttributes
{
    [DataMember(Name = "strokeColorStrings", EmitDefaultValue = false)]
    public List<string> StrokeColorStrings { get; set; }

    /// <summary>
    /// Not nullable, so a width of 0 counts as the default and is left out of the output.
    /// </summary>
    [DataMember(Name = "strokeWidth", EmitDefaultValue = false)]
    public double StrokeWidth { get; set; }

    [DataMember(Name = "dashPattern", EmitDefaultValue = false)]
    public List<double> DashPattern { get; set; }

    [DataMember(Name = "opacity", EmitDefaultValue = false)]
    public float? Opacity { get; set; }

    [DataMember(Name = "lineCap", EmitDefaultValue = false)]
    public string LineCap { get; set; }

    [DataMember(Name = "startPoint")]
    public CPoint StartPoint { get; set; }

    [DataMember(Name = "endPoint")]
    public CPoint EndPoint { get; set; }

    [DataMember(Name = "glowBlur", EmitDefaultValue = false)]
    public double? GlowBlur { get; set; }
}

[DataContract]
public class AnnotationMaskAttributes
{
    [DataMember(Name = "opacity")]
    public double Opacity { get; set; }

    [DataMember(Name = "intensity")]
    public double? Intensity { get; set; }

    [DataMember(Name = "calloutZoomEnabled", EmitDefaultValue = false)]
    public bool CalloutZoomEnabled { get; set; }

    [DataMember(Name = "calloutMarqueeEnabled", EmitDefaultValue = false)]
    public bool CalloutMarqueeEnabled { get; set; }
}

[DataContract]
public class AnnotationTrackItem : ConfigTrackBase
{
    [DataMember(Name = "annotationType")] public string AnnotationType { get; set; }

    [DataMember(Name = "zIndex")] public int ZIndex { get; set; }

    [DataMember(Name = "rect", EmitDefaultValue = false)]
    public RectAnnotationPosition Rect { get; set; }

    [DataMember(Name = "maskAttributes", EmitDefaultValue = false)]
    public AnnotationMaskAttributes MaskAttributes { get; set; }

    [DataMember(Name = "line", EmitDefaultValue = false)]
    public LineAnnotationPosition Line { get; set; }

    [DataMember(Name = "textAttributes", EmitDefaultValue = false)]
    public AnnotationTextAttributes TextAttributes { get; set; }

    [DataMember(Name = "shapeAttributes", EmitDefaultValue = false)]
    public AnnotationShapeAttributes ShapeAttributes { get; set; }

    /// <summary>
    /// Items made with new and no arguments are typed plain_text; begin, end and duration stay as
    /// ConfigTrackBase leaves them.
    /// </summary>
    public AnnotationTrackItem()
    {
        this.AnnotationType = "plain_text";
    }

    public AnnotationTrackItem(double begin, double end, double duration, string annotationType)
    {
        this.begin = begin;
        this.end = end;
        this.duration = duration;
        this.AnnotationType = annotationType;
    }

    /// <summary>
    /// Copies the spotlight's timing and maps spotLightRect to Frame, spotLightRadius to
    /// CornerRadius, maskAlpha to mask Opacity and blurRadius to Intensity; the line, text and
    /// shape groups stay null and are omitted.
    /// </summary>
    public static AnnotationTrackItem FromSpotlight(SpotLightTrack spotlight)
    {
        return new AnnotationTrackItem(spotlight.begin, spotlight.end, spotlight.duration, "spotlight")
        {
            Rect = new RectAnnotationPosition
            {
                Frame = spotlight.spotLightRect,
                CornerRadius = spotlight.spotLightRadius
            },
            MaskAttributes = new AnnotationMaskAttributes
            {
                Opacity = spotlight.maskAlpha,
                Intensity = spotlight.blurRadius
            }
        };
    }

    /// <summary>
    /// Uses the same mapping as FromSpotlight, but opacity is fixed at 1.0, so only blurRadius
    /// varies the mask: a mosaic with blurRadius 8 gives Opacity 1.0 and Intensity 8.
    /// </summary>
    public static AnnotationTrackItem FromMosaic(MosaicTrack mosaic)
    {
        return new AnnotationTrackItem(mosaic.begin, mosaic.end, mosaic.duration, "mosaic")
        {
            Rect = new RectAnnotationPosition
            {
                Frame = mosaic.rect,
                CornerRadius = mosaic.radius
            },
            MaskAttributes = new AnnotationMaskAttributes
            {
                Opacity = 1.0,
                Intensity = mosaic.blurRadius
            }
        };
    }
}
