using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;
using UI.Controls.Enum;

namespace UI.Controls.Controls.ElementProperty
{
    /// <summary>
    /// Shared definitions that the IElement controls (and others) take over with AddOwner, so one
    /// style setter or binding reaches the same property on every control. Plain PropertyMetadata,
    /// because some owners override it with PropertyMetadata.
    /// </summary>
    internal static class ElementRegister
    {
        internal static DependencyProperty Register<T>(string name, Type owner, object defaultValue = null)
        {
            return defaultValue == null ? DependencyProperty.Register(name, typeof(T), owner) : DependencyProperty.Register(name, typeof(T), owner, new PropertyMetadata(defaultValue));
        }
    }

    public static class ElementControlProperty
    {
        private static readonly Type O = typeof(ElementControlProperty);
        public static readonly DependencyProperty IBackgroundNormalProperty = ElementRegister.Register<Brush>("IBackgroundNormal", O);
        public static readonly DependencyProperty IBackgroundHoverProperty = ElementRegister.Register<Brush>("IBackgroundHover", O);
        public static readonly DependencyProperty IBackgroundPressedProperty = ElementRegister.Register<Brush>("IBackgroundPressed", O);
        public static readonly DependencyProperty IBackgroundLoadingProperty = ElementRegister.Register<Brush>("IBackgroundLoading", O);
        public static readonly DependencyProperty IBackgroundDisabledProperty = ElementRegister.Register<Brush>("IBackgroundDisabled", O);
        public static readonly DependencyProperty IForegroundNormalProperty = ElementRegister.Register<Brush>("IForegroundNormal", O);
        public static readonly DependencyProperty IForegroundHoverProperty = ElementRegister.Register<Brush>("IForegroundHover", O);
        public static readonly DependencyProperty IForegroundPressedProperty = ElementRegister.Register<Brush>("IForegroundPressed", O);
        public static readonly DependencyProperty IForegroundDisabledProperty = ElementRegister.Register<Brush>("IForegroundDisabled", O);
    }

    public static class ElementBorderProperty
    {
        private static readonly Type O = typeof(ElementBorderProperty);
        public static readonly DependencyProperty IBorderBrushNormalProperty = ElementRegister.Register<Brush>("IBorderBrushNormal", O);
        public static readonly DependencyProperty IBorderBrushHoverProperty = ElementRegister.Register<Brush>("IBorderBrushHover", O);
        public static readonly DependencyProperty IBorderBrushPressedProperty = ElementRegister.Register<Brush>("IBorderBrushPressed", O);
        public static readonly DependencyProperty IBorderBrushDisabledProperty = ElementRegister.Register<Brush>("IBorderBrushDisabled", O);
        public static readonly DependencyProperty IBorderThicknessNormalProperty = ElementRegister.Register<Thickness>("IBorderThicknessNormal", O);
        public static readonly DependencyProperty IBorderThicknessHoverProperty = ElementRegister.Register<Thickness>("IBorderThicknessHover", O);
        public static readonly DependencyProperty IBorderThicknessPressedProperty = ElementRegister.Register<Thickness>("IBorderThicknessPressed", O);
        public static readonly DependencyProperty IBorderThicknessDisabledProperty = ElementRegister.Register<Thickness>("IBorderThicknessDisabled", O);
        public static readonly DependencyProperty IBorderCornerRadiusProperty = ElementRegister.Register<CornerRadius>("IBorderCornerRadius", O);
    }

