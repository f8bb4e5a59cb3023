/*
 * Extends the WPF TextBox with dependency properties that hold brushes, border thicknesses, a
 * corner radius, prompt-text settings and a caret brush, most named for a state such as normal,
 * hover, focused or disabled. None is registered here: each is borrowed with AddOwner from
 * ElementControlProperty, ElementBorderProperty or ElementTextBoxProperty. An ITextBoxBase
 * therefore shares one identifier, default value and metadata with every other owner of the same
 * property. The class holds no logic, and nothing in it reads these values, so any visual effect
 * must come from styles, triggers, templates or bindings that reference them.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using UI.Controls.Controls.ElementProperty;

namespace UI.Controls.Controls.IElement
{
    /// <summary>
    /// Inherits all text editing, selection and caret behavior from TextBox unchanged and adds only
    /// stored state, with no constructor, overrides or event handlers.
    /// </summary>
    public class ITextBoxBase : TextBox
    {
        #region Property

        #region Color

        /// <summary>
        /// 常态下的背景色
        /// </summary>
        public static readonly DependencyProperty IBackgroundNormalProperty =
            ElementControlProperty.IBackgroundNormalProperty.AddOwner(typeof(ITextBoxBase));
        /// <summary>
        /// Like every wrapper in this class, the getter and setter go straight to the dependency
        /// property system, because XAML loading, bindings and style setters call SetValue directly
        /// and skip the wrapper; any extra logic placed here would not run for them.
        /// </summary>
        public Brush IBackgroundNormal
        {
            // Returns the effective value after WPF precedence is applied: a local value first,
            // then style or trigger values, then the default from the original registration, since
            // AddOwner without new metadata keeps that default.
            get { return (Brush)(GetValue(IBackgroundNormalProperty)); }
            // Stores a local value, which outranks style setters and triggers; a style can take
            // over again only after ClearValue(IBackgroundNormalProperty) removes it.
            set { SetValue(IBackgroundNormalProperty, value); }
        }

        /// <summary>
        /// 鼠标悬浮下的背景色
        /// </summary>
        public static readonly DependencyProperty IBackgroundHoverProperty =
            ElementControlProperty.IBackgroundHoverProperty.AddOwner(typeof(ITextBoxBase));
        /// <summary>
        /// Kept apart from the inherited Background property, so setting this brush does not by
        /// itself change what TextBox paints.
        /// </summary>
        public Brush IBackgroundHover
        {
            get { return (Brush)(GetValue(IBackgroundHoverProperty)); }
            set { SetValue(IBackgroundHoverProperty, value); }
        }

        /// <summary>
        /// 输入时下的背景色
        /// </summary>
        public static readonly DependencyProperty IBackgroundFocusedProperty =
            ElementTextBoxProperty.IBackgroundFocusedProperty.AddOwner(typeof(ITextBoxBase));
        /// <summary>
        /// The focused variants of background, foreground, border brush and border thickness come
        /// from ElementTextBoxProperty rather than the general control or border classes, so they
        /// are shared only with owners of that text-box group.
        /// </summary>
        public Brush IBackgroundFocused
        {
            get { return (Brush)(GetValue(IBackgroundFocusedProperty)); }
            set { SetValue(IBackgroundFocusedProperty, value); }
        }

        /// <summary>
        /// 禁用后的背景色
        /// </summary>
        public static readonly DependencyProperty IBackgroundDisabledProperty =
            ElementControlProperty.IBackgroundDisabledProperty.AddOwner(typeof(ITextBoxBase));
        /// <summary>
        /// Nothing in this class watches IsEnabled, so this brush matters only where something
        /// reads it when the control is disabled.
        /// </summary>
        public Brush IBackgroundDisabled
        {
            get { return (Brush)(GetValue(IBackgroundDisabledProperty)); }
            set { SetValue(IBackgroundDisabledProperty, value); }
        }

        /// <summary>
        /// 前景色（一般情况下在TextBox中表示文本颜色）
        /// </summary>
        public static readonly DependencyProperty IForegroundNormalProperty =
            ElementControlProperty.IForegroundNormalProperty.AddOwner(typeof(ITextBoxBase));
        /// <summary>
        /// Separate from the inherited Foreground, which TextBox uses to draw typed text; this
        /// class never copies IForegroundNormal into Foreground.
        /// </summary>
        public Brush IForegroundNormal
        {
            get { return (Brush)(GetValue(IForegroundNormalProperty)); }
            set { SetValue(IForegroundNormalProperty, value); }
        }

        /// <summary>
        /// 鼠标悬浮在父元素的前景色（一般情况下在TextBox中表示文本颜色）
        /// </summary>
        public static readonly DependencyProperty IForegroundHoverProperty =
            ElementControlProperty.IForegroundHoverProperty.AddOwner(typeof(ITextBoxBase));
        public Brush IForegroundHover
        {
            get { return (Brush)(GetValue(IForegroundHoverProperty)); }
            set { SetValue(IForegroundHoverProperty, value); }
        }

        /// <summary>
        /// 输入时的前景色（一般情况下在TextBox中表示文本颜色）
        /// </summary>
        public static readonly DependencyProperty IForegroundFocusedProperty =
            ElementTextBoxProperty.IForegroundFocusedProperty.AddOwner(typeof(ITextBoxBase));
        /// <summary>
        /// Like the other focused properties, this stores a value only; it is not switched in on
        /// focus by any code in this class.
        /// </summary>
        public Brush IForegroundFocused
        {
            get { return (Brush)(GetValue(IForegroundFocusedProperty)); }
            set { SetValue(IForegroundFocusedProperty, value); }
        }

        /// <summary>
        /// 失效后的前景色（一般情况下在TextBox中表示文本颜色）
        /// </summary>
        public static readonly DependencyProperty IForegroundDisabledProperty =
            ElementControlProperty.IForegroundDisabledProperty.AddOwner(typeof(ITextBoxBase));
        public Brush IForegroundDisabled
        {
            get { return (Brush)(GetValue(IForegroundDisabledProperty)); }
            set { SetValue(IForegroundDisabledProperty, value); }
        }

        /// <summary>
        /// 常态下的边框颜色
        /// </summary>
        public static readonly DependencyProperty IBorderBrushNormalProperty =
            ElementBorderProperty.IBorderBrushNormalProperty.AddOwner(typeof(ITextBoxBase));
        /// <summary>
        /// Distinct from the inherited BorderBrush, which stays at its own value unless something
        /// binds it to this property.
        /// </summary>
        public Brush IBorderBrushNormal
        {
            get { return (Brush)(GetValue(IBorderBrushNormalProperty)); }
            set { SetValue(IBorderBrushNormalProperty, value); }
        }


        /// <summary>
        /// 鼠标悬浮下的边框颜色
        /// </summary>
        public static readonly DependencyProperty IBorderBrushHoverProperty =
            ElementBorderProperty.IBorderBrushHoverProperty.AddOwner(typeof(ITextBoxBase));
        public Brush IBorderBrushHover
        {
            get { return (Brush)(GetValue(IBorderBrushHoverProperty)); }
            set { SetValue(IBorderBrushHoverProperty, value); }
        }


        /// <summary>
        /// 输入时的边框颜色
        /// </summary>
        public static readonly DependencyProperty IBorderBrushFocusedProperty =
            ElementTextBoxProperty.IBorderBrushFocusedProperty.AddOwner(typeof(ITextBoxBase));
        /// <summary>
        /// Holds the brush a style or template can show while the box has keyboard focus; the class
        /// itself never compares it with the other border brushes.
        /// </summary>
        public Brush IBorderBrushFocused
        {
            get { return (Brush)(GetValue(IBorderBrushFocusedProperty)); }
            set { SetValue(IBorderBrushFocusedProperty, value); }
        }

        /// <summary>
        /// 失效后的边框颜色
        /// </summary>
        public static readonly DependencyProperty IBorderBrushDisabledProperty =
            ElementBorderProperty.IBorderBrushDisabledProperty.AddOwner(typeof(ITextBoxBase));
        public Brush IBorderBrushDisabled
        {
            get { return (Brush)(GetValue(IBorderBrushDisabledProperty)); }
            set { SetValue(IBorderBrushDisabledProperty, value); }
        }

        #endregion

        #region Border

        /// <summary>
        /// 常态下的边框粗细
        /// </summary>
        public static readonly DependencyProperty IBorderThicknessNormalProperty =
            ElementBorderProperty.IBorderThicknessNormalProperty.AddOwner(typeof(ITextBoxBase));
        /// <summary>
        /// Thickness is a value type, so the getter unboxes it. A value of 1 means one
        /// device-independent pixel on each side, while 0,0,0,2 gives only a bottom edge of two
        /// units when bound to a Border's BorderThickness.
        /// </summary>
        public Thickness IBorderThicknessNormal
        {
            get { return (Thickness)(GetValue(IBorderThicknessNormalProperty)); }
            set { SetValue(IBorderThicknessNormalProperty, value); }
        }

        /// <summary>
        /// 鼠标悬浮下的边框粗细
        /// </summary>
        public static readonly DependencyProperty IBorderThicknessHoverProperty =
            ElementBorderProperty.IBorderThicknessHoverProperty.AddOwner(typeof(ITextBoxBase));
        public Thickness IBorderThicknessHover
        {
            get { return (Thickness)(GetValue(IBorderThicknessHoverProperty)); }
            set { SetValue(IBorderThicknessHoverProperty, value); }
        }

        /// <summary>
        /// 输入时的边框粗细
        /// </summary>
        public static readonly DependencyProperty IBorderThicknessFocusedProperty =
            ElementTextBoxProperty.IBorderThicknessFocusedProperty.AddOwner(typeof(ITextBoxBase));
        /// <summary>
        /// Lets a focused state use a different edge width; switching between it and the normal
        /// width can change the control's measured size.
        /// </summary>
        public Thickness IBorderThicknessFocused
        {
            get { return (Thickness)(GetValue(IBorderThicknessFocusedProperty)); }
            set { SetValue(IBorderThicknessFocusedProperty, value); }
        }

        /// <summary>
        /// 失效后的边框粗细
        /// </summary>
        public static readonly DependencyProperty IBorderThicknessDisabledProperty =
            ElementBorderProperty.IBorderThicknessDisabledProperty.AddOwner(typeof(ITextBoxBase));
        public Thickness IBorderThicknessDisabled
        {
            get { return (Thickness)(GetValue(IBorderThicknessDisabledProperty)); }
            set { SetValue(IBorderThicknessDisabledProperty, value); }
        }

        /// <summary>
        /// 边框圆角
        /// </summary>
        public static readonly DependencyProperty IBorderCornerRadiusProperty =
            ElementBorderProperty.IBorderCornerRadiusProperty.AddOwner(typeof(ITextBoxBase));
        /// <summary>
        /// CornerRadius lists top-left, top-right, bottom-right, bottom-left, so 4 rounds all four
        /// corners by four units and 4,4,0,0 rounds only the top two.
        /// </summary>
        public CornerRadius IBorderCornerRadius
        {
            get { return (CornerRadius)(GetValue(IBorderCornerRadiusProperty)); }
            set { SetValue(IBorderCornerRadiusProperty, value); }
        }

        #endregion

        #region InputPrompt

        /// <summary>
        /// 提示文本
        /// </summary>
        public static readonly DependencyProperty IInputPromptTextProperty =
            ElementTextBoxProperty.IInputPromptTextProperty.AddOwner(typeof(ITextBoxBase));

        /// <summary>
        /// Stored as a plain string and may be null or empty; nothing here compares it with Text,
        /// so whether it hides once the user types is decided by whatever binds to it.
        /// </summary>
        public string IInputPromptText
        {
            get { return (string)(GetValue(IInputPromptTextProperty)); }
            set { SetValue(IInputPromptTextProperty, value); }
        }

        /// <summary>
        /// 提示文本的边距
        /// </summary>
        public static readonly DependencyProperty IInputPromptMarginProperty =
            ElementTextBoxProperty.IInputPromptMarginProperty.AddOwner(typeof(ITextBoxBase));
        /// <summary>
        /// Spacing around the prompt text itself, separate from the inherited Padding that
        /// positions typed text.
        /// </summary>
        public Thickness IInputPromptMargin
        {
            get { return (Thickness)(GetValue(IInputPromptMarginProperty)); }
            set { SetValue(IInputPromptMarginProperty, value); }
        }

        /// <summary>
        /// 背景层（提示文本）的前景色
        /// </summary>
        public static readonly DependencyProperty IInputPromptForegroundProperty =
           ElementTextBoxProperty.IInputPromptForegroundProperty.AddOwner(typeof(ITextBoxBase));
        /// <summary>
        /// Independent of the other foreground brushes, so the prompt and the typed text can be
        /// colored differently.
        /// </summary>
        public Brush IInputPromptForeground
        {
            get { return (Brush)(GetValue(IInputPromptForegroundProperty)); }
            set { SetValue(IInputPromptForegroundProperty, value); }
        }

        /// <summary>
        /// 提示文本的大小
        /// </summary>
        public static readonly DependencyProperty IInputPromptFontSizeProperty =
            ElementTextBoxProperty.IInputPromptFontSizeProperty.AddOwner(typeof(ITextBoxBase));
        /// <summary>
        /// WPF font sizes are in device-independent units of 1/96 inch, so 12 renders the prompt at
        /// 12/96 inch, separate from the inherited FontSize.
        /// </summary>
        public double IInputPromptFontSize
        {
            get { return (double)(GetValue(IInputPromptFontSizeProperty)); }
            set { SetValue(IInputPromptFontSizeProperty, value); }
        }

        /// <summary>
        /// 提示文本的横向对齐方式
        /// </summary>
        public static readonly DependencyProperty IInputPromptHorizontalAlignmentProperty =
            ElementTextBoxProperty.IInputPromptHorizontalAlignmentProperty.AddOwner(typeof(ITextBoxBase));
        /// <summary>
        /// Uses the System.Windows HorizontalAlignment enum; Stretch, Left, Center and Right are
        /// the possible values.
        /// </summary>
        public HorizontalAlignment IInputPromptHorizontalAlignment
        {
            get { return (HorizontalAlignment)(GetValue(IInputPromptHorizontalAlignmentProperty)); }
            set { SetValue(IInputPromptHorizontalAlignmentProperty, value); }
        }

        /// <summary>
        /// 提示文本的竖向对齐方式
        /// </summary>
        public static readonly DependencyProperty IInputPromptVerticalAlignmentProperty =
            ElementTextBoxProperty.IInputPromptVerticalAlignmentProperty.AddOwner(typeof(ITextBoxBase));
        /// <summary>
        /// Vertical placement of the prompt, separate from VerticalContentAlignment, which
        /// positions the typed text.
        /// </summary>
        public VerticalAlignment IInputPromptVerticalAlignment
        {
            get { return (VerticalAlignment)(GetValue(IInputPromptVerticalAlignmentProperty)); }
            set { SetValue(IInputPromptVerticalAlignmentProperty, value); }
        }

        /// <summary>
        /// 提示文本的字体厚度
        /// </summary>
        public static readonly DependencyProperty IInputPromptFontWeightProperty =
            ElementTextBoxProperty.IInputPromptFontWeightProperty.AddOwner(typeof(ITextBoxBase));
        /// <summary>
        /// FontWeight is a struct usually taken from FontWeights, for example FontWeights.Bold; it
        /// affects only what binds to it, not the inherited FontWeight.
        /// </summary>
        public FontWeight IInputPromptFontWeight
        {
            get { return (FontWeight)(GetValue(IInputPromptFontWeightProperty)); }
            set { SetValue(IInputPromptFontWeightProperty, value); }
        }

        #endregion

        /// <summary>
        /// 光标的颜色
        /// </summary>
        public static readonly DependencyProperty ICaretBrushProperty =
            ElementTextBoxProperty.ICaretBrushProperty.AddOwner(typeof(ITextBoxBase));
        /// <summary>
        /// Distinct from the CaretBrush that TextBox already has, so setting it leaves the real
        /// caret color unchanged unless a style or binding links the two.
        /// </summary>
        public Brush ICaretBrush
        {
            get { return (Brush)(GetValue(ICaretBrushProperty)); }
            set { SetValue(ICaretBrushProperty, value); }
        }


        #endregion
    }
}
