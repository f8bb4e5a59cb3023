/*
 * ComboBox subclass that carries image, alignment, dock, margin, stretch, placement and numeric
 * settings as dependency properties, so a style or template can bind to them on the control.
 * Geometry is registered here. Every other property reuses an identifier already registered on
 * ElementButtonProperty, added through AddOwner in the static constructor, so it can be set on
 * this control and takes that registration's metadata. The CLR properties only forward to GetValue
 * and SetValue and add no logic of their own.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using UI.Controls.Controls.ElementProperty;
//自定义下拉列表控件 UI
namespace Resource.Controls
{
    public class CustomerCombox : ComboBox
    {


        /// <summary>
        /// This is registered without metadata, so it defaults to null and has no change callback.
        /// </summary>
        public static readonly DependencyProperty GeometryProperty =
           DependencyProperty.Register("Geometry", typeof(Geometry), typeof(CustomerCombox));
        public Geometry Geometry
        {
            get { return (Geometry)GetValue(GeometryProperty); }
            // XAML and bindings call SetValue on the dependency property directly and skip this
            // setter, so any logic added here would not run for them. A change reaction belongs in
            // property metadata instead.
            set
            {
                SetValue(GeometryProperty, value);
            }
        }
        /// <summary>
        /// The wrapper name IPlacement differs from the identifier it uses, IIPlacementProperty.
        /// Code that looks the property up by name has to use the registered name, not this
        /// wrapper's name.
        /// </summary>
        public PlacementMode IPlacement
        {
            get { return (PlacementMode)GetValue(IIPlacementProperty); }
            set { SetValue(IIPlacementProperty, value); }
        }

        public ImageSource IImageNormal
        {
            get => (ImageSource)this.GetValue(IImageNormalProperty);
            set => this.SetValue(IImageNormalProperty, value);
        }
        public ImageSource IImageHover
        {
            get => (ImageSource)this.GetValue(IImageHoverProperty);
            set => this.SetValue(IImageHoverProperty, value);
        }
        public ImageSource IImagePressed
        {
            get => (ImageSource)this.GetValue(IImagePressedProperty);
            set => this.SetValue(IImagePressedProperty, value);
        }
        public ImageSource IImageDisabled
        {
            get => (ImageSource)this.GetValue(IImageDisabledProperty);
            set => this.SetValue(IImageDisabledProperty, value);
        }

        /// <summary>
        /// 获取或设置按钮中的图片水平对齐方式
        /// </summary>
        public HorizontalAlignment IImageHorizontalAlignment
        {
            get => (HorizontalAlignment)this.GetValue(IImageHorizontalAlignmentProperty);
            set => this.SetValue(IImageHorizontalAlignmentProperty, value);
        }

        public VerticalAlignment IImageVerticalAlignment
        {
            get => (VerticalAlignment)this.GetValue(IImageVerticalAlignmentProperty);
            set => this.SetValue(IImageVerticalAlignmentProperty, value);
        }

        public Dock IImageDock
        {
            get => (Dock)this.GetValue(IImageDockProperty);
            set => this.SetValue(IImageDockProperty, value);
        }

        public Thickness IImageMargin
        {
            get => (Thickness)this.GetValue(IImageMarginProperty);
            set => this.SetValue(IImageMarginProperty, value);
        }

        public Stretch IImageStretch
        {
            get => (Stretch)this.GetValue(IImageStretchProperty);
            set => this.SetValue(IImageStretchProperty, value);
        }

        public double IAdditionValue
        {
            // The property registered on ElementButtonProperty holds a double.
            get => (double)this.GetValue(IAdditionValueProperty);
            set => this.SetValue(IAdditionValueProperty, value);
        }






        /// <summary>
        /// The identifier fields have no initializers and are assigned only here. The runtime runs
        /// this before the first static field access or instance creation, so the wrappers never
        /// read a null identifier. Because AddOwner returns the same identifier as on
        /// ElementButtonProperty, a setter or binding written against either owner reaches the same
        /// property, while each element still stores its own value.
        /// </summary>
        static CustomerCombox()
        {
            IImageNormalProperty = ElementButtonProperty.IImageNormalProperty.AddOwner(typeof(CustomerCombox));


            IImageHoverProperty = ElementButtonProperty.IImageHoverProperty.AddOwner(typeof(CustomerCombox));

            IImagePressedProperty = ElementButtonProperty.IImagePressedProperty.AddOwner(typeof(CustomerCombox));

            IImageDisabledProperty = ElementButtonProperty.IImageDisabledProperty.AddOwner(typeof(CustomerCombox));

            IImageHorizontalAlignmentProperty = ElementButtonProperty.IImageHorizontalAlignmentProperty.AddOwner(typeof(CustomerCombox));

            IImageVerticalAlignmentProperty = ElementButtonProperty.IImageVerticalAlignmentProperty.AddOwner(typeof(CustomerCombox));

            IImageDockProperty =ElementButtonProperty.IImageDockProperty.AddOwner(typeof(CustomerCombox));

            IImageMarginProperty = ElementButtonProperty.IImageMarginProperty.AddOwner(typeof(CustomerCombox));

            IImageStretchProperty= ElementButtonProperty.IImageStretchProperty.AddOwner(typeof(CustomerCombox));

            IIPlacementProperty = ElementButtonProperty.IIPlacementProperty.AddOwner(typeof(CustomerCombox));


            // The IAdditionValue getter casts to double, so it depends on this shared registration
            // having a double type.
            IAdditionValueProperty = ElementButtonProperty.IAdditionValueProperty.AddOwner(typeof(CustomerCombox));
 
        }

        /// <summary>
        /// These fields are declared below the static constructor, which does not matter because
        /// none of them has an initializer.
        /// </summary>
        public static readonly DependencyProperty IImageNormalProperty;

        public static readonly DependencyProperty IImageHoverProperty;
        public static readonly DependencyProperty IImagePressedProperty;

        public static readonly DependencyProperty IImageDisabledProperty;

        public static readonly DependencyProperty IImageHorizontalAlignmentProperty;

        public static readonly DependencyProperty IImageVerticalAlignmentProperty;


        public static readonly DependencyProperty IImageDockProperty;

        public static readonly DependencyProperty IImageMarginProperty;


        public static readonly DependencyProperty IImageStretchProperty;


        public static readonly DependencyProperty IIPlacementProperty;


        public static readonly DependencyProperty IAdditionValueProperty;


    }
}
