/*
 * Drives a feedback window in which the user enters an email, question type and description,
 * attaches up to five files, and submits them to a feedback service. Construction starts a
 * background copy of the application's ErrorLog folder into a temp folder and zips it. The zip is
 * added to DataList as a log attachment, so the add-log option hides itself. Submitting validates
 * the form, snapshots DataList, and packs two or more attachments into one zip. It then uploads
 * each remaining entry through FeedbackUpload and reports progress and results through SetError.
 * The temp folder under the system temp path is shared by the preparation, compression and
 * window-closing code, and the window cannot close while IsUploading is set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Core.GA4Tracing;
using Module.AnyQuestionnaire.Utilities;
using Module.FeedBack.Uitilites;
using Project.Structure.SEnum;
using Project.Structure.SModel;
using Resource.Utilities;
using Service.Background;
using Utilities;
using Utilities.AppTool;
using Utilities.Exceptions;
using Utilities.Extensions;
using Utilities.FileOperation;
using Utilities.ThreadInvoke;
using Utilities.TWeb;
using Utilities.ZIP;
using VidHacker_Common.Model;
using VidHacker_Common.Utilities;
using VidHacker_Common.View;

namespace VidHacker_Common.ViewModel
{
    /// <summary>
    /// View model for the feedback window, tied to one FeedBackView instance whose Closing event it
    /// handles and which it closes after a successful submit.
    /// </summary>
    public class FeedBackViewModel : ModuleBase
    {
        #region private

        /// <summary>
        /// Collects failure messages from log preparation, zipping and compression; the shown code
        /// only appends to it.
        /// </summary>
        private StringBuilder errorTxt = new StringBuilder();
        private Dictionary<string, string> googledic;
        /// <summary>
        /// Upload size limit in bytes, 2 × 1024 × 1024 = 2097152 (2 MiB), checked per file in
        /// AddFileToList, including the generated log zip.
        /// </summary>
        private long _limitUploadSize = 2097152;
        private string _language = "en";
        private string _versionGA = "en";
        /// <summary>
        /// When true, the constructor prepares and attaches the log zip without the user asking.
        /// </summary>
        private bool _NeedLog = true;
        private FeedBackView feedBackView;
        /// <summary>
        /// Selects the "Home" or "Edit" label sent with every GA4 tracing event from this view
        /// model.
        /// </summary>
        private bool isMain;
        /// <summary>
        /// The five extension lists below feed both the open-file filter built by CreateFilter and
        /// the icon choice in AddFileToList, which tests them in the order video, image, audio,
        /// zip, document.
        /// </summary>
        private string video = "mp4, avi, flv, mov, wmv, mkv, mpeg, mpg, m4v, 3gp, rm, rmvb, asf, vob, dat, f4v, ts, mts, m2ts, m2p, m2v, mxf, ogv, webm, qsv, divx, dv, dif, dvrms, m1v, m2p, m2t, m2v, mpv2, mp2v, mpv, m2v";
        private string image = "jpg, jpeg, png, gif, bmp, tiff, raw, psd, svg, dds, webp, xmp";
        private string audio = "wav, mp3, aac, flac, ogg, m4a, wma, aiff, ape, mva, au, mpc, vorbis, opus, ac3, dts, alac, mlp, atrac, tta, tak, amr, midi, mod, ra, ram, xm, it, s3m";
        private string zip = "zip, rar, 7z, tar, gzip, bzip2, xz, cab, arj, lzh, ace, uue, iso, jar";
        private string Doc = "txt, doc, docx, xls, xlsx, ppt,pptx, pdf, odt, ods, odp, rtf, html, htm, xml, csv, tsv, md";
        private string _Email;
        private int selectedQuestionIndex = -1;
        private string submitTitleText;
        private string submitDeviceText;
        private string submitTitleDecriptionText;

        private ObservableCollection<FeedBackModel> _dataList = new ObservableCollection<FeedBackModel>();

        /// <summary>
        /// Names of subfolders of the application data path whose files are copied into the log
        /// zip; reset to just "ErrorLog" by the constructor and DialogOpened.
        /// </summary>
        private List<string> folderList = new List<string>();

        /// <summary>
        /// Upload gate read by SubmiteLogFile to ignore repeated clicks and by FeedBackView_Closing
        /// to block closing mid-upload.
        /// </summary>
        private bool isUploading = false;

        private bool isErrorVisibility;
        private string errorText;
        private Brush errorForground;

        #endregion private
        
        public FeedBackViewModel(FeedBackView feedBackView,bool isMain)
        {
            this.feedBackView = feedBackView;
            this.isMain = isMain;

            // Subscribing before anything else ensures the temp folder cleanup and the
            // close-while-uploading guard are active for the window's whole lifetime.
            this.feedBackView.Closing += FeedBackView_Closing;
            AddSendFileCommand = new RelayCommand(AddSendFeedBackFile);
            AddLogFileCommand = new RelayCommand(OnAddlog);
            SubmitClickCommand = new RelayCommand(SubmiteLogFile);
            CancelClickCommand = new RelayCommand(CancelClick);
            CloseCommand = new RelayCommand(OnCloseCommand);
            TextBoxGotFocusCommand = new RelayCommand(TextBoxGotFocus);

            // An empty result here, or an empty language below, is replaced by a fixed default
            // further down so that the upload always receives non-empty language and version
            // values.
            _versionGA = GetResourceStringValue("Product_Version_GA");
            _language =LanguageSwitchTool.Instance.LanguageFullNameOfService;
            folderList = new List<string> { "ErrorLog" };
            googledic = new Dictionary<string, string>();
            // Keeps IsShowAddLog in step with whether a log attachment is present; it fires on
            // every add and remove in AddFileToList and CancelUploadFile.
            DataList.CollectionChanged += DataList_CollectionChanged;
            if (folderList == null)
            {
                folderList = new List<string>();
            }

            if (string.IsNullOrEmpty(_language))
            {
                _language = "EN";
            }

            if (string.IsNullOrEmpty(_versionGA))
            {
                _versionGA = "0.0.1";
            }


            // The log preparation runs off the UI thread because it copies files and zips them;
            // its result reaches DataList through AddFileToList, which marshals back to the main
            // thread.
            if (_NeedLog)
            {
                FunctionInvoke.InvokeByThread(() =>
                {
                    PrepareFile();
                });
                
            }
        }

        #region property

        public string Email
        {
            get { return _Email; }
            set
            {
                SetProperty(ref _Email, value);
            }
        }

        public string SubmitTitleText
        {
            get { return submitTitleText; }
            set
            {
                this.SetProperty(ref submitTitleText, value);
            }
        }

        public string SubmitDeviceText
        {
            get { return submitDeviceText; }
            set
            {
                this.SetProperty(ref submitDeviceText, value);
            }
        }

        public int SelectedQuestionIndex
        {
            get { return selectedQuestionIndex; }
            set
            {
                this.SetProperty(ref selectedQuestionIndex, value);
            }
        }

        

        public string SubmitTitleDecriptionText
        {
            get => submitTitleDecriptionText; 
            set
            {
                submitTitleDecriptionText = value;
                this.RaisePropertyChanged("SubmitTitleDecriptionText");
            }
        }

        public bool IsUploading
        {
            get => isUploading;
            set
            {
                isUploading = value;
                this.RaisePropertyChanged("IsUploading");
            }
        }

        public bool IsErrorVisibility
        {
            get => isErrorVisibility;
            set
            {
                isErrorVisibility = value;
                this.RaisePropertyChanged("IsErrorVisibility");
            }
        }

        public string ErrorText
        {
            get { return errorText; }
            set { SetProperty(ref errorText, value); }
        }

        /// <summary>
        /// error,success color
        /// </summary>
        public Brush ErrorForground
        {
            get => errorForground;
            set
            {
                errorForground = value;
                this.RaisePropertyChanged("ErrorForground");
            }
        }

        /// <summary>
        /// True only when no entry in DataList is flagged as a log; it starts false and is first
        /// computed on the first collection change.
        /// </summary>
        public bool IsShowAddLog { get => _IsShowAddLog; set => SetProperty(ref _IsShowAddLog, value); }

        #endregion property
         
        #region CommandProperty
        public ICommand AddSendFileCommand { get; }
         
        public ICommand AddLogFileCommand { get; }
         
        public ICommand SubmitClickCommand { get; }

        public ICommand CancelClickCommand { get; }

        public ICommand CloseCommand { get; }

        public ICommand TextBoxGotFocusCommand { get; }

        public ObservableCollection<FeedBackModel> DataList

        {
            get
            {
                return _dataList;
            }
            set
            {
                _dataList = value;
            }
        }
        #endregion CommandProperty

        #region ClickCommand

        /// <summary>
        /// Runs PrepareFile synchronously on the thread that executes the command, unlike the
        /// constructor's background call.
        /// </summary>
        private void OnAddlog()
        {
            PrepareFile();
        }

        private void DataList_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Example: after the log zip is removed with its cancel command, no entry has isLog
            // set, so IsShowAddLog becomes true again.
            IsShowAddLog = !DataList.Any(j=>j.isLog);
        }

        private void OnCloseCommand()
        {
            feedBackView.Close();
        }

        private void TextBoxGotFocus()
        {
            this.ErrorText = "";
        }

        private void CancelClick()
        {
            feedBackView.Close();
        }

        /// <summary>
        /// Zip error file
        /// </summary>
        public void PrepareFile()
        {
            // Source root for the folders in folderList; when it is missing, no log zip is
            // produced and only errorTxt and the trace record why.
            string appdatapath = ApplicationTool.GetAPPDATAPath();

            if (string.IsNullOrEmpty(appdatapath) || !Directory.Exists(appdatapath))
            {
                errorTxt.AppendLine("Log file temp path is null.");
                Trace.TraceError("Log file temp path is null.");
                return;
            }

            string tempFolder = Path.Combine(Path.GetTempPath(), "FeedBack");

            // When the temp folder already exists it is deleted rather than emptied and recreated;
            // the copy below creates the subfolders it needs through Directory.CreateDirectory.
            if (!Directory.Exists(tempFolder))
            {
                Directory.CreateDirectory(tempFolder);
            }
            else
            {
                DirectoryTool.DeleteFolder(tempFolder);
            }

            string MO_Target_Path = Path.Combine(tempFolder, "LogFile");

            try
            {
                //copy log files to target
                foreach (var folder in folderList)
                {
                    var source = Path.Combine(appdatapath, folder);
                    var target = Path.Combine(MO_Target_Path, folder);
                    CopyFile(source, target);
                }

                //zip file
                if (fileSize > 0)
                {
                    ZipFileOutPut(tempFolder, MO_Target_Path);
                }
            }
            catch (Exception ex)
            {
                errorTxt.AppendLine("Create log file failed: " + ex.Message);
                Trace.TraceInformation("Create log file failed:" + ex.Message);
            }
        }

        /// <summary>
        /// Sum of the lengths of files copied by CopyFile; only ever increased.
        /// </summary>
        private long fileSize = 0;
        /// <summary>
        /// Copy folder
        /// </summary>
        /// <param name="source"></param>
        /// <param name="target"></param>
        private void CopyFile(string source, string target)
        {
            if (!Directory.Exists(source))
            {
                return;
            }

            // Creates the whole target path, including the intermediate temp subfolders, so the
            // copy works even after PrepareFile has just deleted the temp folder.
            Directory.CreateDirectory(target);

            var strFiles = Directory.GetFiles(source);

            foreach (var strFile in strFiles)
            {
                var ff = new FileInfo(strFile);

                // The limit is 4 × 1024 × 1024 = 4194304 bytes. A 3 MiB log is copied, a 5 MiB one
                // is skipped without any message.
                if (ff.Length <= 1024 * 1024*4)
                {
                    fileSize += ff.Length;
                    // File.Copy without overwrite throws if the target exists; PrepareFile's catch
                    // then records the failure and stops the remaining copies.
                    File.Copy(strFile, Path.Combine(target, ff.Name));
                }
            }
        }

        /// <summary>
        /// Zips everything under fileFolder into saveFolder, attaches the zip as the log entry,
        /// then keeps a second copy in a named subfolder of the cache folder from
        /// GetCacheFolderPath. Failures are recorded in errorTxt and the trace, not thrown.
        /// </summary>
        private void ZipFileOutPut(string saveFolder, string fileFolder)
        {
            try
            {
                // Shown in the success colour as a progress message; AddFileToList later replaces
                // it, either with an empty message or a size or count warning.
                SetError(true, GetResourceStringValue("FeedBack_Compressing_LogFiles"));
                  
                string targetZipPath = Path.Combine(saveFolder, "logfile.zip");
                  
                if (File.Exists(targetZipPath))
                {
                    FileTool.DeleteFile(targetZipPath);
                }

                ZipClass.MakeZipFile(ZipClass.GetFiles(fileFolder), targetZipPath, 6, null, null);

                // Passing true flags the entry as the log, which hides the add-log option through
                // DataList_CollectionChanged. A zip over 2 MiB is refused there with the upload
                // warning instead.
                AddFileToList(targetZipPath, true);

                string feedBackFilePath = Path.Combine(new string[] { GetCacheFolderPath("Allazo") });

                if (!Directory.Exists(feedBackFilePath))
                {
                    Directory.CreateDirectory(feedBackFilePath);
                }

                string path = Path.Combine(feedBackFilePath, "LogFile.zip");

                if (File.Exists(path))
                {
                    File.Delete(path);
                }

                // The cached copy is written after the attachment is queued, so a failure here is
                // logged but leaves the attachment in place.
                File.Copy(targetZipPath, path);
            }
            catch (Exception ex)
            {
                errorTxt.AppendLine("Zip file failed: " + ex.Message);
                Trace.TraceInformation("Zip file failed:" + ex.Message);
            }
        }

        /// <summary>
        /// Resolves a base folder in three steps: the user's Documents folder, then the public
        /// Documents folder if the first fails the IsExistsFolder check, then the application's
        /// base directory. The optional folderName is then appended without creating it.
        /// </summary>
        private string GetCacheFolderPath(string folderName = "")
        {
            string folder = string.Empty;

            try
            {
                folder = System.Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);

                if (!folder.IsExistsFolder())
                {
                    folder = Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments);
                }
            }
            catch (Exception ex)
            {
                Trace.TraceWarning("get cache folder path faile: " + ex.Message);
            }

            if (!folder.IsExistsFolder())
            {
                folder = AppDomain.CurrentDomain.BaseDirectory;
            }

            if (!string.IsNullOrEmpty(folderName))
            {
                folder = Path.Combine(folder, folderName);
            }

            return folder;
        }
        /// <summary>
        /// Builds an OpenFileDialog filter from the five extension lists. For example, "mp4, avi"
        /// yields "*.mp4;*.avi;", and the final result has the form "Files (patterns)|patterns"
        /// with one trailing semicolon kept.
        /// </summary>
        private string CreateFilter()
        {
            StringBuilder seb = new StringBuilder();

            foreach (var v in video.Split(','))
            {
                seb.Append($"*.{v.Trim()};");
            }
            foreach (var v in image.Split(','))
            {
                seb.Append($"*.{v.Trim()};");
            }
            foreach (var v in audio.Split(','))
            {
                seb.Append($"*.{v.Trim()};");
            }
            foreach (var v in zip.Split(','))
            {
                seb.Append($"*.{v.Trim()};");
            }
     
            foreach (var v in Doc.Split(','))
            {
                seb.Append($"*.{v.Trim()};");
            }

            return "Files (" + seb.ToString().Trim() + ")|" + seb.ToString().Trim();
        }
        /// <summary>
        /// Opens a multi-select file dialog and queues each chosen file through AddFileToList,
        /// stopping with the count warning once five attachments are present.
        /// </summary>
        public void AddSendFeedBackFile()
        {
            HideErrorPanel();

            var dialog = new System.Windows.Forms.OpenFileDialog();
            dialog.Multiselect = true;
            dialog.Filter = CreateFilter();
            System.Windows.Forms.DialogResult result = dialog.ShowDialog();
            if (result == System.Windows.Forms.DialogResult.OK)
            {
                List<string> filePaths = System.Linq.Enumerable.ToList<string>(dialog.FileNames);
                if (filePaths != null && filePaths.Count > 0)
                {
                    for (int index = 0; index < filePaths.Count; ++index)
                    {
                        // The count is read before each add, and AddFileToList repeats the same
                        // five-item check, so the limit is enforced on both sides of the
                        // main-thread dispatch.
                        if (DataList.Count >= 5)
                        {
                            SetError(false, ResourceManager.GetResourceValue("FeedBack_Attach_Number_Exceeds"));
                            return;
                        }
                        else
                        {
                            AddFileToList(filePaths[index]);
                        }
                    }
                }

            }
        }

        /// <summary>
        /// Validates and adds one attachment on the main thread, because DataList is bound to the
        /// UI. The checks run in this order: duplicate path (compared case-insensitively and
        /// ignored silently), size over _limitUploadSize, then more than four existing entries.
        /// </summary>
        private void AddFileToList(string path,bool isLog = false)
        {
            FunctionInvoke.InvokeByMainThread((Action)(() =>
            {
                if (DataList.FirstOrDefault(p => p.FilePath.Equals(path, StringComparison.OrdinalIgnoreCase)) != null)
                {
                    return;
                }

                // FileInfo.Length throws if the file has vanished since it was chosen; nothing
                // here catches it.
                long fileSzie = new FileInfo(path).Length;
                if (fileSzie > this._limitUploadSize)
                {
                    SetError(false, ResourceManager.GetResourceValue("FeedBackControl_UploadWarnTips"));
                    return;
                }
                else
                {
                    if (DataList.Count > 4)
                    {
                        SetError(false, ResourceManager.GetResourceValue("FeedBack_Attach_Number_Exceeds"));
                        return;
                    }

                    FeedBackModel model = new FeedBackModel();
                    model.isLog = isLog;
                    model.FileName = Path.GetFileName(path);
                    model.FilePath = path;
                    model.FileSize = fileSzie;
                    // The extension keeps its original case, and matching uses string.Contains on
                    // the comma-separated lists, so ".MP4" falls through to the "other" icon.
                    var extend = Path.GetExtension(path).TrimStart('.');
                    // Matching is by substring, so the first list containing the text wins. For
                    // example, audio's "xm" is found inside "xmp" in the image list. An
                    // extension-less file gives an empty string, which every list contains, so it
                    // gets the video icon.
                    if (video.Contains(extend))
                    {
                        model.FileImage = GetResourceImageValue("fs_feedback_icon_videoDrawingImage");
                    }
                    else if (image.Contains(extend))
                    {
                        model.FileImage = GetResourceImageValue("fs_feedback_icon_imgDrawingImage");
                    }
                    else if (audio.Contains(extend))
                    {
                        model.FileImage = GetResourceImageValue("fs_feedback_icon_musicDrawingImage");
                    }
                    else if (zip.Contains(extend))
                    {
                        model.FileImage = GetResourceImageValue("fs_feedback_icon_compressionDrawingImage");
                    }
                    else if (Doc.Contains(extend))
                    {
                        model.FileImage = GetResourceImageValue("fs_feedback_icon_documentDrawingImage");
                    }
                    else
                    {
                        model.FileImage = GetResourceImageValue("fs_feedback_icon_otherDrawingImage");
                    }

                    // Each model captures itself in its own commands, so the remove and reveal
                    // buttons in the list act on that row only.
                    model.CancelCommand = new RelayCommand((Action)(() => CancelUploadFile(model)));
                    model.FindFileCommand = new RelayCommand((Action)(() => OnFindFileCommand(model)));

                    DataList.Add(model);

                    // Clears any earlier message while leaving the panel visible with the error
                    // brush.
                    SetError(false, "");
                }

            }));
        }
         
        private void CancelUploadFile(FeedBackModel model)
        {
            FunctionInvoke.InvokeByMainThread((Action)(() =>
            {
                // The Contains check makes a second click on a cancel button for an already
                // removed row do nothing.
                if (model != null && DataList.Contains(model))
                {
                    DataList.Remove(model);
                }
            }));
        }

        private void OnFindFileCommand(FeedBackModel model)
        {
            FunctionInvoke.InvokeByMainThread((Action)(() =>
            {
                if (System.IO.File.Exists(model.FilePath))
                {
                    try
                    {
                        // Opens Explorer with the file selected. A file that no longer exists is
                        // ignored, and a launch failure is only traced.
                        System.Diagnostics.Process.Start("Explorer", string.Format("/select,{0}", (object)model.FilePath));
                    }
                    catch (Exception ex)
                    {
                        Trace.TraceInformation("OnFindFileCommand :" + ex.ToString());
                    }
                }
            }));
        }

        /// <summary>
        /// Submite click command
        /// </summary>
        public void SubmiteLogFile()
        {
            // Submits the feedback. Attachments are snapshotted and uploaded on a background
            // thread, and progress, success and failure are all reported through SetError.
            this.ErrorText = "";

            // Repeated clicks while an upload is in progress return here, before validation can
            // change the message.
            if (IsUploading)
            {
                return;
            }

            if (!CheckDataAvailable())
            {
                return;
            }

            IsUploading = true;
            SetError(true, ResourceManager.GetResourceValue("FeedBack_Submiting"));

            FunctionInvoke.InvokeByThread(async () =>
            {
                // A copy is taken so that compression and the placeholder entry below change only
                // this list, never the bound DataList.
                List<FeedBackModel> uploadFilesList = System.Linq.Enumerable.ToList<FeedBackModel>((IEnumerable<FeedBackModel>)DataList);

                // Two or more attachments are replaced by one zip (see CompressedFiles). If
                // compression throws, the list keeps the original entries and each is uploaded
                // separately.
                if (uploadFilesList.Count > 1)
                {
                    CompressedFiles(uploadFilesList);
                }
                else if (uploadFilesList.Count == 0)
                {
                    // With no attachments, a model with no FilePath is added so the loop still
                    // runs once and sends the text body.
                    uploadFilesList.Add(new FeedBackModel());
                }
                 
                foreach ( var item in uploadFilesList)
                {
                    var param = new FBUploadModel( item.FilePath,new System.Threading.CancellationTokenSource());
                    FeedbackUpload feedbackUpload = new FeedbackUpload();

                    // The progress callback only traces the case where progress and file size are
                    // both zero. All reporting is done in the result callback that follows.
                    await feedbackUpload.UpLoadFile(Email, GetBody(), _language, _versionGA, param, (progress, fileSize, taskId) =>
                    {
                        // This combination is reported by the upload as a failure, so it is traced
                        // with the task id.
                        if (progress == 0 && fileSize == 0)
                        {
                            Trace.TraceInformation("Upload file filed: " + taskId);
                        }

                    }, resultStr =>
                    {
                        IsUploading = false;
                        // A null result is treated as a failed submit and traced with a "data is
                        // Null" error before returning.
                        DataModel dataModel = (DataModel)Core.Json.calriVioJsonConvert.DeserializeObject<DataModel>(resultStr);
                        if (dataModel == null)
                        {                   
                            SetError(false, GetResourceStringValue("FeedBack_Submit_Failed"));
                            _gA4.Tracing("Action", "AT_Feedback_Send", TracingLabelForGA4.result_failed + ";Error:data is Null" + ";Way:" + (this.isMain ? "Home" : "Edit"));

                            return;
                        }

                        // Code 200 shows the localized success text; any other code shows the
                        // server's own message.
                        var returnType = dataModel.Code == 200 ? GetResourceStringValue("FeedBack_Submit_Success") : dataModel.Message;              
                        if (dataModel != null && dataModel.Code == 200)
                        {
                            this._gA4.Tracing("Action", "AT_Feedback_Send", "Result:" + "Successfully" + ";Way:" + (this.isMain ? "Home" : "Edit"));                          
                            item.IsUploadSuccess = true;
                            SetError(true, returnType);
                            // Waits 1.5 seconds on a separate thread so the success message stays
                            // visible, then closes the window on the main thread.
                            FunctionInvoke.InvokeByThread(() =>
                            {
                                Thread.Sleep(1500);
                                FunctionInvoke.InvokeByMainThread(() =>
                                {
                                    this.feedBackView.Close();
                                });
                            });

                            return;
                        }
                        else if (dataModel.Code == 1006)
                        {
                            FunctionInvoke.InvokeByMainThread(() =>
                            {
                                string title = this.GetResourceStringValue("Feedback_Repeat_Title");
                                StackPanel stackPanel = new StackPanel();
                                stackPanel.HorizontalAlignment = HorizontalAlignment.Left;
                                TextBlock textBlock = new TextBlock();
                                textBlock.TextWrapping = TextWrapping.Wrap;
                                textBlock.Foreground = this.GetResourceObjectValue("Brush_Normal_Text") as Brush;
                                Run run = new Run();
                                // The "{0}" placeholder in the tip is removed, and the highlighted
                                // part is added as a separate semi-bold run.
                                run.Text = this.GetResourceStringValue("Feedback_Repeat_Tip").Replace("{0}", "");
                                run.FontSize = 12.0;
                                textBlock.Inlines.Add(run);
                                Run newChild = new Run();
                                newChild.Text = this.GetResourceStringValue("Feedback_Repeat_Tip_Highlight");
                                newChild.FontWeight = FontWeights.SemiBold;
                                textBlock.Inlines.Add(newChild);
                                stackPanel.Children.Add(textBlock);
                                Button element = UITool.CreateReviewBtn("StyleFontButton");
                                element.Content = this.GetResourceStringValue("URL_Feedback_Account");
                                element.HorizontalAlignment = HorizontalAlignment.Left;
                                element.Command = new RelayCommand(new Action(this.OpenWebURL));
                                stackPanel.Children.Add(element);
                                // GetValueOrDefault turns a null dialog result into false, so only
                                // an explicit confirm opens the page.
                                if (ModuleBase.OpenConfirm(title, stackPanel, DialogWindowButtonType.OkCancel, this.GetResourceStringValue("Feedback_Button_CloseTicket"), this.GetResourceStringValue("FeedBack_Btn_Cancel")).GetValueOrDefault())
                                    this.OpenWebURL();
                            });
                            item.IsUploadSuccess = false;
                        }
                        else
                        {
                            SetError(false, returnType);
                        }

                        // Reached for 1006 and any other non-200 code; the null and 200 paths
                        // return earlier and send their own tracing.
                        _gA4.Tracing("Action","AT_Feedback_Send",TracingLabelForGA4.result_failed + $";Error:{dataModel.Message}" + ";Way:" + (this.isMain ? "Home":"Edit"));

                    }) ;
                }

                // IsUploadSuccess is set only in the result callback, so this reads whatever the
                // callbacks set during the awaited uploads. One success is enough to treat the
                // whole submit as successful.
                if (uploadFilesList.FirstOrDefault(p => p.IsUploadSuccess) != null)
                {
                    SetError(true, ResourceManager.GetResourceValue("FeedBack_Submit_Success"));

                    // Blocks this background thread for 1.5 seconds so the success message is seen
                    // before the window closes and the confirmation dialog opens.
                    Thread.Sleep(1500);
                    IsUploading = false;
                    // 1. Close feedback view after upload successfully
                    FunctionInvoke.InvokeByMainThread(() =>
                    {
                        feedBackView.Close();
                        ShowDialogHelper.ShowDialogEX(new ProjectSubmitView()
                        {
                            Owner = Application.Current.MainWindow,
                            WindowStartupLocation = WindowStartupLocation.CenterOwner,
                        });
                    });
                }
                else
                {
                    SetError(false, ResourceManager.GetResourceValue("FeedBack_Submit_Failed"));
                }

                IsUploading = false;

            }, error =>
            {
                IsUploading = false;
                SetError(false, ResourceManager.GetResourceValue("FeedBack_Submit_Failed"));

            },final =>
            {

            });
        }

        /// <summary>
        /// Builds an HTML fragment for the message body. For example, device "PC", type "Bug" and
        /// description "Crash" give "&lt;br&gt;&lt;b&gt;OS:&lt;/b&gt;
        /// Win&lt;/br&gt;&lt;br&gt;&lt;b&gt;Device:&lt;/b&gt;
        /// PC&lt;/br&gt;&lt;br&gt;&lt;b&gt;Question Type:&lt;/b&gt;
        /// Bug&lt;/br&gt;&lt;br&gt;Crash&lt;/br&gt;"; the Device line is left out when empty.
        /// </summary>
        private string GetBody()
        {
            var sb = new StringBuilder();
            sb.Append($"<br><b>OS:</b> Win</br>");  
            if (!string.IsNullOrEmpty(SubmitDeviceText))
            {
                sb.Append($"<br><b>Device:</b> {SubmitDeviceText}</br>");  
            }
            sb.Append($"<br><b>Question Type:</b> {SubmitTitleText}</br>");
            sb.Append($"<br>{SubmitTitleDecriptionText}</br>");

            return sb.ToString();
        }

        /// <summary>
        /// Checks email, question type and description in that order. The first empty one sets its
        /// own message and returns false, so only one message shows at a time.
        /// </summary>
        private bool CheckDataAvailable()
        {
            bool isValid = true;

            if (string.IsNullOrEmpty(Email))
            {      
                SetError(false, GetResourceStringValue("Feedback_Error_Valid_Email"));

                return false;
            }

            if (string.IsNullOrEmpty(SubmitTitleText))
            {
                SetError(false, GetResourceStringValue("FeedBack_Check_Reason"));

                return false;
            }

            if (string.IsNullOrEmpty(SubmitTitleDecriptionText))
            {
                SetError(false, GetResourceStringValue("FeedBack_Check_Description"));

                return false;
            }

            if (isValid)
            {
                // Removes CRLF pairs before the test, so a description made only of line breaks
                // such as "\r\n\r\n" becomes "" and is rejected.
                if (string.IsNullOrEmpty(submitTitleDecriptionText?.Replace("\r\n","")))
                {
                    SetError(false, ResourceManager.GetResourceValue("FeedBackControl_DescriptionNullErrorTip"));
                    isValid = false;
                }
            }

            return isValid;
        }

        private void OpenWebURL()
        {
            WebTool.OpenWebPage(GetResourceStringValue("URL_Feedback_Account"));
        }


        #endregion ClickCommand

        #region CompressedFiles
        private bool _IsShowAddLog;

        /// <summary>
        /// Copies every attachment that still exists into a freshly emptied LogFiles folder, zips
        /// that folder, then replaces the contents of uploadList with a single entry pointing at
        /// the zip.
        /// </summary>
        private void CompressedFiles(List<FeedBackModel> uploadList)
        {
            try
            {
                string tempFolder = Path.Combine(Path.GetTempPath(), "FeedBack");

                if (!Directory.Exists(tempFolder))
                {
                    Directory.CreateDirectory(tempFolder);
                }

                string saveFolder = Path.Combine(tempFolder, "LogFiles");
                 
                if (Directory.Exists(saveFolder))
                {
                    // The folder is deleted and recreated so that files from an earlier submit are
                    // not packed again.
                    DirectoryTool.DeleteFolder(saveFolder);
                } 

                Directory.CreateDirectory(saveFolder); 

                foreach (FeedBackModel feedBackModel in uploadList)
                {
                    if (!string.IsNullOrEmpty(feedBackModel.FilePath) && File.Exists(feedBackModel.FilePath))
                    {
                        var logName = Path.GetFileName(feedBackModel.FilePath);
                        // The target name comes from FileTool.GetAvailableFilePath, based on the
                        // original file name.
                        var tagetPath = FileTool.GetAvailableFilePath(Path.Combine(saveFolder, logName));
                        FileTool.CopyFile(feedBackModel.FilePath, tagetPath);
                    }
                }

                // The zip is written inside the folder it packs, but the file list is taken before
                // the zip is created, so the zip does not include itself.
                string path = Path.Combine(saveFolder, "logfiles.zip");

                if (File.Exists(path))
                {
                    FileTool.DeleteFile(path);
                }

                ZipClass.MakeZipFile(ZipClass.GetFiles(saveFolder), path, 6, null, null);

                // Clearing happens only after the zip succeeds. An exception before this point
                // leaves the original entries for the caller to upload.
                uploadList.Clear();

                FeedBackModel model = new FeedBackModel();
                model.FilePath = path;
                uploadList.Add(model);
            }
            catch (Exception ex)
            {
                errorTxt.AppendLine("Create log files failed: " + ex.Message);
                Trace.TraceInformation("Create log files failed:" + ex.Message);
            }

        }

        #endregion CompressedFiles

        private void FeedBackView_Closing(object sender, CancelEventArgs e)
        {
            // Closing is cancelled while an upload is running. The temp folder is deleted only
            // when the window actually closes.
            if (isUploading)
            {
                this.ErrorText = "";
                e.Cancel = true;
                return;
            }

            string tempFolder = Path.Combine(Path.GetTempPath(), "FeedBack");

            DirectoryTool.DeleteFolder(tempFolder);
        }

        /// <summary>
        /// Refreshes the same language, version and log-folder settings as the constructor for a
        /// reopened dialog, then sends the "feedback shown" GA4 event labelled Home or Edit.
        /// </summary>
        public void DialogOpened()
        {
            _versionGA = GetResourceStringValue("Product_Version_GA");
            _language = LanguageSwitchTool.Instance.LanguageFullNameOfService;
            folderList = new List<string> { "ErrorLog" };
            googledic = new Dictionary<string, string>();

            if (folderList == null)
            {
                folderList = new List<string>();
            }

            if (string.IsNullOrEmpty(_language))
            {
                _language = "EN";
            }

            if (string.IsNullOrEmpty(_versionGA))
            {
                _versionGA = "0.0.1";
            }

            _gA4.Tracing("Action","AT_Feedback_Show", "Way:" + (this.isMain ? "Home" : "Edit"));
        }

        /// <summary>
        /// Always makes the message panel visible and picks the green brush for success or the
        /// error brush otherwise. It runs on the main thread, so background upload code can call
        /// it.
        /// </summary>
        public void SetError(bool isSuccess,string text)
        {
            FunctionInvoke.InvokeByMainThread(() =>
            {
                IsErrorVisibility = true;
                ErrorText = text;
                ErrorForground = ResourceManager.GetBrushValue(isSuccess ? "Brush_Foreground_Green" : "Brush_Foreground_Wrong");
            });

        }

        /// <summary>
        /// Sets the bound properties directly on the calling thread; it is used from the
        /// file-picker command, which runs on the UI thread.
        /// </summary>
        private void HideErrorPanel()
        {
            IsErrorVisibility = false;
            ErrorText = "";
        }
        }
    }
