/*
 * Extends the WPF ListBoxItem with appearance values for each state: background, foreground and
 * border brushes for normal, hover, the two selected variants and disabled, plus a border
 * thickness per state and one corner radius. None of these properties is registered here. Each
 * field calls AddOwner on a property held by ElementControlProperty, ElementListItemProperty or
 * ElementBorderProperty, so it shares one DependencyProperty object with every other control that
 * adds itself as owner. The class has no logic of its own: the CLR wrappers only cast GetValue
 * results and forward to SetValue. Because nothing in the class reads them, the values take effect
 * only where a style or template binds to them.
 */
using System.Windows.Media;
using UI.Controls.Controls.ElementProperty;

namespace UI.Controls.Controls.IElement
{
    /// <summary>
    /// Every AddOwner call here passes no new metadata, so each property keeps the default value
    /// and callbacks given where it was first registered. Changing a default means changing the
    /// shared holder class, and that changes it for all owners at once.
    /// </summary>
    public class IListBoxItem : System.Windows.Controls.ListBoxItem
    {
        #region 依赖属性注册 

        #region 背景色
        /// <summary>
        /// AddOwner returns the same DependencyProperty instance, so
        /// IListBoxItem.IBackgroundNormalProperty and
        /// ElementControlProperty.IBackgroundNormalProperty are one identity. A setter, trigger or
        /// binding that names either field reaches the same stored value on this item.
        /// </summary>
        public static readonly System.Windows.DependencyProperty IBackgroundNormalProperty = ElementControlProperty.IBackgroundNormalProperty.AddOwner(typeof(IListBoxItem));
        /// <summary>
        /// This is only a wrapper. WPF bindings, styles and triggers call GetValue and SetValue
        /// directly and bypass it, so logic added inside the get or set would not run for values
        /// set from XAML.
        /// </summary>
        public System.Windows.Media.Brush IBackgroundNormal
        {
            get
            { return (System.Windows.Media.Brush)GetValue(IBackgroundNormalProperty); }

            set
            { SetValue(IBackgroundNormalProperty, value); }
        }

        public static readonly System.Windows.DependencyProperty IBackgroundHoverProperty = ElementControlProperty.IBackgroundHoverProperty.AddOwner(typeof(IListBoxItem));

        public System.Windows.Media.Brush IBackgroundHover
        {
            get
            { return (System.Windows.Media.Brush)GetValue(IBackgroundHoverProperty); }
            set
            { SetValue(IBackgroundHoverProperty, value); }
        }

        /// <summary>
        /// The selected-state values are taken from ElementListItemProperty. The normal, hover and
        /// disabled values come from the general ElementControlProperty and ElementBorderProperty
        /// holders.
        /// </summary>
        public static readonly System.Windows.DependencyProperty IBackgroundSelectedUnactivedProperty = ElementListItemProperty.IBackgroundSelectedUnactivedProperty.AddOwner(typeof(IListBoxItem));
      
        public System.Windows.Media.Brush IBackgroundSelectedUnactived
        {
            get
            { return (System.Windows.Media.Brush)GetValue(IBackgroundSelectedUnactivedProperty); }
            set
            { SetValue(IBackgroundSelectedUnactivedProperty, value); }
        }

        public static readonly System.Windows.DependencyProperty IBackgroundSelectedActivedProperty = ElementListItemProperty.IBackgroundSelectedActivedProperty.AddOwner(typeof(IListBoxItem));

        public System.Windows.Media.Brush IBackgroundSelectedActived
        {
            get
            { return (System.Windows.Media.Brush)GetValue(IBackgroundSelectedActivedProperty); }
            set
            { SetValue(IBackgroundSelectedActivedProperty, value); }
        }

        public static readonly System.Windows.DependencyProperty IBackgroundDisabledProperty = ElementControlProperty.IBackgroundDisabledProperty.AddOwner(typeof(IListBoxItem));

