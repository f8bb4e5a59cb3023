/*
 * Defines a WPF button whose visual states (normal, hover, pressed, disabled, loading) are
 * described by brushes, border thicknesses, images, alignment and text-decoration values, all held
 * as dependency properties. The static constructor attaches every property identifier to this
 * class through AddOwner on the shared property holders ElementControlProperty,
 * ElementBorderProperty and ElementButtonProperty, so values are stored and resolved exactly as
 * for those shared properties. The default style key is redirected to this type, so the theme
 * style for IButtonBase supplies the template that reads these values. Three overrides add
 * behaviour: a command can take over tooltip opening, and a flag lets a mouse press open the
 * context menu.
 */
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using UI.Controls.Controls.ElementProperty;
using UI.Controls.Enum;

namespace UI.Controls.Controls.IElement
{
    /// <summary>
    /// Subclasses inherit the default style key set in the static constructor, so they pick up the
    /// IButtonBase theme style unless they override that key themselves.
    /// </summary>
    public class IButtonBase : Button
    {
        /// <summary>
        /// The identifier fields are assigned in the static constructor, which the runtime runs
        /// before any static member is read, so they are never seen as null from outside the class.
        /// </summary>
        public static readonly DependencyProperty IBackgroundNormalProperty;
        public static readonly DependencyProperty IBackgroundHoverProperty;
        public static readonly DependencyProperty IBackgroundPressedProperty;
        public static readonly DependencyProperty IBackgroundLoadingProperty;
        public static readonly DependencyProperty IBackgroundDisabledProperty;

        /// <summary>
        /// Foreground brushes per state; like the background group, they come from
        /// ElementControlProperty, unlike the border and image groups.
        /// </summary>
        public static readonly DependencyProperty IForegroundNormalProperty;
        public static readonly DependencyProperty IForegroundHoverProperty;
        public static readonly DependencyProperty IForegroundPressedProperty;
        public static readonly DependencyProperty IForegroundDisabledProperty;

        /// <summary>
        /// Border brushes per state come from ElementBorderProperty; there is no loading variant,
        /// unlike the background group.
        /// </summary>
        public static readonly DependencyProperty IBorderBrushNormalProperty;
        public static readonly DependencyProperty IBorderBrushHoverProperty;
        public static readonly DependencyProperty IBorderBrushPressedProperty;
        public static readonly DependencyProperty IBorderBrushDisabledProperty;

        /// <summary>
        /// Thickness values per state share ElementBorderProperty with the brushes above, so a
        /// style can change border width and colour together on each state trigger.
        /// </summary>
        public static readonly DependencyProperty IBorderThicknessNormalProperty;
        public static readonly DependencyProperty IBorderThicknessHoverProperty;
        public static readonly DependencyProperty IBorderThicknessPressedProperty;
        public static readonly DependencyProperty IBorderThicknessDisabledProperty;

        /// <summary>
        /// A single corner radius serves all states; it has no per-state variants.
        /// </summary>
        public static readonly DependencyProperty IBorderCornerRadiusProperty;

        /// <summary>
        /// Image sources per state, taken from ElementButtonProperty; as with every AddOwner call
        /// here, no metadata is passed, so defaults and change callbacks are those of the source
        /// registration.
        /// </summary>
        public static readonly DependencyProperty IImageNormalProperty;
        public static readonly DependencyProperty IImageHoverProperty;
        public static readonly DependencyProperty IImagePressedProperty;
        public static readonly DependencyProperty IImageDisabledProperty;

        /// <summary>
        /// Placement of the image within its own area, separate from the content alignment pair
        /// further down.
        /// </summary>
        public static readonly DependencyProperty IImageHorizontalAlignmentProperty;
        public static readonly DependencyProperty IImageVerticalAlignmentProperty;

        /// <summary>
        /// Dock, margin and stretch describe how the image sits beside the content; this class only
        /// stores them and leaves their use to the template.
        /// </summary>
        public static readonly DependencyProperty IImageDockProperty;
        public static readonly DependencyProperty IImageMarginProperty;
        public static readonly DependencyProperty IImageStretchProperty;

        /// <summary>
        /// Text alignment plus a normal and a hover decoration collection; there are no pressed or
        /// disabled decoration variants.
        /// </summary>
        public static readonly DependencyProperty ITextAlignmentProperty;
        public static readonly DependencyProperty ITextDecorationProperty;
        public static readonly DependencyProperty ITextDecorationHoverProperty;

