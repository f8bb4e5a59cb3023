/*
 * Hosts a WinForms WebBrowser inside WPF and exposes it through a bindable Url property and three
 * events. The constructor builds the browser, writes a per-process emulation entry to the current
 * user's registry, wires the browser's events and makes the browser the host's Child. Changing Url
 * navigates through OpenUrl. Each completed document is checked and may raise NavigateFailedEvent,
 * while pop-ups either go to NewWindowEvent or are left to the browser.
 */
using System;
using System.Windows;
using System.Windows.Forms.Integration;
using System.Windows.Forms;
using Microsoft.Win32;

namespace UI.Controls.Controls.WinForm
{
    /// <summary>
    /// WFWebBroswer winform web browser host
    /// </summary>
    public class WFWebBroswer : WindowsFormsHost
    {
        #region Variable

        /// <summary>
        /// Created once in the constructor and never replaced; every handler below reads its
        /// Document, StatusText or Version.
        /// </summary>
        private System.Windows.Forms.WebBrowser _webBrowser;

        #endregion

        #region Handler

        /// <summary>
        /// Raised for every Navigating notification of the inner browser, with only the host as
        /// sender, so subscribers cannot see or cancel the target.
        /// </summary>
        public event NavigatingEventHandler? NavigatingEvent;
        public event NavigateFailedEventHandler? NavigateFailedEvent;
        public event NewWindowEventHandler? NewWindowEvent;

        #endregion

        #region Property

        public string Url
        {
            get { return (string)GetValue(UrlProperty); }
            set { SetValue(UrlProperty, value); }
        }
        /// <summary>
        /// The default is null, and the change callback runs only when the stored value actually
        /// changes, so assigning the same Url again does not reload the page.
        /// </summary>
        public static readonly DependencyProperty UrlProperty = DependencyProperty.Register("Url", typeof(string), typeof(WFWebBroswer), new PropertyMetadata(null, OnUrlChanged));
        static void OnUrlChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((WFWebBroswer)d).OpenUrl(e.NewValue?.ToString());
        }

        #endregion

        #region Constructor

        public WFWebBroswer()
        {
            InitWebBrowser();
        }

        #endregion

        #region Help Fucntion

        /// <summary>
        /// webrower init
        /// </summary>
        void InitWebBrowser()
        {
            _webBrowser = new System.Windows.Forms.WebBrowser()
            {
                IsWebBrowserContextMenuEnabled = false,
                WebBrowserShortcutsEnabled = false,
                ScriptErrorsSuppressed = false,
                AllowWebBrowserDrop = false,
            };

            // This must run after the browser is created, because the value it writes is chosen
            // from the browser's own Version.
            SetIEKernel();
            _webBrowser.Navigating += (s, e) =>
            {
                NavigatingEvent?.Invoke(this);
            };

            _webBrowser.Navigated += _webBrowser_Navigated;

            _webBrowser.DocumentCompleted += _webBrowser_DocumentCompleted;
            _webBrowser.NewWindow += _webBrowser_NewWindow;
            Child = _webBrowser;
        }

        /// <summary>
        /// Set Broswer Internet Explore Kernel
        /// between resistend version 7-11
        /// </summary>
        void SetIEKernel()
        {
            if(_webBrowser.Version == null)
            {
                System.Diagnostics.Trace.TraceWarning("IE version is null.");
                return;
            }
            //get Part of version
            var version = _webBrowser.Version.Major;
            // Maps the major version to the value written to the registry: for example, Major 10
            // gives 10001, and any major below 8 falls through to 7000.
            int browserVersion;
            if(version>= 11)
            {
                //IE11 & edge
                browserVersion = 11001;
            }
            else if(version == 10)
            {
                //IE10
                browserVersion = 10001;
            }
            else if(version == 9)
            {
                //IE9
                browserVersion = 9999;
            }
            else if(version == 8)
            {
                //IE8
                browserVersion = 8888; ;
            }
            else
            {
                //IE7
                browserVersion = 7000;
            }
            try
            {
                // Opened for writing under the current user; if the key does not exist, nothing is
                // written and no error is raised.
                using(RegistryKey? key = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\Internet Explorer\Main\FeatureControl\FEATURE_BROWSER_EMULATION", true)){
                    if(key !=  null)
                    {
                        // The value name is the app domain's friendly name, so the entry applies
                        // per executable name rather than per control, and each new host writes it
                        // again.
                        key.SetValue(AppDomain.CurrentDomain.FriendlyName, browserVersion, RegistryValueKind.DWord);
                        key.Close();
                    }
                };
            }
            catch(Exception ex)
            {
                System.Diagnostics.Trace.TraceWarning("set registry value of <" + GetType().Name + "> failed: " + ex.Message);
            }
        }

        private void _webBrowser_Navigated(object? sender, WebBrowserNavigatedEventArgs e)
        {
            if(_webBrowser.Document == null)
            {
                return;
            }
            _webBrowser.Document.BackColor = System.Drawing.Color.Empty;

            // A handler is added on each navigation that yields a Document; marking every script
            // error as handled keeps the browser from reporting it itself.
            _webBrowser.Document.Window.Error += (s1, e1) =>
            {
                e1.Handled = true;
            };

        }

        private void _webBrowser_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            CheckIsNavigateError();
            
        }

        /// <summary>
        /// Is Error 
        /// </summary>
        /// <returns>when viewing error returns true otherwise false </returns>
        private bool CheckIsNavigateError()
        {
            // Starts as a failure and is cleared only when all three tests pass; a Document with
            // no Url makes the lifted Port comparison false, so that counts as a failure.
            var result = true;
            var uri = _webBrowser.Document?.Url;
            if(uri?.Port >= 0 && !uri!.Host.EndsWith(".dll") && (uri.LocalPath != "//"))
            {
                result = false;
            }
            if(result == true)
            {
                RaiseErrorEvent();
            }
            return result;
        }

        void RaiseErrorEvent()
        {
            NavigateFailedEvent?.Invoke(this,new EventArgs.WFWebBroswerNavigateFailedEventArgs());
        }
        private void _webBrowser_NewWindow(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // The pop-up address is read from StatusText. A pop-up handed to a handler is
            // cancelled, so the browser does not open its own window as well.
            if(string.IsNullOrEmpty(_webBrowser.StatusText))
            {
                // No status text means there is no address to report, so no event fires and the
                // pop-up is left to the browser.
                return;
            }
            e.Cancel = NewWindowEvent != null;
            NewWindowEvent?.Invoke(this, new EventArgs.WFWebBroswerNewWindowArgs() { Uri = _webBrowser.StatusText});
        }
        /// <summary>
        /// Open Url or Page Path
        /// </summary>
        /// <param name="url"></param>
        public void OpenUrl(string url)
        {
            // Null or empty values, including a cleared Url binding, do nothing, so the current
            // page stays shown.
            if(string.IsNullOrEmpty(url))
            {
                return;
            }
                _webBrowser.Navigate(url);
                _webBrowser.Refresh();
            
        }

        #endregion 

        #region Event Handler

        public delegate void NavigatingEventHandler(object sender);
        public delegate void NavigateFailedEventHandler(object sender,EventArgs.WFWebBroswerNavigateFailedEventArgs e);
        public delegate void NewWindowEventHandler(object sender,EventArgs.WFWebBroswerNewWindowArgs e);
        #endregion
    }
}
