using Core.UMS;
using Core.UMS.Model;
using Resource.Utilities;
using System.Windows;
using Utilities.TWeb;

namespace VidHacker_Common.View
{
    /// <summary>
    /// Offer shown once after the plan expired while a retention campaign runs; buying opens the
    /// store page of that campaign.
    /// </summary>
    public partial class RetentionWindow
    {
        public RetentionWindow(RetentionInfo info)
        {
            InitializeComponent();
            DataContext = info;
        }

        private void Buy_Click(object sender, RoutedEventArgs e)
        {
            URLManager.SetSwid(SwidType.Retention_2606);
            WebTool.OpenWebPage(URLManager.GetBuyURL() + UMSCenter.GetUserToken2());
            Close();
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
