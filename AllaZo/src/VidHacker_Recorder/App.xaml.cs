/*
 * Starts the recorder as a WPF application. Main refuses to run when a startup hook or profiler is
 * configured, and the constructor routes USB error text and tracing. Application_Startup then does
 * one of three things: enters driver-install mode, hands its arguments to a copy that is already
 * running, or becomes the running copy. As the running copy it parses command-line options, builds
 * the Autofac container and the native helper process in Init, shows the main window visibly or
 * hidden, and wires crash reporting. Crash text written on one run is sent and deleted on the
 * next, and OnExit stops the helper and clears this process's undo cache.
 */
using Autofac;
using Autofac.Extras.CommonServiceLocator;
using Core.Connection.Apple.Driver;
using Core.GA4Tracing;
using Core.Json;
using Core.MirroringConnection.Connection;
using Core.UMS.MD.Utilities;
using AllaZo;
using AllaZo.Uitilities;
using Microsoft.Win32;
using NamePipe.Core.IPC;
using Newtonsoft.Json;
using Project.Structure;
using SPrism = Project.Structure.SPrism;
using Sentry;
using Service.Background;
using Service.Background.DataBase;
using Service.Background.HttpService;
using Service.CameraCapture;
using Service.Database;
using Service.Encoding;
using Service.FontService;
using Service.InputDeviceCapture;
using Service.MultiMediaRecord;
using Service.MultiMediaRecord.API;
using Service.ProjectManager;
using Service.ProjectManager.Model;
using Service.RTUploader;
using Service.VideoCapture;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Markup;
using Utilities;
using Utilities.AppTool;
using Utilities.Config;
using Utilities.Converts;
using Utilities.Exceptions;
using Utilities.FileOperation;
using Utilities.Log;
using Utilities.ThreadInvoke;
using Utilities.Win32;
using VidHacker_Common.Utilities;
using VidHacker_Common.Utilities.Active;
using VidHacker_Common.Utilities.EventClass;
using VidHacker_Common.Utilities.InterProcessCommunicate;
using VidHacker_Common.View;
using VidHacker_Common.View.Active;

namespace VidHacker_Recorder
{
    /// <summary>
    /// App.xaml 的交互逻辑
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Used both as the shell's explicit AppUserModelID and as the folder name under the temp
        /// path that holds the per-process undo caches removed in OnExit.
        /// </summary>
        private const string AppID = "AllaZo";

        /// <summary>
        /// Set by ProcessHasBeenlaunched when the current Windows identity is in the Administrator
        /// role.
        /// </summary>
        private bool IsAdministrator;
        /// <summary>
        /// 使当前进程置顶
        /// </summary>
        public const uint WM_APP = 0x9112;

        /// <summary>
        /// Both are filled at the end of Init and written into the crash dump header, so a crash
        /// before Init finishes reports them empty.
        /// </summary>
        string versionText = "";
        string releaseDate = "";


        /// <summary>
        /// Installed in the constructor, before any window exists, so USB error text from the
        /// earliest part of startup is already routed to _watcher_OnErrorDetected.
        /// </summary>
        LibUsbHooker _watcher;
        /// <summary>
        /// Read by CheckUp, which returns at once while this is null.
        /// </summary>
        ActiveModel active;
        
        /// <summary>
        /// Custom entry point. The environment check runs before any App or window is created, and
        /// COMPlus_TSFDontLoad is placed in the process environment before the App is constructed
        /// and run.
        /// </summary>
        [STAThread]
        public static void Main()
        {
            // A true result ends the process with exit code 0. Environment.Exit does not return,
            // so the return after it only completes the control flow.
            if (IsEnvironmentTampered())
            {
                Environment.Exit(0);
                return;
            }

            Environment.SetEnvironmentVariable("COMPlus_TSFDontLoad", "1");
            App app = new App();
            app.Run();
        }

        public IServiceProvider ServiceProvider { get; }
        /// <summary>
        /// Runs before Startup. It wires the USB error hook and a trace listener so that everything
        /// after it, Application_Startup included, is logged. It then sets the explicit app ID,
        /// which the shell uses to group the taskbar entry.
        /// </summary>
        public App()
        {
            _watcher = new LibUsbHooker();
            _watcher.OnErrorDetected += _watcher_OnErrorDetected;
            _watcher.Install();

            LogListener listener = new LogListener();
            Trace.Listeners.Add(listener);
            Utilities.Win32.Shell32.SetCurrentProcessExplicitAppUserModelID(AppID);
            InitializeComponent();


        }
        /// <summary>
        /// Set only on the -f path once Init has run. The single-instance branch in
        /// Application_Startup calls Shutdown only while this is still null.
        /// </summary>
        LoadingWindow _loadingWindow;

        /// <summary>
        /// Maps USB error text to AppleUSBConnection recovery calls. Each rule needs two
        /// substrings, and the first matching rule wins. The call runs on the thread pool so the
        /// thread reporting the error is not held up, and text that matches no rule is ignored.
        /// Example: a message containing both "_usb_reap_async" and "timeout error" triggers only
        /// TimeOutError.
        /// </summary>
        private void _watcher_OnErrorDetected(string obj)
        {
            // Both substrings must be present; a message with only "could not set config" falls
            // through to the later rules.
            if (obj.Contains("could not set config") && obj.Contains("win error"))
            {
                Task.Run(() =>
                {
                    AppleUSBConnection.Instance.ConfigError();
                });
                return;
            }

            if (obj.Contains("_usb_reap_async") && obj.Contains("timeout error"))
            {
                Task.Run(() =>
                {
                    AppleUSBConnection.Instance.TimeOutError();
                });
                return;
            }


            if (obj.Contains("invalid interface") && obj.Contains("submit_async"))
            {
                Task.Run(() =>
                {
                    AppleUSBConnection.Instance.InvalidInterface();
                });
                return;
            }
            if (obj.Contains("could not release interface") && obj.Contains("release_interface"))
            {
                Task.Run(() =>
                {
                    AppleUSBConnection.Instance.ReleaseInterface();
                });
                return;
            }

        }
        /// <summary>
        /// Main launch path, and the order of steps matters. Driver-install mode leaves first, and
        /// the working directory is fixed next. Language is applied before any window opens. The
        /// single-instance check runs before Init, so a second copy never builds the container or
        /// touches the helper process. Arguments are then parsed, Init builds the services,
        /// MainWindow is shown or kept hidden, and crash reporting is hooked last.
        /// </summary>
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            this.Startup -= Application_Startup;
            
            // Only an exact match on the first argument counts; the system version is then read
            // from args[1] by RunDriverInstallationMode.
            if (e.Args.Length > 0 && e.Args[0] == "--install-drivers")
            {
                RunDriverInstallationMode(e.Args);
                return;
            }

            // Relative file access from here on resolves against the executable's folder, even
            // when the process was started from a file association or shell with another working
            // directory.
            Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
            JudgeOldUser();
            LoadNotFoundProject();
            // Stays true unless -f is given or the first argument is "auto"; it decides between
            // Show and ShowHidden further down.
            bool windowVisible = true;

            // The static Current field is initialized with the type, which can happen before any
            // Application instance exists, so it is filled in here if it was captured as null.
            if (Current == null)
            {
                Current = (App)Application.Current;
            }