        public System.Windows.Media.Brush IBackgroundDisabled
        {
            get
            { return (System.Windows.Media.Brush)GetValue(IBackgroundDisabledProperty); }
            set
            { SetValue(IBackgroundDisabledProperty, value); }
        }
        #endregion

        #region 前景色
        public static readonly System.Windows.DependencyProperty IForegroundNormalProperty = ElementControlProperty.IForegroundNormalProperty.AddOwner(typeof(IListBoxItem));
        public System.Windows.Media.Brush IForegroundNormal
        {
            get
            { return (System.Windows.Media.Brush)GetValue(IForegroundNormalProperty); }

            set
            { SetValue(IForegroundNormalProperty, value); }
        }

        public static readonly System.Windows.DependencyProperty IForegroundHoverProperty = ElementControlProperty.IForegroundHoverProperty.AddOwner(typeof(IListBoxItem));

        public System.Windows.Media.Brush IForegroundHover
        {
            get
            { return (System.Windows.Media.Brush)GetValue(IForegroundHoverProperty); }
            set
            { SetValue(IForegroundHoverProperty, value); }
        }

        public static readonly System.Windows.DependencyProperty IForegroundSelectedUnactivedProperty = ElementListItemProperty.IForegroundSelectedUnactivedProperty.AddOwner(typeof(IListBoxItem));

        public System.Windows.Media.Brush IForegroundSelectedUnactived
        {
            get
            { return (System.Windows.Media.Brush)GetValue(IForegroundSelectedUnactivedProperty); }
            set
            { SetValue(IForegroundSelectedUnactivedProperty, value); }
        }

        public static readonly System.Windows.DependencyProperty IForegroundSelectedActivedProperty = ElementListItemProperty.IForegroundSelectedActivedProperty.AddOwner(typeof(IListBoxItem));

        public System.Windows.Media.Brush IForegroundSelectedActived
        {
            get
            { return (System.Windows.Media.Brush)GetValue(IForegroundSelectedActivedProperty); }
            set
            { SetValue(IForegroundSelectedActivedProperty, value); }
        }

        public static readonly System.Windows.DependencyProperty IForegroundDisabledProperty = ElementControlProperty.IForegroundDisabledProperty.AddOwner(typeof(IListBoxItem));

        public System.Windows.Media.Brush IForegroundDisabled
        {
            get
            { return (System.Windows.Media.Brush)GetValue(IForegroundDisabledProperty); }
            set
            { SetValue(IForegroundDisabledProperty, value); }
        }
        #endregion

        #region 边框色
        public static readonly System.Windows.DependencyProperty IBorderBrushNormalProperty = ElementBorderProperty.IBorderBrushNormalProperty.AddOwner(typeof(IListBoxItem));
        public System.Windows.Media.Brush IBorderBrushNormal
        {
            get
            { return (System.Windows.Media.Brush)GetValue(IBorderBrushNormalProperty); }

            set
            { SetValue(IBorderBrushNormalProperty, value); }
        }

        public static readonly System.Windows.DependencyProperty IBorderBrushHoverProperty = ElementBorderProperty.IBorderBrushHoverProperty.AddOwner(typeof(IListBoxItem));

        public System.Windows.Media.Brush IBorderBrushHover
        {
            get
            { return (System.Windows.Media.Brush)GetValue(IBorderBrushHoverProperty); }
            set
            { SetValue(IBorderBrushHoverProperty, value); }
        }

        /// <summary>
        /// The border-brush pair is named with Unactivate and Activate, not with Unactived and
        /// Actived as the background and foreground pairs are. XAML and bindings must use each
        /// exact name, or they will not resolve.
        /// </summary>
        public static readonly System.Windows.DependencyProperty IBorderBrushSelectedUnactivateProperty = ElementListItemProperty.IBorderBrushSelectedUnactivateProperty.AddOwner(typeof(IListBoxItem));