    public static class ElementButtonProperty
    {
        private static readonly Type O = typeof(ElementButtonProperty);
        public static readonly DependencyProperty IImageNormalProperty = ElementRegister.Register<ImageSource>("IImageNormal", O);
        public static readonly DependencyProperty IImageHoverProperty = ElementRegister.Register<ImageSource>("IImageHover", O);
        public static readonly DependencyProperty IImagePressedProperty = ElementRegister.Register<ImageSource>("IImagePressed", O);
        public static readonly DependencyProperty IImageDisabledProperty = ElementRegister.Register<ImageSource>("IImageDisabled", O);
        public static readonly DependencyProperty IImageHorizontalAlignmentProperty = ElementRegister.Register<HorizontalAlignment>("IImageHorizontalAlignment", O, HorizontalAlignment.Center);
        public static readonly DependencyProperty IImageVerticalAlignmentProperty = ElementRegister.Register<VerticalAlignment>("IImageVerticalAlignment", O, VerticalAlignment.Center);
        public static readonly DependencyProperty IImageDockProperty = ElementRegister.Register<Dock>("IImageDock", O);
        public static readonly DependencyProperty IImageMarginProperty = ElementRegister.Register<Thickness>("IImageMargin", O);
        public static readonly DependencyProperty IImageStretchProperty = ElementRegister.Register<Stretch>("IImageStretch", O);
        public static readonly DependencyProperty ITextAlignmentProperty = ElementRegister.Register<TextAlignment>("ITextAlignment", O);
        public static readonly DependencyProperty ITextMarginProperty = ElementRegister.Register<Thickness>("ITextMargin", O);
        public static readonly DependencyProperty ITextDecorationProperty = ElementRegister.Register<TextDecorationCollection>("ITextDecoration", O);
        public static readonly DependencyProperty ITextDecorationHoverProperty = ElementRegister.Register<TextDecorationCollection>("ITextDecorationHover", O);
        public static readonly DependencyProperty IContentHorizontalAlignmentProperty = ElementRegister.Register<HorizontalAlignment>("IContentHorizontalAlignment", O, HorizontalAlignment.Center);
        public static readonly DependencyProperty IContentVerticalAlignmentProperty = ElementRegister.Register<VerticalAlignment>("IContentVerticalAlignment", O, VerticalAlignment.Center);
        public static readonly DependencyProperty IButtonModeProperty = ElementRegister.Register<ButtonMode>("IButtonMode", O);
        public static readonly DependencyProperty IBottonEffectProperty = ElementRegister.Register<Effect>("IBottonEffect", O);
        public static readonly DependencyProperty IToolTipOpeningCommandProperty = ElementRegister.Register<ICommand>("IToolTipOpeningCommand", O);
        public static readonly DependencyProperty IsCanLeftButtonTriggerContextMenuProperty = ElementRegister.Register<bool>("IsCanLeftButtonTriggerContextMenu", O);
        public static readonly DependencyProperty IsLoadingProperty = ElementRegister.Register<bool>("IsLoading", O);
        public static readonly DependencyProperty IIPlacementProperty = ElementRegister.Register<PlacementMode>("IIPlacement", O);
        // Set with doubles (the microphone level of a combo box).
        public static readonly DependencyProperty IAdditionValueProperty = ElementRegister.Register<double>("IAdditionValue", O);
    }

    public static class ElementToggleButtonProperty
    {
        private static readonly Type O = typeof(ElementToggleButtonProperty);
        public static readonly DependencyProperty IBackgroundCheckedProperty = ElementRegister.Register<Brush>("IBackgroundChecked", O);
        public static readonly DependencyProperty IBackgroundCheckedHoverProperty = ElementRegister.Register<Brush>("IBackgroundCheckedHover", O);
        public static readonly DependencyProperty IBackgroundCheckedPressedProperty = ElementRegister.Register<Brush>("IBackgroundCheckedPressed", O);
        public static readonly DependencyProperty IBackgroundCheckedDisabledProperty = ElementRegister.Register<Brush>("IBackgroundCheckedDisabled", O);
        public static readonly DependencyProperty IForegroundCheckedProperty = ElementRegister.Register<Brush>("IForegroundChecked", O);
        public static readonly DependencyProperty IForegroundCheckedHoverProperty = ElementRegister.Register<Brush>("IForegroundCheckedHover", O);
        public static readonly DependencyProperty IForegroundCheckedPressedProperty = ElementRegister.Register<Brush>("IForegroundCheckedPressed", O);
        public static readonly DependencyProperty IForegroundCheckedDisabledProperty = ElementRegister.Register<Brush>("IForegroundCheckedDisabled", O);
        public static readonly DependencyProperty IBorderBrushCheckedProperty = ElementRegister.Register<Brush>("IBorderBrushChecked", O);
        public static readonly DependencyProperty IBorderBrushCheckedHoverProperty = ElementRegister.Register<Brush>("IBorderBrushCheckedHover", O);
        public static readonly DependencyProperty IBorderBrushCheckedPressedProperty = ElementRegister.Register<Brush>("IBorderBrushCheckedPressed", O);
        public static readonly DependencyProperty IBorderBrushCheckedDisabledProperty = ElementRegister.Register<Brush>("IBorderBrushCheckedDisabled", O);
        public static readonly DependencyProperty IBorderThicknessCheckedProperty = ElementRegister.Register<Thickness>("IBorderThicknessChecked", O);
        public static readonly DependencyProperty IBorderThicknessCheckedHoverProperty = ElementRegister.Register<Thickness>("IBorderThicknessCheckedHover", O);
        public static readonly DependencyProperty IBorderThicknessCheckedPressedProperty = ElementRegister.Register<Thickness>("IBorderThicknessCheckedPressed", O);
        public static readonly DependencyProperty IBorderThicknessCheckedDisabledProperty = ElementRegister.Register<Thickness>("IBorderThicknessCheckedDisabled", O);
        public static readonly DependencyProperty IImageCheckedProperty = ElementRegister.Register<ImageSource>("IImageChecked", O);
        public static readonly DependencyProperty IImageCheckedNormalProperty = ElementRegister.Register<ImageSource>("IImageCheckedNormal", O);
        public static readonly DependencyProperty IImageCheckedHoverProperty = ElementRegister.Register<ImageSource>("IImageCheckedHover", O);
        public static readonly DependencyProperty IImageCheckedPressedProperty = ElementRegister.Register<ImageSource>("IImageCheckedPressed", O);
        public static readonly DependencyProperty IImageCheckedDisabledProperty = ElementRegister.Register<ImageSource>("IImageCheckedDisabled", O);
        public static readonly DependencyProperty IImageNullCheckedNormalProperty = ElementRegister.Register<ImageSource>("IImageNullCheckedNormal", O);
        public static readonly DependencyProperty IImageNullCheckedHoverProperty = ElementRegister.Register<ImageSource>("IImageNullCheckedHover", O);
        public static readonly DependencyProperty IImageNullCheckedDisabledProperty = ElementRegister.Register<ImageSource>("IImageNullCheckedDisabled", O);
    }

