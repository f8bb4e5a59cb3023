/*
 * Runs the login window, swapping its content between the sign-in, sign-up, sign-up success,
 * forgot-password and reset-password controls. Some controls are cached and reused, others are
 * rebuilt on each visit. The view model listens to UMSCenter.LoginCompleted; once a token exists
 * it unsubscribes, records a new-user event and closes the window with DialogResult true on the
 * main thread. The handler is also removed on OnClose and on window closing. Most view switches
 * re-centre the window vertically on the new control's height once it loads.
 */
using Core.GA4Tracing;
using Core.UMS;
using Project.Structure.SModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Utilities;
using Utilities.Config;
using Utilities.Extensions;
using Utilities.ThreadInvoke;
using VidHacker_Common.View;
using VidHacker_Common.View.Account;
using VidHacker_Common.ViewModel.Account;

namespace VidHacker_Common.ViewModel
{
    public class LoginViewModel:ModuleBase
    {
        /// <summary>
        /// Cached controls: the sign-up and sign-up success controls are created once and reused,
        /// while the sign-in control is rebuilt when an email is passed.
        /// </summary>
        private SignInControl _signInView;
        private SignUpControl _signUpView;
        private SignUpSuccessControl _signUpSuccessView;

        private LoginWndow loginWndow;

        private ForgetPasswordControl ForgetPasswordControl;
        private ResetPasswordControl ResetPasswordControl;

        private UserControl windowContent;
        public UserControl WindowContent
        {
            get { return windowContent; }
            set
            {
                SetProperty(ref windowContent, value);
            }
        }
        /// <summary>
        /// Window top and height captured before a switch, so Control_Loaded centres the new
        /// content against the old size.
        /// </summary>
        private double top;
        private double height;

        public ICommand CloseCommand { get; set; }

        public LoginViewModel(LoginWndow loginWndow)
        {
            this.loginWndow = loginWndow;
            loginWndow.Closing += LoginWndow_Closing;
            // Removed again in LoginCompleted, OnClose and LoginWndow_Closing, so a closed window
            // is not driven by later logins.
            UMSCenter.Instance.LoginCompleted += LoginCompleted;
            CloseCommand = new RelayCommand(OnClose);
            GoToSignIn();
        }

        private void LoginCompleted()
        {
            // The event can arrive without a token, and then the window stays open and the
            // subscription remains.
            if (!UMSCenter.User.Token.IsNullOrEmpty())
            {
                UMSCenter.Instance.LoginCompleted-= LoginCompleted;
                _gA4.TracingNewUser("Newuser_track", CSecondNodeKey.FirstUseTheSofware, "");
                // Done on the main thread because the event may be raised elsewhere and the window
                // must be touched on its UI thread.
                FunctionInvoke.InvokeByMainThread(() => {
                    loginWndow.DialogResult = true;
                    loginWndow.Close(); 
                });
            }
        }


        internal void GoToSignIn(string email=null)
        {
            FunctionInvoke.InvokeByMainThread(() =>
            {
                // Rebuilt when an email is given so a new SignInControlViewModel receives it; the
                // tip text depends on pagesource being "export" or "share".
                if (_signInView == null || !string.IsNullOrEmpty(email)) 
                {
                    _signInView = new SignInControl();
                    if(this.loginWndow.pagesource == "export")
                    {
                        _signInView.TB_tip.Text = GetResourceStringValue("Login_ExportTip");
                    }
                    else if(this.loginWndow.pagesource == "share")
                    {
                        _signInView.TB_tip.Text = GetResourceStringValue("Login_ShareTip");
                    }
                    SignInControlViewModel signInControlView = new SignInControlViewModel(loginWndow,email);
                    _signInView.DataContext = signInControlView;
                }
                else
                {
                    // Only the reused sign-in control is re-centred; a newly built one keeps the
                    // current window position.
                    UpdatePosition(_signInView);
                }
                this.WindowContent = _signInView;
            });
            
        }


        internal void GoToForgetPassword()
        {
            FunctionInvoke.InvokeByMainThread(() => {
                _gA4.Tracing("Forgot_Password", "Forgot_Password_Show", "1");
                if (this.ForgetPasswordControl == null)
                {
                    this.ForgetPasswordControl = new ForgetPasswordControl();
                    ForgetPasswordControl.DataContext = new ForgetPasswordViewModel(this);
                }
                UpdatePosition(ForgetPasswordControl);
                this.WindowContent = this.ForgetPasswordControl;
            });
        }

        internal void GoToResetPassword(string email)
        {
            FunctionInvoke.InvokeByMainThread(() =>
            {
                // Always rebuilt so RestPasswordViewModel gets the current email.
                this.ResetPasswordControl = new ResetPasswordControl();
                this.ResetPasswordControl.DataContext = new RestPasswordViewModel(this, email);
                UpdatePosition(ResetPasswordControl);
                this.WindowContent = this.ResetPasswordControl;
            });
           
        }

        /// <summary>
        /// Unlike the other switches this runs on the caller's thread, so it must already be called
        /// on the UI thread that owns the window.
        /// </summary>
        internal void GoToSignUp()
        {
            if (_signUpView == null)
            {
                _signUpView = new SignUpControl();
                SignUpControlViewModel signUpControlView = new SignUpControlViewModel(loginWndow);
                _signUpView.DataContext = signUpControlView;
            }
            this.WindowContent = _signUpView;
            UpdatePosition(_signUpView);
        }

        internal void GoToSignUpSuccess(string email)
        {
            FunctionInvoke.InvokeByMainThread(() =>
            {
                
                if (_signUpSuccessView == null)
                {
                    _signUpSuccessView = new SignUpSuccessControl();
                    _signUpSuccessView.DataContext = new SignUpSuccessControlViewModel(loginWndow,email);
                }
                else {
                     ((SignUpSuccessControlViewModel)_signUpSuccessView.DataContext).Email = email;
                    ((SignUpSuccessControlViewModel)_signUpSuccessView.DataContext).Loading = false;
                }
                this.WindowContent = _signUpSuccessView;
                UpdatePosition(_signUpSuccessView);
            });
           
        }

        internal void GoToVerifyCode(string email, string passward)
        {


        }

        private void UpdatePosition(UserControl control)
        {
            top = loginWndow.Top;
            height = loginWndow.ActualHeight;
            // Removing before adding keeps a reused control from gaining a second Loaded handler.
            control.Loaded -= Control_Loaded;
            control.Loaded += Control_Loaded;
        }

        private void Control_Loaded(object sender, RoutedEventArgs e)
        {
            UserControl userControl=  sender as UserControl;
            // Example: top 100, old height 500 and new control height 300 give a new top of 100 +
            // (500 - 300) / 2 = 200.
            loginWndow.Top = top +(height-userControl.ActualHeight)/2;
        }

        internal void OnClose()
        {
            UMSCenter.Instance.LoginCompleted -= LoginCompleted;
            loginWndow.DialogResult = false;
            loginWndow.Close();
           
        }

        private void LoginWndow_Closing(object sender, CancelEventArgs e)
        {
            UMSCenter.Instance.LoginCompleted -= LoginCompleted;
        }
    }
}
