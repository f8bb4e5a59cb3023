/*
 * Opens the application's modal dialogs (sign-in, two-factor, purchase, prompts, survey) on the UI
 * thread and reads back the main window handle recorded in the project sync file. Each Open method
 * marshals window creation through FunctionInvoke.InvokeByMainThread, falls back to
 * Application.Current.MainWindow when no owner is given, and shows the window through
 * ShowDialogHelper.ShowDialogEX. The class keeps static state shared by all callers: isShowTwoAuth
 * blocks a second two-factor dialog while one is pending. _lastBindError with _lockBindError stops
 * the same bind-error prompt from being raised twice at once. OpenBindDeviceErrorWindow builds its
 * text from resources and hands it to OpenPromptWindow.
 */
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media.Animation;
using Project.Structure.SEnum;
using Project.Structure.SModel;
using Resource.Utilities;
using UI.Controls.Controls;
using Utilities.AppTool;
using Utilities.Extensions;
using Utilities.FileOperation;
using Utilities.ThreadInvoke;
using Utilities.TWeb;
using Utilities.UI.UI;
using Utilities.Win32;
using VidHacker_Common.Model;
using VidHacker_Common.View;
using VidHacker_Common.View.Account;
using VidHacker_Common.ViewModel;
using VidHacker_Common.ViewModel.Account;
using static System.Runtime.InteropServices.JavaScript.JSType;
using static UI.Controls.Controls.CustomWindow;

namespace VidHacker_Common.Utilities
{
    public class CommonWindowTool
    {
        /// <summary>
        /// Set when a two-factor dialog is requested and cleared by the callback passed to
        /// InvokeByMainThread, so only one such dialog is in flight at a time.
        /// </summary>
        static bool isShowTwoAuth  = false;
        /// <summary>
        /// Serializes the body of OpenBindDeviceErrorWindow so two threads cannot build and show
        /// bind-error prompts together.
        /// </summary>
        static object _lockBindError = new object();
        /// <summary>
        /// Holds the bind error currently on screen; it is reset to NoOrder after the prompt closes
        /// so the same error can be shown again later.
        /// </summary>
        private static OrderStatusType _lastBindError;
        /// <summary>
        /// Shows the login window as a modal child of the owner and returns its dialog result;
        /// source is copied to the window's pagesource.
        /// </summary>
        public static bool? OpenLoginWindow(System.Windows.Window owner = null,string source="")
        {
            // Starts as false and is overwritten with the dialog result inside the main-thread
            // action.
            bool? ret = false;
            FunctionInvoke.InvokeByMainThread(() =>
            {
                if (owner == null)
                {
                    owner = Application.Current.MainWindow;
                }
                var login = new LoginWndow();
                login.pagesource = source;
                login.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                login.Owner = owner;
                login.DataContext = new LoginViewModel(login);
                ret = ShowDialogHelper.ShowDialogEX(login);
            });
            return ret;
        }
        /// <summary>
        /// Shows the two-factor authentication dialog, seeded with the email and password through
        /// initionData. Returns false at once if one is already pending.
        /// </summary>
        public static bool? OpenTwoAuthWindow(string email,string psw,System.Windows.Window owner = null, string source = "")
        {
            // Guards against stacking two-factor dialogs, for example when two sign-in attempts
            // both ask for a second factor.
            if (isShowTwoAuth == true)
                return false;
            isShowTwoAuth = true;
            bool? ret = false;
            FunctionInvoke.InvokeByMainThread(() =>
            {
                if (owner == null)
                {
                    owner = Application.Current.MainWindow;
                }
                var login = new AuthenticationView();
                var logvm = new AuthenticationViewModel(login);
                logvm.initionData(email, psw);
                login.DataContext = logvm;
                login.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                login.Owner = Application.Current.MainWindow;
                ret = ShowDialogHelper.ShowDialogEX(login);
            }, null, () => {
                isShowTwoAuth = false;
            });
            return ret;
        }
        /// <summary>
        /// Shows the purchase window and returns true only when the dialog reports true; a null or
        /// false result gives false.
        /// </summary>
        public static bool OpenBuyWindow(BuyWindonType type, SwidType swid, LimitedType limitedType = LimitedType.None, System.Windows.Window owner = null,bool isShowFree= false)
        {
            bool result = false;
            FunctionInvoke.InvokeByMainThread(() =>
            {
                if (owner == null)
                {
                    owner = Application.Current.MainWindow;
                }
                CustomWindow window = null;
                // The group-buy flag on UMSCenter picks the group purchase window, and type, swid,
                // limitedType and isShowFree then go unused.
                if (Core.UMS.UMSCenter.IsGroupBuy)
                {
                    window = new VidHacker_Common.View.Buy.BuyGroupActive();
                }
                else
                {
                    window = new BuyWindow(type, swid, limitedType,isShowFree);
                }
                // An owner is attached only if it is visible; a hidden or null owner would leave
                // the dialog with nowhere sensible to center, so it centers on the screen instead.
                if (owner!=null && owner.IsVisible)
                {
                    window.Owner = owner;
                    window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                }
                else
                {
                    window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                }
                var r= ShowDialogHelper.ShowDialogEX(window);
                if(r.HasValue)
                    result = r.Value;
            });
            return result;
        }
        /// <summary>
        /// Shows a PromptWindow with the given title, tip text and button label, tagged with the
        /// order status type. Returns its DialogResult, with null treated as false.
        /// </summary>
        public static bool OpenPromptWindow(string title, string tip, string btn, OrderStatusType type, System.Windows.Window owner = null)
        {
            bool result = false;
            FunctionInvoke.InvokeByMainThread(() =>
            {
                if (owner == null)
                {
                    owner = Application.Current.MainWindow;
                }
                var prompt = new PromptWindow(title, tip, btn);
                prompt.type = type;
                prompt.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                prompt.Owner = owner;
                ShowDialogHelper.ShowDialogEX(prompt);
                result = prompt.DialogResult.GetValueOrDefault();
            });
            return result;
        }