        /// <summary>
        /// Content alignment kept apart from the inherited HorizontalContentAlignment and
        /// VerticalContentAlignment; nothing in this class links the two pairs.
        /// </summary>
        public static readonly DependencyProperty IContentHorizontalAlignmentProperty;
        public static readonly DependencyProperty IContentVerticalAlignmentProperty;

        /// <summary>
        /// Holds a ButtonMode value from UI.Controls.Enum; no code in this class branches on it.
        /// </summary>
        public static readonly DependencyProperty IButtonModeProperty;

        /// <summary>
        /// When set, OnToolTipOpening runs this command in place of showing the tooltip.
        /// </summary>
        public static readonly DependencyProperty IToolTipOpeningCommandProperty;


        /// <summary>
        /// Read by both mouse overrides to decide whether a press opens ContextMenu.
        /// </summary>
        public static readonly DependencyProperty IsCanLeftButtonTriggerContextMenuProperty;
        public static readonly DependencyProperty IsLoadingProperty;

        /// <summary>
        /// Each wrapper below only calls GetValue or SetValue; WPF bindings, styles and XAML set
        /// the value through the identifier and skip the wrapper, so logic added to a setter would
        /// not run for them.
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

        public Brush IBackgroundPressed
        {
            get { return (Brush)GetValue(IBackgroundPressedProperty); }
            set { SetValue(IBackgroundPressedProperty, value); }
        }

        public Brush IBackgroundDisabled
        {
            get { return (Brush)GetValue(IBackgroundDisabledProperty); }
            set { SetValue(IBackgroundDisabledProperty, value); }
        }

