/*
 * Drives a welcome window whose DataContext is a Welcome2ViewModel. Once loaded, it sends a
 * tracing event through a service resolved from ServiceLocator. Menu selection changes go to the
 * view model, and closing stops it. Two buttons close the window, and another opens a guide page
 * whose URL comes from resources.
 */
using Core.GA4Tracing;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using VidHacker_Common.ViewModel;
using UI.Controls.Controls;

using Project.Structure.SPrism;

namespace VidHacker_Common.View;
/// <summary>
/// Welcome2.xaml 的交互逻辑
/// </summary>
public partial class Welcome2 : CustomWindow
{
    Welcome2ViewModel data;
    IGA4Service _gA4;
    public Welcome2()
    {
        InitializeComponent();
        // Hides the top system buttons of CustomWindow.
        this.VisibilityTopSystemButton = Visibility.Collapsed;
        data = new Welcome2ViewModel();
        this.DataContext = data;
        // Service lookup and tracing wait until Loaded, so the event is sent only once the window
        // is actually shown.
        this.Loaded += (s, e) =>
        {
            _gA4 = ServiceLocator.GetInstance<IGA4Service>();
            _gA4.Tracing("FS_Welcome2_0", "FW_Banner_Show", "1");
        };
    }
    protected override void OnClosing(CancelEventArgs e)
    {
        base.OnClosing(e);
        // Stop runs after the base closing logic.
        data.Stop();
    }

    private void MenuListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        // Only selections differing from the view model's current item are forwarded, so a
        // selection that already matches it is not sent back.
        if (this.MenuListBox.SelectedItem != null && this.MenuListBox.SelectedItem != data.CurrentItem)
        {
            data.SelectdChanged(this.MenuListBox.SelectedIndex);
        }
    }

    private void GetButton_Click(object sender, RoutedEventArgs e)
    {
        this.Close();
    }

    private void Button_Click(object sender, RoutedEventArgs e)
    {


        this.Close();
    }

    private void ReadMore_Click(object sender, RoutedEventArgs e)
    {
        // URL comes from the resource key Guide_Read_Map_Url and is opened by WebTool.
        global::Utilities.TWeb.WebTool.OpenWebPage(Resource.Utilities.ResourceManager.GetResourceValue("Guide_Read_Map_Url"));
    }
}
