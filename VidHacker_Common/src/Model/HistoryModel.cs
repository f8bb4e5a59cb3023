/*
 * One row of a file-history list. It carries a project folder path, a display name, a lazily
 * loaded thumbnail and the share record with its URL and password flag. It exposes commands for
 * sharing, copying the share link, opening the folder, opening the project and deleting the
 * record. Sharing edits OriginItem through a modal dialog and refreshes ShareURL and IsAccessPw
 * from it, which OnCopy then reads to build the clipboard text. Opening the project and deleting
 * are handed to subscribers through OpenEdit and OperateEvent, and the share, copy, view and open
 * commands report tracking events through _gA4.
 */
using Core.UMS.Model.ShareModels;
using global::Utilities.AppTool;
using global::Utilities.Extensions;
using global::Utilities.FileOperation;
using global::Utilities.ThreadInvoke;
using global::Utilities.UI.Photo;
using global::Utilities.Win32;
using Project.Structure.SModel;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using VidHacker_Common.Utilities;
using VidHacker_Common.View;
using VidHacker_Common.ViewModel;
using Window = System.Windows.Window;

namespace VidHacker_Common.Model;

public class HistoryModel : ModuleBase
{
    private FileHistoryWindow fileHistoryWindow;

    public bool IsSharedFile { get; set; }
    public int ID { get; set; }

    public string ShareID { get; set; }

    /// <summary>
    /// A project folder: View and OnOpenProject check it with Directory.Exists, and OnOpenProject
    /// matches it exactly against projectname in the sync file.
    /// </summary>
    public string FilaPath { get; set; }

    public string ShareURL { get; set; }

    public bool IsAccessPw { get; set; }

    private share_item _originItem;

    public share_item OriginItem
    {
        get { return _originItem; }
        set { this.SetProperty(ref _originItem, value); }
    }


    private string _fileName;

    public string Filename
    {
        get => _fileName;

        set { this.SetProperty(ref _fileName, value); }
    }

    private System.Windows.Media.ImageSource _thubimg;

    public System.Windows.Media.ImageSource ThumbIMG
    {
        // Reading the thumbnail starts a background load when Thumbpath is set and no image is cached
        // yet, and returns the cached image straight away. The first read can therefore return null
        // until the setter raises a change.
        get => GetImage();
        set { this.SetProperty(ref _thubimg, value); }
    }

    private string _thubmpath;

    public string Thumbpath
    {
        get => _thubmpath;

        set { this.SetProperty(ref _thubmpath, value); }
    }

    private bool _isLastItem;

    public bool IsLastItem
    {
        get => _isLastItem;

        set { this.SetProperty(ref _isLastItem, value); }
    }

    private bool _isExistsFile;

    public bool IsNotExistsFile
    {
        get => _isExistsFile;

        set { this.SetProperty(ref _isExistsFile, value); }
    }

    private System.Windows.Media.ImageSource GetImage()
    {
        // Loads only when a path is set and nothing is cached; once an image is stored, reads
        // return it without loading again.
        if (Thumbpath != null && _thubimg == null)
        {
            GetThumbPath();
        }

        return _thubimg;
    }

    private void GetThumbPath()
    {
        // The load runs through FunctionInvoke.InvokeByThread and stores its result through the
        // ThumbIMG setter, so SetProperty raises the change that makes bindings read the image.
        FunctionInvoke.InvokeByThread(() => { ThumbIMG = ImageHelper.GetDownLoadThumbnailData(_thubmpath, 40, 60, false); });
    }


    private string _copyStr;

    public string CopyStr
    {
        get => _copyStr;

        set { this.SetProperty(ref _copyStr, value); }
    }

    private bool _IsCopyResult;

    public bool IsCopyResult
    {
        get => _IsCopyResult;

        set { this.SetProperty(ref _IsCopyResult, value); }
    }


    private Visibility _IsCopySuccess = Visibility.Hidden;

    public Visibility IsCopySuccess
    {
        get => _IsCopySuccess;

        // SetProperty is given CopyChange as a callback, which empties CopyStr when this
        // visibility is set.
        set { this.SetProperty(ref _IsCopySuccess, value, CopyChange); }
    }

    private void CopyChange()
    {
        CopyStr = "";
    }

    public ICommand DeleteShareRecordCommand { get; }
    public ICommand CopyCommand { get; }
    public ICommand ViewCommand { get; }
    public ICommand OpenProjectCommand { get; }

    public ICommand ShareCommand { get; }

    internal event Action<HistoryModel> OpenEdit;
    internal event Action<HistoryModel> OpenEditComplete;
    internal event Action<HistoryModel> OperateEvent = (c) => { };

    public HistoryModel(FileHistoryWindow fileHistoryWindow)
    { 
        this.fileHistoryWindow = fileHistoryWindow;
        CopyCommand = new RelayCommand(OnCopy);
        DeleteShareRecordCommand = new RelayCommand(DeleteShareRecord);
        ViewCommand = new RelayCommand(View);
        OpenProjectCommand = new RelayCommand(OnOpenProject);
        ShareCommand = new RelayCommand<object>(OnShare);
    }

