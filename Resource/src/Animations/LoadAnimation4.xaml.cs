/*
 * Shows a rotating image loader: RotateImage supplies the picture, and the storyboard "sb" from
 * the control's resources is fetched on Loaded. The storyboard runs only while the control is
 * visible. Becoming visible restarts it with Begin, and becoming hidden stops it with Stop, which
 * returns the animated values to their start instead of holding them.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace Resource.Animations
{
    /// <summary>
    /// LoadAnimation4.xaml 的交互逻辑
    /// </summary>
    public partial class LoadAnimation4 : UserControl
    {
        public static readonly DependencyProperty RotateImageProperty = DependencyProperty.Register("RotateImage", typeof(ImageSource), typeof(LoadAnimation4), new PropertyMetadata(null));

        public ImageSource RotateImage
        {
            get => (ImageSource)GetValue(RotateImageProperty);
            set => SetValue(RotateImageProperty, value);
        }

        public LoadAnimation4()
        {
            InitializeComponent();
            Loaded += LoadAnimation4_Loaded;

            IsVisibleChanged += LoadAnimation4_IsVisibleChanged;
        }

        private void LoadAnimation4_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Visibility changes before Loaded find no storyboard and are ignored; Loaded then
            // starts the storyboard if Visibility is Visible.
            if (storyboard == null)
            {
                return;
            }

            if ((bool)e.NewValue)
            {
                storyboard.Begin();
            }
            else
            {
                storyboard.Stop();
            }
        }

        Storyboard storyboard;

        private void LoadAnimation4_Loaded(object sender, RoutedEventArgs e)
        {
            storyboard = FindResource("sb") as Storyboard;
            if (Visibility == Visibility.Visible)
            {
                storyboard.Begin();
            }
        }
    }
}
