/*
 * Renders a text string into a single DrawingVisual. The text is shaped with FormattedText, turned
 * into a geometry by DrawTextTool.RenderFotmattedText, and drawn as a filled shape with the glyphs
 * painted over it. Text, FontSize and LineWidth are dependency properties whose change callbacks
 * redraw at once, while SetPadding and SetLineInternal store their value and then redraw. The
 * Visuals collection and the two visual-child overrides hand that one DrawingVisual to WPF.
 * GetFormattedTextContext packages the current font settings as a TxtContext, and GetCurrentRect
 * measures a string's geometry with the same settings without drawing it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using static UI.Controls.Utilities.DrawTextTool;
using Point = System.Windows.Point;
using Pen = System.Windows.Media.Pen;

namespace Resource.Controls;

public class OutlineTextElement : FrameworkElement
{
    public FontFamily FontFamily { get; set; }
    public FontWeight FontWeight { get; set; }
    public FontStyle FontStyle { get; set; }
    public double TextHeight { get; set; }
    public Thickness Padding { get; set; }
    public double LineSpace { get; set; }
    public double MaxTextWidth { get; set; }
    public double CornerValue { get; set; }
    public SolidColorBrush Background { get; set; }
    public SolidColorBrush Foreground { get; set; }
    public SolidColorBrush BorderBrush { get; set; }

    /// <summary>
    /// Typeface is rebuilt only in the constructor and in GetFormattedTextContext, so a later
    /// change to FontFamily, FontStyle or FontWeight reaches Render_FormattedText and
    /// GetCurrentRect only after GetFormattedTextContext has run.
    /// </summary>
    private Typeface Typeface;
    private VisualCollection Visuals;
    Action Render_Text_Action;
    DispatcherOperation CurrentDispatcherOperation;
    private DrawingVisual _TextVisual;

    public static readonly DependencyProperty FontSizeProperty =
        DependencyProperty.Register("FontSize", typeof(double), typeof(OutlineTextElement)
            , new PropertyMetadata(18.0, FontSizeChange));

    public double FontSize
    {
        get { return (double)GetValue(FontSizeProperty); }
        set { SetValue(FontSizeProperty, value); }
    }

    static void FontSizeChange(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var textElementControl = (OutlineTextElement)d;
        var fontFamily = new FontFamily("Microsoft YaHei UI");
        // LineHeight is the font size times the family's baseline ratio plus the vertical padding;
        // with FontSize 42, a baseline of 0.9 and padding of 5 on top and bottom it becomes 37.8 +
        // 10 = 47.8.
        textElementControl.LineHeight = (double)e.NewValue * textElementControl.FontFamily.Baseline + textElementControl.Padding.Top + textElementControl.Padding.Bottom;
        textElementControl.Render_FormattedText();
    }

    public static readonly DependencyProperty TextProperty =
        DependencyProperty.Register("Text", typeof(string), typeof(OutlineTextElement)
            , new PropertyMetadata("", TextChangeEvent));

    public string Text
    {
        get { return (string)GetValue(TextProperty); }
        set { SetValue(TextProperty, value); }
    }

    static void TextChangeEvent(DependencyObject obj, DependencyPropertyChangedEventArgs args)
    {
        var text_element_ctrl = (OutlineTextElement)obj;
        text_element_ctrl.Render_FormattedText();
    }

    public static readonly DependencyProperty LineHeightProperty =
        DependencyProperty.Register("LineHeight", typeof(double), typeof(OutlineTextElement)
            , new PropertyMetadata((double)(20)));

    public double LineHeight
    {
        get { return (double)GetValue(LineHeightProperty); }
        set { SetValue(LineHeightProperty, value); }
    }

    /// <summary>
    /// Initialized with an empty handler; Render_FormattedText raises this event after each drawing
    /// of non-empty text.
    /// </summary>
    public event Action ContextChange = () => { };

    public double InnerPadding { get; set; }

    public static readonly DependencyProperty LineWidthProperty =
        DependencyProperty.Register("LineWidth", typeof(double), typeof(OutlineTextElement)
            , new PropertyMetadata(0.0, LineWidthChange));

    public double LineWidth
    {
        get { return (double)GetValue(LineWidthProperty); }
        set { SetValue(LineWidthProperty, value); }
    }

    static void LineWidthChange(DependencyObject obj, DependencyPropertyChangedEventArgs args)
    {
        var text_element_ctrl = (OutlineTextElement)obj;
        text_element_ctrl.Render_FormattedText();
    }

    public OutlineTextElement()
    {
        this.Focusable = true;
        this.Visuals = new VisualCollection(this);
        // TryFindResource returns null when no PoppinsFontFamily resource is reachable, so a
        // fallback family is used then.
        this.FontFamily = TryFindResource("PoppinsFontFamily") as FontFamily ?? new FontFamily("Microsoft YaHei UI");
        this.FontWeight = FontWeights.Normal;
        this.FontStyle = FontStyles.Normal;
        // FontFamily must be assigned before this line, because setting FontSize runs
        // FontSizeChange, which reads FontFamily.Baseline and then redraws.
        this.FontSize = 42;
        this.Typeface = new Typeface(this.FontFamily, this.FontStyle, this.FontWeight, FontStretches.Normal);
        this.Foreground = Brushes.White;
        this.BorderBrush = Brushes.White;

        this._TextVisual = new DrawingVisual();
        this.Visuals.Add(this._TextVisual);

        this.Render_Text_Action = () => { };

        this.Loaded += (object o, RoutedEventArgs e) =>
        {
            this.Render_Text();
        };
    }

    public TxtContext GetFormattedTextContext()
    {
        this.Typeface = new Typeface(this.FontFamily, this.FontStyle, this.FontWeight, FontStretches.Normal);
        // Freezing makes the brush unmodifiable and shareable across threads; the check skips
        // brushes that cannot be frozen.
        if (this.Foreground.CanFreeze)
            this.Foreground.Freeze();
        var ctx = new TxtContext()
        {
            culture = CultureInfo.CurrentCulture,
            flowDirection = FlowDirection.LeftToRight,
            fontSize = this.FontSize,
            foreground = this.Foreground,
            typeface = this.Typeface,
            fontfamily = this.Typeface.FontFamily.FamilyNames.Values.ElementAt(0),
            maxWidth = this.LineWidth
        };
        return ctx;
    }

    public void SetPadding(Thickness padding)
    {
        this.Padding = padding;
        this.Render_FormattedText();
    }

    public void SetLineInternal(double lineSpace)
    {
        LineSpace = lineSpace;
        Render_FormattedText();
    }

    public void Render_FormattedText()
    {
        // Null, empty or whitespace-only text clears the visual: opening and closing a render
        // context without drawing erases the previous content.
        if (string.IsNullOrWhiteSpace(this.Text))
        {
            if (this._TextVisual != null)
                this._TextVisual.RenderOpen().Close();
            return;
        }

        using (var dc = this._TextVisual.RenderOpen())
        {
            var text = new FormattedText(
                this.Text,
                CultureInfo.CurrentCulture,
                System.Windows.FlowDirection.LeftToRight,
            this.Typeface,
            this.FontSize,
            this.Foreground)
            {
                MaxTextWidth = LineWidth
            };
            // As a side effect, the public MaxTextWidth property records the wrap width, which
            // equals LineWidth.
            MaxTextWidth = text.MaxTextWidth;
            text.SetFontSize(FontSize);
            text.Trimming = TextTrimming.None;
            text.SetFontWeight(FontWeights.Normal);
            text.SetFontStyle(FontStyles.Normal);
            // Lines wrap at LineWidth and are centered within that width; trimming is off, so no
            // text is replaced by ellipses.
            text.TextAlignment = TextAlignment.Center;

            // The geometry comes from DrawTextTool using the left padding and line spacing; its
            // Transform is reused below so the glyphs land on the shape.
            var geometry = UI.Controls.Utilities.DrawTextTool.RenderFotmattedText(text, this.Typeface, this.FontSize, Padding.Left, LineSpace);
            this.TextHeight = text.Height;

            var convertFromString = (Brush)new BrushConverter().ConvertFromString("#CCff0000");
            // The geometry is filled with a brush parsed from a hex ARGB string and drawn without
            // an outline pen.
            dc.DrawGeometry(convertFromString, null, geometry);

            // Pushing the geometry's transform before DrawText and popping it afterward puts the
            // text in the same coordinate space as the filled shape without affecting later
            // drawing.
            dc.PushTransform(geometry.Transform);
            dc.DrawText(text, new Point(0, 0));
            dc.Pop();
            this.ContextChange?.Invoke();
        }
    }

    /// <summary>
    /// Builds the text exactly as Render_FormattedText does but only returns the geometry's
    /// bounding box; nothing is drawn, although MaxTextWidth is still updated.
    /// </summary>
    public Rect GetCurrentRect(string text)
    {
        var tText = new FormattedText(
            text,
            CultureInfo.CurrentCulture,
            System.Windows.FlowDirection.LeftToRight,
            this.Typeface,
            this.FontSize,
            this.Foreground)
        {
            MaxTextWidth = LineWidth
        };
        MaxTextWidth = tText.MaxTextWidth;
        tText.SetFontSize(FontSize);
        tText.Trimming = TextTrimming.None;
        tText.SetFontWeight(FontWeights.Normal);
        tText.SetFontStyle(FontStyles.Normal);
        tText.TextAlignment = TextAlignment.Center;

        var geometry = RenderFotmattedText(tText, this.Typeface, this.FontSize, Padding.Left, LineSpace);
        var rect = geometry.Bounds;
        tText = null;
        return rect;
    }

    #region
    /// <summary>
    /// 对行高进行重新的计算，使得激活状态下对样式覆盖更贴近文本标签
    /// </summary>
    /// <param name="formattedText"></param>
    void OrignalDrawMethod(FormattedText formattedText)
    {
        // Each child of the built GeometryGroup is treated as one piece of text with its own
        // bounds; the loop turns the pieces into padded row rectangles.
        var geometryGroup = formattedText.BuildGeometry(new Point()) as GeometryGroup;
        List<Rect> _Rectangles = new List<Rect>();
        //计算行高
        int LineCount = 0;
        //记录添加的文本边框列表
        List<Rect> SpliceRectangles;
        for (int i = 0; i < geometryGroup.Children.Count; i++)
        {
            Geometry inforLine = geometryGroup.Children[i];
            Geometry nextLine = null;
            if (i + 1 < geometryGroup.Children.Count)
                nextLine = geometryGroup.Children[i + 1];
            if (_Rectangles.Any())
            {
                var lastOne = _Rectangles.LastOrDefault();
                if (inforLine != null)
                {
                    // When the previous rectangle's bottom lies below this piece's top, both
                    // belong to the same row. The previous rectangle is then replaced by one
                    // stretched to this piece's right edge plus twice the right padding, and no
                    // new row is counted.
                    if (lastOne.Bottom > inforLine.Bounds.Y)
                    {
                        _Rectangles.RemoveAt(_Rectangles.Count - 1);
                        var height = Math.Max(lastOne.Height, inforLine.Bounds.Height);
                        _Rectangles.Add(new Rect(lastOne.X, lastOne.Y, inforLine.Bounds.Right - lastOne.Left + Padding.Right * 2, lastOne.Height));
                        continue;
                    }
                }
                // A new row starts at formattedText.LineHeight times the row index, plus
                // LineSpace; with a line height of 30 and LineSpace 4, the third row (LineCount 2)
                // starts at y = 64.
                _Rectangles.Add(new Rect(inforLine.Bounds.X - Padding.Left, formattedText.LineHeight * LineCount + LineSpace, inforLine.Bounds.Width + Padding.Left + Padding.Right, LineHeight));
                LineCount++;
            }
            else
            {
                if (nextLine != null)//如果有下一跳信息
                {
                    // For the first piece, a vertical overlap with the next piece yields a first
                    // rectangle spanning from the smaller left edge to the next piece's right
                    // edge.
                    if (inforLine.Bounds.Bottom > nextLine.Bounds.Y)
                    {
                        //从第一个开始去判断迭代
                        var width = nextLine.Bounds.Right - inforLine.Bounds.X;
                        var height = LineHeight;
                        var y = formattedText.LineHeight * LineCount + LineSpace;
                        var x = Math.Min(inforLine.Bounds.X, nextLine.Bounds.X);
                        _Rectangles.Add(new Rect(x - Padding.Left, y, width + Padding.Left + Padding.Right, height));
                        LineCount++;
                        continue;
                    }
                }
                _Rectangles.Add(new Rect(inforLine.Bounds.X - Padding.Left, formattedText.LineHeight * LineCount + LineSpace, inforLine.Bounds.Width + Padding.Left + Padding.Right, LineHeight));
                LineCount++;
            }
        }
        SpliceRectangles = new List<Rect>();
        foreach (var item in _Rectangles)
        {
            SpliceRectangles.Add(item);
        }
    }
    #endregion

    /// <summary>
    /// WPF asks these two overrides for the element's visual children; without them the
    /// DrawingVisual in Visuals would not be displayed or hit-tested.
    /// </summary>
    protected override int VisualChildrenCount => this.Visuals.Count;

    protected override Visual GetVisualChild(int index) => this.Visuals[index];

    private void Render_Text()
    {
        // Any render still queued is aborted first, so repeated calls leave at most one pending
        // operation.
        if (this.CurrentDispatcherOperation != null)
            this.CurrentDispatcherOperation.Abort();
        // The action is queued rather than run directly; it executes later on the dispatcher at
        // Render priority.
        this.CurrentDispatcherOperation = this.Dispatcher.BeginInvoke(
        this.Render_Text_Action, DispatcherPriority.Render, new object[] { });
        // Both handlers clear the field, so an operation that has already finished or been aborted
        // is not aborted again on the next call.
        this.CurrentDispatcherOperation.Aborted += (object o, EventArgs e) =>
        {
            this.CurrentDispatcherOperation = null;
        };
        this.CurrentDispatcherOperation.Completed += (object o, EventArgs e) =>
        {
            this.CurrentDispatcherOperation = null;
        };
    }
}
