/*
 * Defines a ToggleButton subclass whose look can be set per state (normal, hover, pressed, checked
 * and disabled) through brush, thickness, image and layout dependency properties. The static
 * constructor takes almost every property identifier from the shared holder classes with AddOwner
 * instead of registering new ones, and sets this type as the default style key. The instance
 * wrappers only read and write those shared identifiers through GetValue and SetValue. Its one
 * runtime behavior is in OnToolTipOpening, where a set IToolTipOpeningCommand takes the place of
 * the normal tooltip.
 */
using UI.Controls.Controls.ElementProperty;
using UI.Controls.Enum;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Controls.Primitives;

namespace UI.Controls.Controls.IElement
{
    /// <summary>
    /// 用于创建可切换按钮的控件
    /// </summary>
    public class IToggleButtonBase : ToggleButton
    {
        #region Control Property
        /// <summary>
        /// Identifiers for the unchecked background brushes. They have no initializer because the
        /// static constructor assigns them with AddOwner, so each holds the same DependencyProperty
        /// object as its source field in ElementControlProperty.
        /// </summary>
        public static readonly DependencyProperty IBackgroundNormalProperty;
        public static readonly DependencyProperty IBackgroundHoverProperty;
        public static readonly DependencyProperty IBackgroundPressedProperty;

        /// <summary>
        /// Background brushes for the checked state come from ElementToggleButtonProperty, while
        /// the disabled brush comes from ElementControlProperty. A single disabled brush is used
        /// whatever IsChecked is.
        /// </summary>
        public static readonly DependencyProperty IBackgroundCheckedProperty;
        public static readonly DependencyProperty IBackgroundCheckedHoverProperty;
        public static readonly DependencyProperty IBackgroundCheckedPressedProperty;
        public static readonly DependencyProperty IBackgroundDisabledProperty;


        /// <summary>
        /// Foreground identifiers follow the same split as the background group: unchecked and
        /// disabled ones from ElementControlProperty, checked ones from
        /// ElementToggleButtonProperty.
        /// </summary>
        public static readonly DependencyProperty IForegroundNormalProperty;
        public static readonly DependencyProperty IForegroundHoverProperty;
        public static readonly DependencyProperty IForegroundPressedProperty;
        public static readonly DependencyProperty IForegroundCheckedProperty;
        public static readonly DependencyProperty IForegroundCheckedHoverProperty;
        public static readonly DependencyProperty IForegroundCheckedPressedProperty;
        public static readonly DependencyProperty IForegroundDisabledProperty;

        /// <summary>
        /// Border brushes have no pressed variant. Normal, hover and disabled come from
        /// ElementBorderProperty, and the two checked ones from ElementToggleButtonProperty.
        /// </summary>
        public static readonly DependencyProperty IBorderBrushNormalProperty;
        public static readonly DependencyProperty IBorderBrushHoverProperty;
        public static readonly DependencyProperty IBorderBrushCheckedProperty;
        public static readonly DependencyProperty IBorderBrushCheckedHoverProperty;
        public static readonly DependencyProperty IBorderBrushDisabledProperty;

        /// <summary>
        /// Per-state border thickness. Only the checked value comes from
        /// ElementToggleButtonProperty; the others come from ElementBorderProperty.
        /// </summary>
        public static readonly DependencyProperty IBorderThicknessNormalProperty;
        public static readonly DependencyProperty IBorderThicknessHoverProperty;
        public static readonly DependencyProperty IBorderThicknessCheckedProperty;
        public static readonly DependencyProperty IBorderThicknessDisabledProperty;

        /// <summary>
        /// One corner radius for every state, shared with ElementBorderProperty and, through the
        /// same source, with IToolTip.
        /// </summary>
        public static readonly DependencyProperty IBorderCornerRadiusProperty;

        /// <summary>
        /// Image sources per state. Unlike brushes and thicknesses, images have a separate
        /// checked-disabled value as well as the plain disabled one.
        /// </summary>
        public static readonly DependencyProperty IImageNormalProperty;
        public static readonly DependencyProperty IImageHoverProperty;
        public static readonly DependencyProperty IImagePressedProperty;
        public static readonly DependencyProperty IImageCheckedProperty;
        public static readonly DependencyProperty IImageCheckedPressedProperty;
        public static readonly DependencyProperty IImageCheckedHoverProperty;
        public static readonly DependencyProperty IImageCheckedDisabledProperty;

