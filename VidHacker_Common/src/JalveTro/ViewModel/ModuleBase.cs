/*
 * Base view model for the modules, built on BindableBase, bundling helpers the derived view models
 * share. It looks up WPF application resources by key with a fallback for each type. It writes
 * trace messages prefixed with the runtime class name and maps server error codes to resource
 * strings. Its static helpers open ConfirmView dialogs on the main thread and return the dialog
 * result, or null when the view reports a cancel. Smaller helpers turn a UTC offset, the current
 * culture and the OS version into the indexes and names other code expects, and read the machine's
 * region through Win32.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Core.GA4Tracing;
using Project.Structure.SEnum;
using Project.Structure.SModel;
using Project.Structure.SPrism;
using Resource.Utilities;
using Utilities.ThreadInvoke;
using Utilities.Win32;
using VidHacker_Common.Utilities;
using VidHacker_Common.View;

namespace VidHacker_Common.ViewModel
{
    /// <summary>
    /// 所有模块的模块基类
    /// </summary>
    public class ModuleBase : BindableBase
    {
        /// <summary>
        /// Resolved from the ServiceLocator once per instance in the constructor, so each derived
        /// view model gets the service without passing it in.
        /// </summary>
        protected IGA4Service _gA4;
        public ModuleBase()
        {
            _gA4 = ServiceLocator.GetInstance<IGA4Service>();
        }

        /// <summary>
        /// Fixed at false; nothing in this class can make it true.
        /// </summary>
        public bool IsCNStation { get => false; }

        /// <summary>
        /// Returns the resource's ToString(). A null, empty, missing or failing key gives an empty
        /// string, so callers never receive null from this getter.
        /// </summary>
        public string GetResourceStringValue(string rescourceKey)
        {
            var result = GetResourceObjectValue(rescourceKey);
            return result != null ? result.ToString() : "";
        }
        /// <summary>
        /// Unlike the string and brush getters, a missing or wrongly typed resource yields null
        /// here, so callers must check for null. A warning is traced in that case.
        /// </summary>
        public ImageSource GetResourceImageValue(string rescourceKey)
        {
            var result = GetResourceObjectValue(rescourceKey);
            var rec = result as ImageSource;
            if (rec != null)
            {
                return rec;
            }
            else
            {
                Trace.TraceWarning($"the resource <{rescourceKey}> is not ImageSource");
                return null;
            }

        }
        /// <summary>
        /// Falls back to Brushes.Black when the resource is missing or is not a Brush, so a binding
        /// always gets a usable brush.
        /// </summary>
        public Brush GetResourceBrushValue(string rescourceKey)
        {
            var result = GetResourceObjectValue(rescourceKey);
            var rec = result as Brush;
            if (rec != null)
            {
                return rec;
            }
            else
            {
                Trace.TraceWarning($"the resource <{rescourceKey}> is not Brush");
                return Brushes.Black;
            }
        }
        /// <summary>
        /// Shared lookup behind the typed getters. A null or empty key returns null without any
        /// lookup.
        /// </summary>
        public object GetResourceObjectValue(string rescourceKey)
        {
            object result = null;
            if (!string.IsNullOrEmpty(rescourceKey))
            {
                try
                {
                    // FindResource throws when the key is not found; the catch traces that and
                    // leaves result null. With no current Application, the ?. also gives null.
                    result = Application.Current?.FindResource(rescourceKey);
                }
                catch (Exception ex)
                {
                    Trace.TraceWarning($"get resource<{rescourceKey}> exception: {ex.Message}");
                }
            }

            return result;
        }
        public void WriteInfo(string msg)
        {
            // GetType() returns the runtime type, so a derived view model's messages carry its own
            // class name, e.g. "OrderInfoCnViewModel: ...".
            Trace.TraceInformation($"{GetType().Name}: {msg}");
        }

        public void WriteDebugInfo(string msg)
        {
        }

        public void WriteError(string msg)
        {
            Trace.TraceError($"{GetType().Name}: {msg}");
        }

        public void WriteDEBUGError(string msg)
        {
        }

        public void WriteWarning(string msg)
        {
            Trace.TraceWarning($"{GetType().Name}: {msg}");
        }

        public void WriteDBUGWarning(string msg)
        {
        }


        /// <summary>
        /// 根据错误码获取错误信息
        /// </summary>
        /// <param name="code"></param>
        /// <returns></returns>
        protected string GetErrorStr(int code)
        {
            // Codes 400 and 1010005 both map to the Pw_error text. Any code not listed falls back
            // to unknow_Error, the same text as 1010023. A key missing from the resources yields
            // an empty string through GetResourceStringValue.
            switch (code)
            {
                case 400:
                    return GetResourceStringValue("Pw_error");

                case 1010001:
                    return GetResourceStringValue("AccountNotExist");
                case 1010003:
                    return GetResourceStringValue("AccountByBan");
                case 1010004:
                    return GetResourceStringValue("LoginFrequently");
                case 1010005:
                    return GetResourceStringValue("Pw_error");
                case 1010007:
                    return GetResourceStringValue("Acount_had_registered");
                case 1010022:
                    return GetResourceStringValue("Token_Ineffective");
                case 1010023:
                    return GetResourceStringValue("unknow_Error");
                case 1014002:
                    return GetResourceStringValue("Operation_error1");
                case 1014003:
                    return GetResourceStringValue("Operation_error2");
                case 1014006:
                    return GetResourceStringValue("Space_NoExist");
                case 1014014:
                    return GetResourceStringValue("Space_NoEnough");
                case 1015001:
                    return GetResourceStringValue("vertifyCode_Error1");
                case 1015002:
                    return GetResourceStringValue("Error_MaxTimes");
                case 1015003:
                    return GetResourceStringValue("vertifyCode_Error2");
                case 1016001:
                    return GetResourceStringValue("Google_LoginError");
                case 1017001:
                    return GetResourceStringValue("Apple_LoginError");

                default:
                    return GetResourceStringValue("unknow_Error");
            }
        }

        /// <summary>
        /// 弹出确认框,带提示信息
        /// </summary>
        /// <param name="Title"></param>
        /// <param name="descri"></param>
        /// <param name="ButtonType"></param>
        public static bool? OpenConfirmWithNoticeIcon(string title, string descri, DialogWindowButtonType buttonType = DialogWindowButtonType.confirm_and_cancel, string leftcontent = "", string rightcontent = "", Window owner = null, bool topmost = false)
        {
            // Starts as false and is overwritten inside the main-thread delegate by the dialog's
            // result.
            bool? ret = false;
            FunctionInvoke.InvokeByMainThread(() =>
            {
                // Without an explicit owner, the main window becomes the owner. An owner that is
                // topmost makes the dialog topmost too, so it stays above its owner. The topmost
                // argument only applies when there is still no owner, i.e. when MainWindow is
                // null.
                if (owner == null)
                {
                    owner = Application.Current.MainWindow;
                }
                ConfirmView cv = new ConfirmView();
                if (owner != null)
                {
                    cv.Owner = owner;
                    if (owner.Topmost)
                    {
                        cv.Topmost = true;
                    }
                    cv.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                }
                else
                {
                    cv.Topmost = topmost;
                    cv.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                }
                ConfirmViewModel cvm = new ConfirmViewModel(cv);
                cvm.TitleStr = title;
                // This variant always shows the remind icon beside the title text.
                cvm.TipImage = ResourceManager.GetImageSourceValue<DrawingImage>("fs_general_tipspage_remindDrawingImage");
                cvm.descrip = descri;
                cvm.leftcontent = leftcontent;
                cvm.rightcontent = rightcontent;
                cvm.bt = buttonType;
                cv.DataContext = cvm;
                ret = ShowDialogHelper.ShowDialogEX(cv);
                // iscancel overrides whatever ShowDialogEX returned. Callers therefore see three
                // outcomes: true, false, or null for a cancel.
                if (cv.iscancel)
                {
                    ret = null;
                }
            });

            return ret;
        }

        /// <summary>
        /// 弹出确认框,不带提示信息
        /// </summary>
        /// <param name="title"></param>
        /// <param name="descri"></param>
        /// <param name="buttonType"></param>
        /// <param name="leftcontent"></param>
        /// <param name="rightcontent"></param>
        /// <param name="owner"></param>
        /// <param name="topmost"></param>
        /// <returns></returns>
        public static bool? OpenConfirm(string title, string descri, DialogWindowButtonType buttonType = DialogWindowButtonType.confirm_and_cancel, string leftcontent = "", string rightcontent = "", Window owner = null, bool topmost = false, bool forceSuspend = false, WindowStartupLocation? location = null,bool showCloseButton=true, DialogTitleFlags titleFlag= DialogTitleFlags.DialogTitleText,string iconResourceKey ="fs_general_tipspage_remindDrawingImage",
            bool showIcon = false, DialogTitleFlags showIconFlag = DialogTitleFlags.Warning_Icon, string titileIcon = null, bool topMost = false, DialogTitleFlags titleFlags = DialogTitleFlags.DialogTitleText, string helpTag = null, bool HideCloseButton = false, bool Troubleshooting = false)
        {
            // Other names the callers give the same options: an icon key shows the icon title.
            topmost |= topMost;
            // HideCloseButton can only hide the close button, never show it. For example,
            // showCloseButton true with HideCloseButton true gives false.
            showCloseButton &= !HideCloseButton;
            // Either showIcon or a non-null helpTag switches the title to icon mode. The icon key
            // is then titileIcon if given, else helpTag, else the passed iconResourceKey. Example:
            // showIcon true, titileIcon null and helpTag "a" gives the key "a".
            if (showIcon || helpTag != null)
            {
                titleFlag = DialogTitleFlags.DialogTitleIconSource;
                iconResourceKey = titileIcon ?? helpTag ?? iconResourceKey;
            }
            bool? ret = false;
            FunctionInvoke.InvokeByMainThread(() =>
            {
                // A topmost request without an owner keeps the dialog unowned, so it is not tied
                // to the main window. The flag is never assigned to cv.Topmost; the Loaded handler
                // below raises the window instead.
                if (owner == null && !topmost)
                {
                    owner = Application.Current.MainWindow;
                }
                ConfirmView cv = new ConfirmView();
                if (owner != null)
                {
                    cv.Owner = owner;
                    if (owner.Topmost)
                    {
                        cv.Topmost = true;
                    }
                    // An explicit location wins over the default centring in both the owned and
                    // the unowned branch.
                    if (location != null)
                    {
                        cv.WindowStartupLocation = location.Value;
                    }
                    else
                    {
                        cv.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    }
                }
                else
                {
                    // For an unowned dialog, Topmost is toggled off and on once loading is done,
                    // at ContextIdle priority so it runs after layout. This puts the window back
                    // at the top of the z-order, and then it is activated. It also happens when
                    // the dialog is unowned only because MainWindow is null.
                    cv.Loaded += (s, e) =>
                    {
                        cv.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            cv.Topmost = false;
                            cv.Topmost = true;
                            cv.Activate();
                        }), System.Windows.Threading.DispatcherPriority.ContextIdle);
                    };
                    if (location != null)
                    {
                        cv.WindowStartupLocation = location.Value;
                    }
                    else
                    {
                        cv.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    }
                }
                ConfirmViewModel cvm = new ConfirmViewModel(cv);
                cvm.TitleStr = title;
                cvm.descrip = descri;
                cvm.leftcontent = leftcontent;
                cvm.rightcontent = rightcontent;
                cvm.bt = buttonType;
                // Hidden rather than Collapsed, so the close button keeps its layout space.
                cvm.VisibilityClose = showCloseButton ? Visibility.Visible : Visibility.Hidden;
                cv.DataContext = cvm;
                // In icon mode the title text is cleared so only the icon shows. If loading the
                // chosen icon throws, the default remind icon is used instead.
                if (titleFlag == DialogTitleFlags.DialogTitleIconSource)
                {
                    ImageSource iconSrc = null;
                    try
                    {
                        iconSrc = ResourceManager.GetImageSourceValue<DrawingImage>(iconResourceKey);
                    }
                    catch
                    {
                        iconSrc = ResourceManager.GetImageSourceValue<DrawingImage>("fs_general_tipspage_remindDrawingImage");
                    }
                    cvm.TipImage = iconSrc;
                    cvm.TitleStr = null;
                }
                else
                {
                    //不显示TitleIconSource
                    cvm.TipImage = null;
                }
                // forceSuspend uses the plain Window.ShowDialog instead of ShowDialogEX.
                if (forceSuspend)
                {
                    ret = cv.ShowDialog();
                }
                else
                {
                    ret = ShowDialogHelper.ShowDialogEX(cv);
                }
                // As in the other helpers, a cancel turns the result into null.
                if (cv.iscancel)
                {
                    ret = null;
                }
            });
            return ret;
        }

        /// <summary>
        /// 弹出确认框,带不再提示
        /// </summary>
        /// <param name="title"></param>
        /// <param name="descri"></param>
        /// <param name="buttonType"></param>
        /// <param name="leftcontent"></param>
        /// <param name="rightcontent"></param>
        /// <param name="owner"></param>
        /// <returns></returns>
        public static bool? OpenConfirmWithNoMoreTip(string title, string descri, ref bool noMoreTip, DialogWindowButtonType buttonType = DialogWindowButtonType.confirm_and_cancel, string leftcontent = "", string rightcontent = "", Window owner = null)
        {
            bool? ret = false;
            // A ref parameter cannot be captured by a lambda, so the checkbox state leaves the
            // delegate through this local and is copied into noMoreTip afterwards.
            bool subNomoreTip = false;
            FunctionInvoke.InvokeByMainThread(() =>
            {
                if (owner == null)
                {
                    owner = Application.Current.MainWindow;
                }
                ConfirmView cv = new ConfirmView();
                if (owner != null)
                {
                    cv.Owner = owner;
                    cv.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                }
                else
                {
                    cv.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                }
                ConfirmViewModel cvm = new ConfirmViewModel(cv);
                cvm.TitleStr = title;
                cvm.descrip = descri;
                cvm.leftcontent = leftcontent;
                cvm.rightcontent = rightcontent;
                // Shows the no-more-tip checkbox. Its NoMoreShow state is read back after the
                // dialog closes, even when the dialog was cancelled.
                cvm.CheckIsShow = Visibility.Visible;
                cvm.bt = buttonType;
                cv.DataContext = cvm;
                ret = ShowDialogHelper.ShowDialogEX(cv);
                subNomoreTip = cvm.NoMoreShow;
                if (cv.iscancel)
                {
                    ret = null;
                }
            });
            // Overwritten on every call, whatever value the caller passed in.
            noMoreTip = subNomoreTip;
            return ret;
        }

        /// <summary>
        /// 弹出确认框,descri是自定义内容
        /// </summary>
        /// <param name="title"></param>
        /// <param name="descri"></param>
        /// <param name="buttonType"></param>
        /// <param name="leftcontent"></param>
        /// <param name="rightcontent"></param>
        /// <param name="owner"></param>
        /// <returns></returns>
        public static bool? OpenConfirm(string title, object descri, DialogWindowButtonType buttonType = DialogWindowButtonType.confirm_and_cancel, string leftcontent = "", string rightcontent = "", Window owner = null)
        {
            bool? ret = false;
            FunctionInvoke.InvokeByMainThread(() =>
            {
                if (owner == null)
                {
                    owner = Application.Current.MainWindow;
                }
                ConfirmView cv = new ConfirmView();
                if (owner != null)
                {
                    cv.Owner = owner;
                    cv.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                }
                else
                {
                    cv.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                }
                ConfirmViewModel cvm = new ConfirmViewModel(cv);
                cvm.TitleStr = title;
                // The body goes to ContentDescription instead of descrip, so the body can be any
                // object and not only a string. This overload has no topmost or icon options and
                // never sets the dialog's Topmost itself.
                cvm.ContentDescription = descri;
                cvm.leftcontent = leftcontent;
                cvm.rightcontent = rightcontent;
                cvm.bt = buttonType;
                cv.DataContext = cvm;
                ret = ShowDialogHelper.ShowDialogEX(cv);
                if (cv.iscancel)
                {
                    ret = null;
                }
            });
            return ret;
        }

        /// <summary>
        /// 获取某个小时所在时区
        /// </summary>
        /// <param name="hour"></param>
        /// <returns></returns>
        protected int GetTimeZeroIndex(int hour)
        {
            //计算所在时区  example: Central European Time
            List<string> timeList = new List<string>() { "GMT-10", "GMT-9", "GMT-8", "GMT-7", "GMT-6", "GMT-5", "GMT-4", "GMT-3", "GMT-2", "GMT-1", "GMT+0", "GMT+1", "GMT+2", "GMT+3", "GMT+4", "GMT+5", "GMT+6", "GMT+7", "GMT+8", "GMT+9", "GMT+10", "GMT+11", "GMT+12", "GMT+13", "GMT+14" };

            // Builds a key such as "GMT+8" or "GMT-3" and returns its position in the list, which
            // runs from GMT-10 at index 0 to GMT+14 at index 24. Example: hour 8 gives "GMT+8",
            // index 18, and hour 0 gives "GMT+0", index 10. An hour outside -10..14 is not found,
            // and Math.Max turns the -1 into 0, the same index as GMT-10.
            string tempStr = "GMT";
            if (hour >= 0)
            {
                tempStr += $"+{hour}";
            }
            else
            {
                tempStr += $"{hour}";
            }
            return Math.Max(0, timeList.IndexOf(tempStr));
        }

        /// <summary>
        /// 获取语言类型的index
        /// </summary>
        /// <returns></returns>
        protected int GetLanguageIndex()
        {
            // The current culture name is looked up in a fixed list; e.g. "ja-JP" gives 1. Both
            // "en-US" and any name not in the list give 0. String equality here is exact and
            // case-sensitive, so a name must match the list's spelling.
            var name = LanguageSwitchTool.Instance.CultureName;
            List<string> culttures = new List<string>() { "en-US", "ja-JP", "de-DE", "fr-FR", "es-MX", "ar-Ar", "it-IT", "pt-BR", "zh-CN", "TW-zh" };

            return Math.Max(0, culttures.IndexOf(name));
        }

        /// <summary>
        /// 获取对应的系统名称
        /// </summary>
        /// <returns></returns>
        protected string GetVersion()
        {
            // The Version constructor needs a dotted numeric string and throws on anything else,
            // and nothing here catches that. Example: 10.0.19045 gives "10", 10.0.22631 gives
            // "11", and 6.1.7601, or any build below 18362, gives "7".
            var currentVersion = new Version(WindowsTool.GetOSInfo("Version"));
            string tempVersion = "10";
            if (currentVersion.Major < 10 || currentVersion.Build < 18362)
            {
                tempVersion = "7";
            }
            else if (currentVersion.Major == 10 && currentVersion.Build >= 22000)
            {
                tempVersion = "11";
            }

            // Bitness comes from the current process, not from the OS, so a 32-bit process on
            // 64-bit Windows yields "win10.86".
            string tempBit = Environment.Is64BitProcess ? "64" : "86";

            return $"win{tempVersion}.{tempBit}";
        }



        /// <summary>
        /// Reads one item of the user's region setting through Win32. The user's nation GEO ID and
        /// default locale ID are passed to GetGeoInfo, and geoFriendlyname selects which item is
        /// written into the buffer.
        /// </summary>
        public static string GetMachineCurrentLocation(int geoFriendlyname)
        {
            var geoID = global::Utilities.Win32.Kernel32.GetUserGeoID(global::Utilities.Win32.Enums.GeoClass.Nation);  //country region ID
            var defaultLCID = global::Utilities.Win32.Kernel32.GetUserDefaultLCID(); //languageLCID
            //GEOID即为机器中的地理ID，因为只接收输出构冲区，所以在输出前，需要先准备足够大的空间
            StringBuilder ss = new StringBuilder(100);
            // The buffer's capacity of 100 is passed as its size, and the returned text is trimmed
            // of surrounding whitespace.
            global::Utilities.Win32.Kernel32.GetGeoInfo(geoID, geoFriendlyname, ss, ss.Capacity, defaultLCID);

            return ss.ToString().Trim();
        }
    }
}
