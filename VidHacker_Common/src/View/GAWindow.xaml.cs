/*
 * A window that shows tracing text in two text boxes. The constructor loads the XAML content and
 * asks the service locator for the tracing service, but does not keep the instance it gets back.
 * The clear button empties both text boxes.
 */
using Core.GA4Tracing;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Newtonsoft.Json;
using Project.Structure.SPrism;

namespace VidHacker_Common.View
{
    /// <summary>
    /// GAWindow.xaml 的交互逻辑
    /// </summary>
    public partial class GAWindow : Window
    {

        public GAWindow()
        {
            InitializeComponent();
            ServiceLocator.GetInstance<IGA4Service>();
        }

        private void Ga4_TestAction(string obj)
        {

            Dispatcher.Invoke(() =>
            {
                GoogleGA4.Text += "\r\n\r\n===========" + DateTime.Now.ToString() + "===========\r\n";
                GoogleGA4.Text += obj.Replace("&", "\r\n&");
                GoogleGA4.ScrollToEnd();

            });
        }

        private void Clear_Click(object sender, RoutedEventArgs e)
        {
            // Both boxes are reset at once, so there is no way to clear just one of them.
            GoogleGA.Text = "";
            GoogleGA4.Text = "";
        }

        private void Switch_Click(object sender, RoutedEventArgs e)
        {

        }
    }
}