        /// <summary>
        /// Image layout settings (alignment, dock side, margin, stretch), all taken from
        /// ElementButtonProperty.
        /// </summary>
        public static readonly DependencyProperty IImageDisabledProperty;
        public static readonly DependencyProperty IImageHorizontalAlignmentProperty;
        public static readonly DependencyProperty IImageVerticalAlignmentProperty;
        public static readonly DependencyProperty IImageDockProperty;
        public static readonly DependencyProperty IImageMarginProperty;
        public static readonly DependencyProperty IImageStretchProperty;

        /// <summary>
        /// Text decoration and text margin, shared with ElementButtonProperty.
        /// </summary>
        public static readonly DependencyProperty ITextDecorationProperty;
        public static readonly DependencyProperty ITextMarginProperty;

        /// <summary>
        /// Alignment of the content as a whole, separate from the image alignment above.
        /// </summary>
        public static readonly DependencyProperty IContentHorizontalAlignmentProperty;
        public static readonly DependencyProperty IContentVerticalAlignmentProperty;

        /// <summary>
        /// Mode selector typed as the ButtonMode enum, shared with ElementButtonProperty.
        /// </summary>
        public static readonly DependencyProperty IButtonModeProperty;

        /// <summary>
        /// The command that OnToolTipOpening runs. It is assigned last in the static constructor
        /// and comes from ElementButtonProperty like the button settings.
        /// </summary>
        public static readonly DependencyProperty IToolTipOpeningCommandProperty;

        /// <summary>
        /// This is the only identifier registered directly on this class rather than through
        /// AddOwner. Its field initializer runs before the static constructor body.
        /// </summary>
        public static readonly DependencyProperty IToolTipCloseCommandProperty =
            DependencyProperty.Register("IToolTipCloseCommand", typeof(ICommand), typeof(IToggleButtonBase));

        #endregion