    public long CreateDate { get; set; }

    private void OnShare(object obj)
    {
        // obj is the command parameter; the dialog needs the window hosting it as owner, so
        // nothing opens if obj is not a FrameworkElement inside a window.
        var window = GetWindowElement(obj);
        if (window == null)
        {
            Trace.TraceInformation("Get HistoryWindow Error");
            return;
        }

        _gA4.Tracing("File_History", "FH_Share_Setting", "");

        var shareSettingWindow = new ShareSettingWindow();
        var shareSettingViewModel = new ShareSettingViewModel(OriginItem, Filename);
        shareSettingWindow.DataContext = shareSettingViewModel;
        shareSettingWindow.Owner = window;
        shareSettingWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
        // ShowDialog blocks until the dialog closes, so the lines below read the item as the
        // dialog left it.
        shareSettingWindow.ShowDialog();

        OriginItem = shareSettingViewModel.GetShareitem();
        ShareURL = OriginItem.share_url;
        // True only when password_status equals 2; OnCopy uses this to decide whether the password
        // goes into the copied text.
        IsAccessPw = OriginItem.password_status == 2;
    }

    private void OnOpenProject()
    {
        _gA4.Tracing("Edit_Video", "FH_Prompt_Edit", "1");
        if (!Directory.Exists(FilaPath))
        {
            OpenConfirm(GetResourceStringValue("Project_Deleted_Remind"),
                GetResourceStringValue("Project_Deleted_Desc"), Project.Structure.SEnum.DialogWindowButtonType.OK,
                GetResourceStringValue("History_YES"), GetResourceStringValue("Hostory_NO"), fileHistoryWindow, false,
                false);
            return;
        }

        ProjectList syncProjectModels = null;
        var syncFilePath = ApplicationTool.GetProjectSyncFile();

        // Before OpenEdit is raised, the sync file is searched for a process already holding this
        // project, which is brought to the front instead; a missing file, a failed parse or a null
        // list all fall through to OpenEdit.
        if (File.Exists(syncFilePath))
        {
            try
            {
                syncProjectModels =
                    Core.Json.calriVioJsonConvert.DeserializeObject<ProjectList>(File.ReadAllText(syncFilePath));
            }
            catch (Exception ex) { Debug.WriteLine(ex); }

            if (syncProjectModels != null)
            {
                try
                {
                    var process = syncProjectModels.processModels.FirstOrDefault(m => m.projectname == FilaPath);
                    if (process != null)
                    {
                        // GetProcessById throws when no process has that ID, such as after that
                        // process exited; the catch below swallows it and control reaches
                        // OpenEdit.
                        var runningInstance = Process.GetProcessById(process.processID);

                        if (runningInstance != null)
                        {
                            Win32API.HandleRunningInstanceForeground(runningInstance);

                            return;
                        }
                    }
                }
                catch (Exception ex) { Debug.WriteLine(ex); }
            }
        }

        OpenEdit?.Invoke(this);
    }

    private void View()
    {
        _gA4.Tracing("Edit_Video", "FH_Prompt_Open", "1");
        if (!System.IO.Directory.Exists(FilaPath))
        {
            OpenConfirm(GetResourceStringValue("Project_Deleted_Remind"),
                GetResourceStringValue("Project_Deleted_Desc"), Project.Structure.SEnum.DialogWindowButtonType.OK,
                GetResourceStringValue("History_YES"), GetResourceStringValue("Hostory_NO"), fileHistoryWindow, false,
                false);
            return;
        }

        DirectoryTool.OpenFolder(FilaPath);
    }

    private void DeleteShareRecord()
    {
        // Deleting is left to the subscriber, which receives this row.
        this.OperateEvent?.Invoke(this);
    }

    private void OnCopy()
    {
        // Stays 0 when ShareURL is empty or the clipboard call throws, and the tracking call below
        // still runs with it.
        var copyResult = "0";
        if (!string.IsNullOrEmpty(ShareURL))
        {
            // Set before CopyStr is filled, because this setter's CopyChange callback empties
            // CopyStr and would otherwise wipe the success text.
            IsCopySuccess = Visibility.Visible;
            try
            {
                // The copied text is built from the share URL and name, with the password added
                // only when IsAccessPw is true and an empty string otherwise.
                Clipboard.SetDataObject(URlCenter.BuildCopyUrl(_originItem.share_url, _originItem.share_name,
                    IsAccessPw ? _originItem.share_password : ""));
                CopyStr = GetResourceStringValue("Share_History_Copy_Success");
                copyResult = "1";
            }
            catch (Exception ex)
            {
                Trace.TraceWarning($"Copy Link EX:{ex}");
            }
        }

        _gA4.Tracing("File_History", "FH_Share_Copy", "Result:{0}".FormatEx(copyResult));
    }

    private Window GetWindowElement(object obj)
    {
        Window win = null;
        var element = obj as FrameworkElement;
        if (element != null)
        {
            win = Window.GetWindow(element);
        }

        return win;
    }
}
