namespace ColorPicker
{
    using System.Windows;
    using AllaZo.ColorPicker;

    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
    }
}
