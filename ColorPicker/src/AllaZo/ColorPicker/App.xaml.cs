namespace AllaZo.ColorPicker
{
    using System.Windows;
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public class App : Application
    {
    }

}
