/*
 * Extends the WPF CheckBox with per-state appearance settings that a style or template can bind
 * to. These cover background, foreground, border brush and thickness, corner radius, images for
 * unchecked, checked and indeterminate states, and image and text layout. Each identifier is an
 * existing DependencyProperty taken from the library's shared property classes through AddOwner.
 * This control therefore uses the same property object and default metadata as every other owner.
 * The CLR properties are bare GetValue/SetValue wrappers. The static constructor sends
 * default-style lookup to this type, which lets a style written for it be applied automatically.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using UI.Controls.Controls.ElementProperty;
using UI.Controls.Enum;

namespace UI.Controls.Controls.IElement
{
    /// <summary>
    /// Toggling, IsChecked, IsThreeState, Click and command handling all come unchanged from
    /// CheckBox. Nothing in this class reacts when a property changes, so the state values only
    /// show up through bindings, setters or triggers in a style.
    /// </summary>
    public class ICheckBoxBase : CheckBox
    {
        #region Dependency Properties

        /// <summary>
        /// AddOwner with only a type gives this control the property's existing default metadata.
        /// Its default value is therefore whatever the ElementControlProperty registration
        /// declares, not something chosen here.
        /// </summary>
        public static readonly DependencyProperty IBackgroundNormalProperty = ElementControlProperty.IBackgroundNormalProperty.AddOwner(typeof(ICheckBoxBase));

        public static readonly DependencyProperty IBackgroundHoverProperty = ElementControlProperty.IBackgroundHoverProperty.AddOwner(typeof(ICheckBoxBase));

        /// <summary>
        /// The checked identifiers come from ElementToggleButtonProperty, while the normal, hover
        /// and disabled ones come from ElementControlProperty. The four background states therefore
        /// depend on two separate source classes.
        /// </summary>
        public static readonly DependencyProperty IBackgroundCheckedProperty = ElementToggleButtonProperty.IBackgroundCheckedProperty.AddOwner(typeof(ICheckBoxBase));

        public static readonly DependencyProperty IBackgroundDisabledProperty = ElementControlProperty.IBackgroundDisabledProperty.AddOwner(typeof(ICheckBoxBase));

        public static readonly DependencyProperty IForegroundNormalProperty = ElementControlProperty.IForegroundNormalProperty.AddOwner(typeof(ICheckBoxBase));

        public static readonly DependencyProperty IForegroundHoverProperty = ElementControlProperty.IForegroundHoverProperty.AddOwner(typeof(ICheckBoxBase));

        public static readonly DependencyProperty IForegroundCheckedProperty = ElementToggleButtonProperty.IForegroundCheckedProperty.AddOwner(typeof(ICheckBoxBase));
        /// <summary>
        /// Foreground is the only brush group with a checked-and-hovered entry. Background and
        /// border brush each have a single checked value, so nothing here separates
        /// checked-and-hovered from plain checked for them.
        /// </summary>
        public static readonly DependencyProperty IForegroundCheckedHoverProperty = ElementToggleButtonProperty.IForegroundCheckedHoverProperty.AddOwner(typeof(ICheckBoxBase));

        public static readonly DependencyProperty IForegroundDisabledProperty = ElementControlProperty.IForegroundDisabledProperty.AddOwner(typeof(ICheckBoxBase));

        /// <summary>
        /// Border brushes and thicknesses come from ElementBorderProperty, apart from the checked
        /// entries, which come from the toggle-button class.
        /// </summary>
        public static readonly DependencyProperty IBorderBrushNormalProperty = ElementBorderProperty.IBorderBrushNormalProperty.AddOwner(typeof(ICheckBoxBase));

        public static readonly DependencyProperty IBorderBrushHoverProperty = ElementBorderProperty.IBorderBrushHoverProperty.AddOwner(typeof(ICheckBoxBase));

        public static readonly DependencyProperty IBorderBrushCheckedProperty = ElementToggleButtonProperty.IBorderBrushCheckedProperty.AddOwner(typeof(ICheckBoxBase));

        public static readonly DependencyProperty IBorderBrushDisabledProperty = ElementBorderProperty.IBorderBrushDisabledProperty.AddOwner(typeof(ICheckBoxBase));

        public static readonly DependencyProperty IBorderThicknessNormalProperty = ElementBorderProperty.IBorderThicknessNormalProperty.AddOwner(typeof(ICheckBoxBase));

        public static readonly DependencyProperty IBorderThicknessHoverProperty = ElementBorderProperty.IBorderThicknessHoverProperty.AddOwner(typeof(ICheckBoxBase));

        public static readonly DependencyProperty IBorderThicknessCheckedProperty = ElementToggleButtonProperty.IBorderThicknessCheckedProperty.AddOwner(typeof(ICheckBoxBase));

        public static readonly DependencyProperty IBorderThicknessDisabledProperty = ElementBorderProperty.IBorderThicknessDisabledProperty.AddOwner(typeof(ICheckBoxBase));

        /// <summary>
        /// Corner radius has no per-state variants: one value is meant for every state.
        /// </summary>
        public static readonly DependencyProperty IBorderCornerRadiusProperty = ElementBorderProperty.IBorderCornerRadiusProperty.AddOwner(typeof(ICheckBoxBase));

        /// <summary>
        /// Normal, hover and disabled images are shared with ElementButtonProperty. The checked and
        /// indeterminate sets that follow come from the toggle-button class.
        /// </summary>
        public static readonly DependencyProperty IImageNormalProperty = ElementButtonProperty.IImageNormalProperty.AddOwner(typeof(ICheckBoxBase));

        public static readonly DependencyProperty IImageHoverProperty = ElementButtonProperty.IImageHoverProperty.AddOwner(typeof(ICheckBoxBase));

        public static readonly DependencyProperty IImageDisabledProperty = ElementButtonProperty.IImageDisabledProperty.AddOwner(typeof(ICheckBoxBase));

        public static readonly DependencyProperty IImageCheckedNormalProperty = ElementToggleButtonProperty.IImageCheckedNormalProperty.AddOwner(typeof(ICheckBoxBase));

        public static readonly DependencyProperty IImageCheckedHoverProperty = ElementToggleButtonProperty.IImageCheckedHoverProperty.AddOwner(typeof(ICheckBoxBase));

        public static readonly DependencyProperty IImageCheckedDisabledProperty = ElementToggleButtonProperty.IImageCheckedDisabledProperty.AddOwner(typeof(ICheckBoxBase));

        /// <summary>
        /// The NullChecked trio matches IsChecked == null. A CheckBox reaches that value by
        /// clicking only when IsThreeState is true, although code or a binding can set IsChecked to
        /// null at any time.
        /// </summary>
        public static readonly DependencyProperty IImageNullCheckedNormalProperty = ElementToggleButtonProperty.IImageNullCheckedNormalProperty.AddOwner(typeof(ICheckBoxBase));

        public static readonly DependencyProperty IImageNullCheckedHoverProperty = ElementToggleButtonProperty.IImageNullCheckedHoverProperty.AddOwner(typeof(ICheckBoxBase));

        public static readonly DependencyProperty IImageNullCheckedDisabledProperty = ElementToggleButtonProperty.IImageNullCheckedDisabledProperty.AddOwner(typeof(ICheckBoxBase));

        /// <summary>
        /// Alignment, dock, margin and stretch describe where and how an image sits. None of them
        /// vary by state.
        /// </summary>
        public static readonly DependencyProperty IImageHorizontalAlignmentProperty = ElementButtonProperty.IImageHorizontalAlignmentProperty.AddOwner(typeof(ICheckBoxBase));

        public static readonly DependencyProperty IImageVerticalAlignmentProperty = ElementButtonProperty.IImageVerticalAlignmentProperty.AddOwner(typeof(ICheckBoxBase));

        public static readonly DependencyProperty IImageDockProperty = ElementButtonProperty.IImageDockProperty.AddOwner(typeof(ICheckBoxBase));

        public static readonly DependencyProperty IImageMarginProperty = ElementButtonProperty.IImageMarginProperty.AddOwner(typeof(ICheckBoxBase));

        public static readonly DependencyProperty IImageStretchProperty = ElementButtonProperty.IImageStretchProperty.AddOwner(typeof(ICheckBoxBase));

        /// <summary>
        /// Text decoration and margin are shared with ElementButtonProperty and apply in every
        /// state.
        /// </summary>
        public static readonly DependencyProperty ITextDecorationProperty = ElementButtonProperty.ITextDecorationProperty.AddOwner(typeof(ICheckBoxBase));

        public static readonly DependencyProperty ITextMarginProperty = ElementButtonProperty.ITextMarginProperty.AddOwner(typeof(ICheckBoxBase));

        public static readonly DependencyProperty IContentHorizontalAlignmentProperty = ElementButtonProperty.IContentHorizontalAlignmentProperty.AddOwner(typeof(ICheckBoxBase));

        public static readonly DependencyProperty IContentVerticalAlignmentProperty = ElementButtonProperty.IContentVerticalAlignmentProperty.AddOwner(typeof(ICheckBoxBase));

        /// <summary>
        /// Shared with ElementButtonProperty. Its possible values are those of the ButtonMode enum.
        /// </summary>
        public static readonly DependencyProperty IButtonModeProperty = ElementButtonProperty.IButtonModeProperty.AddOwner(typeof(ICheckBoxBase));

        /// <summary>
        /// 背景颜色
        /// </summary>
        public Brush IBackgroundNormal
        {
            // GetValue returns object, so each getter casts to the wrapper's type. XAML, bindings,
            // styles and animations call GetValue and SetValue directly and skip these wrappers.
            // Logic added to a getter or setter would therefore not run for values set that way.
            get => (Brush)GetValue(IBackgroundNormalProperty);
            set => SetValue(IBackgroundNormalProperty, value);
        }

        /// <summary>
        /// 鼠标覆盖时的背景色
        /// </summary>
        public Brush IBackgroundHover
        {
            // In WPF's value precedence a local value outranks style setters and style triggers.
            // Once this is set in code or markup, a style that changes it per state no longer has
            // any effect.
            get => (Brush)GetValue(IBackgroundHoverProperty);
            set => SetValue(IBackgroundHoverProperty, value);
        }

        /// <summary>
        /// 按钮选中时的背景色
        /// </summary>
        public Brush IBackgroundChecked
        {
            // The value read is the effective one after precedence is resolved, not necessarily
            // the last value passed to the setter.
            get => (Brush)GetValue(IBackgroundCheckedProperty);
            set => SetValue(IBackgroundCheckedProperty, value);
        }

        /// <summary>
        /// 按钮禁用时的背景色
        /// </summary>
        public Brush IBackgroundDisabled
        {
            get => (Brush)GetValue(IBackgroundDisabledProperty);
            set => SetValue(IBackgroundDisabledProperty, value);
        }

        /// <summary>
        /// 前景颜色
        /// </summary>
        /// <value>
        /// The I foreground normal.
        /// </value>
        public Brush IForegroundNormal
        {
            get => (Brush)GetValue(IForegroundNormalProperty);
            set => SetValue(IForegroundNormalProperty, value);
        }

        /// <summary>
        /// 覆盖时前景颜色
        /// </summary>
        /// <value>
        /// The I foreground hover.
        /// </value>
        public Brush IForegroundHover
        {
            get => (Brush)GetValue(IForegroundHoverProperty);
            set => SetValue(IForegroundHoverProperty, value);
        }

        /// <summary>
        /// The I foreground checked.
        /// </summary>
        public Brush IForegroundChecked
        {
            get => (Brush)GetValue(IForegroundCheckedProperty);
            // SetValue checks the value against the type the shared property was registered with,
            // so a mismatched brush type fails on set rather than on read.
            set => SetValue(IForegroundCheckedProperty, value);
        }

        /// <summary>
        /// The I foreground checked hover.
        /// </summary>
        public Brush IForegroundCheckedHover
        {
            // Used only in the checked-and-hovered combination. Plain hover on an unchecked box
            // has its own IForegroundHover.
            get => (Brush)GetValue(IForegroundCheckedHoverProperty);
            set => SetValue(IForegroundCheckedHoverProperty, value);
        }

        /// <summary>
        /// 禁用时的前景颜色
        /// </summary>
        public Brush IForegroundDisabled
        {
            get => (Brush)GetValue(IForegroundDisabledProperty);
            set => SetValue(IForegroundDisabledProperty, value);
        }

        /// <summary>
        /// 标准边框颜色
        /// </summary>
        public Brush IBorderBrushNormal
        {
            get => (Brush)GetValue(IBorderBrushNormalProperty);
            set => SetValue(IBorderBrushNormalProperty, value);
        }

        /// <summary>
        /// 覆盖时边框颜色
        /// </summary>
        public Brush IBorderBrushHover
        {
            get => (Brush)GetValue(IBorderBrushHoverProperty);
            set => SetValue(IBorderBrushHoverProperty, value);
        }

        public Brush IBorderBrushChecked
        {
            get => (Brush)GetValue(IBorderBrushCheckedProperty);
            set => SetValue(IBorderBrushCheckedProperty, value);
        }

        /// <summary>
        /// 禁用边框颜色
        /// </summary>
        public Brush IBorderBrushDisabled
        {
            get => (Brush)GetValue(IBorderBrushDisabledProperty);
            set => SetValue(IBorderBrushDisabledProperty, value);
        }

        /// <summary>
        /// 标准边框大小
        /// </summary>
        public Thickness IBorderThicknessNormal
        {
            // Thickness is a struct, so the cast unboxes a copy. To change one side, assign a
            // whole new Thickness through the setter, for example new Thickness(2, 1, 2, 1).
            get => (Thickness)GetValue(IBorderThicknessNormalProperty);
            set => SetValue(IBorderThicknessNormalProperty, value);
        }

        /// <summary>
        /// 覆盖时边框宽度
        /// </summary>
        /// <value>
        /// The I border thickness hover.
        /// </value>
        public Thickness IBorderThicknessHover
        {
            get => (Thickness)GetValue(IBorderThicknessHoverProperty);
            set => SetValue(IBorderThicknessHoverProperty, value);
        }

        public Thickness IBorderThicknessChecked
        {
            get => (Thickness)GetValue(IBorderThicknessCheckedProperty);
            // This is the only thickness tied to the checked state. There is no checked-hover or
            // checked-disabled thickness.
            set => SetValue(IBorderThicknessCheckedProperty, value);
        }

        /// <summary>
        /// 禁用边框宽度
        /// </summary>
        /// <value>
        /// The I border thickness disabled.
        /// </value>
        public Thickness IBorderThicknessDisabled
        {
            get => (Thickness)GetValue(IBorderThicknessDisabledProperty);
            set => SetValue(IBorderThicknessDisabledProperty, value);
        }

        /// <summary>
        /// 边框角
        /// </summary>
        public CornerRadius IBorderCornerRadius
        {
            // CornerRadius is also a struct: a read returns a copy, so changing the radius means
            // assigning a new value.
            get => (CornerRadius)GetValue(IBorderCornerRadiusProperty);
            set => SetValue(IBorderCornerRadiusProperty, value);
        }

        /// <summary>
        /// 标准状态背景图像
        /// </summary>
        public ImageSource IImageNormal
        {
            // ImageSource is a reference type, so null is a valid value and means no image is
            // supplied for that state.
            get => (ImageSource)GetValue(IImageNormalProperty);
            set => SetValue(IImageNormalProperty, value);
        }

        /// <summary>
        /// 覆盖时背景图像
        /// </summary>
        public ImageSource IImageHover
        {
            get => (ImageSource)GetValue(IImageHoverProperty);
            set => SetValue(IImageHoverProperty, value);
        }

        /// <summary>
        /// 禁用时背景图像
        /// </summary>
        public ImageSource IImageDisabled
        {
            get => (ImageSource)GetValue(IImageDisabledProperty);
            set => SetValue(IImageDisabledProperty, value);
        }

        /// <summary>
        /// 选中时背景图像
        /// </summary>
        public ImageSource IImageCheckedNormal
        {
            get => (ImageSource)GetValue(IImageCheckedNormalProperty);
            // Paired with IImageNormal: one image is for IsChecked == true, the other for
            // IsChecked == false.
            set => SetValue(IImageCheckedNormalProperty, value);
        }

        /// <summary>
        /// 选中且覆盖时背景图像
        /// </summary>
        public ImageSource IImageCheckedHover
        {
            get => (ImageSource)GetValue(IImageCheckedHoverProperty);
            set => SetValue(IImageCheckedHoverProperty, value);
        }

        /// <summary>
        /// 选中且禁用时背景图像
        /// </summary>
        public ImageSource IImageCheckedDisabled
        {
            get => (ImageSource)GetValue(IImageCheckedDisabledProperty);
            set => SetValue(IImageCheckedDisabledProperty, value);
        }

        /// <summary>
        /// 不确定状态背景图像
        /// </summary>
        public ImageSource IImageNullCheckedNormal
        {
            // Read for the indeterminate state. Setting it has no visible effect unless the box
            // can actually hold IsChecked == null.
            get => (ImageSource)GetValue(IImageNullCheckedNormalProperty);
            set => SetValue(IImageNullCheckedNormalProperty, value);
        }

        /// <summary>
        /// 不确定状态覆盖时背景图像
        /// </summary>
        public ImageSource IImageNullCheckedHover
        {
            get => (ImageSource)GetValue(IImageNullCheckedHoverProperty);
            set => SetValue(IImageNullCheckedHoverProperty, value);
        }

        /// <summary>
        /// 不确定状态禁用时背景图像
        /// </summary>
        public ImageSource IImageNullCheckedDisabled
        {
            get => (ImageSource)GetValue(IImageNullCheckedDisabledProperty);
            set => SetValue(IImageNullCheckedDisabledProperty, value);
        }

        /// <summary>
        /// 水平对齐样式
        /// </summary>
        public HorizontalAlignment IImageHorizontalAlignment
        {
            // Enum values are boxed when stored, and the cast unboxes them.
            get => (HorizontalAlignment)GetValue(IImageHorizontalAlignmentProperty);
            set => SetValue(IImageHorizontalAlignmentProperty, value);
        }

        /// <summary>
        /// 垂直对齐样式
        /// </summary>
        public VerticalAlignment IImageVerticalAlignment
        {
            get => (VerticalAlignment)GetValue(IImageVerticalAlignmentProperty);
            set => SetValue(IImageVerticalAlignmentProperty, value);
        }

        /// <summary>
        /// 图像停靠位置
        /// </summary>
        public Dock IImageDock
        {
            // Dock is the panel-docking enum with the values Left, Top, Right and Bottom.
            get => (Dock)GetValue(IImageDockProperty);
            set => SetValue(IImageDockProperty, value);
        }

        /// <summary>
        /// 图像边距
        /// </summary>
        public Thickness IImageMargin
        {
            get => (Thickness)GetValue(IImageMarginProperty);
            set => SetValue(IImageMarginProperty, value);
        }

        /// <summary>
        /// The I image stretch.
        /// </summary>
        /// <value>
        /// The I image stretch.
        /// </value>
        public Stretch IImageStretch
        {
            // Stretch is the System.Windows.Media enum: None, Fill, Uniform and UniformToFill.
            get => (Stretch)GetValue(IImageStretchProperty);
            set => SetValue(IImageStretchProperty, value);
        }

        /// <summary>
        /// 文本装饰
        /// </summary>
        public TextDecorationCollection ITextDecoration
        {
            // Accepts collections such as TextDecorations.Underline. Because the type is a
            // reference type, the getter may return null.
            get => (TextDecorationCollection)GetValue(ITextDecorationProperty);
            set => SetValue(ITextDecorationProperty, value);
        }

        public Thickness ITextMargin
        {
            get => (Thickness)GetValue(ITextMarginProperty);
            set => SetValue(ITextMarginProperty, value);
        }

        /// <summary>
        /// 展示的内容水平对齐样式
        /// </summary>
        public HorizontalAlignment IContentHorizontalAlignment
        {
            get => (HorizontalAlignment)GetValue(IContentHorizontalAlignmentProperty);
            set => SetValue(IContentHorizontalAlignmentProperty, value);
        }

        /// <summary>
        /// 展示的内容垂直对齐样式
        /// </summary>
        public VerticalAlignment IContentVerticalAlignment
        {
            get => (VerticalAlignment)GetValue(IContentVerticalAlignmentProperty);
            set => SetValue(IContentVerticalAlignmentProperty, value);
        }

        /// <summary>
        /// Cast from the shared identifier's stored value into the library's ButtonMode enum.
        /// </summary>
        public ButtonMode IButtonMode
        {
            get => (ButtonMode)GetValue(IButtonModeProperty);
            set => SetValue(IButtonModeProperty, value);
        }

        #endregion Dependency Properties

        /// <summary>
        /// Runs once, before the first instance is created or any static member is used.
        /// </summary>
        static ICheckBoxBase()
        {
            // Without this override, default-style lookup would keep using CheckBox's key. A style
            // with TargetType ICheckBoxBase and no explicit key would then not be picked up as
            // this control's default.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(ICheckBoxBase), new FrameworkPropertyMetadata(typeof(ICheckBoxBase)));
        }
    }
}
