/*
 * Order info window that uses the same vertical re-centring over its owner as OrderInfoCnWindow,
 * and resolves the tracing service in its constructor. Its top-up button sets the top-up swid,
 * opens the AI purchase page with the user token appended, and records two store events with the
 * same label.
 */
using Core.GA4Tracing;
using Core.UMS;
using Project.Structure.SPrism;
using Resource.Utilities;
using System;
using System.Windows;
using Utilities.TWeb;
using VidHacker_Common.Utilities;

namespace VidHacker_Common.View
{
    /// <summary>
    /// OrderInfoWindow.xaml 的交互逻辑
    /// </summary>
    public partial class OrderInfoWindow
    {
        internal IGA4Service? _gA4;
        public OrderInfoWindow()
        {
            InitializeComponent();
            this.SizeChanged += OrderInfoCnWindow_SizeChanged;
            _gA4 = ServiceLocator.GetInstance<IGA4Service>();
        }

        /// <summary>
        /// The handler name matches the one in OrderInfoCnWindow, but this is this window's own
        /// copy, subscribed in the constructor.
        /// </summary>
        private void OrderInfoCnWindow_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (this.Owner == null) return;
            if (Math.Abs(e.NewSize.Height - e.PreviousSize.Height) < 1)
                return;
            this.CenterToOwner();
        }

        private void CenterToOwner()
        {
            if (this.Owner == null) return;
            // The window is placed so its vertical midpoint matches the owner's. With an owner at
            // Top 50 and 600 high, a 300-high window gets Top 200.
            this.Top = this.Owner.Top + (this.Owner.ActualHeight - this.ActualHeight) / 2;
        }
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

 

        private void IButtonBase_Click(object sender, RoutedEventArgs e)
        {
            // The swid is set before the URL is built, and the same swid value is reused in both
            // tracing labels.
            URLManager.SetSwid(SwidType.Vidhacker_Topup_Button);
            WebTool.OpenWebPage(URLManager.GetBuyAIURL() + UMSCenter.GetUserToken2());

            // Both events carry "Swid:NN;Pid:allazo", with the swid padded to two digits by "d2".
            // The second call also passes false and an empty string.
            _gA4.Tracing("Store", "Click_Topup_Now", "Swid:" + ((int)SwidType.Vidhacker_Topup_Button).ToString("d2") + ";Pid:allazo");

            _gA4.Tracing("Store", "Click_Buy_Now", "Swid:" + ((int)SwidType.Vidhacker_Topup_Button).ToString("d2") + ";Pid:allazo", false, "");

        }
    }
}