            string[] args = e.Args;
            Action openProject = null;
            string language = Thread.CurrentThread.CurrentUICulture.Name.ToString();
            // A saved language overrides the UI culture. An empty or missing setting falls back to
            // the culture name, such as "de-DE".
            string languageConfig = ConfigTool.Instance.GetValueOfNode<string>(CRootKey.Config, CSecondNodeKey.Language);
            if (String.IsNullOrEmpty(languageConfig) == true)
            {
                Resource.Utilities.LanguageSwitchTool.Instance.SetLanguage(language, true);
            }
            else
            {
                Resource.Utilities.LanguageSwitchTool.Instance.SetLanguage(languageConfig, true);
            }

            // windowVisible is still true here, so a running copy is always asked to show itself.
            // When another copy exists, this launch ends at this point and never reaches Init.
            if (ProcessHasBeenlaunched(e, windowVisible))
            {
                // With no loading window open, the process is shut down explicitly.
                if (_loadingWindow == null)
                {
                    App.Current.Shutdown();
                }
                return;
            }

            if (args.Any())
            {
                // Expected form: -f followed by a project path and optional command words. A -f
                // launch keeps the main window hidden.
                if (args[0] == "-f")
                {
                    windowVisible = false;
                    string projectFilePath = args[1];
                    string folder = projectFilePath;
                    string projectCmd = "";
                    // 传过来的参数可能带空格
                    if (args.Length > 2)
                    {
                        // Everything after the path is rejoined with single spaces. Example: the
                        // args -f, C:\p\a.allazoproj, render, out give projectCmd "render out".
                        var condition = new string[args.Length - 2];
                        Array.Copy(args, 2, condition, 0, condition.Length);
                        projectCmd = String.Join(" ", condition);
                    }
                    // From here on, args holds only the command words, so the "intSrc", "auto" and
                    // "-new" checks below see them rather than -f. In the example above, args
                    // becomes render, out.
                    args = args.Skip(2).ToArray();
                    // A file path is reduced to its parent folder. For example,
                    // "C:\p\a.allazoproj" becomes "C:\p".
                    if (!Directory.Exists(projectFilePath))
                    {
                        folder = Directory.GetParent(projectFilePath).FullName;
                    }

                    // The loading window resolves the editor service, so it is opened once Init has
                    // built the container.
                    if (ProjectTool.OnOpenProject(folder))
                    {
                        openProject = () =>
                        {
                            _loadingWindow = new LoadingWindow();
                            _loadingWindow.SetPath(folder, projectCmd);
                            _loadingWindow.Show();
                        };
                    }
                }
                else if (args[0].StartsWith("allazo://"))
                {
                    // The parsed host and query values are kept and passed to
                    // MainWindow.SetCommand once MainWindow has been resolved.
                    _commandDIc = ParseAllazoUri(args[0]);
                }
                // This runs after the -f handling, so it can also match the first word left over
                // after a project path.
                if (args.Any() && args[0].StartsWith("intSrc") && args.Length >= 2)
                {
                    // The install source, read later by SoftwareInfo.GetInstallChannelId in Init
                    // and by the invite check in SubmitOOC.
                    _instSrc = args[1];
                }
            }

            // Init builds the container, so it must run before openProject and before every
            // ServiceLocator lookup below.
            Init();
            openProject?.Invoke();

            //	每日登陆埋点
            if (!ConfigTool.Instance.GetValveOfNode<bool>(CRootKey.ConfigInfo))
            {
                // Runs only while the ConfigInfo flag is false. CheckOperation waits five seconds
                // and reads the flag again before showing anything.
                Task.Factory.StartNew(CheckOperation);
            }

            var messageWindow = SPrism.ServiceLocator.GetInstance<MessageWindow>();
            // MessageWindow is shown far off-screen, so it is a live, shown window without being
            // visible to the user.
            messageWindow.Left = -65500;
            messageWindow.Top = -65500;
            messageWindow.Show();

            ConfigSyncManager.Instance.MatcoreCommonCfgIndicesSync();
            // MainWindow is registered per lifetime scope and resolved from the root container, so
            // this is the same instance that CheckUp and the WM_APP hook get later.
            MainWindow dialog = SPrism.ServiceLocator.GetInstance<MainWindow>();
            if (_commandDIc != null)
            {
                dialog.SetCommand(_commandDIc);
            }

            // The Loaded and ContentRendered handlers unsubscribe through Current.MainWindow, so
            // it must be this dialog before either event fires.
            Current.MainWindow = dialog;
            dialog.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;


            if (windowVisible == true)
            {
                // Only the exact first argument "auto" takes the hidden branch; any other argument
                // shows the window.
                if (!args.Any() || args[0] != "auto")
                {
                    // Showfrom is reset to 0 unless the first argument is "-new".
                    if (!args.Any() || args[0] != "-new")
                    {
                        dialog.Showfrom = 0;
                    }

                    // SubmitOOC is hooked to ContentRendered here and to Loaded on the hidden
                    // path, so it runs once per launch whichever way the window appears.
                    dialog.ContentRendered += MainWindow_ContentRendered;
                    dialog.Show();

                    // JudgeOldUser sets this flag for a new install, and it is cleared and saved
                    // right after the dialog closes, so onboarding appears once. ShowDialog blocks
                    // here, so the guide state, Sentry setup and crash handlers below wait until
                    // onboarding is closed.
                    if (ConfigTool.Instance.GetValueOfNode<bool>(CRootKey.GoodFeatureWindows, CSecondNodeKey.WindowStatus_OnboardingWindow))
                    {
                        Window window = new OnboardingWindow();
                        window.Owner = dialog;
                        window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                        window.ShowDialog();
                        ConfigTool.Instance.SetValueOfSecondNode(CRootKey.GoodFeatureWindows, CSecondNodeKey.WindowStatus_OnboardingWindow, false, true);
                    }

                    dialog.SetGuideStateOpen(true);
                }
                else
                {
                    windowVisible = false; // 开机自动启动时默认隐藏窗口
                }
            }

            if (windowVisible == false)
            {
                dialog.Loaded += MainWindow_Loaded;
                dialog.ShowHidden();
            }
            string env = "production";

          
            // Sentry starts after the windows, and the three exception handlers are attached right
            // after it. Failures before this point therefore reach neither Sentry nor the crash
            // file.
            SentrySdk.Init(o =>
            {
                // The project's DSN comes from the SENTRY_DSN setting; without one, reporting is off.
                o.Dsn = Environment.GetEnvironmentVariable("SENTRY_DSN") ?? "";
                // The release is tagged with this assembly's version, for example 1.2.3.0.
                o.Release = $"{this.GetType().Assembly.GetName().Version}";
                o.Environment = env;
                o.Debug = false; // 调试期间可调回 true
                o.SendDefaultPii = true; // 收集 IP、用户 ID 等
            });

            Trace.TraceWarning("FoceSee SentrySdk.Init");
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
            base.DispatcherUnhandledException += App_DispatcherUnhandledException;
            System.Threading.Tasks.TaskScheduler.UnobservedTaskException += TaskScheduler_UnobservedTaskException;

