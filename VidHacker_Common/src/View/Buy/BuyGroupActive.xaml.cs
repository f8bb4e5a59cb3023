/*
 * Purchase window with two handlers: one closes it, and the other sets the swid to the buy-window
 * invitation value and then opens, in a web page, the URL that URLManager.GetBlackFridayURL
 * returns.
 */
using Project.Structure;
using Resource.Utilities;
using System.Windows;
using System.Windows.Controls;

namespace VidHacker_Common.View.Buy
{
    /// <summary>
    /// BuyGroupActive.xaml 的交互逻辑
    /// </summary>
    public partial class BuyGroupActive : UI.Controls.Controls.CustomWindow
    {
        public BuyGroupActive()
        {
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void IButtonBase_Click(object sender, RoutedEventArgs e)
        {
            URLManager.SetSwid(SwidType.BlackFridayInvitationBuyButtonInBuyWindow);
            global::Utilities.TWeb.WebTool.OpenWebPage(URLManager.GetBlackFridayURL());
        }
    }
}