        #region Public Property
        /// <summary>
        /// Each wrapper below casts the result of GetValue to the declared type. Any value that was
        /// never set comes from the metadata of the property's source class, because AddOwner here
        /// passes no metadata of its own.
        /// </summary>
        public Brush IBackgroundNormal
        {
            get { return (Brush)GetValue(IBackgroundNormalProperty); }
            set { SetValue(IBackgroundNormalProperty, value); }
        }
        public Brush IBackgroundHover
        {
            get { return (Brush)GetValue(IBackgroundHoverProperty); }
            set { SetValue(IBackgroundHoverProperty, value); }
        }
        public Brush IBackgroundChecked
        {
            get { return (Brush)GetValue(IBackgroundCheckedProperty); }
            set { SetValue(IBackgroundCheckedProperty, value); }
        }
        public Brush IBackgroundCheckedHover
        {
            get { return (Brush)GetValue(IBackgroundCheckedHoverProperty); }
            set { SetValue(IBackgroundCheckedHoverProperty, value); }
        }
        public Brush IBackgroundPressed
        {
            get { return (Brush)GetValue(IBackgroundPressedProperty); }
            set { SetValue(IBackgroundPressedProperty, value); }
        }
        public Brush IBackgroundCheckedPressed
        {
            get { return (Brush)GetValue(IBackgroundCheckedPressedProperty); }
            set { SetValue(IBackgroundCheckedPressedProperty, value); }
        }
        public Brush IBackgroundDisabled
        {
            get { return (Brush)GetValue(IBackgroundDisabledProperty); }
            set { SetValue(IBackgroundDisabledProperty, value); }
        }
        public Brush IForegroundNormal
        {
            get { return (Brush)GetValue(IForegroundNormalProperty); }
            set { SetValue(IForegroundNormalProperty, value); }
        }
        public Brush IForegroundHover
        {
            get { return (Brush)GetValue(IForegroundHoverProperty); }
            set { SetValue(IForegroundHoverProperty, value); }
        }
        public Brush IForegroundPressed
        {
            get { return (Brush)GetValue(IForegroundPressedProperty); }
            set { SetValue(IForegroundPressedProperty, value); }
        }
        public Brush IForegroundChecked
        {
            get { return (Brush)GetValue(IForegroundCheckedProperty); }
            set { SetValue(IForegroundCheckedProperty, value); }
        }
        public Brush IForegroundCheckedHover
        {
            get { return (Brush)GetValue(IForegroundCheckedHoverProperty); }
            set { SetValue(IForegroundCheckedHoverProperty, value); }
        }
        public Brush IForegroundCheckedPressed
        {
            get { return (Brush)GetValue(IForegroundCheckedPressedProperty); }
            set { SetValue(IForegroundCheckedPressedProperty, value); }
        }
        public Brush IForegroundDisabled
        {
            get { return (Brush)GetValue(IForegroundDisabledProperty); }
            set { SetValue(IForegroundDisabledProperty, value); }
        }
        public Brush IBorderBrushNormal
        {
            get { return (Brush)GetValue(IBorderBrushNormalProperty); }
            set { SetValue(IBorderBrushNormalProperty, value); }
        }
        public Brush IBorderBrushHover
        {
            get { return (Brush)GetValue(IBorderBrushHoverProperty); }
            set { SetValue(IBorderBrushHoverProperty, value); }
        }
        public Brush IBorderBrushChecked
        {
            get { return (Brush)GetValue(IBorderBrushCheckedProperty); }
            set { SetValue(IBorderBrushCheckedProperty, value); }
        }
        public Brush IBorderBrushCheckedHover
        {
            get { return (Brush)GetValue(IBorderBrushCheckedHoverProperty); }
            set { SetValue(IBorderBrushCheckedHoverProperty, value); }
        }
        public Brush IBorderBrushDisabled
        {
            get { return (Brush)GetValue(IBorderBrushDisabledProperty); }
            set { SetValue(IBorderBrushDisabledProperty, value); }
        }
        /// <summary>
        /// Thickness is a value type, so these getters unbox. A binding or style must supply a
        /// Thickness, because SetValue checks the value's type against the property type registered
        /// in the source class.
        /// </summary>
        public Thickness IBorderThicknessNormal
        {
            get { return (Thickness)GetValue(IBorderThicknessNormalProperty); }
            set { SetValue(IBorderThicknessNormalProperty, value); }
        }
        public Thickness IBorderThicknessHover
        {
            get { return (Thickness)GetValue(IBorderThicknessHoverProperty); }
            set { SetValue(IBorderThicknessHoverProperty, value); }
        }
        public Thickness IBorderThicknessChecked
        {
            get { return (Thickness)GetValue(IBorderThicknessCheckedProperty); }
            set { SetValue(IBorderThicknessCheckedProperty, value); }
        }
        public Thickness IBorderThicknessDisabled
        {
            get { return (Thickness)GetValue(IBorderThicknessDisabledProperty); }
            set { SetValue(IBorderThicknessDisabledProperty, value); }
        }
        /// <summary>
        /// A single CornerRadius covers all states. The border thickness changes per state, but the
        /// corner radius does not.
        /// </summary>
        public CornerRadius IBorderCornerRadius
        {
            get { return (CornerRadius)GetValue(IBorderCornerRadiusProperty); }
            set { SetValue(IBorderCornerRadiusProperty, value); }
        }
        /// <summary>
        /// The image wrappers return ImageSource, which may be null when no image was set for that
        /// state.
        /// </summary>
        public ImageSource IImageNormal
        {
            get { return (ImageSource)GetValue(IImageNormalProperty); }
            set { SetValue(IImageNormalProperty, value); }
        }
        public ImageSource IImageHover
        {
            get { return (ImageSource)GetValue(IImageHoverProperty); }
            set { SetValue(IImageHoverProperty, value); }
        }
        public ImageSource IImagePressed
        {
            get { return (ImageSource)GetValue(IImagePressedProperty); }
            set { SetValue(IImagePressedProperty, value); }
        }
        public ImageSource IImageChecked
        {
            get { return (ImageSource)GetValue(IImageCheckedProperty); }
            set { SetValue(IImageCheckedProperty, value); }
        }
        public ImageSource IImageCheckedPressed
        {
            get { return (ImageSource)GetValue(IImageCheckedPressedProperty); }
            set { SetValue(IImageCheckedPressedProperty, value); }
        }
        public ImageSource IImageCheckedHover
        {
            get { return (ImageSource)GetValue(IImageCheckedHoverProperty); }
            set { SetValue(IImageCheckedHoverProperty, value); }
        }
        public ImageSource IImageDisabled
        {
            get { return (ImageSource)GetValue(IImageDisabledProperty); }
            set { SetValue(IImageDisabledProperty, value); }
        }
        public ImageSource IImageCheckedDisabled
        {
            get { return (ImageSource)GetValue(IImageCheckedDisabledProperty); }
            set { SetValue(IImageCheckedDisabledProperty, value); }
        }
        /// <summary>
        /// These alignment wrappers use the image's own properties, which are separate from
        /// IContentHorizontalAlignment and IContentVerticalAlignment further down.
        /// </summary>
        public HorizontalAlignment IImageHorizontalAlignment
        {
            get { return (HorizontalAlignment)GetValue(IImageHorizontalAlignmentProperty); }
            set { SetValue(IImageHorizontalAlignmentProperty, value); }
        }
        public VerticalAlignment IImageVerticalAlignment
        {
            get { return (VerticalAlignment)GetValue(IImageVerticalAlignmentProperty); }
            set { SetValue(IImageVerticalAlignmentProperty, value); }
        }
        /// <summary>
        /// Dock is the enum used by DockPanel, so the value names a side (Left, Top, Right or
        /// Bottom).
        /// </summary>
        public Dock IImageDock
        {
            get { return (Dock)GetValue(IImageDockProperty); }
            set { SetValue(IImageDockProperty, value); }
        }
        public Thickness IImageMargin
        {
            get { return (Thickness)GetValue(IImageMarginProperty); }
            set { SetValue(IImageMarginProperty, value); }
        }
        public Stretch IImageStretch
        {
            get { return (Stretch)GetValue(IImageStretchProperty); }
            set { SetValue(IImageStretchProperty, value); }
        }
        public TextDecorationCollection ITextDecoration
        {
            get { return (TextDecorationCollection)GetValue(ITextDecorationProperty); }
            set { SetValue(ITextDecorationProperty, value); }
        }
        public Thickness ITextMargin
        {
            get { return (Thickness)GetValue(ITextMarginProperty); }
            set { SetValue(ITextMarginProperty, value); }
        }
        public HorizontalAlignment IContentHorizontalAlignment
        {
            get { return (HorizontalAlignment)GetValue(IContentHorizontalAlignmentProperty); }
            set { SetValue(IContentHorizontalAlignmentProperty, value); }
        }
        public VerticalAlignment IContentVerticalAlignment
        {
            get { return (VerticalAlignment)GetValue(IContentVerticalAlignmentProperty); }
            set { SetValue(IContentVerticalAlignmentProperty, value); }
        }
        /// <summary>
        /// The value is a ButtonMode enum value that is stored through IButtonModeProperty.
        /// </summary>
        public ButtonMode IButtonMode
        {
            get { return (ButtonMode)GetValue(IButtonModeProperty); }
            set { SetValue(IButtonModeProperty, value); }
        }
        /// <summary>
        /// 鼠标移动到该元素时触发的命令
        /// </summary>
        public ICommand IToolTipOpeningCommand
        {
            // When this returns non-null, OnToolTipOpening runs it instead of letting the tooltip
            // open.
            get { return (ICommand)GetValue(IToolTipOpeningCommandProperty); }
            set { SetValue(IToolTipOpeningCommandProperty, value); }
        }
        /// <summary>
        /// Both accessors of this property use IToolTipCloseCommandProperty, so its value is
        /// stored separately from IToolTipOpeningCommand.
        /// </summary>
        public ICommand IToolTipCloseCommand
        {
            get { return (ICommand)GetValue(IToolTipCloseCommandProperty); }
            set { SetValue(IToolTipCloseCommandProperty, value); }
        }
        #endregion


