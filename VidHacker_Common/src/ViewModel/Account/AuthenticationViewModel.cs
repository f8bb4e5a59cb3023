/*
 * Drives the two-factor code step of sign-in. The view model holds the email and password handed
 * over through initionData, and CommandVerify sends them with the typed AuthCode to UMSCenter on a
 * worker thread. Results come back through bound properties: ErrorText carries any failure message
 * and IsBtnLoading tracks the running request. OnVerify does not handle a successful login itself;
 * the view closes when UMSCenter raises LoginCompleted, which the constructor subscribes to.
 */
using Core.UMS;
using Project.Structure.SModel;
using System.Windows.Input;
using Utilities.Extensions;
using Utilities.ThreadInvoke;
using Utilities.UI;
using Utilities.TWeb;
using Utilities.Win32;
using VidHacker_Common.View.Account;

namespace VidHacker_Common.ViewModel.Account
{
    public class AuthenticationViewModel : ModuleBase
    {
        private string _authCode;

        public string AuthCode
        {
            get { return _authCode; }
            set { SetProperty(ref _authCode, value); }
        }

        private string _errorText;

        public string ErrorText
        {
            get { return _errorText; }
            set { SetProperty(ref _errorText, value); }
        }

        private bool _isBtnLoading;

        public bool IsBtnLoading
        {
            get { return _isBtnLoading; }
            set { SetProperty(ref _isBtnLoading, value); }
        }

        public string Email { get; set; }

        public string Password { get; set; }

        public bool AutoLogin { get; set; }

        public ICommand CommandVerify { get; set; }

        public ICommand CommandNoCode { get; set; }

        public bool IsMask { get; set; } = true;

        private AuthenticationView authenticationView;

        public AuthenticationViewModel(AuthenticationView _authenticationView)
        {
            authenticationView = _authenticationView;
            CommandVerify = new RelayCommand(OnVerify);
            CommandNoCode = new RelayCommand(OnNoCode);
            IsMask = false;
            // Closing the view is tied to this shared event rather than to the Login return value,
            // so the window closes whenever UMSCenter reports a completed login.
            UMSCenter.Instance.LoginCompleted += OnLoginCompleted;
        }

        void OnLoginCompleted()
        {
            // WPF window methods need the UI thread, so Close is marshalled to the main thread.
            FunctionInvoke.InvokeByMainThread(() =>
            {
                authenticationView.Close();
            });
        }
        /// <summary>
        /// Must run before verifying, because Email and Password are set only here. It also clears
        /// the previous error and turns AutoLogin off for this attempt.
        /// </summary>
        internal void initionData(string email, string password)
        {
            ErrorText = "";
            AutoLogin = false;
            Email = email;
            Password = password;
        }

        private void OnNoCode()
        {
            WebTool.OpenWebPage(GetResourceStringValue("Two-Factor_Link"));
        }

        private void OnKeyDowned(System.Windows.Input.KeyEventArgs Keyboard)
        {
            if (Keyboard.Key == System.Windows.Input.Key.Return)
            {
                OnVerify();
            }
        }

        private void OnVerify()
        {
            ErrorText = "";
            FunctionInvoke.InvokeByThread(() =>
            {
                IsBtnLoading = true;
                if (!Win32API.VerifyInternetConnected())
                {
                    ErrorText = GetResourceStringValue("Network_Error_Notice");
                    return;
                }

                // AuthCode is sent along with the stored credentials. On failure the message is
                // chosen in this order: a PaymentRequired code with key auth maps to the localized
                // wrong-code text; otherwise the server's LastErrors text is used; if that is
                // empty, the same wrong-code text is shown.
                if (!UMSCenter.Instance.Login(Email, Password, AutoLogin, AuthCode))
                {
                    if (UMSCenter.LastErrorCode == "PaymentRequired" && UMSCenter.LastErrorKey == "auth")
                    {
                        ErrorText = GetResourceStringValue("Error_AuthCode");
                        return;
                    }
                    else
                    {
                        ErrorText = UMSCenter.LastErrors;
                        if (string.IsNullOrEmpty(ErrorText))
                        {
                            ErrorText = GetResourceStringValue("Error_AuthCode");
                        }
                    }
                }
            }, "Login", null, fin =>
            {
                // The finally callback clears the button spinner on every path, including the
                // early return when no connection is found.
                IsBtnLoading = false;
            });
        }
    }
}
