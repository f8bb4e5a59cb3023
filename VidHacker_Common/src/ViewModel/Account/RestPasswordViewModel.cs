/*
 * Backs a reset-password page. The user types the emailed code, a new password and its
 * confirmation. OnSubmit validates these locally and then calls UMSCenter.ResetPwd on a worker
 * thread. Each input setter clears its own error flag and the shared Error text, so a message
 * disappears as soon as the user edits a field. Success passes the email back to sign-in through
 * the LoginViewModel, and CommandPrevious returns to the forgot-password page.
 */
using Core.UMS;
using Resource.Utilities;
using Utilities.Extensions;
using Utilities.ThreadInvoke;
using VidHacker_Common.View;

namespace VidHacker_Common.ViewModel.Account
{
    internal class RestPasswordViewModel : ModuleBase
    {
        private LoginViewModel loginViewModel;

        private string email;
        public string Email
        {
            get { return email; }
            set { SetProperty(ref email, value); }
        }

        private string code;
        public string Code
        {
            get { return code; }
            set
            {
                IsCodeError = false;
                Error = "";
                SetProperty(ref code, value);
            }
        }

        private string password;
        public string Password
        {
            get { return password; }
            set
            {
                IsPasswordError = false;
                Error = "";
                SetProperty(ref password, value);
            }
        }

        private string confirmPassword;
        public string ConfirmPassword
        {
            get { return confirmPassword; }
            set
            {
                IsConfirmPasswordError = false;
                Error = "";
                SetProperty(ref confirmPassword, value);
            }
        }

        private bool isLoading;
        public bool IsLoading
        {
            get { return isLoading; }
            set { SetProperty(ref isLoading, value); }
        }

        private string error;
        public string Error
        {
            get { return error; }
            set { SetProperty(ref error, value); }
        }

        private bool isCodeError;
        public bool IsCodeError
        {
            get { return isCodeError; }
            set { SetProperty(ref isCodeError, value); }
        }

        private bool isPasswordError;
        public bool IsPasswordError
        {
            get { return isPasswordError; }
            set { SetProperty(ref isPasswordError, value); }
        }

        private bool isConfirmPasswordError;
        public bool IsConfirmPasswordError
        {
            get { return isConfirmPasswordError; }
            set { SetProperty(ref isConfirmPasswordError, value); }
        }

        public RestPasswordViewModel(LoginViewModel loginViewModel, string email)
        {
            Email = email;
            this.loginViewModel = loginViewModel;

            CommandPrevious = new Project.Structure.SModel.RelayCommand(OnPrevious);
            CommandSubmit = new Project.Structure.SModel.RelayCommand(OnSubmit);
        }

        public System.Windows.Input.ICommand CommandPrevious { get; }
        public System.Windows.Input.ICommand CommandSubmit { get; }

        private void OnSubmit()
        {
            // Ignores repeat submits while a request is in flight.
            if (isLoading) return;
            // The code must be exactly six characters, and its content is not checked here, so
            // abc123 passes and 12345 fails.
            if (string.IsNullOrEmpty(Code)|| Code.Length != 6)
            {
                IsCodeError = true;
                Error = GetResourceStringValue("Reset_Code_Placeholder");
                return;
            }

            // CheckPasswordAvailable runs first and returns false for null, so the Length check
            // never sees a null password. Together the two checks allow 8 to 32 characters.
            if (!CheckPasswordAvailable(Password) || Password.Length > 32)
            {
                IsPasswordError = true;
                Error = GetResourceStringValue("Reset_Password_Placeholder");
                return;
            }

            // A null ConfirmPassword makes the ?. expression null, which is not true, so a missing
            // confirmation is reported as a mismatch. The string comparison is ordinal and
            // case-sensitive.
            if (ConfirmPassword?.Equals(Password) != true)
            {
                IsConfirmPasswordError = true;
                Error = GetResourceStringValue("Reset_Confirm_Error");
                return;
            }

            IsLoading = true;
            FunctionInvoke.InvokeByThread(() =>
            {
                UMSCenter.ServerAcceptLanguage(LanguageSwitchTool.Instance.LanguageFullNameOfService);
                if (!UMSCenter.ResetPwd(Email, Code, Password, ConfirmPassword))
                {
                    // On failure the server's LastErrors text is shown, or the generic
                    // unknown-error text when it is empty.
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
                    loginViewModel.GoToSignIn(Email);
                }
            }, error =>
            {
                // An exception thrown inside the worker also lands on the generic unknown-error
                // text.
                Error = GetResourceStringValue("Login_Error_Unknow");
            }, fin =>
            {
                // Clears the loading flag after either outcome, so OnSubmit accepts input again.
                IsLoading = false;
            });
        }

        /// <summary>
        /// Requires at least 8 characters, with at least one ASCII letter and one digit anywhere.
        /// For example, abcd1234 passes, abcdefgh fails the digit check, and 1234567 fails the
        /// length check. The upper limit of 32 is enforced by the caller.
        /// </summary>
        private bool CheckPasswordAvailable(string value)
        {
            if (string.IsNullOrEmpty(value) || value.Length < 8)
            {
                return false;
            }

            if (!System.Text.RegularExpressions.Regex.IsMatch(value, "[a-zA-Z]{1,}"))
            {
                return false;
            }

            if (!System.Text.RegularExpressions.Regex.IsMatch(value, "[0-9]{1,}"))
            {
                return false;
            }

            return true;
        }

        private void OnPrevious()
        {
            loginViewModel.GoToForgetPassword();
        }
    }
}