            // Sends the crash text that CurrentDomain_UnhandledException left on an earlier run,
            // then deletes the file.
            SubmitCrushTrace();
        }

        

        /// <summary>
        /// Runs for hidden launches. It removes itself before calling SubmitOOC, so later Loaded
        /// events do not report again.
        /// </summary>
        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            Current.MainWindow.Loaded -= MainWindow_Loaded;
            SubmitOOC();
        }

        /// <summary>
        /// Returns true when the process was started with a startup hook, or with profiling enabled
        /// together with a profiler. Profiling counts only when an enable flag is exactly "1" and
        /// at least one profiler id or path from either variable family is non-empty; the two
        /// families may be mixed. Example: COR_ENABLE_PROFILING=1 with only CORECLR_PROFILER set
        /// returns true, while COR_ENABLE_PROFILING=1 with no profiler variable set returns false.
        /// Any exception while reading also gives true.
        /// </summary>
        private static bool IsEnvironmentTampered()
        {
            try
            {
                // 1. 检查 .NET Core 启动钩子 (最强干扰项，会让 .NET 自动加载 DLL)
                if (!string.IsNullOrEmpty(Environment.GetEnvironmentVariable("DOTNET_STARTUP_HOOKS")))
                    return true;

                // 2. 检查旧版 .NET / CLR Profiler 相关环境变量
                var enableProfiling = Environment.GetEnvironmentVariable("CORECLR_ENABLE_PROFILING");
                var profiler = Environment.GetEnvironmentVariable("CORECLR_PROFILER");
                var profilerPath = Environment.GetEnvironmentVariable("CORECLR_PROFILER_PATH");

                // 某些旧版或特定挂机点可能会保留 .NET Framework 的配置
                var cPlusEnableProfiling = Environment.GetEnvironmentVariable("COR_ENABLE_PROFILING");
                var cPlusProfiler = Environment.GetEnvironmentVariable("COR_PROFILER");
                var cPlusProfilerPath = Environment.GetEnvironmentVariable("COR_PROFILER_PATH");

                if ((enableProfiling == "1" || cPlusEnableProfiling == "1") &&
                    (!string.IsNullOrEmpty(profiler) || !string.IsNullOrEmpty(profilerPath) ||
                     !string.IsNullOrEmpty(cPlusProfiler) || !string.IsNullOrEmpty(cPlusProfilerPath)))
                {
                    return true;
                }
            }
            catch
            {
                // 如果环境变量读取失败，为了安全起见，返回 true 强制退出
                return true;
            }

            return false;
        }

        /// <summary>
        /// The visible-launch counterpart of MainWindow_Loaded. It unsubscribes first so a later
        /// render does not report again.
        /// </summary>
        private void MainWindow_ContentRendered(object? sender, EventArgs e)
        {
            Current.MainWindow.ContentRendered -= MainWindow_ContentRendered;
            SubmitOOC();
        }

        /// <summary>
        /// Sends the open events and sets the new-user parameter from a release number. On a first
        /// open, the numeric Product_ReleaseDate resource is stored under UserInfo and used;
        /// otherwise the stored value is read back as a long and cast to int. OOC_First goes out
        /// only on a first open and OOC_Open every time. The invite event needs both an invite code
        /// and an install source from the intSrc argument. _gA and _FirstOpen come from
        /// initionGAArg during Init.
        /// </summary>
        void SubmitOOC()
        {
            if (_FirstOpen)
            {

                // A non-numeric resource skips both the store and the parameter, but OOC_First is
                // still sent.
                if (int.TryParse(Resource.Utilities.ResourceManager.GetResourceValue("Product_ReleaseDate"), out int releaseDate))
                {
                    ConfigTool.Instance.SetValueOfRootNode(CRootKey.UserInfo, releaseDate, true);
                    _gA.SetNewUserParam(releaseDate);
                }

                _gA.Tracing("Open_Close", "OOC_First", "1");
            }
            else
            {
                int releaseDate = (int)ConfigTool.Instance.GetValveOfNode<long>(CRootKey.UserInfo);
                _gA.SetNewUserParam(releaseDate);
            }
            _gA.Tracing("Open_Close", "OOC_Open", "1");

            if (!string.IsNullOrEmpty(SoftwareInfo.InviteCode) && !string.IsNullOrEmpty(_instSrc))
            {
                _gA.Tracing("Invite_Compaign", "Invite_Compaign_Launch", "1");
            }
        }

        /// <summary>
        /// Ends this app once the watched process exits. WPF requires Shutdown to run on the
        /// dispatcher thread, hence the marshal.
        /// </summary>
        private void EditorProc_Exited(object? sender, EventArgs e)
        {
            Process process = sender as Process;
            if (process != null)
            {
                int exitCode = process.ExitCode;
            }
            FunctionInvoke.InvokeByMainThread(() =>
            {
                Current.Shutdown(); // 渲染结束
            });
        }

        /// <summary>
        /// Watches redirected output lines. The first line that starts with "Rendered!"
        /// unsubscribes this handler and shuts the app down on the UI thread. Null data, which
        /// marks the end of the stream, and empty lines are skipped.
        /// </summary>
        private void EditorProc_OutputDataReceived(object? sender, DataReceivedEventArgs? e)
        {
            if (e != null && !string.IsNullOrEmpty(e.Data))
            {
                if (e.Data.StartsWith("Rendered!"))
                {
                    Process process = (sender as Process);
                    process.OutputDataReceived -= EditorProc_OutputDataReceived;
                    FunctionInvoke.InvokeByMainThread(() =>
                    {
                        Current.Shutdown(); // 渲染结束
                    });
                }
            }
        }

        /// <summary>
        /// Reads the crash text that CurrentDomain_UnhandledException wrote on an earlier run,
        /// sends it if it is non-empty, and removes the file either way, so the same file is not
        /// picked up again. It resolves IGA4Service from the container, so it has to run after
        /// Init.
        /// </summary>
        void SubmitCrushTrace()
        {
            var path = ApplicationTool.GetAppCrushInfoSavePath();
            if (File.Exists(path))
            {
                //提交crush内容
                var str = File.ReadAllText(path);
                if (!string.IsNullOrEmpty(str))
                {
                    var gA = SPrism.ServiceLocator.GetInstance<IGA4Service>();
                    gA.TraceCrush(str);
                }
                FileTool.DeleteFile(path, null);
            }
        }

        /// <summary>
        /// Started on a pool thread from Application_Startup; after a five-second delay it hands
        /// off to InitWindow. Being async void, it returns no task to observe.
        /// </summary>
        private async void CheckOperation()
        {
            await Task.Delay(5000);
            InitWindow();
        }

        void InitWindow()
        {
            // The flag is read again after the delay, so a change made in the meantime stops the
            // window from opening.
            if (ConfigTool.Instance.GetValveOfNode<bool>(CRootKey.ConfigInfo)) return;

            FunctionInvoke.InvokeByMainThread(CheckUp);
        }

        /// <summary>
        /// Shows the operational window at the bottom right of the screen under the cursor. The
        /// continuation follows an empty task and then moves back to the UI thread for the window
        /// work. Positions are scaled from device pixels with 96 / DpiX. Example: at DpiX 144 the
        /// scale is 0.667, a right edge of 2880 px becomes 1920, and Left is 1920 minus the UI
        /// width minus 10. Top uses the working-area height the same way. The window closes on
        /// UpgradeEvent, and IsHasOpen is then saved.
        /// </summary>
        void CheckUp()
        {
            Task.Factory.StartNew(() =>
            {
            }).ContinueWith((s) =>
            {
                if (active == null) return;
                FunctionInvoke.InvokeByMainThread(() =>
                {
                    Utilities.Win32.Native.POINT pt = new Utilities.Win32.Native.POINT();
                    NativeSharedMethods.GetCursorPos(out pt);
                    MainWindow dialog = SPrism.ServiceLocator.GetInstance<MainWindow>();

                    System.Windows.Forms.Screen desktop = System.Windows.Forms.Screen.FromPoint(new System.Drawing.Point(pt.X, pt.Y));
                    OperationalWindow operationalWindow = new OperationalWindow();
                    System.Drawing.Graphics graphics = System.Drawing.Graphics.FromHwnd(new WindowInteropHelper(dialog).Handle);
                    float dpiScale = 96f / graphics.DpiX;
                    operationalWindow.Owner = null;
                    var biz = active.GetActiveUI();
                    operationalWindow.Left = (desktop.Bounds.Right * dpiScale) - biz.Width - 10;
                    operationalWindow.Top = (desktop.WorkingArea.Height * dpiScale) - biz.Height - 10;
                    operationalWindow.CreateUI(biz);
                    operationalWindow.Show();

                    active.ExcuteAnimation();
                    active.UpgradeEvent += (arg) =>
                    {
                        operationalWindow.Close();
                    };
                    active.RecordActive.IsHasOpen = true;
                    active.SaveConfig();
                });
            });
        }


        /// <summary>
        /// One-time import tied to one release value. When Product_ReleaseDate equals the value in
        /// the condition and the WindowStatus flag is not set, each direct subfolder of the AppData
        /// Projects folder is inserted as a project record. Both the create and modify stamps come
        /// from the folder's creation time. The flag is set only when the Projects folder exists,
        /// so a launch without that folder checks again next time.
        /// </summary>
        void LoadNotFoundProject()
        {
            if (Resource.Utilities.ResourceManager.GetResourceValue("Product_ReleaseDate") == "20231030" && !ConfigTool.Instance.GetValveOfNode<bool>(CRootKey.WindowStatus))
            {

                string path = Path.Combine(ApplicationTool.GetAPPDATAPath(), "Projects");
                if (Directory.Exists(path))
                {
                    var _projectManager = SPrism.ServiceLocator.GetInstance<IProjectManager>();
                    var rootDir = new DirectoryInfo(path);
                    var children = rootDir.GetDirectories();
                    foreach (var child in children)
                    {
                        ProjectModel document = new ProjectModel();
                        document.Filename = Path.GetFileName(child.FullName);
                        document.FilePath = child.FullName;
                        document.CreateData = ConvertDateTime.GetDateTimeStamp(child.CreationTime);
                        document.ModifyData = ConvertDateTime.GetDateTimeStamp(child.CreationTime);
                        document.IsShared = false;
                        document.IsDelete = false;
                        _projectManager.InsertNotFoundFile(document);
                    }
                    ConfigTool.Instance.SetValueOfRootNode(CRootKey.WindowStatus, true, true);
                }
            }
        }


        /// <summary>
        /// A missing file named config in the app config folder is taken as a new install, and
        /// default feature-window flags are written under GoodFeatureWindows. Only the TxtFlipAME
        /// call passes true as its last argument; the others pass false. Setting
        /// WindowStatus_OnboardingWindow to true here is what makes Application_Startup show
        /// onboarding once.
        /// </summary>
        void JudgeOldUser()
        {
            string folderPath = Path.Combine(ApplicationTool.GetAppConfigSaveFolderPath(), @"config");
            if (!File.Exists(folderPath))
            {
                ConfigTool.Instance.SetValueOfSecondNode(CRootKey.GoodFeatureWindows, CSecondNodeKey.GoodFeatureWindow, false, false);
                ConfigTool.Instance.SetValueOfSecondNode(CRootKey.GoodFeatureWindows, CSecondNodeKey.FlipVertical, true, false);
                ConfigTool.Instance.SetValueOfSecondNode(CRootKey.GoodFeatureWindows, CSecondNodeKey.FlipHorizontal, true, false);
                ConfigTool.Instance.SetValueOfSecondNode(CRootKey.GoodFeatureWindows, CSecondNodeKey.FlipAME, false, false);
                ConfigTool.Instance.SetValueOfSecondNode(CRootKey.GoodFeatureWindows, CSecondNodeKey.MouseOpacity, false, false);
                ConfigTool.Instance.SetValueOfSecondNode(CRootKey.GoodFeatureWindows, CSecondNodeKey.MouseShadow, false, false);
                ConfigTool.Instance.SetValueOfSecondNode(CRootKey.GoodFeatureWindows, CSecondNodeKey.MouseColorTransform, false, false);
                ConfigTool.Instance.SetValueOfSecondNode(CRootKey.GoodFeatureWindows, CSecondNodeKey.CameraAdjust, false, false);
                ConfigTool.Instance.SetValueOfSecondNode(CRootKey.GoodFeatureWindows, CSecondNodeKey.BeautifyMask, false, false);
                ConfigTool.Instance.SetValueOfSecondNode(CRootKey.GoodFeatureWindows, CSecondNodeKey.WatermarkFunction, false, false);
                //		自动化改变窗口设定
                ConfigTool.Instance.SetValueOfSecondNode(CRootKey.GoodFeatureWindows, CSecondNodeKey.AREffect, true, false);
                ConfigTool.Instance.SetValueOfSecondNode(CRootKey.GoodFeatureWindows, CSecondNodeKey.AEIconChange, true, false);
                ConfigTool.Instance.SetValueOfSecondNode(CRootKey.GoodFeatureWindows, CSecondNodeKey.BackGround, true, false);
                ConfigTool.Instance.SetValueOfSecondNode(CRootKey.GoodFeatureWindows, CSecondNodeKey.Build, true, false);
                ConfigTool.Instance.SetValueOfSecondNode(CRootKey.GoodFeatureWindows, CSecondNodeKey.Select, true, false);
                ConfigTool.Instance.SetValueOfSecondNode(CRootKey.GoodFeatureWindows, CSecondNodeKey.SingleAME, true, false);
                ConfigTool.Instance.SetValueOfSecondNode(CRootKey.GoodFeatureWindows, CSecondNodeKey.TxtFlipAME, true, true);
                ConfigTool.Instance.SetValueOfSecondNode(CRootKey.GoodFeatureWindows, CSecondNodeKey.WindowStatus_OnboardingWindow, true, false);
            }
        }

        /// <summary>
        /// Last-chance handler. It reports to Sentry and waits up to two seconds for the send, then
        /// builds a text dump and writes it to the path SubmitCrushTrace reads on the next start.
        /// The dump walks the InnerException chain from the outermost exception down, tagging the
        /// first entry Exception and every later one InnerException. Example: a
        /// TypeInitializationException wrapping a NullReferenceException gives the marker line, one
        /// Exception block and one InnerException block.
        /// </summary>
        void CurrentDomain_UnhandledException(object? sender, UnhandledExceptionEventArgs? e)
        {
            if(e.ExceptionObject is Exception ex)            
            {
                SentrySdk.CaptureException(ex);
                SentrySdk.FlushAsync(TimeSpan.FromSeconds(2)).Wait();
            }

            // 1. 构建要写入的字符串
            System.Text.StringBuilder dumpBuilder = new System.Text.StringBuilder();

            // 细节 A：补充应用程序与运行时上下文信息
            dumpBuilder.AppendLine("Application crash information:");
            dumpBuilder.AppendLine($"Version: {versionText}    ReleaseDate: {releaseDate}");
            dumpBuilder.AppendLine($"====================================================");
            dumpBuilder.AppendLine($"Assembly: {Assembly.GetEntryAssembly()?.GetName().Name}");
            dumpBuilder.AppendLine($"BaseDirectory: {AppContext.BaseDirectory}");
            dumpBuilder.AppendLine($"IsTerminating: {e.IsTerminating}\r\n");

            // 细节 B：递归遍历内部异常
            if (e.ExceptionObject is Exception rootException)
            {
                // 特殊处理：如果根异常本身就是 TypeInitializationException，补个标记
                if (rootException is TypeInitializationException)
                {
                    dumpBuilder.AppendLine("This is a TypeInitializationException.");
                }

                int level = 0;
                Exception? current = rootException;
                while (current != null)
                {
                    string tag = level == 0 ? "Exception" : "InnerException";
                    dumpBuilder.AppendLine($"{tag}: {current.Message}");
                    dumpBuilder.AppendLine($"StackTrace: {current.StackTrace}");
                    dumpBuilder.AppendLine("----------------------------------------------------");

                    current = current.InnerException;
                    level++;
                }
            }
            else
            {
                // 非常规异常对象兜底
                dumpBuilder.AppendLine($"Non-Exception Object: {e.ExceptionObject}");
            }

            string dumpString = dumpBuilder.ToString();

            // 2. 输出到 TraceListener
            System.Diagnostics.Trace.TraceError(dumpString);

            // 3. 输出到本地文件
            try
            {
                string appConfigSaveFolderPath =
                         ApplicationTool.GetAppCrushInfoSavePath();

                // WriteAllText replaces any earlier dump at this path.
                File.WriteAllText(appConfigSaveFolderPath, dumpString);
            }
            catch (Exception fileEx)
            {
                // A failed write is only traced, so the crash handler itself does not throw.
                System.Diagnostics.Trace.TraceError("Failed to write crash dump file: " + fileEx.Message);
            }

        }
        /// <summary>
        /// The exception is reported to Sentry and traced first; SetObserved then marks it as
        /// handled for the task scheduler.
        /// </summary>
        void TaskScheduler_UnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
        {
            SentrySdk.CaptureException(e.Exception);
            SentrySdk.FlushAsync(TimeSpan.FromSeconds(2)).Wait();
            Trace.TraceWarning("task exception: " + e.Exception);
            e.SetObserved();
        }

        /// <summary>
        /// Setting Handled to true keeps the dispatcher running, so an exception on the UI thread
        /// is reported but does not end the app.
        /// </summary>
        void App_DispatcherUnhandledException(object? sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs? e)
        {
            SentrySdk.CaptureException(e.Exception);
            // Wait blocks the calling thread, here the UI thread, for up to two seconds while
            // Sentry flushes.
            SentrySdk.FlushAsync(TimeSpan.FromSeconds(2)).Wait();
            Trace.TraceWarning("app dispatcher exception: " + e.Exception);
            e.Handled = true;
        }

        /// <summary>
        /// 判断进程是否已启动
        /// </summary>
        /// <returns></returns>
        private bool ProcessHasBeenlaunched(StartupEventArgs? e, bool showMainWindow)
        {
            // Returns true when another copy of this executable runs in the same session, after
            // forwarding this launch to that copy. It returns false, letting this launch continue
            // as the first copy, when there is no other copy or when process enumeration throws.
            // If the running copy's titled window is found, a JSON command is sent to its main
            // window; for a sign-in redirect carrying action=open and a code, the raw argument is
            // written to a file instead. Otherwise a WM_APP thread message or a foreground switch
            // is used.
            Trace.TraceInformation("====================AllaZo Record Staup===============");

            // 检查当前用户是否是管理员
            WindowsIdentity identity = WindowsIdentity.GetCurrent();
            WindowsPrincipal principal = new WindowsPrincipal(identity);
            if (principal.IsInRole(WindowsBuiltInRole.Administrator))
            {
                Trace.TraceInformation("---------Is Use Administrator----------");
                IsAdministrator = true;
            }
            else
            {
                Trace.TraceInformation("---------Is Not Use Administrator----------");
            }

            try
            {
                var Processes = Process.GetProcesses();
                string AppProcessName = Process.GetCurrentProcess().ProcessName;
                int AppSessionId = Process.GetCurrentProcess().SessionId;

                // Matching is by process name within the current session, so any other process
                // with the same executable name in this session counts as a running copy. Count() > 1
                // works because the current process is always in the list.
                var bArray = from p in Processes where p.ProcessName == AppProcessName && p.SessionId == AppSessionId select p;

                if ((bArray != null) && (bArray.Count() > 1))
                {
                    Trace.TraceWarning("program has started");
                    // 获取已经运行的进程
                    Process? runningInstance = bArray.FirstOrDefault(p => p.Id != Process.GetCurrentProcess().Id);
                    if (runningInstance != null)
                    {
                        if (showMainWindow)
                        {
                            //已经有窗口登陆激活了
                            var urlParams = new[] { "com.calrivio.allazo.oauthredirecturl:///action=Show" };

                            if (e != null)
                            {
                                if (e.Args.Any())
                                {
                                    urlParams = e.Args;
                                }
                            }
                            // 保存启动参数

                            if (urlParams != null && urlParams.Any())
                            {
                                bool isCompaign = false;
                                // Example: a first argument using the redirect scheme with the
                                // query action=open&code=abc sets isCompaign. action=open without
                                // a code, or any other scheme, leaves it false.
                                if (Uri.TryCreate(urlParams[0], UriKind.Absolute, out var uri))
                                {
                                    if (uri.Scheme.Equals("com.calrivio.allazo.oauthredirecturl", StringComparison.OrdinalIgnoreCase))
                                    {
                                        NameValueCollection queryParameters = HttpUtility.ParseQueryString(uri.Query);
                                        // Extract the action and code from the parsed URL
                                        string action = queryParameters["action"];
                                        string? code = queryParameters["code"];
                                        if (action == "open" && !String.IsNullOrEmpty(code))
                                        {
                                            isCompaign = true;
                                        }
                                    }
                                }
                                // The window is found by its localized title and kept only if the
                                // running copy owns it, so another process's window with the same
                                // title is ignored.
                                IntPtr handle = IntPtr.Zero;
                                if (handle == IntPtr.Zero)
                                {
                                    handle = NativeSharedMethods.FindWindow(null, Resource.Utilities.ResourceManager.GetResourceValue("Software_Name_Main"));
                                    NativeSharedMethods.GetWindowThreadProcessId(handle, out uint processId);
                                    if (processId != runningInstance.Id)
                                    {
                                        handle = IntPtr.Zero;
                                    }
                                }

                                if (handle != IntPtr.Zero)
                                {
                                    if (isCompaign)
                                    {
                                        // In the redirect case, the raw first argument is left in
                                        // a file in the config folder instead of being sent as a
                                        // message, and no foreground switch follows.
                                        string dd = Path.Combine(ApplicationTool.GetAppConfigSaveFolderPath(), "{697FBA09-DCFF-4266-AD1B-2423F75BD3BB}.dat");
                                        if (e.Args.Any())
                                        {
                                            File.WriteAllText(dd, e.Args[0]);
                                        }
                                    }
                                    else
                                    {
                                        // A zero or negative handle skips sending and falls
                                        // through to the thread-message path below.
                                        int mainHwnd = CommonWindowTool.GetMainHwnd();
                                        if (mainHwnd > 0)
                                        {
                                            IntPtr home = new IntPtr(mainHwnd);
                                            if (urlParams[0].StartsWith("allazo://"))
                                            {

                                                User32.RegisterWindowMessage("toallazo");
                                                // The dictionary has the same shape that
                                                // ParseAllazoUri gives the first copy in
                                                // Application_Startup, so both copies see the same
                                                // keys.
                                                var keyValuePairs = ParseAllazoUri(e.Args[0]);
                                                Win32API.SendMessage(home, calriVioJsonConvert.SerializeObject(keyValuePairs, null), 0);
                                            }
                                            else if (urlParams[0] == "-f")
                                            {
                                                Dictionary<string, object> keyValuePairs = new Dictionary<string, object>();
                                                // urlParams[1] is the project path exactly as given;
                                                // it is not reduced to a folder the way
                                                // Application_Startup does for its own -f.
                                                keyValuePairs.Add("OpenProject", urlParams[1]);
                                                Win32API.SendMessage(home, calriVioJsonConvert.SerializeObject(keyValuePairs, null), 0);
                                            }
                                            else
                                            {
                                                Dictionary<string, object> keyValuePairs = new Dictionary<string, object>();
                                                keyValuePairs.Add("command", "wakeup");
                                                Win32API.SendMessage(home, calriVioJsonConvert.SerializeObject(keyValuePairs, null), 0);
                                            }
                                            return true;
                                        }
                                    }

                                }

                                // Reached when no message was sent. A copy whose process reports
                                // no main window handle gets WM_APP on its first thread, which its
                                // ThreadPreprocessMessage hook handles. A copy with a handle is
                                // brought forward, unless this launch was a redirect.
                                if (runningInstance.MainWindowHandle == IntPtr.Zero)
                                {
                                    Win32API.PostThreadMessage(runningInstance.Threads[0].Id, WM_APP, IntPtr.Zero, IntPtr.Zero);
                                }
                                else if (!isCompaign)
                                {
                                    Win32API.HandleRunningInstanceForeground(runningInstance);
                                }
                            }
                        }
                    }
                    // True even when nothing could be forwarded, so a detected second copy always
                    // stops starting.
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception msg)
            {
                Trace.TraceError("GetDeviceItem Processes Exception, message:" + msg.Message);
                return false;
            }
        }

        /// <summary>
        /// Turns an allazo link into a command dictionary: the host becomes "command", and each
        /// query pair is added as a string. Example: host record with the query mode=full&amp;x=1
        /// gives command=record, mode=full and x=1. A query key named command overwrites the host
        /// value. Repeated keys arrive comma-joined, and a value with no key, as in a bare flag, is
        /// dropped. An unparsable string throws from the Uri constructor.
        /// </summary>
        static Dictionary<string, object> ParseAllazoUri(string uriString)
        {
            Dictionary<string, object> output = new Dictionary<string, object>();
            // Parse the URL
            Uri uri = new Uri(uriString);

            // Get the host as the command
            string command = uri.Host;
            output["command"] = command;

            // Get the query string and parse it into a collection
            NameValueCollection queryParameters = HttpUtility.ParseQueryString(uri.Query);

            // Return the key-value pairs
            foreach (var key in queryParameters.AllKeys)
            {
                if (key != null)
                {
                    output[key] = queryParameters[key];
                }
            }

            return output;
        }

        /// <summary>
        /// Builds the container first, because everything after it resolves services from it. It
        /// then syncs auto-start with the setting, deletes two marker files from the config folder,
        /// registers the file types and the allazo protocol, and prepares tracing. Last it fills
        /// SoftwareInfo and the version fields used by the crash dump, and hooks
        /// ComponentDispatcher so a WM_APP from a later copy can restore the window.
        /// </summary>
        void Init()
        {
            ConfigureServices();
            // Created here so input counting runs before RecorderTools reads the counts at stop.
            SPrism.ServiceLocator.GetInstance<IInputCaptureService>();

            // Auto-start is set or cleared on every start so it matches the saved setting.
            if (ConfigTool.Instance.GetValueOfNode<bool>(CRootKey.UserSetting, CSecondNodeKey.AutoStartup))
            {
                AutoStartupTool.SetMeAutoStart(true);
            }
            else
            {
                AutoStartupTool.SetMeAutoStart(false);
            }

            string trackPath = Path.Combine(ApplicationTool.GetAppConfigSaveFolderPath(), "{8DF67EAC-4341-4D07-87F3-605ASDASD123}.dat");
            if (File.Exists(trackPath))
            {
                File.Delete(trackPath);
            }

            string trackIconChangePath = Path.Combine(ApplicationTool.GetAppConfigSaveFolderPath(), "{8DF67EAC-4341-4332-87F3-A11B549F78E3}.dat");
            if (File.Exists(trackIconChangePath))
            {
                File.Delete(trackIconChangePath);
            }

            SetFileOpenApp();
            SetV2FileOpenApp();

            GoogleSubmitManager.AnalysisStartupArguments();
            SoftwareInfo.GetInstallChannelId(_instSrc);

            SoftwareDetailInfo.Instance.WriteInfo();

            // 自动注册协议
            SoftwareDetailInfo.CheckURLProtocl("allazo");

            // A failure here is traced and startup continues.
            try
            {
                initionGAArg();
            }
            catch (Exception ex)
            {
                Trace.TraceError($"initionGAArg Error:{ex}");
            }
            SoftwareInfo.Version = Resource.Utilities.ResourceManager.GetResourceValue("Product_Version");
            SoftwareInfo.ModuleName = SoftwareInfo.MianModuleName;
            versionText = SoftwareInfo.VersionNumber;
            releaseDate= Resource.Utilities.ResourceManager.GetResourceValue("Product_ReleaseDate");
            // The hook sees every message on the UI thread before dispatch, and it is registered
            // once here.
            ComponentDispatcher.ThreadPreprocessMessage += ComponentDispatcher_ThreadPreprocessMessage;

        }

        /// <summary>
        /// Collects tracing context: an OS bucket, a persisted user identifier and the first-open
        /// time. It hands them to IGA4Service and keeps that service in _gA. A major version below
        /// 10 or a build below 18362 gives win7, major 10 with build 22000 or higher gives win11,
        /// and anything else gives win10. Examples: 10.0.19045 is win10, 10.0.22631 is win11, and
        /// 6.1.7601 and 10.0.17763 are both win7.
        /// </summary>
        void initionGAArg()
        {
            string cpu = WindowsTool.GetComputerCpuID(false);
            Version version = new Version(WindowsTool.GetOSInfo("Version"));

            string systemVersion = "win10";
            if (version.Major < 10 || version.Build < 18362)
            {
                systemVersion = "win7";
            }
            else if (version.Major == 10 && version.Build >= 22000)
            {
                systemVersion = "win11";
            }

            // The identifier is created once, from the CPU ID when one is available and a new GUID
            // otherwise, and saved so later starts reuse it.
            string identifier = ConfigTool.Instance.GetValveOfNode<string>(CRootKey.UserIdentifier);
            if (String.IsNullOrEmpty(identifier))
            {
                string cpuID = WindowsTool.GetComputerCpuID(false);
                if (String.IsNullOrEmpty(cpuID))
                {
                    identifier = Guid.NewGuid().ToString();
                }
                else
                {
                    identifier = cpuID;
                }
                ConfigTool.Instance.SetValueOfRootNode(CRootKey.UserIdentifier, identifier, true);
            }

            IGA4Service gA = SPrism.ServiceLocator.GetInstance<IGA4Service>();
            this._gA = gA;

            // The first-open time is stored as DateTime.Now ticks whenever the saved value is
            // missing or not positive, and reused afterwards.
            long firstOpenDate = ConfigTool.Instance.GetValveOfNode<long>(CRootKey.FirstOpenDate);
            if (firstOpenDate <= 0)
            {
                firstOpenDate = System.DateTime.Now.Ticks;
                ConfigTool.Instance.SetValueOfRootNode(CRootKey.FirstOpenDate, firstOpenDate, true);
            }
            gA.SetFirstOpenDate(firstOpenDate);
            gA.SetTraceParameter(Resource.Utilities.ResourceManager.GetResourceValue("Product_Version_GA"), GoogleSubmitManager.trackSource, cpu);
            gA.SetDeviceinfo(systemVersion, cpu);

            //首次进入
            if (ConfigTool.Instance.GetValveOfNode<bool>(CRootKey.ConfigInfo))
            {
                // _FirstOpen follows the ConfigInfo flag; when that flag is false,
                // Application_Startup starts CheckOperation instead.
                _FirstOpen = true;
            }
        }

        private Core.GA4Tracing.IGA4Service _gA;
        /// <summary>
        /// Commands parsed from an allazo first argument. It stays null otherwise, and MainWindow
        /// then gets no command.
        /// </summary>
        private Dictionary<string, object> _commandDIc;
        /// <summary>
        /// The value that follows an intSrc first argument; null when there is none.
        /// </summary>
        private string _instSrc;
        private bool _FirstOpen;
        /// <summary>
        /// Static because the static ConfigureServices sets it. It is true once this process has
        /// tried to start the helper, and OnExit reads it to decide whether a forced kill is
        /// allowed.
        /// </summary>
        private static bool _recordShellStarted;

        /// <summary>
        /// Registers every service and window in one Autofac container and publishes it through
        /// SPrism.ServiceLocator. It then starts the native helper and hands its client to the
        /// camera server, the audio daemon and the Android connection. SingleInstance types are
        /// shared across the process, and the InstancePerLifetimeScope types, resolved from the
        /// root container, end up as one instance each as well. If the helper fails to start within
        /// ten seconds or throws, nothing is injected and startup carries on.
        /// </summary>
        static void ConfigureServices()
        {
            var builder = new ContainerBuilder();
            builder.RegisterType<DataSyncIPCManager>().As<IDataSyncIPCManager>().SingleInstance();
            builder.RegisterType<ProjectDbClient>().As<IProjectDbClient>().SingleInstance();
            builder.RegisterType<AppDbContext>().As<IAppDbContext>().SingleInstance();
            builder.RegisterType<ProjectManager>().As<IProjectManager>().PropertiesAutowired().InstancePerLifetimeScope();
            builder.RegisterType<GA4Service>().As<IGA4Service>().PropertiesAutowired().InstancePerLifetimeScope();
            builder.RegisterType<EditorProcessService>().As<IEditorProcessService>().PropertiesAutowired().InstancePerLifetimeScope();
            builder.RegisterType<CameraServer>().As<ICameraServer>().PropertiesAutowired().InstancePerLifetimeScope();
            builder.RegisterType<RawInputCaptureService>().As<IInputCaptureService>().PropertiesAutowired().InstancePerLifetimeScope();
            builder.RegisterType<BltbitCapture>().As<IVideoCaptureService>().Keyed<IVideoCaptureService>("VideoCapture").PropertiesAutowired().InstancePerLifetimeScope();
            builder.RegisterType<DeviceCaptureServer>().As<IDeviceCaptureService>().Keyed<IDeviceCaptureService>("DeviceCapture").PropertiesAutowired().InstancePerLifetimeScope();
            builder.RegisterType<CaptureDataWriteService>().As<ICaptureDataWriteService>().PropertiesAutowired().InstancePerLifetimeScope();
            // Three keyed registrations of the same encoder give separate instances for display,
            // webcam and audio when resolved by key. An unkeyed resolve returns the last one
            // registered, by Autofac's default.
            builder.RegisterType<RTMPEncodingByFFMPEGService>().As<IRTMPEncodingByFFMPEGService>().Keyed<IRTMPEncodingByFFMPEGService>("Display").PropertiesAutowired().InstancePerLifetimeScope();
            builder.RegisterType<RTMPEncodingByFFMPEGService>().As<IRTMPEncodingByFFMPEGService>().Keyed<IRTMPEncodingByFFMPEGService>("WebCam").PropertiesAutowired().InstancePerLifetimeScope();
            builder.RegisterType<RTMPEncodingByFFMPEGService>().As<IRTMPEncodingByFFMPEGService>().Keyed<IRTMPEncodingByFFMPEGService>("Audio").PropertiesAutowired().InstancePerLifetimeScope();
            builder.RegisterType<Service.MultiMediaRecord.MultiMediaRecord>().As<IMultiMediaRecord>().PropertiesAutowired().InstancePerLifetimeScope();
            builder.RegisterType<BackgroundDBManager>().SingleInstance();
            builder.RegisterType<BGMDBManager>().SingleInstance();
            builder.RegisterType<DeviceDBManager>().SingleInstance();
            builder.RegisterType<FontDBManager>().SingleInstance();
            builder.RegisterType<BackgroundService>().As<IBackgroundService>().PropertiesAutowired().InstancePerLifetimeScope();
            builder.RegisterType<BGMService>().As<IBGMService>().PropertiesAutowired().InstancePerLifetimeScope();
            builder.RegisterType<MainWindow>().PropertiesAutowired().InstancePerLifetimeScope();
            builder.RegisterType<MessageWindow>().PropertiesAutowired().InstancePerLifetimeScope();
            builder.RegisterType<EventAggregator>().As<IEventAggregator>().PropertiesAutowired().InstancePerLifetimeScope();
            builder.RegisterType<View.Windows.CameraWindow>().PropertiesAutowired().InstancePerLifetimeScope();
            builder.RegisterType<DeviceAudioCapture>().PropertiesAutowired().InstancePerLifetimeScope();
            builder.RegisterType<DeviceService>().As<IDeviceService>().PropertiesAutowired().InstancePerLifetimeScope();
            builder.RegisterType<FontService>().As<IFontService>().PropertiesAutowired().InstancePerLifetimeScope();
            builder.RegisterType<RecordShellClient>().SingleInstance();
            var container = builder.Build();
            // From here on, ServiceLocator lookups anywhere in the app resolve from this
            // container.
            SPrism.ServiceLocator.SetProvider(() => new AutofacServiceLocator(container));

            // 初始化 RecordShellClient 并注入到 CameraServer
            try
            {
                // Any process already running under the helper's name is killed before a new one
                // is started. A second copy never reaches this line, because Application_Startup
                // returns before Init for it.
                KillRecordShell();
                // Set before Start, so OnExit may force-kill even when Start throws.
                _recordShellStarted = true;
                var shellClient = SPrism.ServiceLocator.GetInstance<RecordShellClient>();
                // Start waits up to 10000 ms for the helper.
                if (shellClient.Start(timeoutMs: 10000))
                {
                    Trace.TraceInformation("[App] RecordShellClient started, InstanceId: " + shellClient.InstanceId);
                    shellClient.LogInit(ApplicationTool.GetErrorLogPath());
                    (SPrism.ServiceLocator.GetInstance<ICameraServer>() as CameraServer)?.SetRecordShellClient(shellClient);
                    AudioCaptureDaemon.Instance.SetRecordShellClient(shellClient);
                    Trace.TraceInformation("[App] RecordShellClient injected into CameraServer");
                    // 注入到 AndroidScrcpyConnection，用于发送 SWAP_PUSH_AUDIO_SOURCE 命令切换音频源
                    AndroidScrcpyConnection.Instance.ShellClient = shellClient;
                    Trace.TraceInformation("[App] RecordShellClient injected into AndroidScrcpyConnection");
                }
                else
                {
                    Trace.TraceWarning("[App] RecordShellClient failed to start, will use legacy encoding path");
                }
            }
            catch (Exception ex)
            {
                Trace.TraceWarning("[App] RecordShellClient start error: " + ex.Message);
            }
        }

        /// <summary>
        /// Shuts the helper down before the base exit, using a forced kill only if disposing the
        /// client throws. The exception handlers are then removed, and this process's own
        /// undo-cache folder under the temp path is deleted.
        /// </summary>
        protected override void OnExit(ExitEventArgs e)
        {
            // 先停进程（快速，让 C++ 有机会自己清理）
            // 优先正常关闭 C++RecordShell 进程，若失败则强制杀死
            try
            {
                var shellClient = SPrism.ServiceLocator.GetInstance<RecordShellClient>();
                shellClient?.Dispose();
                Trace.TraceInformation("[App] RecordShellClient disposed");
            }
            catch (Exception ex)
            {
                Trace.TraceWarning("[App] RecordShellClient dispose error: " + ex.Message);
                // 正常关闭失败，强制杀死（兜底）
                // A launch that built no container started no helper, so it leaves the running
                // copy's helper alone.
                if (_recordShellStarted) KillRecordShell();
            }

            // 取消订阅未处理异常
            AppDomain.CurrentDomain.UnhandledException -= CurrentDomain_UnhandledException;
            base.DispatcherUnhandledException -= App_DispatcherUnhandledException;
            System.Threading.Tasks.TaskScheduler.UnobservedTaskException -= TaskScheduler_UnobservedTaskException;
            Trace.TraceInformation("---------------------" + Path.GetFileNameWithoutExtension(AppDomain.CurrentDomain.FriendlyName) + " Exit---------------------\r\n");

            // 清理当前进程撤销缓存
            try
            {
                // The folder is keyed by process ID, as in %TEMP%\AllaZo\UndoCache\4312, so copies
                // running side by side each delete only their own.
                string pidCacheDir = Path.Combine(
                    Path.GetTempPath(), AppID, "UndoCache",
                    System.Diagnostics.Process.GetCurrentProcess().Id.ToString());
                if (Directory.Exists(pidCacheDir))
                    Directory.Delete(pidCacheDir, true);
            }
            catch (Exception ex)
            {
                Trace.TraceWarning($"Failed to clean up undo cache: {ex}");
            }

            base.OnExit(e);
        }

        /// <summary>通过进程名直接杀死所有 C++RecordShell 进程</summary>
        private static void KillRecordShell()
        {
            // Matches by process name across the machine, so the list is not limited to this app's
            // helper. An exception from any Kill ends the loop, and the remaining processes are
            // left running.
            try
            {
                var procs = Process.GetProcessesByName("C++RecordShell");
                foreach (var p in procs)
                {
                    p.Kill();
                    Trace.TraceInformation($"[App] Force killed C++RecordShell PID: {p.Id}");
                }
            }
            catch (Exception ex)
            {
                Trace.TraceWarning("[App] Force kill C++RecordShell failed: " + ex.Message);
            }
        }

        /// <summary>
        /// Runs for every UI-thread message but acts only on WM_APP. When MainWindow allows it, the
        /// window is restored and shown, and a window that was loaded but hidden also gets its
        /// microphone state and position back. Turning Topmost on and then off lifts the window
        /// above others without leaving it pinned, and SetForegroundWindow is put off to a later
        /// dispatcher turn.
        /// </summary>
        private void ComponentDispatcher_ThreadPreprocessMessage(ref MSG msg, ref bool handled)
        {
            int message = (int)WM_APP;
            if (msg.message == message)
            {
                MainWindow dialog = SPrism.ServiceLocator.GetInstance<MainWindow>();
                if (dialog.isCanOparateWindow)
                {
                    Trace.TraceInformation("Active record window.");

                    dialog.WindowState = WindowState.Normal;
                    // Read before Show, because Show changes IsVisible.
                    bool willRestore = dialog.IsLoaded && !dialog.IsVisible;
                    dialog.Show();
                    if (willRestore)
                    {
                        dialog.RestoreMicphone();
                        dialog.InitialWindowPosition();  // 使用新尺寸重新定位
                    }
                    dialog.Activate();
                    dialog.Topmost = true;
                    dialog.Topmost = false;
                    this.Dispatcher.BeginInvoke((Action)(() =>
                    {
                        NativeSharedMethods.SetForegroundWindow(dialog.Handle);
                    }));
                }
            }
        }


        /// <summary>
        /// Associates the first project extension with this executable, using the executable itself
        /// as the icon, on every start.
        /// </summary>
        void SetFileOpenApp()
        {
            var extendName = ".focusseewin";
            var exePath = System.Windows.Forms.Application.ExecutablePath;

            var info = new FileTypeRegInfo(extendName);

            info.Description = "focussee project file";
            info.ExePath = exePath;
            info.ExtendName = extendName;
            info.IconPath = exePath;
            var register = new FileTypeRegister();
            FileTypeRegister.RegisterFileType(info);
        }

        /// <summary>
        /// Associates .allazoproj with this executable only when fs_project.ico sits next to it,
        /// then refreshes the shell icon cache so the new icon shows.
        /// </summary>
        void SetV2FileOpenApp()
        {
            var extendName = ".allazoproj";
            var exePath = System.Windows.Forms.Application.ExecutablePath;
            var iconPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "fs_project.ico");
            if (File.Exists(iconPath))
            {
                var info = new FileTypeRegInfo(extendName);

                info.Description = "focussee project file";
                info.ExePath = exePath;
                info.ExtendName = extendName;
                info.IconPath = iconPath;
                var register = new FileTypeRegister();
                FileTypeRegister.RegisterFileType(info);
                FileTypeRegister.RefreshIconCache();
            }
        }

        /// <summary>
        /// 处理驱动安装模式
        /// </summary>
        private void RunDriverInstallationMode(string[] args)
        {
            // Expected form: --install-drivers followed by a system version. A missing or
            // non-numeric version skips the install and only shuts down. On success or a skipped
            // install, the finally block requests shutdown; an exception exits the process with
            // code 2.
            try
            {
                this.ShutdownMode = ShutdownMode.OnExplicitShutdown; // 改为显式关闭模式
                

                Console.WriteLine(" 进入驱动安装模式...");
                if (args.Length > 1 && int.TryParse(args[1], out int systemVersion))
                {
                    DriverInstaller.Init(systemVersion, true);
                    DriverInstaller.Start(null);
                }

            }
            catch (Exception ex)
            {
                Console.WriteLine(" 安装过程异常: " + ex.Message);
                Environment.Exit(2); // 错误退出码
            }
            finally
            {
                this.Shutdown(); // 确保进程退出
            }
        }

        /// <summary>
        /// App.Current
        /// </summary>
        public new static App Current = (App)Application.Current;
    }
}
