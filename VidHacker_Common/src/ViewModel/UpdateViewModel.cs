using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Windows;
using VidHacker_Common;
using VidHacker_Common.View;
using System.Windows.Input;
using Project.Structure.SModel;
using System.IO;
using Utilities.Win32;
using System.Diagnostics;
using Resource.Utilities;
using System.Linq;
using System.Text;
using System.Windows.Controls;
using Utilities.UI;
using Utilities.UI.UI;
using Utilities.TWeb;
using Utilities.ThreadInvoke;
using Core.Downloader.Business;
using Utilities.ProcessOperation;
using Utilities.Exceptions;
using System.Management;
using Utilities.Extensions;
using VidHacker_Common.Utilities;
using VidHacker_Common.Utilities.EventClass;
using VidHacker_Common.Utilities.Events;
using Project.Structure.SEnum;

namespace VidHacker_Common.ViewModel
{
    class UpdateViewModel : ModuleBase
    {
        private bool _isMustUpdate;
        private UpdateView updateView;
        private Downloader _downloder;

        public const int saveDatas = 37139;
        public const int closeApp = 37140;

        public ICommand CommandStart { get; }
        public ICommand CommandRetry { get; }
        public ICommand CommandUpdateFromWebsite { get; }


        private double updateProgress;
        /// <summary>
        /// 下载资源进度
        /// </summary>
        public double UpdateProgress
        {
            get { return updateProgress; }
            set
            {
                updateProgress = value;
                RaisePropertyChanged("UpdateProgress");
            }
        }

        private string downloadText;
        /// <summary>
        /// 下载资源提示文字
        /// </summary>
        public string DownloadText
        {
            get { return downloadText; }
            set
            {
                downloadText = value;
                RaisePropertyChanged("DownloadText");
            }
        }


        private bool isDownloading;
        public bool IsDownloading
        {
            get { return isDownloading; }
            set
            {
                isDownloading = value;
                RaisePropertyChanged("IsDownloading");
            }

        }
        /// <summary>
        /// 是否显示下载失败的面板
        /// </summary>
        private bool isShowDownloadFailedPanel;
        public bool IsShowDownloadFailedPanel
        {
            get { return isShowDownloadFailedPanel; }
            set
            {
                isShowDownloadFailedPanel = value;
                RaisePropertyChanged("IsShowDownloadFailedPanel");
            }
        }

        private TextBlock downloadFailedText;
        /// <summary>
        /// 下载失败文本
        /// </summary>
        public TextBlock DownloadFailedText
        {
            get { return downloadFailedText; }

            set
            {
                downloadFailedText = value;
                RaisePropertyChanged("DownloadFailedText");
            }
        }

        private string _fileName = "allazo-64-v1.7z";
        private string _7zUrl = "https://www.calrivio-resource.example/package/talkeze-64-v1.7z";

        public UpdateViewModel(UpdateView updateView, bool _isMustUpdate, string linkwebhttp)
        {
            _7zUrl = linkwebhttp;
            this.updateView = updateView;
            this.updateView.Closing += UpdateView_Closing;
            this.updateView.Closed += UpdateView_Closed;
            updateView.Loaded += UpdateView_Loaded;
            this._isMustUpdate = _isMustUpdate;

            CommandStart = new RelayCommand(InstallExcute);
            CommandRetry = new RelayCommand(RestyExcute);
            CommandUpdateFromWebsite = new RelayCommand(UpdateFromWebsiteExcute);
            LanguageSwitchTool.Instance.LanguageChangedEvent += Instance_LanguageChangedEvent;
            //第一个参数是纯文本，第二个参数是需要点击之后才有效果的文本
            DownloadFailedText = UITool.CreateClickTextBlock(GetResourceStringValue("Update_Download_Failed"), GetResourceBrushValue("Brush_9"), "{0}", GetResourceStringValue("Update_Link_Official"), CommandUpdateFromWebsite, "StyleFontButton");
        }

        private void Instance_LanguageChangedEvent()
        {
            DownloadText = string.Format(GetResourceStringValue("Update_Downloading"), $"{updateProgress}%");
            DownloadFailedText = UITool.CreateClickTextBlock(GetResourceStringValue("Update_Download_Failed"), GetResourceBrushValue("Brush_9"), "{0}", GetResourceStringValue("Update_Link_Official"), CommandUpdateFromWebsite, "StyleFontButton");
            if (IsDownloading)
            {
                DownloadText = string.Format(GetResourceStringValue("Update_Downloading"), $"{updateProgress}%");
            }
            else
            {
                if (!IsShowDownloadFailedPanel)
                {
                    DownloadText = GetResourceStringValue("Update_Finish");
                }
            }
        }

        private void UpdateView_Loaded(object sender, RoutedEventArgs e)
        {
            StartDownload();
        }
        /// <summary>
        /// 启动下载资源
        /// </summary>
        public void StartDownload()
        {
            //向旧产品发送消息，待接受数据
            SendMessageToExcuteExe(saveDatas);
            Download7z();
        }

