/*
 * Backs the activation-code window: the close button closes it, the code box rejects the space
 * key, and any edit to the code clears the view model's error flag.
 */
using UI.Controls.Controls;
using VidHacker_Common.ViewModel.Buy;

namespace VidHacker_Common.View.Buy;
/// <summary>
/// ActivationWindow.xaml 的交互逻辑
/// </summary>
public partial class ActivationWindow : CustomWindow
{
    public ActivationWindow()
    {   

        InitializeComponent();
        this.Activated += ActivationWindow_Activated;
    }

    private void ActivationWindow_Activated(object? sender, System.EventArgs e)
    {

    }

    private void Button_Click(object sender, System.Windows.RoutedEventArgs e)
    {
        this.Close();
    }

    private void CustomWindow_SizeChanged(object sender, System.Windows.SizeChangedEventArgs e)
    {
     
    }

    private void ActiveCode_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
    {
        // Marking a Space press as handled stops the box from receiving it, so spaces cannot be
        // typed into the activation code.
        if (e.Key == System.Windows.Input.Key.Space)
        {
            e.Handled = true;
        }
    }

    /// <summary>
    /// The cast assumes the DataContext is an ActivationWindowViewModel before the first edit, or
    /// this throws.
    /// </summary>
    private void ActiveCode_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
    {   
        // 激活码输入改变，取消错误提示
        ((ActivationWindowViewModel)this.DataContext).HasError = false;
    }
}
