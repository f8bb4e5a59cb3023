/*
 * Hosts the survey inside a CustomWindow: when the window loads, it builds a
 * QuestionnaireViewModel with cancel and submit callbacks, puts a QuestionnaireView into Control
 * and mirrors that view's size into WindowWidth and WindowHeight. The cancel callback marks
 * IsCancel and closes the window captured on load; the submit callback writes a marker file,
 * messages running processes found by name and stores the questionnaire version in configuration.
 * OnLoadedCommand must run before closing, since OnClosing reads the view model it creates.
 */
using Core.UMS;
using Module.AnyQuestionnaire;
using Module.AnyQuestionnaire.Model;
using Module.AnyQuestionnaire.ViewModels;
using Module.AnyQuestionnaire.Views;
using Resource.Animations;
using Resource.Utilities;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using UI.Controls.Controls;
using Utilities;
using Utilities.AppTool;
using Utilities.Config;
using Utilities.Win32;

namespace VidHacker_Common.ViewModel
{
    public class QuestionWindowViewModel : ModuleBase
    {
        /// <summary>
        /// Tells whether the survey was opened automatically or by the user; sent along as
        /// "Way:Pop" or "Way:Click".
        /// </summary>
        private string wayLabel;

        private UserControl _control;

        public UserControl Control
        {
            get { return _control; }
            set { SetProperty(ref _control, value); }
        }

        private double _windowHeight;

        public double WindowHeight
        {
            get { return _windowHeight; }
            set { SetProperty(ref _windowHeight, value); }
        }

        private double _windowWidth;

        public double WindowWidth
        {
            get { return _windowWidth; }
            set { SetProperty(ref _windowWidth, value); }
        }

        /// <summary>
        /// Set only when the questionnaire reports a false result, so closing after that skips the
        /// close tracking.
        /// </summary>
        public bool IsCancel { get; private set; }

        public ICommand OnLoadedCommand { get; set; }
        public ICommand OnClosingCommand { get; set; }

        QuestionnaireViewModel _QVM;

        private bool isPop;
        private CustomWindow _window;
        /// <summary>
        /// Message number passed to SendMessage for each target process window.
        /// </summary>
        public const int data = 37140;//0x9114

        public QuestionWindowViewModel(bool isPop)
        {
            this.isPop = isPop;

            OnLoadedCommand = new Module.AnyQuestionnaire.Bindable.RelayCommand<RoutedEventArgs>((o) =>
            {
                OnLoaded(o);
            });

            OnClosingCommand = new Module.AnyQuestionnaire.Bindable.RelayCommand<CancelEventArgs>((o) =>
            {
                OnClosing(o);
            });
        }

        private void OnClosing(CancelEventArgs o)
        {
            // Tracks a close only when the user leaves on the first question and the window was
            // not closed by the cancel callback.
            if (_QVM.CurrentQIdx == 0 && !IsCancel)
            {
                _gA4.Tracing("Survey", "Survey_Home_Button", "Button:Close");
            }
        }

        private void OnLoaded(RoutedEventArgs args)
        {
            if (args.Source != null)
            {
                // The window comes from the event source; if that is not a CustomWindow, _window
                // stays unset.
                var cu = args.Source as CustomWindow;
                if (cu != null)
                {
                    _window = cu;
                }
            }
            if (isPop)
            {
                wayLabel = "Pop";
            }
            else
            {
                wayLabel = "Click";
            }

            string languageLabel = LanguageSwitchTool.Instance.LanguageSortHandName;

            _QVM = new QuestionnaireViewModel(languageLabel, GetUserObtainedSendModel(), (ret) =>
            {
                if (!ret)
                {
                    IsCancel = true;
                    _window.Close();
                }
            }, (submit) =>
            {
                // On submit the marker file and message go out first; the version values are saved
                // only when a main window exists.
                if (submit == true)
                {
                    Window pweWindow = Application.Current.MainWindow;
                    SendMessage();
                    if (pweWindow != null)
                    {
                        ConfigTool.Instance.SetValueOfSecondNode(CRootKey.Configuration, CSecondNodeKey.LastShowedQuestionId, QuestionnaireManager.Instance.Version);
                        ConfigTool.Instance.SetValueOfSecondNode(CRootKey.Configuration, CSecondNodeKey.LastShowedQuestionIdEditor, QuestionnaireManager.Instance.Version);
                    }
                }
            }, new LoadAnimation2() { colorBrush1 = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.White), colorBrush2 = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.White), colorBrush3 = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.White) }, $"Way:{wayLabel}");
            // Initial window size is taken from the view's declared size; later changes arrive
            // through Control_SizeChanged.
            QuestionnaireView _QV = new QuestionnaireView();
            WindowHeight = _QV.Height;
            WindowWidth = _QV.Width;
            _QV.DataContext = _QVM;
            _QV.SizeChanged += Control_SizeChanged;
            Control = _QV;
        }

        private void SendMessage()
        {
            try
            {
                // Writes a marker file in the app config folder. The returned stream is
                // disposed at once, so the file handle is released.
                File.Create(Path.Combine(ApplicationTool.GetAppConfigSaveFolderPath(), $"question{1}")).Dispose();
            }
            catch (System.Exception)
            {
                Trace.TraceInformation("Create SendMessage File Error!");
            }
            // An empty COPYDATASTRUCT is sent, so the message number alone carries the signal to
            // each process found under the two names; when none are running, nothing is sent.
            Win32API.COPYDATASTRUCT cd = new Win32API.COPYDATASTRUCT();
            Process[] mainProcess = Process.GetProcessesByName("AllaZo");
            Process[] editorProcess = Process.GetProcessesByName("AllaZoEditor");
            foreach (var item in mainProcess)
            {
                Win32API.SendMessage(item.MainWindowHandle, data, IntPtr.Zero, ref cd);
            }
            foreach (var item in editorProcess)
            {
                Win32API.SendMessage(item.MainWindowHandle, data, IntPtr.Zero, ref cd);
            }
        }

        /// <summary>
        /// Builds the user data for the survey: paid is "1" for paid accounts and "0" otherwise,
        /// and country comes from the tracking helper.
        /// </summary>
        private questionsendmodel GetUserObtainedSendModel()
        {
            string paid = "0";
            string userid = ""; // 邮箱号的加密串

            string emailStr = ""; // 邮箱号
            if (UMSCenter.UserType == UserType.Paid)
            {
                paid = "1";
            }
            return new questionsendmodel()
            {
                paid = paid,
                userid = userid, // 邮箱号的加密串
                email = emailStr, // 邮箱号
                product = "FS",
                country = _gA4.getCountry(),
                version = "FS-Survey20260331" // 问卷构建的版本号
            };
        }

        /// <summary>
        /// Keeps the host window the same size as the survey view whenever the view resizes.
        /// </summary>
        private void Control_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            WindowWidth = e.NewSize.Width;
            WindowHeight = e.NewSize.Height;
        }
    }
}