        public Brush IBackgroundLoading
        {
            get { return (Brush)GetValue(IBackgroundLoadingProperty); }
            set { SetValue(IBackgroundLoadingProperty, value); }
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

        public Brush IBorderBrushPressed
        {
            get { return (Brush)GetValue(IBorderBrushPressedProperty); }
            set { SetValue(IBorderBrushPressedProperty, value); }
        }

        public Brush IBorderBrushDisabled
        {
            get { return (Brush)GetValue(IBorderBrushDisabledProperty); }
            set { SetValue(IBorderBrushDisabledProperty, value); }
        }

        /// <summary>
        /// Thickness is a value type, so the unboxing cast depends on the registered default being
        /// a Thickness rather than null; the same holds for every struct and enum wrapper below.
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

        public Thickness IBorderThicknessPressed
        {
            get { return (Thickness)GetValue(IBorderThicknessPressedProperty); }
            set { SetValue(IBorderThicknessPressedProperty, value); }
        }

        public Thickness IBorderThicknessDisabled
        {
            get { return (Thickness)GetValue(IBorderThicknessDisabledProperty); }
            set { SetValue(IBorderThicknessDisabledProperty, value); }
        }

        public CornerRadius IBorderCornerRadius
        {
            get { return (CornerRadius)GetValue(IBorderCornerRadiusProperty); }
            set { SetValue(IBorderCornerRadiusProperty, value); }
        }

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

        public ImageSource IImageDisabled
        {
            get { return (ImageSource)GetValue(IImageDisabledProperty); }
            set { SetValue(IImageDisabledProperty, value); }
        }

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

        /// <summary>
        /// The wrapper's name differs from its identifier field,
        /// IsCanLeftButtonTriggerContextMenuProperty; code that sets the value through the
        /// identifier reaches the same storage.
        /// </summary>
        public bool IsCanLeftButtonTriggerContext
        {
            get { return (bool)GetValue(IsCanLeftButtonTriggerContextMenuProperty); }
            set { SetValue(IsCanLeftButtonTriggerContextMenuProperty, value); }
        }

        public TextAlignment ITextAlignment
        {
            get { return (TextAlignment)GetValue(ITextAlignmentProperty); }
            set { SetValue(ITextAlignmentProperty, value); }
        }

        /// <summary>
        /// Decoration collections are reference values, so a null result here means no decoration
        /// has been set.
        /// </summary>
        public TextDecorationCollection ITextDecoration
        {
            get { return (TextDecorationCollection)GetValue(ITextDecorationProperty); }
            set { SetValue(ITextDecorationProperty, value); }
        }

        public TextDecorationCollection ITextDecorationHover
        {
            get { return (TextDecorationCollection)GetValue(ITextDecorationHoverProperty); }
            set { SetValue(ITextDecorationHoverProperty, value); }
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

        public ButtonMode IButtonMode
        {
            get { return (ButtonMode)GetValue(IButtonModeProperty); }
            set { SetValue(IButtonModeProperty, value); }
        }

        public ICommand IToolTipOpeningCommand
        {
            get { return (ICommand)GetValue(IToolTipOpeningCommandProperty); }
            set { SetValue(IToolTipOpeningCommandProperty, value); }
        }

        /// <summary>
        /// Only stored here; no method in this class reads IsLoading or IBackgroundLoading.
        /// </summary>
        public bool IsLoading
        {
            get { return (bool)GetValue(IsLoadingProperty); }
            set { SetValue(IsLoadingProperty, value); }
        }


        /// <summary>
        /// The order matters in only one respect: each identifier must be assigned before a wrapper
        /// or override reads it, which the static constructor ensures for all of them.
        /// </summary>
        static IButtonBase()
        {
            // AddOwner returns the same DependencyProperty instance registered on the source
            // holder, so a value set on an IButtonBase through either identifier is one stored
            // value.
            IBackgroundNormalProperty = ElementControlProperty.IBackgroundNormalProperty.AddOwner(typeof(IButtonBase));
            IBackgroundHoverProperty = ElementControlProperty.IBackgroundHoverProperty.AddOwner(typeof(IButtonBase));
            IBackgroundPressedProperty = ElementControlProperty.IBackgroundPressedProperty.AddOwner(typeof(IButtonBase));
            IBackgroundLoadingProperty = ElementControlProperty.IBackgroundLoadingProperty.AddOwner(typeof(IButtonBase));
            IBackgroundDisabledProperty = ElementControlProperty.IBackgroundDisabledProperty.AddOwner(typeof(IButtonBase));

            IForegroundNormalProperty = ElementControlProperty.IForegroundNormalProperty.AddOwner(typeof(IButtonBase));
            IForegroundHoverProperty = ElementControlProperty.IForegroundHoverProperty.AddOwner(typeof(IButtonBase));
            IForegroundPressedProperty = ElementControlProperty.IForegroundPressedProperty.AddOwner(typeof(IButtonBase));
            IForegroundDisabledProperty = ElementControlProperty.IForegroundDisabledProperty.AddOwner(typeof(IButtonBase));

            IBorderBrushNormalProperty = ElementBorderProperty.IBorderBrushNormalProperty.AddOwner(typeof(IButtonBase));
            IBorderBrushHoverProperty = ElementBorderProperty.IBorderBrushHoverProperty.AddOwner(typeof(IButtonBase));
            IBorderBrushPressedProperty = ElementBorderProperty.IBorderBrushPressedProperty.AddOwner(typeof(IButtonBase));
            IBorderBrushDisabledProperty = ElementBorderProperty.IBorderBrushDisabledProperty.AddOwner(typeof(IButtonBase));


            IBorderThicknessNormalProperty = ElementBorderProperty.IBorderThicknessNormalProperty.AddOwner(typeof(IButtonBase));
            IBorderThicknessHoverProperty = ElementBorderProperty.IBorderThicknessHoverProperty.AddOwner(typeof(IButtonBase));
            IBorderThicknessPressedProperty = ElementBorderProperty.IBorderThicknessPressedProperty.AddOwner(typeof(IButtonBase));
            IBorderThicknessDisabledProperty = ElementBorderProperty.IBorderThicknessDisabledProperty.AddOwner(typeof(IButtonBase));

            IBorderCornerRadiusProperty = ElementBorderProperty.IBorderCornerRadiusProperty.AddOwner(typeof(IButtonBase));

            IImageNormalProperty = ElementButtonProperty.IImageNormalProperty.AddOwner(typeof(IButtonBase));
            IImageHoverProperty = ElementButtonProperty.IImageHoverProperty.AddOwner(typeof(IButtonBase));
            IImagePressedProperty = ElementButtonProperty.IImagePressedProperty.AddOwner(typeof(IButtonBase));
            IImageDisabledProperty = ElementButtonProperty.IImageDisabledProperty.AddOwner(typeof(IButtonBase));

            IImageHorizontalAlignmentProperty = ElementButtonProperty.IImageHorizontalAlignmentProperty.AddOwner(typeof(IButtonBase));
            IImageVerticalAlignmentProperty = ElementButtonProperty.IImageVerticalAlignmentProperty.AddOwner(typeof(IButtonBase));

            IImageDockProperty = ElementButtonProperty.IImageDockProperty.AddOwner(typeof(IButtonBase));
            IImageMarginProperty = ElementButtonProperty.IImageMarginProperty.AddOwner(typeof(IButtonBase));
            IImageStretchProperty = ElementButtonProperty.IImageStretchProperty.AddOwner(typeof(IButtonBase));

            ITextAlignmentProperty = ElementButtonProperty.ITextAlignmentProperty.AddOwner(typeof(IButtonBase));
            ITextDecorationProperty = ElementButtonProperty.ITextDecorationProperty.AddOwner(typeof(IButtonBase));
            ITextDecorationHoverProperty = ElementButtonProperty.ITextDecorationHoverProperty.AddOwner(typeof(IButtonBase));

            IContentHorizontalAlignmentProperty = ElementButtonProperty.IContentHorizontalAlignmentProperty.AddOwner(typeof(IButtonBase));
            IContentVerticalAlignmentProperty = ElementButtonProperty.IContentVerticalAlignmentProperty.AddOwner(typeof(IButtonBase));

            IButtonModeProperty = ElementButtonProperty.IButtonModeProperty.AddOwner(typeof(IButtonBase));

            // Makes WPF look up the implicit theme style keyed by typeof(IButtonBase) in place of
            // the default Button style; without this line the control would render with the plain
            // Button template and ignore the state properties.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(IButtonBase), new FrameworkPropertyMetadata(typeof(IButtonBase)));


            IToolTipOpeningCommandProperty = ElementButtonProperty.IToolTipOpeningCommandProperty.AddOwner(typeof(IButtonBase));


            IsCanLeftButtonTriggerContextMenuProperty = ElementButtonProperty.IsCanLeftButtonTriggerContextMenuProperty.AddOwner(typeof(IButtonBase));
            IsLoadingProperty = ElementButtonProperty.IsLoadingProperty.AddOwner(typeof(IButtonBase));
        }

        /// <summary>
        /// Without a command the method does nothing, so the event continues and the tooltip opens
        /// as usual.
        /// </summary>
        protected override void OnToolTipOpening(ToolTipEventArgs e)
        {
            if (IToolTipOpeningCommand != null)
            {
                // The button itself is the command parameter, so the command can read this
                // button's properties or change its ToolTip.
                IToolTipOpeningCommand.Execute(this);
                // Marking the opening event handled stops WPF from showing the tooltip, so the
                // command takes over that step completely.
                e.Handled = true;
            }
        }



        /// <summary>
        /// Runs for any mouse button, because e.ChangedButton is not checked; with the flag on, a
        /// right or middle press also opens the menu from here.
        /// </summary>
        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            // Base handling runs first, and this override does not mark the event handled.
            base.OnMouseDown(e);
            // With the flag false or no menu set, neither override opens anything, and the context
            // menu opens only through the usual right-click path.
            if (ContextMenu != null && IsCanLeftButtonTriggerContext == true)
            {
                // Unlike the preview override, this path does not set PlacementTarget, so for a
                // non-left press the menu relies on whatever target it already has.
                ContextMenu.IsOpen = true;
            }
        }


        /// <summary>
        /// The preview event tunnels before Button's own left-button handling, so the menu opens as
        /// the press starts, before any click processing.
        /// </summary>
        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            // 使用预览鼠标左键按下事件来触发上下文菜单
            if (ContextMenu != null && IsCanLeftButtonTriggerContext == true)
            {
                // IsOpen is set before PlacementTarget, so the menu opens first and gets its
                // target right after.
                ContextMenu.IsOpen = true;
                //为了让关闭事件能触发， 必须设置打开菜单的目标为当前按钮
                ContextMenu.PlacementTarget = this;
            }
            // Base is called after the menu opens and e is not marked handled, so the button still
            // receives its normal press and click handling.
            base.OnPreviewMouseLeftButtonDown(e);
        }




    }
}
