/*
 * Defines a RadioButton subclass that holds a separate background, foreground, border brush and
 * border thickness for each of seven states (normal, hover, checked, checked-hover,
 * checked-pressed, checked-disabled, disabled), plus one corner radius, per-state icons, and
 * layout settings for icon, text and content. Nearly every dependency property identifier is not
 * registered here. The static constructor borrows each one from one of four shared holders with
 * AddOwner, so its identity is shared with every other type that adds itself as owner of the same
 * property. Each CLR property is only a GetValue/SetValue wrapper over one identifier. The static
 * constructor also points the default style key at this type, and the tooltip-opening override
 * hands tooltip display to a bound command when one is set.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Effects;
using System.Windows.Media;
using UI.Controls.Controls.ElementProperty;
using UI.Controls.Enum;
using System.Windows.Input;

namespace UI.Controls.Controls.IElement
{

    /// <summary>
    /// All state lives in dependency property values stored on the DependencyObject; the class adds
    /// only static identifiers, wrappers over them and one event override. Grouping and IsChecked
    /// behaviour are inherited unchanged from RadioButton, and none of the per-state values below
    /// affect which button in a group is checked.
    /// </summary>
    public class IRadioButtonBase : RadioButton
    {

        #region 依赖属性
        // 为每个状态创建独立的 DependencyProperty
        public static DependencyProperty IBackgroundNormalProperty;
        /// <summary>
        /// The background comes in seven states: Normal, Hover and Disabled are borrowed from
        /// ElementControlProperty, while the four Checked variants are borrowed from
        /// ElementToggleButtonProperty. These identifiers stay null until the static constructor
        /// assigns them, which the runtime does before any instance is created or any static member
        /// is read.
        /// </summary>
        public static DependencyProperty IBackgroundHoverProperty;
        public static DependencyProperty IBackgroundCheckedProperty;
        public static DependencyProperty IBackgroundCheckedHoverProperty;
        public static DependencyProperty IBackgroundCheckedPressedProperty;
        public static DependencyProperty IBackgroundCheckedDisabledProperty;
        /// <summary>
        /// IBackgroundDisabled and IBackgroundCheckedDisabled are separate properties, so a
        /// disabled button can carry a different background depending on whether it is checked;
        /// this class itself never reads IsEnabled or IsChecked to choose between them.
        /// </summary>
        public static DependencyProperty IBackgroundDisabledProperty;

        /// <summary>
        /// 正常状态：前景色
        /// </summary>
        public static readonly DependencyProperty IForegroundNormalProperty;
        /// <summary>
        /// 悬浮状态：前景色
        /// </summary>
        public static readonly DependencyProperty IForegroundHoverProperty;
        /// <summary>
        /// 选中状态：前景色
        /// </summary>
        public static readonly DependencyProperty IForegroundCheckedProperty;
        /// <summary>
        /// 选中 悬浮状态：前景色
        /// </summary>
        public static readonly DependencyProperty IForegroundCheckedHoverProperty;
        /// <summary>
        /// 选中 按下状态：前景色
        /// </summary>
        public static readonly DependencyProperty IForegroundCheckedPressedProperty;
        /// <summary>
        /// 选中 禁用状态：前景色
        /// </summary>
        public static readonly DependencyProperty IForegroundCheckedDisabledProperty;
        /// <summary>
        /// 禁用状态：前景色
        /// </summary>
        public static readonly DependencyProperty IForegroundDisabledProperty;

        // 为每个状态创建独立的 DependencyProperty
        public static DependencyProperty IBorderBrushNormalProperty;
        /// <summary>
        /// Border brushes follow the same split as backgrounds: Normal, Hover and Disabled come
        /// from ElementBorderProperty and the four Checked variants from
        /// ElementToggleButtonProperty, so a checked button has border values independent of the
        /// unchecked ones.
        /// </summary>
        public static DependencyProperty IBorderBrushHoverProperty;
        public static DependencyProperty IBorderBrushCheckedProperty;
        public static DependencyProperty IBorderBrushCheckedHoverProperty;
        public static DependencyProperty IBorderBrushCheckedPressedProperty;
        public static DependencyProperty IBorderBrushCheckedDisabledProperty;
        public static DependencyProperty IBorderBrushDisabledProperty;

        // 为每个状态创建独立的 DependencyProperty
        public static readonly DependencyProperty IBorderThicknessNormalProperty;
        /// <summary>
        /// Border thicknesses use the same seven-state split and sources as the border brushes.
        /// AddOwner is called without new metadata, so each state's default thickness is whatever
        /// the shared property's own metadata declares.
        /// </summary>
        public static readonly DependencyProperty IBorderThicknessHoverProperty;
        public static readonly DependencyProperty IBorderThicknessCheckedProperty;
        public static readonly DependencyProperty IBorderThicknessCheckedHoverProperty;
        public static readonly DependencyProperty IBorderThicknessCheckedPressedProperty;
        public static readonly DependencyProperty IBorderThicknessCheckedDisabledProperty;
        public static readonly DependencyProperty IBorderThicknessDisabledProperty;

        /// <summary>
        /// 正常状态：包边的圆角半径
        /// </summary>
        public static readonly DependencyProperty IBorderCornerRadiusProperty;

        /// <summary>
        /// 正常状态：图标
        /// </summary>
        public static readonly DependencyProperty IImageNormalProperty;
        /// <summary>
        /// 悬浮状态：图标
        /// </summary>
        public static readonly DependencyProperty IImageHoverProperty;
        /// <summary>
        /// 选中状态：图标
        /// </summary>
        public static readonly DependencyProperty IImageCheckedProperty;
        /// <summary>
        /// 选中+悬浮状态：图标
        /// </summary>
        public static readonly DependencyProperty IImageCheckedHoverProperty;
        /// <summary>
        /// 禁用状态：图标
        /// </summary>
        public static readonly DependencyProperty IImageDisabledProperty;
        /// <summary>
        /// 按钮图标横向对齐方式
        /// </summary>
        public static readonly DependencyProperty IImageHorizontalAlignmentProperty;
        /// <summary>
        /// 按钮图标纵向对齐方式
        /// </summary>
        public static readonly DependencyProperty IImageVerticalAlignmentProperty;
        /// <summary>
        /// 按钮图标位置
        /// </summary>
        public static readonly DependencyProperty IImageDockProperty;
        /// <summary>
        /// 按钮图标距离边界的Margin
        /// </summary>
        public static readonly DependencyProperty IImageMarginProperty;
        /// <summary>
        /// 按钮图标拉伸方式
        /// </summary>
        public static readonly DependencyProperty IImageStretchProperty;

        /// <summary>
        /// 按扭的文本装饰
        /// </summary>
        public static readonly DependencyProperty ITextDecorationProperty;
        /// <summary>
        /// 按钮文本距离边界的Margin
        /// </summary>
        public static readonly DependencyProperty ITextMarginProperty;

        /// <summary>
        /// 按扭效果
        /// </summary>
        public static readonly DependencyProperty IBottonEffectProperty;

        /// <summary>
        /// 按扭中内容的横向对齐方式
        /// </summary>
        public static readonly DependencyProperty IContentHorizontalAlignmentProperty;
        /// <summary>
        /// 按扭中内容的纵向对齐方式
        /// </summary>
        public static readonly DependencyProperty IContentVerticalAlignmentProperty;


        /// <summary>
        /// 按扭是否自动放大显示
        /// </summary>
        public static readonly DependencyProperty IButtonModeProperty;

        /// <summary>
        ///  ToolTip的打开命令
        /// </summary>
        public static readonly DependencyProperty IToolTipOpeningCommandProperty;

        /// <summary>
        ///  ToolTip的关闭命令
        /// </summary>
        public static readonly DependencyProperty IToolTipCloseCommandProperty =
            DependencyProperty.Register("IToolTipCloseCommand", typeof(ICommand), typeof(IRadioButtonBase));
        #endregion

        #region 外部属性
        /// <summary>
        /// 正常状态：背景颜色
        /// </summary>
        public System.Windows.Media.Brush IBackgroundNormal
        {
            // Like every wrapper in this region, this only forwards to GetValue/SetValue. XAML,
            // bindings, styles and animations read and write the property through the identifier
            // directly, so any logic added inside a wrapper would be skipped on those paths.
            get { return (System.Windows.Media.Brush)GetValue(IBackgroundNormalProperty); }
            // SetValue stores a local value, which outranks style setters and style triggers in
            // WPF value precedence, so setting a state brush in code overrides a style that sets
            // the same property on this control.
            set { SetValue(IBackgroundNormalProperty, value); }
        }

        /// <summary>
        /// 悬浮状态：背景颜色
        /// </summary>
        public System.Windows.Media.Brush IBackgroundHover
        {
            get { return (System.Windows.Media.Brush)GetValue(IBackgroundHoverProperty); }
            set { SetValue(IBackgroundHoverProperty, value); }
        }

        /// <summary>
        /// 选中状态：背景颜色
        /// </summary>
        public System.Windows.Media.Brush IBackgroundChecked
        {
            get { return (System.Windows.Media.Brush)GetValue(IBackgroundCheckedProperty); }
            set { SetValue(IBackgroundCheckedProperty, value); }
        }
        /// <summary>
        /// 选中悬浮状态：背景颜色
        /// </summary>
        public System.Windows.Media.Brush IBackgroundCheckedHover
        {
            // The wrapper supplies no fallback when this is left unset, neither to
            // IBackgroundChecked nor to IBackgroundHover; the value read is whatever the shared
            // property holds, starting from its metadata default.
            get { return (System.Windows.Media.Brush)GetValue(IBackgroundCheckedHoverProperty); }
            set { SetValue(IBackgroundCheckedHoverProperty, value); }
        }
        /// <summary>
        /// 选中按下状态：背景颜色
        /// </summary>
        public System.Windows.Media.Brush IBackgroundCheckedPressed
        {
            // Among the backgrounds there is a checked-pressed value but no plain pressed one, so
            // an unchecked button has no pressed background of its own in this set of properties.
            get { return (System.Windows.Media.Brush)GetValue(IBackgroundCheckedPressedProperty); }
            set { SetValue(IBackgroundCheckedPressedProperty, value); }
        }
        /// <summary>
        /// 选中禁用状态：背景颜色
        /// </summary>
        public System.Windows.Media.Brush IBackgroundCheckedDisabled
        {
            get { return (System.Windows.Media.Brush)GetValue(IBackgroundCheckedDisabledProperty); }
            set { SetValue(IBackgroundCheckedDisabledProperty, value); }
        }
        /// <summary>
        /// 禁用状态：背景颜色
        /// </summary>
        public System.Windows.Media.Brush IBackgroundDisabled
        {
            get { return (System.Windows.Media.Brush)GetValue(IBackgroundDisabledProperty); }
            set { SetValue(IBackgroundDisabledProperty, value); }
        }

        /// <summary>
        /// 正常状态：前景色
        /// </summary>
        public System.Windows.Media.Brush IForegroundNormal
        {
            // Foreground states mirror the background split: Normal, Hover and Disabled are
            // borrowed from ElementControlProperty, and the checked four from
            // ElementToggleButtonProperty.
            get { return (System.Windows.Media.Brush)GetValue(IForegroundNormalProperty); }
            set { SetValue(IForegroundNormalProperty, value); }
        }

        /// <summary>
        /// 悬浮状态：前景色
        /// </summary>
        public System.Windows.Media.Brush IForegroundHover
        {
            get { return (System.Windows.Media.Brush)GetValue(IForegroundHoverProperty); }
            set { SetValue(IForegroundHoverProperty, value); }
        }

        /// <summary>
        /// 选中状态：前景色
        /// </summary>
        public System.Windows.Media.Brush IForegroundChecked
        {
            get { return (System.Windows.Media.Brush)GetValue(IForegroundCheckedProperty); }
            set { SetValue(IForegroundCheckedProperty, value); }
        }
        /// <summary>
        /// 选中悬浮状态：前景色
        /// </summary>
        public System.Windows.Media.Brush IForegroundCheckedHover
        {
            get { return (System.Windows.Media.Brush)GetValue(IForegroundCheckedHoverProperty); }
            set { SetValue(IForegroundCheckedHoverProperty, value); }
        }
        /// <summary>
        /// 选中按下状态：前景色
        /// </summary>
        public System.Windows.Media.Brush IForegroundCheckedPressed
        {
            get { return (System.Windows.Media.Brush)GetValue(IForegroundCheckedPressedProperty); }
            set { SetValue(IForegroundCheckedPressedProperty, value); }
        }
        /// <summary>
        /// 选中禁用状态：前景色
        /// </summary>
        public System.Windows.Media.Brush IForegroundCheckedDisabled
        {
            get { return (System.Windows.Media.Brush)GetValue(IForegroundCheckedDisabledProperty); }
            set { SetValue(IForegroundCheckedDisabledProperty, value); }
        }
        /// <summary>
        /// 禁用状态：前景色
        /// </summary>
        public System.Windows.Media.Brush IForegroundDisabled
        {
            get { return (System.Windows.Media.Brush)GetValue(IForegroundDisabledProperty); }
            set { SetValue(IForegroundDisabledProperty, value); }
        }

        /// <summary>
        /// 正常状态：包边颜色
        /// </summary>
        public System.Windows.Media.Brush IBorderBrushNormal
        {
            get { return (System.Windows.Media.Brush)GetValue(IBorderBrushNormalProperty); }
            set { SetValue(IBorderBrushNormalProperty, value); }
        }
        /// <summary>
        /// 悬浮状态：包边颜色
        /// </summary>
        public System.Windows.Media.Brush IBorderBrushHover
        {
            get { return (System.Windows.Media.Brush)GetValue(IBorderBrushHoverProperty); }
            set { SetValue(IBorderBrushHoverProperty, value); }
        }
        /// <summary>
        /// 选中状态：包边颜色
        /// </summary>
        public System.Windows.Media.Brush IBorderBrushChecked
        {
            get { return (System.Windows.Media.Brush)GetValue(IBorderBrushCheckedProperty); }
            set { SetValue(IBorderBrushCheckedProperty, value); }
        }
        /// <summary>
        /// 选中悬浮状态：包边颜色
        /// </summary>
        public System.Windows.Media.Brush IBorderBrushCheckedHover
        {
            get { return (System.Windows.Media.Brush)GetValue(IBorderBrushCheckedHoverProperty); }
            set { SetValue(IBorderBrushCheckedHoverProperty, value); }
        }
        /// <summary>
        /// 选中按下状态：包边颜色
        /// </summary>
        public System.Windows.Media.Brush IBorderBrushCheckedPressed
        {
            get { return (System.Windows.Media.Brush)GetValue(IBorderBrushCheckedPressedProperty); }
            set { SetValue(IBorderBrushCheckedPressedProperty, value); }
        }
        /// <summary>
        /// 选中禁用状态：包边颜色
        /// </summary>
        public System.Windows.Media.Brush IBorderBrushCheckedDisabled
        {
            get { return (System.Windows.Media.Brush)GetValue(IBorderBrushCheckedDisabledProperty); }
            set { SetValue(IBorderBrushCheckedDisabledProperty, value); }
        }
        /// <summary>
        /// 禁用状态：包边颜色
        /// </summary>
        public System.Windows.Media.Brush IBorderBrushDisabled
        {
            // IBorderBrushDisabled comes from ElementBorderProperty, while
            // IBorderBrushCheckedDisabled comes from ElementToggleButtonProperty; the two can
            // differ, as with the backgrounds.
            get { return (System.Windows.Media.Brush)GetValue(IBorderBrushDisabledProperty); }
            set { SetValue(IBorderBrushDisabledProperty, value); }
        }

        /// <summary>
        /// 正常状态：包边的厚度
        /// </summary>
        public System.Windows.Thickness IBorderThicknessNormal
        {
            // The getter unboxes the stored object to Thickness, so it relies on the property
            // always holding a Thickness. For example, new Thickness(1) gives 1 on each of the
            // four sides, and new Thickness(1, 2, 1, 2) gives left 1, top 2, right 1, bottom 2.
            get { return (System.Windows.Thickness)GetValue(IBorderThicknessNormalProperty); }
            set { SetValue(IBorderThicknessNormalProperty, value); }
        }
        /// <summary>
        /// 悬浮状态：包边的厚度
        /// </summary>
        public System.Windows.Thickness IBorderThicknessHover
        {
            get { return (System.Windows.Thickness)GetValue(IBorderThicknessHoverProperty); }
            set { SetValue(IBorderThicknessHoverProperty, value); }
        }
        /// <summary>
        /// 选中状态：包边的厚度
        /// </summary>
        public System.Windows.Thickness IBorderThicknessChecked
        {
            get { return (System.Windows.Thickness)GetValue(IBorderThicknessCheckedProperty); }
            set { SetValue(IBorderThicknessCheckedProperty, value); }
        }
        /// <summary>
        /// 选中悬浮状态：包边的厚度
        /// </summary>
        public System.Windows.Thickness IBorderThicknessCheckedHover
        {
            get { return (System.Windows.Thickness)GetValue(IBorderThicknessCheckedHoverProperty); }
            set { SetValue(IBorderThicknessCheckedHoverProperty, value); }
        }
        /// <summary>
        /// 选中按下状态：包边的厚度
        /// </summary>
        public System.Windows.Thickness IBorderThicknessCheckedPressed
        {
            get { return (System.Windows.Thickness)GetValue(IBorderThicknessCheckedPressedProperty); }
            set { SetValue(IBorderThicknessCheckedPressedProperty, value); }
        }
        /// <summary>
        /// 选中禁用状态：包边的厚度
        /// </summary>
        public System.Windows.Thickness IBorderThicknessCheckedDisabled
        {
            get { return (System.Windows.Thickness)GetValue(IBorderThicknessCheckedDisabledProperty); }
            set { SetValue(IBorderThicknessCheckedDisabledProperty, value); }
        }
        /// <summary>
        /// 禁用状态：包边的厚度
        /// </summary>
        public System.Windows.Thickness IBorderThicknessDisabled
        {
            get { return (System.Windows.Thickness)GetValue(IBorderThicknessDisabledProperty); }
            set { SetValue(IBorderThicknessDisabledProperty, value); }
        }
        /// <summary>
        /// 正常状态：包边的圆角半径
        /// </summary>
        public System.Windows.CornerRadius IBorderCornerRadius
        {
            // Only one corner radius is kept, not one per state, so the rounding is the same
            // whether the button is hovered, checked or disabled, unlike the brushes and
            // thicknesses above. A CornerRadius of 4 rounds all four corners by 4.
            get { return (System.Windows.CornerRadius)GetValue(IBorderCornerRadiusProperty); }
            set { SetValue(IBorderCornerRadiusProperty, value); }
        }

        /// <summary>
        /// 正常状态：图标
        /// </summary>
        public ImageSource IImageNormal
        {
            // ImageSource is a reference type, so an unset image reads back as the shared metadata
            // default, and the cast passes null through without throwing.
            get { return (ImageSource)GetValue(IImageNormalProperty); }
            set { SetValue(IImageNormalProperty, value); }
        }
        /// <summary>
        /// 悬浮状态：图标
        /// </summary>
        public ImageSource IImageHover
        {
            get { return (ImageSource)GetValue(IImageHoverProperty); }
            set { SetValue(IImageHoverProperty, value); }
        }
        /// <summary>
        /// 选中状态：图标
        /// </summary>
        public ImageSource IImageChecked
        {
            get { return (ImageSource)GetValue(IImageCheckedProperty); }
            set { SetValue(IImageCheckedProperty, value); }
        }
        /// <summary>
        /// 选中悬浮状态：图标
        /// </summary>
        public ImageSource IImageCheckedHover
        {
            // Icons have five states, not seven: there is no checked-pressed or checked-disabled
            // image property, so those states have no icon of their own among these properties.
            get { return (ImageSource)GetValue(IImageCheckedHoverProperty); }
            set { SetValue(IImageCheckedHoverProperty, value); }
        }
        /// <summary>
        /// 禁用状态：图标
        /// </summary>
        public ImageSource IImageDisabled
        {
            get { return (ImageSource)GetValue(IImageDisabledProperty); }
            set { SetValue(IImageDisabledProperty, value); }
        }
        /// <summary>
        /// 按钮图标横向对齐方式
        /// </summary>
        public HorizontalAlignment IImageHorizontalAlignment
        {
            // The icon alignment pair is independent of IContentHorizontalAlignment and
            // IContentVerticalAlignment further down; all four come from ElementButtonProperty.
            get { return (HorizontalAlignment)GetValue(IImageHorizontalAlignmentProperty); }
            set { SetValue(IImageHorizontalAlignmentProperty, value); }
        }
        /// <summary>
        /// 按钮图标纵向对齐方式
        /// </summary>
        public VerticalAlignment IImageVerticalAlignment
        {
            get { return (VerticalAlignment)GetValue(IImageVerticalAlignmentProperty); }
            set { SetValue(IImageVerticalAlignmentProperty, value); }
        }
        /// <summary>
        /// 按钮图标位置
        /// </summary>
        public Dock IImageDock
        {
            // Dock is the System.Windows.Controls enum with Left, Top, Right and Bottom; the
            // wrapper only unboxes and stores it without checking or converting.
            get { return (Dock)GetValue(IImageDockProperty); }
            set { SetValue(IImageDockProperty, value); }
        }
        /// <summary>
        /// 按钮图标距离边界的Margin
        /// </summary>
        public Thickness IImageMargin
        {
            get { return (Thickness)GetValue(IImageMarginProperty); }
            set { SetValue(IImageMarginProperty, value); }
        }
        /// <summary>
        /// 按钮图标拉伸方式
        /// </summary>
        public Stretch IImageStretch
        {
            // Stretch is the System.Windows.Media enum None, Fill, Uniform or UniformToFill; like
            // the other value-typed wrappers, the getter unboxes the stored object.
            get { return (Stretch)GetValue(IImageStretchProperty); }
            set { SetValue(IImageStretchProperty, value); }
        }
        /// <summary>
        /// 按扭效果
        /// </summary>
        public Effect IBottonEffect
        {
            // The effect is borrowed from ElementButtonProperty like the icon settings. Effect is
            // the base type of shader effects such as DropShadowEffect and BlurEffect, so any of
            // them can be assigned here.
            get { return (Effect)GetValue(IBottonEffectProperty); }
            set { SetValue(IBottonEffectProperty, value); }
        }

        /// <summary>
        /// 按扭的文本装饰
        /// </summary>
        public TextDecorationCollection ITextDecoration
        {
            // A TextDecorationCollection can hold several decorations at once, for example an
            // underline and a strikethrough together, and the whole collection is stored as one
            // value.
            get { return (TextDecorationCollection)GetValue(ITextDecorationProperty); }
            set { SetValue(ITextDecorationProperty, value); }
        }
        /// <summary>
        /// 按钮文本距离边界的Margin
        /// </summary>
        public Thickness ITextMargin
        {
            // The text margin is a separate Thickness from IImageMargin, so icon and text spacing
            // can be set independently.
            get { return (Thickness)GetValue(ITextMarginProperty); }
            set { SetValue(ITextMarginProperty, value); }
        }

        /// <summary>
        /// 按钮按扭中内容的横向对齐方式
        /// </summary>
        public HorizontalAlignment IContentHorizontalAlignment
        {
            get { return (HorizontalAlignment)GetValue(IContentHorizontalAlignmentProperty); }
            set { SetValue(IContentHorizontalAlignmentProperty, value); }
        }
        /// <summary>
        /// 按钮按扭中内容的纵向对齐方式
        /// </summary>
        public VerticalAlignment IContentVerticalAlignment
        {
            get { return (VerticalAlignment)GetValue(IContentVerticalAlignmentProperty); }
            set { SetValue(IContentVerticalAlignmentProperty, value); }
        }

        /// <summary>
        /// 按扭是否自动放大显示
        /// </summary>
        public ButtonMode IButtonMode
        {
            // ButtonMode is an enum from UI.Controls.Enum. This class only stores and returns the
            // value and does not branch on it anywhere.
            get { return (ButtonMode)GetValue(IButtonModeProperty); }
            set { SetValue(IButtonModeProperty, value); }
        }

        /// <summary>
        /// 按扭的tootip关联弹出的命令
        /// </summary>
        public ICommand IToolTipOpeningCommand
        {
            // This command is the one OnToolTipOpening runs. Setting it back to null restores
            // normal tooltip opening, because the override then leaves the event unhandled.
            get { return (ICommand)GetValue(IToolTipOpeningCommandProperty); }
            set { SetValue(IToolTipOpeningCommandProperty, value); }
        }

        /// <summary>
        /// The getter and setter here read and write IToolTipCloseCommandProperty, which is kept
        /// separate from IToolTipOpeningCommandProperty.
        /// </summary>
        public ICommand IToolTipCloseCommand
        {
            // This identifier, unlike the others, is created by DependencyProperty.Register in a
            // field initializer, with this class as owner and no metadata, rather than being added
            // from a shared holder. Field initializers run before the static constructor body, so
            // it is assigned first, and its default value is null.
            get { return (ICommand)GetValue(IToolTipCloseCommandProperty); }
            set { SetValue(IToolTipCloseCommandProperty, value); }
        }
        #endregion

        #region 构造函数
        /// <summary>
        /// The static constructor runs once, before the first instance is created or any static
        /// member is used. Each AddOwner call adds this type as an owner of an existing property
        /// and returns that same DependencyProperty instance, so reading IBackgroundNormal on this
        /// control and calling GetValue with ElementControlProperty.IBackgroundNormalProperty
        /// address the same value. The calls draw on four holders: ElementControlProperty,
        /// ElementToggleButtonProperty, ElementBorderProperty and ElementButtonProperty.
        /// </summary>
        static IRadioButtonBase()
        {
            /**** 背景属性 ****/
            IBackgroundNormalProperty = ElementControlProperty.IBackgroundNormalProperty.AddOwner(
                typeof(IRadioButtonBase));

            IBackgroundHoverProperty = ElementControlProperty.IBackgroundHoverProperty.AddOwner(
                typeof(IRadioButtonBase));

            // The checked variants are taken from ElementToggleButtonProperty rather than
            // ElementControlProperty; RadioButton inherits IsChecked from ToggleButton.
            IBackgroundCheckedProperty = ElementToggleButtonProperty.IBackgroundCheckedProperty.AddOwner(
                typeof(IRadioButtonBase));

            IBackgroundCheckedHoverProperty = ElementToggleButtonProperty.IBackgroundCheckedHoverProperty.AddOwner(
                typeof(IRadioButtonBase));

            IBackgroundCheckedPressedProperty = ElementToggleButtonProperty.IBackgroundCheckedPressedProperty.AddOwner(
                typeof(IRadioButtonBase));

            IBackgroundCheckedDisabledProperty = ElementToggleButtonProperty.IBackgroundCheckedDisabledProperty.AddOwner(
                typeof(IRadioButtonBase));

            IBackgroundDisabledProperty = ElementControlProperty.IBackgroundDisabledProperty.AddOwner(
                typeof(IRadioButtonBase));

            /**** 前景属性 ****/
            IForegroundNormalProperty = ElementControlProperty.IForegroundNormalProperty.AddOwner(
                typeof(IRadioButtonBase));

            IForegroundHoverProperty = ElementControlProperty.IForegroundHoverProperty.AddOwner(
                typeof(IRadioButtonBase));

            IForegroundCheckedProperty = ElementToggleButtonProperty.IForegroundCheckedProperty.AddOwner(
                typeof(IRadioButtonBase));

            IForegroundCheckedHoverProperty = ElementToggleButtonProperty.IForegroundCheckedHoverProperty.AddOwner(
                typeof(IRadioButtonBase));

            IForegroundCheckedPressedProperty = ElementToggleButtonProperty.IForegroundCheckedPressedProperty.AddOwner(
                typeof(IRadioButtonBase));

            IForegroundCheckedDisabledProperty = ElementToggleButtonProperty.IForegroundCheckedDisabledProperty.AddOwner(
                typeof(IRadioButtonBase));

            IForegroundDisabledProperty = ElementControlProperty.IForegroundDisabledProperty.AddOwner(
                typeof(IRadioButtonBase));

            /**** 包边属性 ****/
            IBorderBrushNormalProperty = ElementBorderProperty.IBorderBrushNormalProperty.AddOwner(
                typeof(IRadioButtonBase));

            IBorderBrushHoverProperty = ElementBorderProperty.IBorderBrushHoverProperty.AddOwner(
                typeof(IRadioButtonBase));

            IBorderBrushCheckedProperty = ElementToggleButtonProperty.IBorderBrushCheckedProperty.AddOwner(
                typeof(IRadioButtonBase));

            IBorderBrushCheckedHoverProperty = ElementToggleButtonProperty.IBorderBrushCheckedHoverProperty.AddOwner(
                typeof(IRadioButtonBase));

            IBorderBrushCheckedPressedProperty = ElementToggleButtonProperty.IBorderBrushCheckedPressedProperty.AddOwner(
                typeof(IRadioButtonBase));

            IBorderBrushCheckedDisabledProperty = ElementToggleButtonProperty.IBorderBrushCheckedDisabledProperty.AddOwner(
                typeof(IRadioButtonBase));

            IBorderBrushDisabledProperty = ElementBorderProperty.IBorderBrushDisabledProperty.AddOwner(
                typeof(IRadioButtonBase));

            /**** 包边厚度属性 ****/
            IBorderThicknessNormalProperty = ElementBorderProperty.IBorderThicknessNormalProperty.AddOwner(
                typeof(IRadioButtonBase));

            IBorderThicknessHoverProperty = ElementBorderProperty.IBorderThicknessHoverProperty.AddOwner(
                typeof(IRadioButtonBase));

            IBorderThicknessCheckedProperty = ElementToggleButtonProperty.IBorderThicknessCheckedProperty.AddOwner(
                typeof(IRadioButtonBase));

            IBorderThicknessCheckedHoverProperty = ElementToggleButtonProperty.IBorderThicknessCheckedHoverProperty.AddOwner(
                typeof(IRadioButtonBase));

            IBorderThicknessCheckedPressedProperty = ElementToggleButtonProperty.IBorderThicknessCheckedPressedProperty.AddOwner(
                typeof(IRadioButtonBase));

            IBorderThicknessCheckedDisabledProperty = ElementToggleButtonProperty.IBorderThicknessCheckedDisabledProperty.AddOwner(
                typeof(IRadioButtonBase));

            IBorderThicknessDisabledProperty = ElementBorderProperty.IBorderThicknessDisabledProperty.AddOwner(
                typeof(IRadioButtonBase));

            /**** 包边圆角半径属性 ****/
            IBorderCornerRadiusProperty = ElementBorderProperty.IBorderCornerRadiusProperty.AddOwner(
                typeof(IRadioButtonBase));

            /**** 图标属性 ****/
            IImageNormalProperty = ElementButtonProperty.IImageNormalProperty.AddOwner(
                typeof(IRadioButtonBase));

            IImageHoverProperty = ElementButtonProperty.IImageHoverProperty.AddOwner(
                typeof(IRadioButtonBase));

            // For icons, the checked pair comes from ElementToggleButtonProperty, while normal,
            // hover and disabled come from ElementButtonProperty rather than from
            // ElementControlProperty as the brushes do.
            IImageCheckedProperty = ElementToggleButtonProperty.IImageCheckedProperty.AddOwner(
                typeof(IRadioButtonBase));

            IImageCheckedHoverProperty = ElementToggleButtonProperty.IImageCheckedHoverProperty.AddOwner(
                typeof(IRadioButtonBase));

            IImageDisabledProperty = ElementButtonProperty.IImageDisabledProperty.AddOwner(
                typeof(IRadioButtonBase));

            IImageHorizontalAlignmentProperty = ElementButtonProperty.IImageHorizontalAlignmentProperty.AddOwner(
                typeof(IRadioButtonBase));

            IImageVerticalAlignmentProperty = ElementButtonProperty.IImageVerticalAlignmentProperty.AddOwner(
                typeof(IRadioButtonBase));

            IImageDockProperty = ElementButtonProperty.IImageDockProperty.AddOwner(
                typeof(IRadioButtonBase));

            IImageMarginProperty = ElementButtonProperty.IImageMarginProperty.AddOwner(
                typeof(IRadioButtonBase));

            IImageStretchProperty = ElementButtonProperty.IImageStretchProperty.AddOwner(
                typeof(IRadioButtonBase));

            // AddOwner keeps the registered name of the shared property, so XAML resolves this
            // property under that name; renaming only the field or the wrapper here would stop
            // XAML that uses IBottonEffect from matching.
            IBottonEffectProperty = ElementButtonProperty.IBottonEffectProperty.AddOwner(
                typeof(IRadioButtonBase));

            /**** 文本装饰属性 ****/
            ITextDecorationProperty = ElementButtonProperty.ITextDecorationProperty.AddOwner(
                typeof(IRadioButtonBase));

            ITextMarginProperty = ElementButtonProperty.ITextMarginProperty.AddOwner(
                typeof(IRadioButtonBase));

            /**** 内容对齐方式属性 ****/
            IContentHorizontalAlignmentProperty=ElementButtonProperty.IContentHorizontalAlignmentProperty.AddOwner(
                typeof(IRadioButtonBase));

            IContentVerticalAlignmentProperty=ElementButtonProperty.IContentVerticalAlignmentProperty.AddOwner(
                typeof(IRadioButtonBase));

            /**** 图标自动放大属性 ****/
            IButtonModeProperty = ElementButtonProperty.IButtonModeProperty.AddOwner(
                typeof(IRadioButtonBase));

            // Overriding DefaultStyleKey to this type makes WPF look up the theme style keyed by
            // typeof(IRadioButtonBase); without it, the inherited key would select the stock
            // RadioButton style. Subclasses inherit this key unless they override it too, and in
            // that case they share this type's default style.
            DefaultStyleKeyProperty.OverrideMetadata(
                   typeof(IRadioButtonBase),
                   new FrameworkPropertyMetadata(typeof(IRadioButtonBase)));

            //ToolTip属性
            IToolTipOpeningCommandProperty = ElementButtonProperty.IToolTipOpeningCommandProperty.AddOwner(
                typeof(IRadioButtonBase));
        }

        /// <summary>
        /// Runs as the ToolTipOpening event is raised for this element, before the tooltip appears;
        /// only the opening side is handled in this class.
        /// </summary>
        protected override void OnToolTipOpening(ToolTipEventArgs e)
        {
            // With no command set, the event is left unhandled, so WPF opens the tooltip in the
            // usual way.
            if (IToolTipOpeningCommand != null)
            {
                // The control itself is passed as the command parameter, so the command can read
                // this button's ToolTip, Content or checked state.
                IToolTipOpeningCommand.Execute(this);
                // Marking ToolTipOpening handled stops WPF from opening the tooltip, so when a
                // command is present it replaces the built-in tooltip display rather than running
                // alongside it.
                e.Handled = true;
            }
        }

        #endregion
    }
}
