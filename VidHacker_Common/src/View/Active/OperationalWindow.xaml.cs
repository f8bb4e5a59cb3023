/*
 * Window that hosts a caller-supplied Grid: CreateUI puts it into CC's content, replacing whatever
 * was shown before.
 */
using System.Windows;
using System.Windows.Controls;

namespace VidHacker_Common.View.Active
{
    /// <summary>
    /// OperationalWindow.xaml 的交互逻辑
    /// </summary>
    public partial class OperationalWindow : Window
    {
        public OperationalWindow()
        {
            InitializeComponent();
        }

        public void CreateUI(Grid uIElement)
        {
            CC.Content = uIElement;
        }
    }
}