        /// <summary>
        /// Maps a device-binding error to localized prompt text and shows it. Returns false without
        /// a window when the same error is already showing or when the type is not one of the three
        /// handled cases.
        /// </summary>
        public static bool OpenBindDeviceErrorWindow(OrderStatusType type,string supportVersion="",string newVersion="")
        {
            // This check runs before the lock, so a repeated error of the same type is dropped
            // rather than queued behind the open prompt.
            if(type== _lastBindError)
            {
                return false;
            }
            _lastBindError = type;
            lock (_lockBindError)
            {
                string title = "";
                string tip = "";
                string btn = "";
                // NotSupportVersion fills the update template with supportVersion and newVersion
                // and gets a title. The other two cases leave the title empty and use an OK
                // button.
                switch (type)
                {
                    case OrderStatusType.NotSupportVersion:
                        title = ResourceManager.GetResourceValue("Update_LimitTitle");
                        tip = ResourceManager.GetResourceValue("Update_LimitTip").FormatEx(supportVersion, newVersion);
                        btn = ResourceManager.GetResourceValue("Update_Button_Upgrade");
                        break;
                    case OrderStatusType.OutOfDeviceLimitCount:
                        tip = ResourceManager.GetResourceValue("BindError_DeviceLimit");
                        btn = ResourceManager.GetResourceValue("Button_OK");
                        break;
                    case OrderStatusType.MultipleErrors:
                        tip = ResourceManager.GetResourceValue("Order_Invalid_Notice");
                        btn = ResourceManager.GetResourceValue("Button_OK");
                        break;
                    default:
                        return false;
                }

                // The prompt is shown inside the lock, so a different error type waits until this
                // prompt closes.
                bool ret = OpenPromptWindow(title, tip, btn, type);
                _lastBindError = OrderStatusType.NoOrder;
                return ret;
            }
        }
        /// <summary>
        /// Shows the questionnaire window centered on the main window; isPop is handed to its view
        /// model.
        /// </summary>
        public static void OpenSurveyWindow(bool isPop = true)
        {
            FunctionInvoke.InvokeByMainThread(() =>
            {
                var win = new QuestionnaireWindow();
                var quesVM = new QuestionWindowViewModel(isPop);
                win.DataContext = quesVM;
                win.Owner = Application.Current.MainWindow;
                win.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                ShowDialogHelper.ShowDialogEX(win);
            });
        }
        /// <summary>
        /// Reads the project sync file as JSON and returns MainHwnd of the entry whose projectname
        /// is "Main".
        /// </summary>
        public static int GetMainHwnd()
        { 
            string src = ApplicationTool.GetProjectSyncFile();
            if (File.Exists(src))
            {
                var list = Core.Json.calriVioJsonConvert.DeserializeObject<ProjectList>(File.ReadAllText(src));
                if (list != null)
                {
                    var model = list.processModels.Find(p => p.projectname == "Main");
                    if (model != null)
                    {
                        return model.MainHwnd;
                    }
                }
            }

            // Returned when the file is missing, does not deserialize, or has no "Main" entry.
            return -1;
        }
    }
}