        public System.Windows.Media.Brush IBorderBrushSelectedUnactivate
        {
            get
            { return (System.Windows.Media.Brush)GetValue(IBorderBrushSelectedUnactivateProperty); }
            set
            { SetValue(IBorderBrushSelectedUnactivateProperty, value); }
        }

        public static readonly System.Windows.DependencyProperty IBorderBrushSelectedActivateProperty = ElementListItemProperty.IBorderBrushSelectedActivateProperty.AddOwner(typeof(IListBoxItem));

        public System.Windows.Media.Brush IBorderBrushSelectedActivate
        {
            get
            { return (System.Windows.Media.Brush)GetValue(IBorderBrushSelectedActivateProperty); }
            set
            { SetValue(IBorderBrushSelectedActivateProperty, value); }
        }

        public static readonly System.Windows.DependencyProperty IBorderBrushDisabledProperty = ElementBorderProperty.IBorderBrushDisabledProperty.AddOwner(typeof(IListBoxItem));

        public System.Windows.Media.Brush IBorderBrushDisabled
        {
            get
            { return (System.Windows.Media.Brush)GetValue(IBorderBrushDisabledProperty); }
            set
            { SetValue(IBorderBrushDisabledProperty, value); }
        }
        #endregion

        #region 边框厚度
        public static readonly System.Windows.DependencyProperty IBorderThicknessNormalProperty = ElementBorderProperty.IBorderThicknessNormalProperty.AddOwner(typeof(IListBoxItem));
        /// <summary>
        /// Thickness is a struct, so the cast unboxes the stored value. Its default comes from the
        /// shared registration, since this owner supplies no metadata.
        /// </summary>
        public System.Windows.Thickness IBorderThicknessNormal
        {
            get
            { return (System.Windows.Thickness)GetValue(IBorderThicknessNormalProperty); }

            set
            { SetValue(IBorderThicknessNormalProperty, value); }
        }

        public static readonly System.Windows.DependencyProperty IBorderThicknessHoverProperty = ElementBorderProperty.IBorderThicknessHoverProperty.AddOwner(typeof(IListBoxItem));

        public System.Windows.Thickness IBorderThicknessHover
        {
            get
            { return (System.Windows.Thickness)GetValue(IBorderThicknessHoverProperty); }
            set
            { SetValue(IBorderThicknessHoverProperty, value); }
        }

        /// <summary>
        /// Unlike the brushes, border thickness has one selected value, and both selected variants
        /// share it.
        /// </summary>
        public static readonly System.Windows.DependencyProperty IBorderThicknessSelectedProperty = ElementListItemProperty.IBorderThicknessSelectedProperty.AddOwner(typeof(IListBoxItem));

        public System.Windows.Thickness IBorderThicknessSelected
        {
            get
            { return (System.Windows.Thickness)GetValue(IBorderThicknessSelectedProperty); }
            set
            { SetValue(IBorderThicknessSelectedProperty, value); }
        }
       
        public static readonly System.Windows.DependencyProperty IBorderThicknessDisabledProperty = ElementBorderProperty.IBorderThicknessDisabledProperty.AddOwner(typeof(IListBoxItem));

        public System.Windows.Thickness IBorderThicknessDisabled
        {
            get
            { return (System.Windows.Thickness)GetValue(IBorderThicknessDisabledProperty); }
            set
            { SetValue(IBorderThicknessDisabledProperty, value); }
        }
        #endregion

        #region 边框圆角
        /// <summary>
        /// One corner radius applies to every state; it has no per-state variants as the brushes
        /// and thicknesses have.
        /// </summary>
        public static readonly System.Windows.DependencyProperty IBorderCornerRadiusProperty = ElementBorderProperty.IBorderCornerRadiusProperty.AddOwner(typeof(IListBoxItem));

        public System.Windows.CornerRadius IBorderCornerRadius
        {
            get
            { return (System.Windows.CornerRadius)GetValue(IBorderCornerRadiusProperty); }
            set
            { SetValue(IBorderCornerRadiusProperty, value); }
        }
        #endregion

        #endregion
    }
}
