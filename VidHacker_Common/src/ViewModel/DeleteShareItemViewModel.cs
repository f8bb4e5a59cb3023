/*
 * Runs a modal dialog that confirms deleting a shared item by its id. No closes the window with a
 * false result. Yes shows a loading state and awaits `UMSCenter.DeleteShareItemAsync`. On failure
 * it shows an error indicator and leaves the window open for another try; on success it closes
 * with a true result on the main thread.
 */
using Core.UMS;
using Project.Structure.SModel;
using System.Windows;
using System.Windows.Input;
using Utilities.ThreadInvoke;
using VidHacker_Common.View;

namespace VidHacker_Common.ViewModel
{
    public class DeleteShareItemViewModel: ModuleBase
    {
        private DeleteShareItemWindow _window;

        private bool _isLoading;
        private ICommand commandYes;
        private ICommand commandNo;

        /// <summary>
        /// Hidden, unlike Collapsed, keeps the error element's layout space while it is not shown.
        /// </summary>
        private Visibility _isDeleteError = Visibility.Hidden;

        public bool IsLoading
        {
            get { return _isLoading; }
            set { SetProperty(ref _isLoading, value); }
        }

        public Visibility IsDeleteError
        {
            get { return _isDeleteError; }
            set { SetProperty(ref _isDeleteError, value); }
        }



        public ICommand CommandYes
        {
            get { return commandYes; }
            set { this.SetProperty(ref commandYes, value); }
        }

        public ICommand CommandNo
        {
            get { return commandNo; }
            set { this.SetProperty(ref commandNo, value); }
        }
        /// <summary>
        /// The id passed to the delete service, set once in the constructor.
        /// </summary>
        string _shareId = string.Empty;
        public DeleteShareItemViewModel(DeleteShareItemWindow window, string shareid) 
        {
            this._window = window;
            _shareId = shareid;
            this.CommandYes = new RelayCommand(OnYes);
            this.CommandNo = new RelayCommand(OnNo);
        }


        

        private void OnNo() 
        {
            this._window.DialogResult = false;
            this._window.Close();
        }

        /// <summary>
        /// The error flag is cleared before each attempt, so a retry after a failure hides the old
        /// message while the request runs. The loading flag is cleared before the result is acted
        /// on.
        /// </summary>
        private async void OnYes() 
        {
            IsLoading = true;
            IsDeleteError = Visibility.Hidden;
            var r = await UMSCenter.DeleteShareItemAsync(_shareId);
            IsDeleteError = r ? Visibility.Hidden : Visibility.Visible;
            IsLoading = false;
            if (r) 
            {
                // `DialogResult` and `Close` go through the main-thread invoker because WPF allows
                // them only on the window's thread.
                FunctionInvoke.InvokeByMainThread(() =>
                {
                    this._window.DialogResult = true;
                    this._window.Close();
                });
            }
        }
    }
}
