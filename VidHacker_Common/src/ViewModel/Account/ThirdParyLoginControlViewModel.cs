/*
 * Base view model for the login window's sign-in and sign-up controls, giving them Google sign-in
 * plus shared error text and busy flags. OnGoogleSign starts watching a fixed data file in the app
 * config folder, fetches the Google auth URL from UMSCenter on a background thread and opens it in
 * a browser. When the watched file is written, its text is read and deleted, the token carrying
 * the redirect scheme is cut out, and its query is parsed by HandleGoogleSignIn. That method
 * brings the main window forward and, unless a login is already running, exchanges the code with
 * UMSCenter.googleLogin in OnThirdLoginCome. isWatching, isProcessing and isLogining each keep one
 * watcher, one file read and one login at a time.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Security;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Input;
using Project.Structure.SEnum;
using Project.Structure.SModel;
using Resource.Utilities;
using UI.Controls.Controls;
using Utilities.AppTool;
using Utilities.Exceptions;
using Utilities.Extensions;
using Utilities.FileOperation;
using Utilities.ThreadInvoke;
using Utilities.TWeb;
using Utilities.Win32;
using Utilities.Win32.Enums;
using VidHacker_Common.Utilities;
using VidHacker_Common.Utilities.Events;
using VidHacker_Common.View;

namespace VidHacker_Common.ViewModel.Account
{
    public class ThirdParyLoginControlViewModel : ModuleBase
    {
        protected LoginWndow loginWndow;
        private string googleButtonContent;
        private string appleButtonContent;
        /// <summary>
        /// Busy flag for the Google button; it is cleared by the login callback, by failures, by
        /// OnThirdLoginCome and in any case 60 seconds after a click.
        /// </summary>
        private bool _IsLoginGoolge;
        /// <summary>
        /// Set to 1 by the Google button so the result callback knows to record Google sign-in
        /// outcomes.
        /// </summary>
        private int _logtype;
        private bool _IsLoginApple;
        private string _errorTip = "";
        private string _bErrorTip = "";
        private bool loading;
        /// <summary>
        /// isWatching keeps a single file watcher, isProcessing drops change events while a read is
        /// in progress, and isLogining blocks a second code exchange.
        /// </summary>
        private bool isWatching;
        private FileWatcher fileWatcher;
        private bool isProcessing;
        internal string loginway = "";
        private bool isLogining;

        public string GoogleButtonContent
        {
            get { return googleButtonContent; }
            set { SetProperty(ref googleButtonContent, value); }
        }

        public string AppleButtonContent
        {
            get { return appleButtonContent; }
            set { SetProperty(ref appleButtonContent, value); }
        }

        public string AppleDirectUrl { get; protected set; }
        public string GoogleDirectUrl { get; protected set; }

        public bool IsLoginGoolge
        {
            get { return _IsLoginGoolge; }
            set { SetProperty(ref _IsLoginGoolge, value); }
        }


        public string ErrorTip
        {
            get { return _errorTip; }
            set
            {
                SetProperty(ref _errorTip, value);
            }
        }

        public string BErrorTip
        {
            get { return _bErrorTip; }
            set
            {
                SetProperty(ref _bErrorTip, value);
            }
        }


        public bool IsLoginApple
        {
            get { return _IsLoginApple; }
            set { SetProperty(ref _IsLoginApple, value); }
        }

        /// <summary>
        /// Turning Loading on clears both per-button busy flags, so only the general loading state
        /// shows while a login is running.
        /// </summary>
        public bool Loading
        {
            get { return loading; }
            set
            {
                if(value)
                {
                    IsLoginApple = false;
                    IsLoginGoolge = false;
                }
                SetProperty(ref loading, value);
            }
        }

        public ICommand GoogleSignCommand { get; }
        public ICommand LearnMoreFsCommand { get; }
        protected int _systemversion = 1;

        public ThirdParyLoginControlViewModel()
        {
            GoogleButtonContent = GetResourceStringValue("Button_SignWithGoogle");
            AppleButtonContent = GetResourceStringValue("Button_SignWithApple");
            GoogleSignCommand = new RelayCommand(OnGoogleSign);
            LearnMoreFsCommand = new RelayCommand(OnLearnMoreFs);
        }

        protected virtual void OnLearnMoreFs()
        {
            WebTool.OpenWebPage(GetResourceStringValue("Account_LearnMore_URL"));
        }

        protected void GetUserInfo()
        {
            
        }

        /// <summary>
        /// Asks Windows for the user's nation geo ID and default locale, then reads the geo
        /// property selected by geoFriendlyname into a 100-character buffer and returns it trimmed.
        /// </summary>
        public static string GetMachineCurrentLocation(int geoFriendlyname)
        {
            int geoId = Kernel32.GetUserGeoID(GeoClass.Nation);
            int lcid = Kernel32.GetUserDefaultLCID();
            StringBuilder sb = new StringBuilder(100);
            Kernel32.GetGeoInfo(geoId, geoFriendlyname, sb, sb.Capacity, lcid);
            return sb.ToString().Trim();
        }

        protected virtual void OnThirdPartLoginSuccess(string email)
        {
        }

        private void OnLoading()
        {
            IsLoginGoolge = true;
        }

        /// <summary>
        /// Registered with InitThirdLogin; it records success or failure only for a Google attempt
        /// (_logtype 1) and always clears the Google busy flag.
        /// </summary>
        private void OnLoginResultCallBack(Core.UMS.UMSStatusCode arg1, Core.UMS.Model.ThirdAccountInfo arg2)
        {
            if (arg1 == Core.UMS.UMSStatusCode.Success)
            {
                if(_logtype==1)
                {
                    _gA4.Tracing("Login", "Login_Contiue", "Method:google;Result:Successfully");
                }
            }
            else
            {
                if(_logtype == 1)
                {
                    _gA4.Tracing("Login", "Login_Contiue", "Method:google;Result:Failed");
                }
            }
            IsLoginGoolge = false;
        }

        /// <summary>
        /// Resets error tips, marks the Google button busy and starts the file listener before any
        /// network work, so a redirect arriving early is not missed.
        /// </summary>
        private void OnGoogleSign()
        {
            IsLoginApple = false;
            IsLoginGoolge = true;
            _logtype = 1;
            ErrorTip = null;
       
            BErrorTip = null;
            ListenThirdPartLogin();
            FunctionInvoke.InvokeByThread(() =>
            {
                Core.UMS.UMSCenter.Instance.InitThirdLogin(OnLoginResultCallBack, OnLoading);
                // A cached auth URL is reused; otherwise a new one is fetched after setting the
                // service language.
                if (string.IsNullOrEmpty(GoogleDirectUrl))
                {
                    Core.UMS.UMSCenter.ServerAcceptLanguage(LanguageSwitchTool.Instance.LanguageFullNameOfService);
                    GoogleDirectUrl = Core.UMS.UMSCenter.googleAuth();
                }
                // The browser is launched only if the redirect URL protocol is registered on this
                // machine; otherwise the attempt is traced as failed and the busy flag cleared.
                if (SoftwareDetailInfo.CheckURLProtocl("com.calrivio.allazo.oauthredirecturl"))
                {
                    if (!string.IsNullOrEmpty(GoogleDirectUrl))
                    {
                        try
                        {
                            // Uses the browser executable found by GetSoftwareStatupPath when it
                            // exists on disk, and otherwise the system default handler through
                            // WebTool.OpenWebPage.
                            var exepath = ApplicationTool.GetSoftwareStatupPath("chrome.exe");
                            if (string.IsNullOrEmpty(exepath) || !exepath.IsExistsFile())
                            {
                                WebTool.OpenWebPage(GoogleDirectUrl);
                            }
                            else
                            {
                                Process.Start(exepath, GoogleDirectUrl);
                            }
                            // Cleared after launching so the next click fetches a fresh auth URL.
                            GoogleDirectUrl = "";
                        }
                        catch (Exception e)
                        {
                            _gA4.Tracing("Login", "Login_Contiue", $"Method:google:Failed;error={e.Message}");
                            IsLoginGoolge = false;
                        }
                    }
                    else
                    {
                        // An empty URL after fetching is treated as a network failure.
                        ErrorTip = GetResourceStringValue("Activation_Fail_NetWorkError");
                        return;
                    }
                }
                else
                {
                    System.Diagnostics.Trace.TraceWarning("Google Sign Check URL Protocel Error");
                    _gA4.Tracing("Login", "Login_Contiue", $"Method:google:Failed;error=URL Protocel Error");
                    IsLoginGoolge = false;
                }
            }, "GoogleSignThread", null, fin =>
            {
                // Runs on yet another thread so the sign thread ends at once; after 60000 ms (one
                // minute) the Google busy flag is cleared even if no redirect ever arrived.
                FunctionInvoke.InvokeByThread(() =>
                {
                    Thread.Sleep(60000);
                    IsLoginGoolge = false;
                });
            });

        }

        /// <summary>
        /// Starts at most one FileWatcher on the fixed data file in the app config folder,
        /// filtering on last-write changes.
        /// </summary>
        private void ListenThirdPartLogin()
        {
            if (isWatching)
            {
                return;
            }
            isWatching = true;
            fileWatcher = new FileWatcher();
            fileWatcher.EventChanged += FileWatcher_EventChanged;
            fileWatcher.WatchStart(ApplicationTool.GetAppConfigSaveFolderPath(), "{697FBA09-DCFF-4266-AD1B-2423F75BD3BB}.dat", true, true, NotifyFilters.LastWrite);
            fileWatcher.WatchStart();

        }

        /// <summary>
        /// Only one change is handled at a time: later events are ignored until AnalysisFileAsync
        /// resets isProcessing in its finally block.
        /// </summary>
        private void FileWatcher_EventChanged(object arg1, EventArgs arg2, WatchChangeType arg3)
        {
            if (isProcessing)
            {
                return;
            }
            isProcessing = true;
            // The watcher is expected to pass FileSystemEventArgs, whose FullPath names the
            // written file.
            FileSystemEventArgs args = (FileSystemEventArgs)arg2;
            AnalysisFileAsync(args.FullPath);
        }
        /// <summary>
        /// Reads and parses the file on a pool thread and deletes it afterwards; read or parse
        /// errors are swallowed and the file is then left in place.
        /// </summary>
        private async Task AnalysisFileAsync(string path)
        {
            await Task.Run(() =>
            {
                try
                {
                    var content = File.ReadAllText(path);
                    AnalysisFile(content);
                    FileTool.DeleteFile(path);
                }
                catch (Exception)
                {
                    // ignored
                }
                finally
                {
                    isProcessing = false;
                }
            });
        }
       
        /// <summary>
        /// Splits the file text on spaces and handles only the first token that begins with the
        /// redirect scheme and "://".
        /// </summary>
        private void AnalysisFile(string content)
        {
            string []parms = content.Split(' ');
            foreach (var item in parms)
            {
                if (item.StartsWith("com.calrivio.allazo.oauthredirecturl://"))
                {
                    System.Diagnostics.Trace.TraceInformation("Google Sign Parameter Handled");
                    // Stripping the scheme plus ":///" leaves just the query: a token of scheme,
                    // ":///", then "action=open&code=abc" becomes "action=open&code=abc".
                    var str = item.Replace("com.calrivio.allazo.oauthredirecturl:///", "");
                    HandleGoogleSignIn(str);
                    return;
                }
            }
        }

        /// <summary>
        /// Parses the redirect query. action=Show only brings the main window to the front; "open",
        /// a missing action or any other value goes on to the code exchange.
        /// </summary>
        internal void HandleGoogleSignIn(string parms)
        {
            var urlParams = System.Web.HttpUtility.ParseQueryString(parms);
            var action = urlParams["action"];
            System.Diagnostics.Trace.TraceInformation($"handle third pary login, action: {action}");
            switch (action)
            {
                case "Show":
                    FunctionInvoke.InvokeByMainThread(() =>
                    {
                        Win32API.SetForegroundWindow(new System.Windows.Interop.WindowInteropHelper(Application.Current.MainWindow).Handle);
                    });
                    return;
                case "open":
                    break;
            }
            // A second redirect while a login is running is ignored; isLogining and Loading are
            // cleared in the final callback of the login thread.
            if (isLogining)
            {
                return;
            }
            Loading = true;
            isLogining = true;

            ErrorTip = null;
            BErrorTip = null;
            var code = urlParams["code"];
            var state = "";
            string Uname = null;
            // The name is joined from the optional name parts with single spaces: firstname Ann
            // and lastname Lee give "Ann Lee", while a lastname alone gives " Lee" because
            // appending to null starts from an empty string.
            if (urlParams.AllKeys.Contains("state"))
            {
                state = urlParams["state"];
            }
            if (urlParams.AllKeys.Contains("firstname"))
            {
                Uname = urlParams["firstname"];
            }
            if (urlParams.AllKeys.Contains("middlename"))
            {
                Uname += " " + urlParams["middlename"];
            }
            if (urlParams.AllKeys.Contains("lastname"))
            {
                Uname += " " + urlParams["lastname"];
            }
            ThirdLoginArgs thirdLoginArgs = new ThirdLoginArgs
            {
                code = code,
                state = state,
                Uname = Uname
            };
            // Restores and activates the main window so the user sees the result after returning
            // from the browser.
            FunctionInvoke.InvokeByMainThread(() =>
            {
                var mainWindow = Application.Current.MainWindow;
                if (mainWindow.WindowState == WindowState.Minimized)
                {
                    mainWindow.WindowState = WindowState.Normal;
                }
                mainWindow.Activate();
                Win32API.SetForegroundWindow(new System.Windows.Interop.WindowInteropHelper(mainWindow).Handle);
            });
            FunctionInvoke.InvokeByThread(() =>
            {
                OnThirdLoginCome(thirdLoginArgs);
            }, error =>
            {
            }, fin =>
            {
                isLogining = false;
                Loading = false;

            });
        }

        /// <summary>
        /// Exchanges the authorization code with UMSCenter.googleLogin when one is present, and on
        /// failure shows the server's last error or a generic unknown-error text.
        /// </summary>
        public  void OnThirdLoginCome(ThirdLoginArgs args)
        {
            System.Diagnostics.Trace.TraceInformation("Third Login Sign!");
            var str = GetMachineCurrentLocation(17);
            if (!args.code.IsNullOrEmpty())
            {
                if (!Core.UMS.UMSCenter.googleLogin(args.code))
                {
                    var msg = Core.UMS.UMSCenter.LastErrors;
                    if (!string.IsNullOrEmpty(msg))
                    {
                        ErrorTip = msg;
                    }
                    else
                    {
                        ErrorTip = GetResourceStringValue("Login_Error_Unknow");
                    }
                }
            }
            IsLoginApple = false;
            IsLoginGoolge = false;
            Loading = true;
        }
       
        /// <summary>
        /// Detaches and stops the watcher and clears isWatching, so the next ListenThirdPartLogin
        /// creates a new one.
        /// </summary>
        internal void StopListenThirdPartLogin()
        {
            isWatching = false;
            if (fileWatcher == null)
            {
                return;
            }
            fileWatcher.EventChanged -= FileWatcher_EventChanged;
            fileWatcher.WatchStop();
        }
    }
}
