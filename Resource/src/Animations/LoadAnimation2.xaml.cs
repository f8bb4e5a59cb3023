/*
 * Drives a loading indicator that runs two storyboards from its XAML resources, "sb1" and "sb2",
 * and exposes three brush properties plus an IsLoading switch. On Loaded both storyboards are
 * started and then quickly paused, so they are left in a state that can be resumed. After that,
 * UpdateState resumes or pauses both together according to IsLoading. Visibility changes are
 * written into IsLoading, so hiding the control pauses the animation and showing it resumes it.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace Resource.Animations;

/// <summary>
/// LoadAnimation2.xaml 的交互逻辑
/// </summary>
public partial class LoadAnimation2 : UserControl
{
    public static readonly DependencyProperty colorBrush1Property = DependencyProperty.Register("colorBrush1", typeof(SolidColorBrush), typeof(LoadAnimation2), new PropertyMetadata(Brushes.White));
    public static readonly DependencyProperty colorBrush2Property = DependencyProperty.Register("colorBrush2", typeof(SolidColorBrush), typeof(LoadAnimation2), new PropertyMetadata(Brushes.White));
    public static readonly DependencyProperty colorBrush3Property = DependencyProperty.Register("colorBrush3", typeof(SolidColorBrush), typeof(LoadAnimation2), new PropertyMetadata(Brushes.White));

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

    public static readonly DependencyProperty IsLoadingProperty = DependencyProperty.Register(nameof(IsLoading), typeof(bool), typeof(LoadAnimation2), new PropertyMetadata(true, OnPropertyChanged));

    public bool IsLoading
    {
        get => (bool)GetValue(IsLoadingProperty);
        set => SetValue(IsLoadingProperty, value);
    }

    static void OnPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        (d as LoadAnimation2).UpdateState();
    }

    public LoadAnimation2()
    {
        InitializeComponent();

        // SetCurrentValue replaces the white metadata defaults with these three colors without
        // making them local values, so brushes assigned in markup or by binding still take
        // precedence.
        SetCurrentValue(colorBrush1Property, new SolidColorBrush(Color.FromRgb(158, 98, 255)));
        SetCurrentValue(colorBrush2Property, new SolidColorBrush(Color.FromRgb(48, 243, 255)));
        SetCurrentValue(colorBrush3Property, new SolidColorBrush(Color.FromRgb(254, 255, 148)));

        Loaded += LoadAnimation2_Loaded;

        IsVisibleChanged += LoadAnimation2_IsVisibleChanged;

    }

    private void UpdateState()
    {
        // Before Loaded the storyboard fields are still null, so changes to IsLoading that arrive
        // early are ignored here and applied by the Loaded handler instead.
        if (!IsLoaded)
        {
            return;
        }

        if (IsLoading)
        {
            storyboard1.Resume();
            storyboard2.Resume();
        }
        else
        {
            storyboard1.Pause();
            storyboard2.Pause();
        }
    }

    private void LoadAnimation2_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        if (storyboard1 == null || storyboard2 == null)
        {
            return;
        }

        GetValue(IsLoadingProperty);

        // e.NewValue is the new IsVisible flag; writing it into IsLoading runs OnPropertyChanged,
        // which already calls UpdateState when the value actually changes.
        SetValue(IsLoadingProperty, e.NewValue);
        UpdateState();
    }

    Storyboard storyboard1;
    Storyboard storyboard2;

    private async void LoadAnimation2_Loaded(object sender, RoutedEventArgs e)
    {
        storyboard1 = FindResource("sb1") as Storyboard;
        storyboard2 = FindResource("sb2") as Storyboard;
        if (storyboard1 != null)
        {
            // Begin followed by Pause after 100 ms leaves each storyboard started but paused,
            // because Resume in UpdateState only acts on a storyboard that has been begun. The
            // awaits mean the second storyboard starts about 100 ms after the first.
            storyboard1.Begin();
            await Task.Delay(100);
            storyboard1.Pause();
        }
        if (storyboard2 != null)
        {
            storyboard2.Begin();
            await Task.Delay(100);
            storyboard2.Pause();
        }
        if (Visibility == Visibility.Visible)
        {
            UpdateState();
        }
    }
}