        #region 构造函数

        /// <summary>
        /// The static constructor runs before the first instance is created and before any of the
        /// static fields is used, so every identifier is set before any GetValue or SetValue call.
        /// AddOwner returns the source identifier itself, so a style setter or binding that names
        /// either the source field or the matching field here targets the same property.
        /// </summary>
        static IToggleButtonBase()
        {
            // Unchecked background states borrow ElementControlProperty identifiers.
            IBackgroundNormalProperty = ElementControlProperty.IBackgroundNormalProperty.AddOwner(typeof(IToggleButtonBase));
            IBackgroundHoverProperty = ElementControlProperty.IBackgroundHoverProperty.AddOwner(typeof(IToggleButtonBase));
            IBackgroundPressedProperty = ElementControlProperty.IBackgroundPressedProperty.AddOwner(typeof(IToggleButtonBase));
            // Checked variants come from ElementToggleButtonProperty. This is what separates this
            // control's property set from the plain button holders.
            IBackgroundCheckedProperty = ElementToggleButtonProperty.IBackgroundCheckedProperty.AddOwner(typeof(IToggleButtonBase));
            IBackgroundCheckedHoverProperty = ElementToggleButtonProperty.IBackgroundCheckedHoverProperty.AddOwner(typeof(IToggleButtonBase));
            IBackgroundCheckedPressedProperty = ElementToggleButtonProperty.IBackgroundCheckedPressedProperty.AddOwner(typeof(IToggleButtonBase));
            IBackgroundDisabledProperty = ElementControlProperty.IBackgroundDisabledProperty.AddOwner(typeof(IToggleButtonBase));

            IForegroundNormalProperty = ElementControlProperty.IForegroundNormalProperty.AddOwner(typeof(IToggleButtonBase));
            IForegroundHoverProperty = ElementControlProperty.IForegroundHoverProperty.AddOwner(typeof(IToggleButtonBase));
            IForegroundPressedProperty = ElementControlProperty.IForegroundPressedProperty.AddOwner(typeof(IToggleButtonBase));
            IForegroundCheckedProperty = ElementToggleButtonProperty.IForegroundCheckedProperty.AddOwner(typeof(IToggleButtonBase));
            IForegroundCheckedHoverProperty = ElementToggleButtonProperty.IForegroundCheckedHoverProperty.AddOwner(typeof(IToggleButtonBase));
            IForegroundCheckedPressedProperty = ElementToggleButtonProperty.IForegroundCheckedPressedProperty.AddOwner(typeof(IToggleButtonBase));
            IForegroundDisabledProperty = ElementControlProperty.IForegroundDisabledProperty.AddOwner(typeof(IToggleButtonBase));

            // Border brushes and thicknesses follow the same pattern: base states from
            // ElementBorderProperty, checked states from ElementToggleButtonProperty.
            IBorderBrushNormalProperty = ElementBorderProperty.IBorderBrushNormalProperty.AddOwner(typeof(IToggleButtonBase));
            IBorderBrushHoverProperty = ElementBorderProperty.IBorderBrushHoverProperty.AddOwner(typeof(IToggleButtonBase));
            IBorderBrushCheckedProperty = ElementToggleButtonProperty.IBorderBrushCheckedProperty.AddOwner(typeof(IToggleButtonBase));
            IBorderBrushCheckedHoverProperty = ElementToggleButtonProperty.IBorderBrushCheckedHoverProperty.AddOwner(typeof(IToggleButtonBase));
            IBorderBrushDisabledProperty = ElementBorderProperty.IBorderBrushDisabledProperty.AddOwner(typeof(IToggleButtonBase));

            IBorderThicknessNormalProperty = ElementBorderProperty.IBorderThicknessNormalProperty.AddOwner(typeof(IToggleButtonBase));
            IBorderThicknessHoverProperty = ElementBorderProperty.IBorderThicknessHoverProperty.AddOwner(typeof(IToggleButtonBase));
            IBorderThicknessCheckedProperty = ElementToggleButtonProperty.IBorderThicknessCheckedProperty.AddOwner(typeof(IToggleButtonBase));
            IBorderThicknessDisabledProperty = ElementBorderProperty.IBorderThicknessDisabledProperty.AddOwner(typeof(IToggleButtonBase));

            IBorderCornerRadiusProperty = ElementBorderProperty.IBorderCornerRadiusProperty.AddOwner(typeof(IToggleButtonBase));

            // Image, text, content, mode and tooltip identifiers come from ElementButtonProperty.
            // The checked image variants come from ElementToggleButtonProperty.
            IImageNormalProperty = ElementButtonProperty.IImageNormalProperty.AddOwner(typeof(IToggleButtonBase));
            IImageHoverProperty = ElementButtonProperty.IImageHoverProperty.AddOwner(typeof(IToggleButtonBase));
            IImagePressedProperty = ElementButtonProperty.IImagePressedProperty.AddOwner(typeof(IToggleButtonBase));
            IImageCheckedProperty = ElementToggleButtonProperty.IImageCheckedProperty.AddOwner(typeof(IToggleButtonBase));
            IImageCheckedPressedProperty = ElementToggleButtonProperty.IImageCheckedPressedProperty.AddOwner(typeof(IToggleButtonBase));
            IImageCheckedHoverProperty = ElementToggleButtonProperty.IImageCheckedHoverProperty.AddOwner(typeof(IToggleButtonBase));          
            IImageDisabledProperty = ElementButtonProperty.IImageDisabledProperty.AddOwner(typeof(IToggleButtonBase));
            IImageCheckedDisabledProperty = ElementToggleButtonProperty.IImageCheckedDisabledProperty.AddOwner(typeof(IToggleButtonBase));
            IImageHorizontalAlignmentProperty = ElementButtonProperty.IImageHorizontalAlignmentProperty.AddOwner(typeof(IToggleButtonBase));
            IImageVerticalAlignmentProperty = ElementButtonProperty.IImageVerticalAlignmentProperty.AddOwner(typeof(IToggleButtonBase));
            IImageDockProperty = ElementButtonProperty.IImageDockProperty.AddOwner(typeof(IToggleButtonBase));
            IImageMarginProperty = ElementButtonProperty.IImageMarginProperty.AddOwner(typeof(IToggleButtonBase));
            IImageStretchProperty = ElementButtonProperty.IImageStretchProperty.AddOwner(typeof(IToggleButtonBase));

            ITextDecorationProperty = ElementButtonProperty.ITextDecorationProperty.AddOwner(typeof(IToggleButtonBase));
            ITextMarginProperty = ElementButtonProperty.ITextMarginProperty.AddOwner(typeof(IToggleButtonBase));

            IContentHorizontalAlignmentProperty = ElementButtonProperty.IContentHorizontalAlignmentProperty.AddOwner(typeof(IToggleButtonBase));
            IContentVerticalAlignmentProperty = ElementButtonProperty.IContentVerticalAlignmentProperty.AddOwner(typeof(IToggleButtonBase));

            IButtonModeProperty = ElementButtonProperty.IButtonModeProperty.AddOwner(typeof(IToggleButtonBase));

            // WPF looks up the default style using a key equal to this type, so the control's look
            // comes from a style keyed by IToggleButtonBase instead of the one inherited from
            // ToggleButton. Subclasses that do not override this keep using the same key.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(IToggleButtonBase), new FrameworkPropertyMetadata(typeof(IToggleButtonBase)));

            // Assigned after the style key override. The order does not matter, because the whole
            // constructor finishes before any instance exists.
            IToolTipOpeningCommandProperty = ElementButtonProperty.IToolTipOpeningCommandProperty.AddOwner(typeof(IToggleButtonBase));
        }
        #endregion

        /// <summary>
        /// Overrides the hook that WPF calls just before showing this element's ToolTip. The base
        /// implementation is not called in either branch.
        /// </summary>
        protected override void OnToolTipOpening(ToolTipEventArgs e)
        {
            // With no command set, the method returns and the event stays unhandled, so the
            // tooltip opens as usual.
            if (this.IToolTipOpeningCommand != null)
            {
                // The control passes itself as the command parameter, so the command can read this
                // button's state or its ToolTip.
                IToolTipOpeningCommand.Execute(this);
                // Marking ToolTipOpening as handled stops WPF from opening the tooltip, so the
                // command fully replaces the default display.
                e.Handled = true;
            }
        }
    }
}
