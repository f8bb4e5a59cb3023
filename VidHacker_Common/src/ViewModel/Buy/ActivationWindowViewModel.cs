/*
 * Runs the activation-code window. The Code setter normalizes what the user types, and OnActivate
 * validates it and sends it to UMSCenter.ActivateCode on a worker thread. The response code then
 * decides which message to show or whether the window closes. IsLoading, IsActivateEnabled and
 * IsActivateSuccess are bound state that also guard against repeat activation. Analytics events
 * are recorded when the window opens and when a result arrives.
 */
using Project.Structure.SModel;
using System;
using System.Windows.Input;
using Utilities.Extensions;
using System.Threading;
using VidHacker_Common.View.Buy;
using Core.UMS;
using Core.UMS.Model;
using Utilities.ThreadInvoke;
using Resource.Utilities;
using Project.Structure.SEnum;

namespace VidHacker_Common.ViewModel.Buy
{
    internal class ActivationWindowViewModel : ModuleBase
    {
        private ActivationWindow window;

        private string code;
        public string Code
        {
            get { return code; }
            set
            {
                Error = "";
                if (!string.IsNullOrEmpty(value))
                {
                    // Removes spaces and line breaks and upper-cases the rest, so a pasted "
                    // ab12-cd" with a trailing CRLF becomes AB12-CD. Every edit also clears Error.
                    value = value.Replace(" ", "").Replace("\r", "").Replace("\n", "").ToUpper();
                }   
                SetProperty(ref code, value);
            }
        }

        private string error;
        public string Error
        {
            get { return error; }
            set { SetProperty(ref error, value); }
        }

        private bool isLoading;
        public bool IsLoading
        {
            get { return isLoading; }
            set { SetProperty(ref isLoading, value); }
        }

        private bool isActivateEnabled;
        public bool IsActivateEnabled
        {
            get { return isActivateEnabled; }
            set { SetProperty(ref isActivateEnabled, value); }
        }

        private bool isActivateSuccess;
        public bool IsActivateSuccess
        {
            get { return isActivateSuccess; }
            set { SetProperty(ref isActivateSuccess, value); }
        }

        public ICommand CommandActivate { get; set; }

        private bool hasError;
        public bool HasError
        {
            get { return hasError; }
            set { SetProperty(ref hasError, value); }
        }

        public ActivationWindowViewModel(ActivationWindow activationWindow)
        {
            this.window = activationWindow;
            CommandActivate = new RelayCommand(OnActivate);
            _gA4.Tracing("Prompt", "Prompt_Activation_Code", "1");
        }

        private void OnActivate()
        {
            // A finished activation or a request in flight makes the command do nothing. An empty
            // or badly formatted code only raises HasError, without a message.
            if (IsActivateSuccess)
                return;
            if (IsLoading)
                return;
            if (string.IsNullOrEmpty(Code))
            {
                HasError = true;
                return;
            }

            if (!Code.IsValidEmail_ActiveCode())
            {
                HasError = true;
                return;
            }

            // The button is disabled before the request and re-enabled in the finally callback.
            IsActivateEnabled = false;
            Error = "";
            IsLoading = true;
            FunctionInvoke.InvokeByThread(() =>
            {
                UMSCenter.ServerAcceptLanguage(LanguageSwitchTool.Instance.LanguageFullNameOfService);
                ActivityResponse result = UMSCenter.ActivateCode(Code);
                // isInvite stays false in this method, so every traced type reads nature.
                bool isInvite = false;
                // Loading ends as soon as the response arrives, before the result is handled; the
                // finally callback clears it again.
                IsLoading = false;
                switch (result.Code)
                {
                    case 200:
                        {
                            string content = $"Result:Successful;Type:{(isInvite ? "invite" : "nature")}";
                            _gA4.Tracing("Prompt", "Prompt_Active_Result", content);
                            _gA4.Tracing("Prompt", "Prompt_Active_Code_judge", $"{(isInvite ? "Type:invite" : "Type:nature")}");
                            // Random.Next excludes its upper bound, so the pause lasts 500 to 1199
                            // ms.
                            Thread.Sleep(new Random().Next(500, 1200));
                            // With a token, only a Version1Vip user sets the success state, and
                            // the window closes about three seconds later if it is still loaded;
                            // other user types leave it open. Without a token the window closes
                            // right away.
                            if (!String.IsNullOrEmpty(UMSCenter.User.Token))
                            {
                                if (UMSCenter.User.UserType == UserType.Version1Vip)
                                {
                                    IsActivateSuccess = true;
                                    Thread.Sleep(3000);
                                    // Closing the window from this worker thread must go through
                                    // its Dispatcher, because WPF windows belong to the UI thread.
                                    window.Dispatcher.Invoke(() =>
                                    {
                                        if (window.IsLoaded)
                                        {
                                            window.Close();
                                        }
                                    });
                                }
                            }
                            else
                            {
                                window.Dispatcher.Invoke(() =>
                                {
                                    window.Close();
                                });
                            }
                        }
                        break;
                    // Known failure codes map to fixed localized messages. Any other code uses the
                    // server's LastErrors text, or the generic unknown-error text when that is
                    // empty.
                    case 404:
                        Error = GetResourceStringValue("Activation_Fail_NetWorkError");
                        break;
                    case 4003:
                        Error = GetResourceStringValue("Activation_Fail_InviteError");
                        break;
                    case 1007:
                        Error = GetResourceStringValue("Activation_Fail_Invalid");
                        break;
                    case 1008:
                        Error = GetResourceStringValue("Activation_Fail_Occupied");
                        break;
                    default:
                        if (UMSCenter.LastErrors.IsNullOrEmpty())
                            Error = GetResourceStringValue("Login_Error_Unknow");
                        else
                            Error = UMSCenter.LastErrors;
                        break;
                }

                // Any nonzero result code is traced with the failed label and the server message.
                if (result.Code != 0)
                {
                    string typeString = isInvite ? ";Type:invite" : "Type:nature";
                    string content = TracingLabelForGA4.result_failed + ";Error:" + result.Message + typeString;
                    _gA4.Tracing("Prompt", "Prompt_Active_Result", content);
                }
            }, error =>
            {
            }, fin =>
            {
                // Runs on every outcome, so the activate button becomes usable again.
                IsLoading = false;
                IsActivateEnabled = true;
            });
        }
    }
}