    public static class ElementTextBoxProperty
    {
        private static readonly Type O = typeof(ElementTextBoxProperty);
        public static readonly DependencyProperty IBackgroundFocusedProperty = ElementRegister.Register<Brush>("IBackgroundFocused", O);
        public static readonly DependencyProperty IForegroundFocusedProperty = ElementRegister.Register<Brush>("IForegroundFocused", O);
        public static readonly DependencyProperty IBorderBrushFocusedProperty = ElementRegister.Register<Brush>("IBorderBrushFocused", O);
        public static readonly DependencyProperty IBorderThicknessFocusedProperty = ElementRegister.Register<Thickness>("IBorderThicknessFocused", O);
        public static readonly DependencyProperty ICaretBrushProperty = ElementRegister.Register<Brush>("ICaretBrush", O);
        public static readonly DependencyProperty ISelectionBrushProperty = ElementRegister.Register<Brush>("ISelectionBrush", O);
        public static readonly DependencyProperty IInputPromptTextProperty = ElementRegister.Register<string>("IInputPromptText", O);
        public static readonly DependencyProperty IInputPromptForegroundProperty = ElementRegister.Register<Brush>("IInputPromptForeground", O);
        public static readonly DependencyProperty IInputPromptForegroundFocusedProperty = ElementRegister.Register<Brush>("IInputPromptForegroundFocused", O);
        public static readonly DependencyProperty IInputPromptFontSizeProperty = ElementRegister.Register<double>("IInputPromptFontSize", O, SystemFonts.MessageFontSize);
        public static readonly DependencyProperty IInputPromptFontWeightProperty = ElementRegister.Register<FontWeight>("IInputPromptFontWeight", O, FontWeights.Normal);
        public static readonly DependencyProperty IInputPromptMarginProperty = ElementRegister.Register<Thickness>("IInputPromptMargin", O);
        public static readonly DependencyProperty IInputPromptHorizontalAlignmentProperty = ElementRegister.Register<HorizontalAlignment>("IInputPromptHorizontalAlignment", O);
        public static readonly DependencyProperty IInputPromptVerticalAlignmentProperty = ElementRegister.Register<VerticalAlignment>("IInputPromptVerticalAlignment", O, VerticalAlignment.Center);
    }

    public static class ElementListItemProperty
    {
        private static readonly Type O = typeof(ElementListItemProperty);
        public static readonly DependencyProperty IBackgroundSelectedActivedProperty = ElementRegister.Register<Brush>("IBackgroundSelectedActived", O);
        public static readonly DependencyProperty IBackgroundSelectedUnactivedProperty = ElementRegister.Register<Brush>("IBackgroundSelectedUnactived", O);
        public static readonly DependencyProperty IForegroundSelectedActivedProperty = ElementRegister.Register<Brush>("IForegroundSelectedActived", O);
        public static readonly DependencyProperty IForegroundSelectedUnactivedProperty = ElementRegister.Register<Brush>("IForegroundSelectedUnactived", O);
        public static readonly DependencyProperty IBorderBrushSelectedActivateProperty = ElementRegister.Register<Brush>("IBorderBrushSelectedActivate", O);
        public static readonly DependencyProperty IBorderBrushSelectedUnactivateProperty = ElementRegister.Register<Brush>("IBorderBrushSelectedUnactivate", O);
        public static readonly DependencyProperty IBorderThicknessSelectedProperty = ElementRegister.Register<Thickness>("IBorderThicknessSelected", O);
    }

    public static class ElementPopupProperty
    {
        private static readonly Type O = typeof(ElementPopupProperty);
        public static readonly DependencyProperty IPopupPlacementProperty = ElementRegister.Register<PlacementEnum>("IPopupPlacement", O);
        public static readonly DependencyProperty IContentPaddingProperty = ElementRegister.Register<Thickness>("IContentPadding", O);
        public static readonly DependencyProperty IsTopMostProperty = ElementRegister.Register<bool>("IsTopMost", O, true);
    }

    public static class ElementPasswordBoxProperty
    {
        private static readonly Type O = typeof(ElementPasswordBoxProperty);
        public static readonly DependencyProperty IPasswordCharProperty = ElementRegister.Register<char>("IPasswordChar", O, '*');
        public static readonly DependencyProperty IIsShowPasswordProperty = ElementRegister.Register<bool>("IIsShowPassword", O);
        public static readonly DependencyProperty IPasswordTextProperty = ElementRegister.Register<string>("IPasswordText", O, "");
    }
}
