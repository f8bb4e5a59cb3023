using Microsoft.Win32;
using System.ComponentModel;
using System.IO;
using System.Windows;
using VidHacker_Common.ViewModel;

namespace VidHacker_Common.View
{
    /// <summary>
    /// Import of an MP4 (H.264) video as a new project: a file is chosen, dropped on the window or
    /// handed over by the caller (VideoImportViewModel.setUrl); the view model does the work and
    /// reports back through ShowNotification.
    /// </summary>
    public partial class VideoImportView
    {
        private VideoImportViewModel _vm;

        public VideoImportView()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            _vm = (VideoImportViewModel)DataContext;
            _vm.ShowNotification += Vm_ShowNotification;
            _vm.CheckUrl();
        }

        private void Vm_ShowNotification(string message, string name, NotificationType type)
        {
            if (type == NotificationType.ImportSuccess)
            {
                Close();
                return;
            }
            TB_Tip.Text = type == NotificationType.FormatError ? _vm.WarningStr : message;
        }

        private void Import(string path)
        {
            if (_vm.IsLoading || !File.Exists(path)) return;
            TB_Tip.Text = "";
            _ = _vm.CheckFile(path);
        }

        private void Browse_Click(object sender, RoutedEventArgs e)
        {
            var dialog = new OpenFileDialog { Filter = "MP4|*.mp4" };
            if (dialog.ShowDialog(this) == true) Import(dialog.FileName);
        }

        private void Window_Drop(object sender, DragEventArgs e)
        {
            if (e.Data.GetData(DataFormats.FileDrop) is string[] files && files.Length > 0) Import(files[0]);
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            _vm?.CancelOperation();
            if (_vm != null) _vm.ShowNotification -= Vm_ShowNotification;
        }
    }
}
