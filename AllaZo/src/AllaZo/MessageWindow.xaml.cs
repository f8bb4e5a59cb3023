/*
 * This window is the receiving end of the application's inter-process messages. Once its handle
 * exists, it records itself as the "Main" process in the shared project sync file. It also lets
 * WM_COPYDATA and the registered "toallazo" message through the UIPI message filter and installs
 * WndProc1 as a hook. WndProc1 offers each message first to the data-sync manager, then to the
 * hotkey IPC manager, and finally decodes WM_COPYDATA JSON into commands that start a recording,
 * import a video, wake the recorder window or open a project.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Interop;
using VidHacker_Common.Utilities.InterProcessCommunicate;
using System.Windows.Threading;
using VidHacker_Common.Model;
using VidHacker_Common.Utilities;
using VidHacker_Common.View;
using Service.HotKeyRegister;
using Utilities.AppTool;
using Core.Json;
using SPrism = Project.Structure.SPrism;
using Microsoft.Win32;
using Newtonsoft.Json;
using System.Dynamic;
using System.Linq.Expressions;
using Utilities.Win32;
using VidHacker_Recorder;
using EasyHook;

namespace AllaZo
{
    /// <summary>
    /// Interaction logic for MessageWindow.xaml
    /// </summary>
    public partial class MessageWindow : Window
    {
        const int WM_COPYDATA = 0x004A;
        string msgname = "toallazo";
        /// <summary>
        /// Set from RegisterWindowMessage(msgname); every process registering the same name gets
        /// the same message ID, so senders can target it.
        /// </summary>
        int ipc_msg;
        // This window is the "Main" entry of the sync file, so data-sync posts arrive here.
        private readonly IDataSyncIPCManager dataSync = SPrism.ServiceLocator.GetInstance<IDataSyncIPCManager>();
        private LoadingWindow _loadingWindow;
        public MessageWindow()
        {
            InitializeComponent();
            HotkeyIPCManager.Instance.InitReceive();
        }
        private void Window_SourceInitialized(object sender, EventArgs e)
        {

            HKService.Instance.InitMain(this);

            // The native handle only exists from SourceInitialized on, so registration and hooking
            // happen here rather than in the constructor.
            IntPtr mainHwnd = new WindowInteropHelper(this).Handle;
            HwndSource mainWindowSrc = System.Windows.Interop.HwndSource.FromHwnd(mainHwnd);
            HKService.Instance.CheckHotKey();

            // Without an HwndSource, the sync file is not updated and no filter or hook is
            // installed, so this window receives no IPC.
            if (mainWindowSrc != null)
            {
                CreateMainProcess(mainHwnd.ToInt32());
                ipc_msg = global::Utilities.Win32.User32.RegisterWindowMessage(msgname);
                global::Utilities.Win32.User32.ChangeWindowMessageFilter(WM_COPYDATA, (uint)global::Utilities.Win32.User32.ChangeWindowMessageFilterFlags.MSGFLT_ADD);
                global::Utilities.Win32.User32.ChangeWindowMessageFilter(ipc_msg, (uint)global::Utilities.Win32.User32.ChangeWindowMessageFilterFlags.MSGFLT_ADD);

                HwndSourceHook hsh = new HwndSourceHook(WndProc1);
                mainWindowSrc?.AddHook(hsh);
            }
        }
        /// <summary>
        /// Performs a read-modify-write of the shared sync file. A missing file or a null result
        /// starts a fresh list, and any earlier "Main" entry is removed before this one is added,
        /// so exactly one "Main" entry remains, holding the current process ID and window handle.
        /// </summary>
        private void CreateMainProcess(int handle)
        {
            ProjectList projectList = null;
            string projSyncFile = ApplicationTool.GetProjectSyncFile();
            string projPath = "Main";
            ProcessModel model = new ProcessModel();
            model.projectname = projPath;
            model.processID = System.Diagnostics.Process.GetCurrentProcess().Id;
            model.MainHwnd = handle;

            if (File.Exists(projSyncFile))
            {
                projectList = calriVioJsonConvert.DeserializeObject<ProjectList>(File.ReadAllText(projSyncFile));
            }
            if (projectList == null)
            {
                projectList = new ProjectList();
                projectList.processModels = new List<ProcessModel>();
            }
            projectList.processModels.RemoveAll((p) =>
            {
                return p.projectname == projPath;
            });
            projectList.processModels.Add(model);
            string data = calriVioJsonConvert.SerializeObject(projectList);
            File.WriteAllText(projSyncFile, data);
        }

        /// <summary>
        /// Order matters. A message claimed by dataSync returns without setting handled, so WPF
        /// still passes it to later hooks and default processing. Hotkey messages are marked
        /// handled so ProcMessage's value is returned to the sender. Only WM_COPYDATA is decoded
        /// after that.
        /// </summary>
        IntPtr WndProc1(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (dataSync.HandleMessage(hwnd.ToInt32(), msg, lParam, wParam))
            {
                return IntPtr.Zero;
            }
            if (HotkeyIPCManager.Instance.IsHotkeyMessage(msg, lParam))
            {
                // Handled, so the sender's SendMessage gets the answer and not DefWindowProc's.
                handled = true;
                return HotkeyIPCManager.Instance.ProcMessage(wParam, lParam);
            }
            else if (msg == WM_COPYDATA)
            {
                string json = Win32API.GetMessage(msg, lParam);
                // Keys are tested in a fixed order, so a payload that carries both StartNew and
                // command runs only StartNew.
                Dictionary<string, object> ipc = calriVioJsonConvert.DeserializeObject<Dictionary<string, object>>(json);
                if(ipc.ContainsKey("JumpPath")&& ipc.ContainsKey("JumpName"))
                {
                    string JumpPath = ipc["JumpPath"].ToString();
                    string JumpName = ipc["JumpName"].ToString();
                }
                else if (ipc.ContainsKey("StartNew"))
                {
                    int selectType = -1;
                    // The value is turned into text first, so any value whose text parses as an
                    // int is accepted; anything else is silently ignored.
                    if(int.TryParse(ipc["StartNew"].ToString(),out selectType))
                    {
                        // Called directly on this window's thread, unlike the import and wakeup
                        // paths, which are queued on the recorder's dispatcher.
                        SPrism.ServiceLocator.GetInstance<VidHacker_Recorder.MainWindow>().StartNew(selectType);
                    }
                }
                else if (ipc.ContainsKey("command"))
                {
                    // string.Equals(object) is true only when the value is a string that matches
                    // exactly, so "Import" or a non-string value does nothing.
                    if ("import".Equals(ipc["command"]))
                    {
                        // import video. 
                        if (ipc.ContainsKey("url"))
                        {
                            var mainWindow=SPrism.ServiceLocator.GetInstance<VidHacker_Recorder.MainWindow>();
                            // BeginInvoke only queues the import, so the sender's WM_COPYDATA call
                            // returns without waiting for it.
                            VidHacker_Recorder.App.Current.Dispatcher.BeginInvoke(() =>
                            {
                                mainWindow.CallImport(ipc["url"].ToString());
                            });
                        }
                    }
                    else if ("wakeup".Equals(ipc["command"]))
                    {
                        //find and execute the task to wakeup app  
                        VidHacker_Recorder.MainWindow mainWindow = SPrism.ServiceLocator.GetInstance<VidHacker_Recorder.MainWindow>();
                        VidHacker_Recorder.App.Current.Dispatcher.BeginInvoke(() =>
                        {
                            // When the recorder reports it cannot be operated, the wakeup request
                            // is dropped.
                            if (mainWindow.isCanOparateWindow)
                            {
                                mainWindow.WindowState = WindowState.Normal;

                                // Captured before Show changes IsVisible; it is true only for a
                                // window that has loaded but is currently hidden.
                                bool bFirstShow = mainWindow.IsLoaded && !mainWindow.IsVisible;

                                mainWindow.Show();
                                if (bFirstShow)
                                {
                                    //解决开机8启动按快捷键会丢失适配功能 2025-02-17
                                    mainWindow.RestoreMicphone();
                                    mainWindow.InitialWindowPosition();
                                }

                                mainWindow.Activate();
                                // Setting Topmost and then clearing it raises the window above
                                // others without leaving it pinned on top.
                                mainWindow.Topmost = true;
                                mainWindow.Topmost = false;
                                global::Utilities.Win32.NativeSharedMethods.SetForegroundWindow(mainWindow.Handle);
                            }
                        });
                    }
                }
                else if (ipc.ContainsKey("OpenProject"))
                {
                    string path = ipc["OpenProject"].ToString();
                    if (!string.IsNullOrEmpty(path))
                    {
                        // A path to a file is reduced to its containing folder before being
                        // opened.
                        if (!Directory.Exists(path))
                            path = Directory.GetParent(path).FullName;
                        // The loading window is shown only when OnOpenProject reports success; the
                        // url import below is queued either way.
                        if (ProjectTool.OnOpenProject(path))
                        {
                            _loadingWindow = new LoadingWindow();
                            _loadingWindow.SetPath(path);
                            _loadingWindow.Show();
                        }

                        if (ipc.ContainsKey("url"))
                        {
                            VidHacker_Recorder.MainWindow mainWindow = SPrism.ServiceLocator.GetInstance<VidHacker_Recorder.MainWindow>();
                            VidHacker_Recorder.App.Current.Dispatcher.BeginInvoke(() =>
                            {
                                mainWindow.CallImport(ipc["url"].ToString());
                            });

                        }
                    }
                }
            }
            // Every WM_COPYDATA outcome and every other unclaimed message returns zero without
            // setting handled.
            return IntPtr.Zero;
        }
    }
}
