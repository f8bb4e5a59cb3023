using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace UI.Controls.Controls.MS
{
    /// <summary>
    /// Image whose picture can be given as a theme resource (ThemeImageSource, usually a dynamic
    /// resource reference); each new theme picture becomes its Source.
    /// </summary>
    public class DpiAwareImage : Image
    {
        public static readonly DependencyProperty ThemeImageSourceProperty = DependencyProperty.Register(nameof(ThemeImageSource), typeof(ImageSource), typeof(DpiAwareImage), new PropertyMetadata(null, (d, e) => ((DpiAwareImage)d).Source = (ImageSource)e.NewValue));

        public ImageSource ThemeImageSource
        {
            get { return (ImageSource)GetValue(ThemeImageSourceProperty); }
            set { SetValue(ThemeImageSourceProperty, value); }
        }
    }
}
