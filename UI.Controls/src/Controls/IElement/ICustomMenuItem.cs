/*
 * Extends MenuItem with state images, an icon flag, an ImageSource icon and a shortcut text, all
 * as dependency properties for a style or template to bind to. The four image identifiers are
 * shared with other controls through AddOwner. HasIcon, Icon and ShortcutKey are registered for
 * this type alone. No default-style key is set here, so the inherited MenuItem key is still used
 * for default-style lookup.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using UI.Controls.Controls.ElementProperty;

namespace UI.Controls.Controls.IElement
{
    public class ICustomMenuItem : MenuItem
    {
        #region Dependency Properties

        /// <summary>
        /// The I image normal property
        /// </summary>
        public static readonly DependencyProperty IImageNormalProperty = ElementButtonProperty.IImageNormalProperty.AddOwner(typeof(ICustomMenuItem));

        /// <summary>
        /// The I image hover property
        /// </summary>
        public static readonly DependencyProperty IImageHoverProperty = ElementButtonProperty.IImageHoverProperty.AddOwner(typeof(ICustomMenuItem));

        /// <summary>
        /// The I image pressed property
        /// </summary>
        public static readonly DependencyProperty IImagePressedProperty = ElementButtonProperty.IImagePressedProperty.AddOwner(typeof(ICustomMenuItem));

        /// <summary>
        /// The I image disabled property
        /// </summary>
        public static readonly DependencyProperty IImageDisabledProperty = ElementButtonProperty.IImageDisabledProperty.AddOwner(typeof(ICustomMenuItem));

        /// <summary>
        /// 是否具有列表图标
        /// </summary>
        public static readonly DependencyProperty HasIconProperty = DependencyProperty.Register("HasIcon", typeof(bool), typeof(ICustomMenuItem),
            new PropertyMetadata(true));

        /// <summary>
        /// The icon property
        /// </summary>
        public static readonly DependencyProperty IconProperty = DependencyProperty.Register("Icon", typeof(ImageSource), typeof(ICustomMenuItem),
            new PropertyMetadata(null));

        /// <summary>
        /// 快捷键
        /// </summary>
        public static readonly DependencyProperty ShortcutKeyProperty = DependencyProperty.Register("ShortcutKey", typeof(string), typeof(ICustomMenuItem), new PropertyMetadata(null));

        /// <summary>
        /// 标准状态背景图像
        /// </summary>
        public ImageSource IImageNormal
        {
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
        /// 按下时背景图像
        /// </summary>
        public ImageSource IImagePressed
        {
            get => (ImageSource)GetValue(IImagePressedProperty);
            set => SetValue(IImagePressedProperty, value);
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
        /// 是否具有列表图标
        /// </summary>
        public bool HasIcon
        {
            get => (bool)GetValue(HasIconProperty);
            set => SetValue(HasIconProperty, value);
        }

        /// <summary>
        /// Gets or sets the icon.
        /// </summary>
        /// <value>The icon.</value>
        public ImageSource Icon
        {
            // This property hides the inherited MenuItem.Icon, which is typed object. Code holding
            // the item as MenuItem reaches the base property, while code holding it as
            // ICustomMenuItem reaches this ImageSource one.
            get => (ImageSource)GetValue(IconProperty);
            set => SetValue(IconProperty, value);
        }

        /// <summary>
        /// 快捷键
        /// </summary>
        public string ShortcutKey
        {
            // Kept separate from MenuItem's InputGestureText. Setting one does not change the
            // other.
            get => (string)GetValue(ShortcutKeyProperty);
            set => SetValue(ShortcutKeyProperty, value);
        }

        #endregion Dependency Properties
    }
}
