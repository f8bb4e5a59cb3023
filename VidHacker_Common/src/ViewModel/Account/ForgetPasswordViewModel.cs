/*
 * Runs the forgot-password page inside the login flow. The user enters an email, and OnSend checks
 * it locally, then asks UMSCenter on a worker thread to send a reset mail and records the outcome
 * in analytics. On the CN station, success moves to the reset page through the owning
 * LoginViewModel. Elsewhere the login view closes and a confirmation dialog can open a new login
 * window. BackContent holds a clickable text leading back to sign-in, rebuilt on each language
 * change.
 */
using Core.UMS;
using Project.Structure.SEnum;
using Project.Structure.SModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Utilities.Extensions;
using Utilities.ThreadInvoke;
using Utilities.UI.UI;
using VidHacker_Common.Utilities;
using VidHacker_Common.View;
using Resource.Utilities;

namespace VidHacker_Common.ViewModel.Account
{
    internal class ForgetPasswordViewModel : ModuleBase
    {
        private LoginViewModel _loginViewModel;

        private string email;
        public string Email
        {
            get { return email; }
            set
            {
                // Typing a non-empty address clears the previous validation message; clearing the
                // box leaves the message in place.
                if (!string.IsNullOrEmpty(value))
                {
                    Error = "";
                }
                SetProperty(ref email, value);
            }
        }

        private string error;
        public string Error
        {
            get { return error; }
            set { SetProperty(ref error, value); }
        }

        private object backContent;
        public object BackContent
        {
            get { return backContent; }
            set { SetProperty(ref backContent, value); }
        }

        private bool isLoading;
        public bool IsLoading
        {
            get { return isLoading; }
            set { SetProperty(ref isLoading, value); }
        }

        public ICommand CommandSend { get; }

        private RelayCommand _action1;

        public ForgetPasswordViewModel(LoginViewModel loginViewModel)
        {
            _loginViewModel = loginViewModel;
            CommandSend = new RelayCommand(OnSend); 
            // _action1 must exist before the first Instance_LanguageChangedEvent call below,
            // because the text block captures it as its click command.
            _action1 = new RelayCommand(OnBack);

            LanguageSwitchTool.Instance.LanguageChangedEvent += Instance_LanguageChangedEvent;
            // Called once directly so BackContent is filled before any language change happens.
            Instance_LanguageChangedEvent();
        }

        private void Instance_LanguageChangedEvent()
        {
            // The {0} placeholder in the localized sentence is replaced by the clickable sign-in
            // text, which is wired to _action1.
            TextBlock content = UITool.CreateClickTextBlock(GetResourceStringValue("Forget_Back"), GetResourceBrushValue("Brush_Explain_Text"), new string[] { "{0}" }, new string[]
        {
                GetResourceStringValue("Forget_Back_SignIn")
        }, new ICommand[] { _action1 }, new string[] { "StyleFontButton", "StyleFontButton", "HoverImageTip" }, new Thickness(0, 0, 0, 0));
            BackContent = content;
        }

        private void OnBack()
        {
           _loginViewModel.GoToSignIn(null);
        }

        private void OnSend()
        {
            // Validation checks for an empty field first and then the format. Each failure sets
            // Error and returns before the spinner or any request starts.
            if (string.IsNullOrEmpty(Email))
            {
                Error = GetResourceStringValue("feedback_email_tips");
                return;
            }

            if (!email.IsValidEmail_Web())
            {
                Error = GetResourceStringValue("Feedback_Error_Valid_Email");
                return;
            }

            IsLoading = true;
            FunctionInvoke.InvokeByThread(() =>
            {
                // The current UI language is passed to the service before the request is made.
                UMSCenter.ServerAcceptLanguage(LanguageSwitchTool.Instance.LanguageFullNameOfService);
                if (!UMSCenter.ResetPwdBySendEmail(Email))
                {
                    _gA4.Tracing("Forgot_Password", "Forgot_Password_Send", TracingLabelForGA4.result_failed);
                    // The server text is preferred, and the generic unknown-error text is the
                    // fallback when LastErrors is empty.
                    if (!string.IsNullOrEmpty(UMSCenter.LastErrors))
                    {
                        Error = UMSCenter.LastErrors;
                    }
                    else
                    {
                        Error = GetResourceStringValue("Login_Error_Unknow");
                    }
                }
                else
                {
                    _gA4.Tracing("Forgot_Password", "Forgot_Password_Send", TracingLabelForGA4.result_successfully);
                    if (IsCNStation)
                    {
                        _loginViewModel.GoToResetPassword(email);
                    }
                    else
                    {
                        // The dialog work runs on the main thread. When the confirm result is
                        // true, a new login window opens over the main window with the source
                        // string user.
                        FunctionInvoke.InvokeByMainThread(() =>
                       {
                           _loginViewModel.OnClose();
                           var isGoSignIn = OpenConfirm(GetResourceStringValue("Email_Send_Title"), StringExtension.FormatEx(GetResourceStringValue("Email_Send_Tip"), Email), DialogWindowButtonType.CustomOK, GetResourceStringValue("SignUp_To_SignIn"), "", HideCloseButton: true);
                           if (isGoSignIn == true)
                           {
                               CommonWindowTool.OpenLoginWindow(Application.Current.MainWindow, "user");
                           }
                       });
                    }
                }
            }, err =>
            {
            }, fin =>
            {
                // Runs after both success and failure, so the send button's loading state always
                // ends.
                IsLoading = false;
            });
        }
    }
}
