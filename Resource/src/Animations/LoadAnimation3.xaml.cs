/*
 * Declares a loading indicator with no behavior of its own in code: it registers three
 * SolidColorBrush dependency properties for its XAML to use and builds the component from markup.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Resource.Animations;

/// <summary>
/// LoadAnimation3.xaml 的交互逻辑
/// </summary>
public partial class LoadAnimation3 : UserControl
{
    /// <summary>
    /// Each brush defaults to white through its metadata. The constructor assigns no other colors,
    /// so all three stay white unless markup or a caller sets them.
    /// </summary>
    public static readonly DependencyProperty colorBrush1Property = DependencyProperty.Register("colorBrush1", typeof(SolidColorBrush), typeof(LoadAnimation3), new PropertyMetadata(Brushes.White));
    public static readonly DependencyProperty colorBrush2Property = DependencyProperty.Register("colorBrush2", typeof(SolidColorBrush), typeof(LoadAnimation3), new PropertyMetadata(Brushes.White));
    public static readonly DependencyProperty colorBrush3Property = DependencyProperty.Register("colorBrush3", typeof(SolidColorBrush), typeof(LoadAnimation3), new PropertyMetadata(Brushes.White));

    public SolidColorBrush colorBrush1
    {
        get => (SolidColorBrush)GetValue(colorBrush1Property);
        set => SetValue(colorBrush1Property, value);
    }

    public SolidColorBrush colorBrush2
    {
        get => (SolidColorBrush)GetValue(colorBrush2Property);
        set => SetValue(colorBrush2Property, value);
    }

    public SolidColorBrush colorBrush3
    {
        get => (SolidColorBrush)GetValue(colorBrush3Property);
        set => SetValue(colorBrush3Property, value);
    }

    public LoadAnimation3()
    {
        InitializeComponent();
    }
}