        private void UpdateFromWebsiteExcute()
        {
            if (GoogleSubmitManager.utm_source != "MicrosoftStore")
            {
                WebTool.OpenWebPage(GetResourceStringValue("URL_ProductIntroduce"));
            }
            else
            {
                Process.Start(new ProcessStartInfo("ms-windows-store://pdp/?ProductId=YOUR_STORE_PRODUCT_ID") { UseShellExecute = true });
            }
            
        }

        private void RestyExcute()
        {
            Download7z();
        }

        private async void InstallExcute()
        {
            try
            {
                SubmitAction("Install Start","Start");

                string installPath = Path.Combine(Path.GetTempPath(), "calriVio", GetResourceStringValue("Software_Name"));

                CopyFile("Project.Update.exe", "Update.exe", installPath);

                StringBuilder arguments = new StringBuilder();
                arguments.Append($"\"{_tempPath};");
                arguments.Append($"{GetResourceStringValue("Software_Name")};");
                arguments.Append($"{AppDomain.CurrentDomain.BaseDirectory};");
                arguments.Append($"{Path.Combine(global::Utilities.AppTool.ApplicationTool.GetAPPDATAPath(), "ErrorLog")}\"");

                #region 安装错误进程处理
                string message = string.Empty;
                ProcessTool.RunProgress(Path.Combine(installPath, "Update.exe"), arguments.ToString(), true, error =>
                {
                    message = error.Message;
                });

                if (!string.IsNullOrEmpty(message))
                {
                    SubmitAction("Install Errort", $"{message}");
                }

                #endregion
                
                KillApp();
            }
            catch (Exception ex)
            {
                DownloadFailed();
                Trace.TraceError($"Start update exe fialed: {ex.Message}");
            }
        }

        private void SendMessageToExcuteExe(int data)
        {
            Win32API.COPYDATASTRUCT lParam = new Win32API.COPYDATASTRUCT();

            Process[] processes = Process.GetProcessesByName("AllaZoEditor");
            foreach (Process process in processes)
            {
                Win32API.SendMessage(process.MainWindowHandle, data, IntPtr.Zero, ref lParam);
            }
        }

        private void KillApp()
        {
            Process[] processes = Process.GetProcessesByName("AllaZoEditor");

            foreach (Process process in processes)
            {
                process.Kill();
            }

            Process[] processes2 = Process.GetProcessesByName("AllaZo");

            foreach (Process process in processes2)
            {
                process.Kill();
            }
        }

        private void CopyFile(string fileName, string tarName, string targetFolder)
        {
            Directory.CreateDirectory(targetFolder);

            string resourcePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, fileName);
            string installFile = Path.Combine(targetFolder, tarName);

            if (File.Exists(resourcePath))
            {
                File.Copy(resourcePath, installFile, true);
            }
            else
            {
                Trace.TraceWarning($"Update: file noe exists, {resourcePath}");
            }
        }

        private string _tempPath;
        /// <summary>
        /// 下载压缩资源
        /// </summary>
        private void Download7z()
        {
            IsShowDownloadFailedPanel = false;
            IsDownloading = true;
            UpdateProgress = 0;
            DownloadText = string.Format(GetResourceStringValue("Update_Downloading"), "0 %");

            FunctionInvoke.InvokeByThread(() =>
            {
                string url = _7zUrl;
                _tempPath = Path.Combine(Path.GetTempPath(), "calriVio", "Update");
                try
                {
                    Directory.CreateDirectory(_tempPath);
                }
                catch (Exception ex)
                {
                    _tempPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Update");
                    Directory.CreateDirectory(_tempPath);
                }

                _tempPath = Path.Combine(_tempPath, _fileName);

                _downloder = new Downloader();
                _downloder.DownloadingCallback += _downloder_DownloadingCallback;

                if (_downloder.Download(url, _tempPath))
                {
                    _gA4.Tracing("Update_Show", "US_Update_Result", "Result:Successfully");
                    DownloadSuccess();
                }
                else
                {
                    _gA4.Tracing("Update_Show", "US_Update_Result", TracingLabelForGA4.result_failed);
                    DownloadFailed();
                }
            }, "Install", true, message =>
            {
                DownloadFailed();
            });
        }

        private void _downloder_DownloadingCallback(object sender, DownloadingInfoEventArgs e)
        {
            double progress = Math.Round(e.CurrentProgressInPercent, 2);

            UpdateProgress = progress;
            DownloadText = string.Format(GetResourceStringValue("Update_Downloading"), $"{progress}%");
        }

        private void DownloadFailed()
        {
            IsShowDownloadFailedPanel = true;
            IsDownloading = false;
        }

        private void DownloadSuccess()
        {
            IsShowDownloadFailedPanel = false;
            IsDownloading = false;
            DownloadText = GetResourceStringValue("Update_Finish");
        }

        private void SubmitAction(string actionName, string actionParams)
        {
        }
        private void UpdateView_Closed(object sender, EventArgs e)
        {
            _downloder?.Stop();
            if (_isMustUpdate==true)
            {
                EventTool.GetEvent<EventQuitSoftware>().Publish();
            }
        }

        private void UpdateView_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (IsDownloading)
            {
                if (!OpenConfirm("",GetResourceStringValue("Update_Downloading_Interrupt"), DialogWindowButtonType.BottomConfirmCancel).GetValueOrDefault())
                {
                    e.Cancel = true;
                }
            }
        }
    }
}
