/*
 * A window that re-centres itself vertically over its owner whenever its height changes by at
 * least one pixel; the button closes it.
 */
using System;
using System.Windows;

namespace VidHacker_Common.View
{
    /// <summary>
    /// OrderInfoCnWindow.xaml 的交互逻辑
    /// </summary>
    public partial class OrderInfoCnWindow
    {
        public OrderInfoCnWindow()
        {
            InitializeComponent();
            this.SizeChanged += OrderInfoCnWindow_SizeChanged;
        }

        private void OrderInfoCnWindow_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (this.Owner == null) return;
            // Width-only changes and sub-pixel jitter are ignored; a height change from 300 to
            // 300.4 does not re-centre.
            if (Math.Abs(e.NewSize.Height - e.PreviousSize.Height) < 1)
                return;
            this.CenterToOwner();
        }

        private void  CenterToOwner()
        {
            if(this.Owner==null) return;
            // Only Top changes and the horizontal position is kept. An owner at Top 100 and 800
            // high with this window 400 high gives Top 300.
            this.Top= this.Owner.Top + (this.Owner.ActualHeight - this.ActualHeight) / 2;
        }
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
