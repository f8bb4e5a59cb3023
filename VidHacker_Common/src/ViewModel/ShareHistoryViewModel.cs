/*
 * Backs a file history window that holds two lists: local projects in ProjectList and shared items
 * in HistoryList, which are fetched from the user service ten at a time. CreateProjectModel builds
 * the project list on a worker thread from database records, plus any project folders in the
 * configured workplace that have no record yet. CreateShareModel loads the first share page once
 * per reset, and LoadMoreShareData appends later pages; they share _currentpage, _isFirstLoad,
 * _isLoading and IsLastPage. Each HistoryModel raises delete and open-edit events that come back
 * to handlers here. Items built on worker threads are added through
 * FunctionInvoke.InvokeByMainThread, and SetLastItem runs after list changes to mark end items and
 * the load-more panel.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Core.UMS;
using Core.UMS.Model.ShareModels;
using Newtonsoft.Json;
using Project.Structure.SEnum;
using Project.Structure.SModel;
using Prism.Commands;
using Service.ProjectManager;
using Service.ProjectManager.Model;
using Utilities;
using Utilities.Config;
using Utilities.Converts;
using Utilities.Extensions;
using Utilities.ThreadInvoke;
using VidHacker_Common.Model;
using VidHacker_Common.Utilities.EventClass;
using VidHacker_Common.Utilities.Event;
using VidHacker_Common.View;
using VidHacker_Common.Utilities.InterProcessCommunicate;
using Utilities.UI.UI;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows;

namespace VidHacker_Common.ViewModel
{
    /// <summary>
    /// Viewmodel of window ShareHistory.xaml
    /// </summary>
    public class ShareHistoryViewModel : ModuleBase
    {

        /// <summary>
        /// Project Manager
        /// </summary>
        private IProjectManager projectManager;

        /// <summary>
        /// Reference the file history window
        /// </summary>
        private FileHistoryWindow fileHistoryWindow;

        /// <summary>
        /// This flag is true when the data is loading, preventing multiple lodaings
        /// </summary>
        private bool _isLoading = false;
        /// <summary>
        /// Backs IsShowNodata, which is set true when ProjectList is empty after a folder scan or a
        /// project delete.
        /// </summary>
        private bool _IsShowNodata;
        /// <summary>
        /// is show no data 
        /// </summary>
        public bool IsShowNodata  { get { return _IsShowNodata;} set { SetProperty(ref _IsShowNodata, value); } }
        /// <summary>
        /// Backs IsShowNoShareData, which is set true when HistoryList is empty after a page load
        /// or a share delete.
        /// </summary>
        private bool _isShowNoShareData;
        /// <summary>
        /// is show no data  in share panel
        /// </summary>
        public bool IsShowNoShareData { get { return _isShowNoShareData; } set { SetProperty(ref _isShowNoShareData, value); } }

        /// <summary>
        /// Indicates if the data being displayed is the first screen of data
        /// </summary>
        private bool _isFirstLoad = true;
        /// <summary>
        /// Starts true so the loading state shows before the first share page arrives. It is
        /// cleared once a page has loaded or the first-page request has failed.
        /// </summary>
        private bool _isLoadingShareList = true;

        /// <summary>
        /// Collection of shared history data
        /// </summary>
        private ObservableCollection<HistoryModel> _HistoryList;
        /// <summary>
        /// Holds the shared items. Each first-page load replaces the whole collection rather than
        /// clearing it, so SetProperty notifies the bindings of the new instance.
        /// </summary>
        public ObservableCollection<HistoryModel> HistoryList
        {
            get { return _HistoryList; }
            set { SetProperty(ref _HistoryList, value); }
        }

        /// <summary>
        /// Collection of historical data of this project
        /// </summary>
        private ObservableCollection<HistoryModel> _ProjectList;
        /// <summary>
        /// Holds the local projects. CreateProjectModel clears and refills it; the delete handlers
        /// and OnDeleteAll remove single items.
        /// </summary>
        public ObservableCollection<HistoryModel> ProjectList
        {
            get { return _ProjectList; }
            set { SetProperty(ref _ProjectList, value); }
        }

        /// <summary>
        /// A tips on the UI interface
        /// </summary>
        private string _ResultTip;

        public string ResultTip
        {
            get { return _ResultTip; }
            set { SetProperty(ref _ResultTip, value); }
        }


        /// <summary>
        /// A single instance is created in the constructor and reused for every open.
        /// HistoryModel_OpenEdit shows it, and HistoryModel_OpenEditComplete closes it.
        /// </summary>
        LoadingWindow _loadingWindow;

        /// <summary>
        /// Whether it is the last page of data for shared history
        /// </summary>
        private bool _isLastPage;

        /// <summary>
        /// Indicates whether data is loading
        /// </summary>
        public bool IsLoadingShareList
        {
            get
            {
                return _isLoadingShareList;
            }

            set
            {
                SetProperty(ref _isLoadingShareList, value);
            }
        }

        /// <summary>
        /// Indicates whether the last page is
        /// </summary>
        public bool IsLastPage
        {
            get
            {
                return _isLastPage;
            }

            set
            {
                SetProperty(ref _isLastPage, value);
            }
        }

        /// <summary>
        /// Error flag for loading the next page of data
        /// </summary>
        private bool _isLoadMoreFailed;

        /// <summary>
        /// Error flag for loading the next page of data
        /// </summary>
        public bool IsLoadMoreFailed
        {
            get
            {
                return _isLoadMoreFailed;
            }

            set
            {
                SetProperty(ref _isLoadMoreFailed, value);
            }
        }

        /// <summary>
        /// The error page displays the content
        /// </summary>
        private TextBlock _loadFailedText;
        /// <summary>
        /// The error page displays the content
        /// </summary>
        public TextBlock LoadFailedText
        {
            get
            {
                return _loadFailedText;
            }
            set
            {
                SetProperty(ref _loadFailedText, value);
            }
        }


        /// <summary>
        /// The flag of first scree data loaded failed
        /// </summary>
        private bool _isShowPanelLoadFailed;

        /// <summary>
        /// This is one of three panel flags, together with IsShowPanelLogin and
        /// IsShowPanelLoadSuccess. CreateShareModel always sets all three together, so that exactly
        /// one of them is true: login when there is no token, success when a token exists, and
        /// failed when the first-page request returns null.
        /// </summary>
        public bool IsShowPanelLoadFailed
        {
            get { return _isShowPanelLoadFailed; }
            set
            {
                SetProperty(ref _isShowPanelLoadFailed, value);
            }
        }

        /// <summary>
        /// The flag of first scree data loade success
        /// </summary>
        private bool _isShowPanelLoadSuccess;

        public bool IsShowPanelLoadSuccess
        {
            get { return _isShowPanelLoadSuccess; }
            set
            {
                SetProperty(ref _isShowPanelLoadSuccess, value);
            }
        }

        /// <summary>
        /// The flag of showing the login panel
        /// </summary>
        private bool _isShowPanelLogin;

        public bool IsShowPanelLogin
        {
            get { return _isShowPanelLogin; }
            set
            {
                SetProperty(ref _isShowPanelLogin, value);
            }
        }

        /// <summary>
        /// The flag of show load more pannel
        /// </summary>
        private bool _isShowLoadPannel;

        /// <summary>
        /// SetLastItem sets this, and it is true only when HistoryList holds six or more items.
        /// </summary>
        public bool IsShowLoadPannel
        {
            get { return _isShowLoadPannel; }
            set
            {
                SetProperty(ref _isShowLoadPannel, value);
            }
        }

        /// <summary>
        /// show delete
        /// </summary>
        private bool _isShowDelete;

        /// <summary>
        /// The worker-thread scan sets this when any unshared record points at a folder that no
        /// longer exists. OnDeleteAll clears it after removing those records.
        /// </summary>
        public bool IsShowDelete
        {
            get { return _isShowDelete; }
            set
            {
                SetProperty(ref _isShowDelete, value);
            }
        }

        private object deleteContent;

        /// <summary>
        /// Holds the clickable text built in the constructor; clicking its link runs OnDeleteAll.
        /// </summary>
        public object DeleteContent
        {
            get { return deleteContent; }
            set { SetProperty(ref deleteContent, value); }
        }


        /// <summary>
        /// The current Share history pages 
        /// </summary>
        private int _currentpage = 1;
        /// <summary>
        /// Guards OnRefresh against re-entry. It covers only the synchronous part, because the
        /// share request itself runs later on a worker thread.
        /// </summary>
        private bool _isRefresh;

        /// <summary>
        /// Creates empty collections, resolves IProjectManager through the service locator and
        /// builds the loading window and both clickable texts. The constructor loads no data
        /// itself. The sync subscription uses PublisherThread, so UpDateProjectList runs on
        /// whichever thread publishes the event.
        /// </summary>
        public ShareHistoryViewModel(FileHistoryWindow fileHistory) : base()
        {
            HistoryList = new ObservableCollection<HistoryModel>();
            ProjectList = new ObservableCollection<HistoryModel>();
            this.fileHistoryWindow = fileHistory;
            projectManager = Project.Structure.SPrism.ServiceLocator.GetInstance<IProjectManager>();
            _loadingWindow = new LoadingWindow();

            IsShowNodata = false;
            IsShowNoShareData = false;

            CreateLoadFailed();

            var tip = GetResourceStringValue("History_Delete_Missed_File");
            var text = GetResourceStringValue("History_Delete");
            // The "{0}" placeholder in the grey (RGB 128,128,128) tip is replaced by the clickable
            // delete text, which is bound to OnDeleteAll.
            DeleteContent = UITool.CreateClickTextBlock(tip, new SolidColorBrush(Color.FromRgb(128, 128, 128)), "{0}", text, new DelegateCommand(OnDeleteAll), new Thickness(), "StyleFontButton");

            VidHacker_Common.Utilities.EventClass.EventTool.GetEvent<ProjectListSyncEvent>().Subscribe(UpDateProjectList, ThreadOption.PublisherThread);
        }

        /// <summary>
        /// Rebuilds the project list, which also clears HistoryList. It then resets the paging
        /// state on the main thread, so that CreateShareModel passes its _isFirstLoad gate and
        /// starts again from page 1.
        /// </summary>
        private void UpDateProjectList()
        {
            CreateProjectModel();
            FunctionInvoke.InvokeByMainThread(() =>
            {
                _isFirstLoad = true;
                _currentpage = 1;
                IsLastPage = false;
                CreateShareModel();
            });
        }

        /// <summary>
        /// Removes every record whose folder is missing, from both the database and the list. The
        /// ToList snapshot is needed because removing items from ProjectList while the Where query
        /// is still enumerating it would throw.
        /// </summary>
        private void OnDeleteAll()
        {
            var deleteItems = ProjectList.Where(c => c.IsNotExistsFile).ToList();
            foreach (var item in deleteItems)
            {
                projectManager.DeleteProjectFile(item.ID);
                ProjectList.Remove(item);
            }
            IsShowDelete = false;
            // Records an analytics event for the bulk delete of invalid entries.
            _gA4.Tracing("File_History", "FH_Prompt_Delete_Invalid_File");

        }
        /// <summary>
        /// Builds the red retry hyperlink shown when a later share page fails; clicking it runs
        /// RetryLoadData.
        /// </summary>
        private void CreateLoadFailed()
        {
            var tip = GetResourceStringValue("Share_History_LoadMoreFailed");
            var text = GetResourceStringValue("Button_Retry");
            this.LoadFailedText = UITool.CreateClickTextBlockHyperlink(tip, GetResourceBrushValue("Brush_Foreground_Red"), "{0}", text, new RelayCommand(RetryLoadData), "StyleFontButton_ShareLoadFailed");
        }

        /// <summary>
        /// LoadMoreShareData rolls _currentpage back after a failure, so a retry asks for the same
        /// page again. For example, page 3 fails, the counter returns to 2, and the retry
        /// increments it to 3.
        /// </summary>
        internal void RetryLoadData()
        {
            IsLoadMoreFailed = false;
            LoadMoreShareData();
        }

        /// <summary>
        /// Clears the shares and resets paging to page 1, then reloads with isRefresh true so the
        /// result is traced. _isRefresh is released as soon as CreateShareModel returns, which is
        /// when the request has been handed to a worker thread rather than when it completes.
        /// </summary>
        internal void OnRefresh()
        {
            if (_isRefresh) return;
            HistoryList.Clear();
            _isRefresh = true;
            _isFirstLoad = true;
            IsLoadingShareList = true;
            IsLastPage = false;
            _currentpage = 1;
            CreateShareModel(true);
            _isRefresh = false;
        }

        /// <summary>
        /// Queues the clearing of both lists on the main thread, then does all disk and database
        /// work on a worker thread. Database records are listed first, in record order, followed by
        /// unrecorded project folders, newest first.
        /// </summary>
        internal void CreateProjectModel()
        {
            FunctionInvoke.InvokeByMainThread(() =>
            {
                HistoryList.Clear();
                ProjectList.Clear();
            });

            FunctionInvoke.InvokeByThread(() =>
            {
                // Reads the workplace root from configuration; its direct subfolders are the
                // candidate project folders.
                var ProjectFolder = ConfigTool.Instance.GetValueOfNode<string>(CRootKey.BaseSetting, CSecondNodeKey.WorkPlace);

                var data = projectManager.GetAllProjectRecord();

                //Folders in the project directory
                List<string> dirData = new List<string>();

                // If the workplace folder does not exist, dirData stays empty and only the
                // database records are listed.
                if (Directory.Exists(ProjectFolder))
                {
                    dirData = Directory.GetDirectories(ProjectFolder).ToList();
                }

                data.ForEach(proj =>
                {
                    var model = new HistoryModel(this.fileHistoryWindow);
                    model.IsLastItem = false;
                    // Shared records are skipped; return inside the ForEach lambda moves on to the
                    // next record. The model created above is then discarded.
                    if (proj.IsShared) return;
                    // A record whose folder is gone is still listed but flagged IsNotExistsFile,
                    // and the bulk-delete prompt is shown.
                    if(!Directory.Exists(proj.FilePath))
                    {
                        FunctionInvoke.InvokeByMainThread(() =>
                        {
                            IsShowDelete = true;
                        });
                        model.IsNotExistsFile = true;
  
                    }
                    //Folders already recorded in the database are skipped later
                    if(dirData.Any()&& dirData.Contains(proj.FilePath))
                    {
                        // Removing each matched path leaves dirData holding only folders that have
                        // no record. The match is an exact string comparison, so a path differing
                        // in case or by a trailing separator is not matched.
                        dirData.Remove(proj.FilePath);
                    }

                    model.ID = proj.id;
                    model.Filename = proj.Filename;
                    model.FilaPath = proj.FilePath;
                    model.IsSharedFile = false;
                    model.OperateEvent += HistoryModel_OperateEvent;
                    model.OpenEdit += HistoryModel_OpenEdit;
                    model.OpenEditComplete += HistoryModel_OpenEditComplete;
                    model.IsLastItem = false;
                    // Each record is added to the UI list on the main thread as it is built.
                    FunctionInvoke.InvokeByMainThread(() =>
                    {
                        //Insert data
                        ProjectList.Add(model);
                    });

                });
                //Add the folders missing from the database
                try
                {
                    // Any remaining entries are workplace folders with no database record. They
                    // are checked, and recognised projects are inserted into the database as a
                    // side effect.
                    if (dirData.Any())
                    {
                        List<HistoryModel> list = new List<HistoryModel>(dirData.Count);
                        for (var i = 0; i < dirData.Count; i++)
                        {
                            var item = dirData[i];
                            //Check if this directory is a project directory
                            var check = this.CheckIsProject(item);
                            // CheckIsProject returns null for folders that are not projects, and
                            // those folders are skipped.
                            if (check != null)
                            {
                                var model = new HistoryModel(this.fileHistoryWindow);
                                model.Filename = check.Filename;
                                model.ID = check.id;
                                model.FilaPath = check.FilePath;
                                model.IsSharedFile = false;
                                model.CreateDate = check.CreateData;
                                model.OperateEvent += HistoryModel_OperateEvent;
                                model.OpenEdit += HistoryModel_OpenEdit;
                                model.OpenEditComplete += HistoryModel_OpenEditComplete;
                                list.Add(model);
                            }
                        }
                        // The new items are sorted newest first by CreateDate and appended after
                        // the database records.
                        if (list.Any())
                        {
                            FunctionInvoke.InvokeByMainThread(() =>
                            {
                                foreach (var item in list.OrderByDescending(c => c.CreateDate).ToList())
                                {
                                    ProjectList.Add(item);
                                }
                            });
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A failure here is only traced; the database records already added stay in
                    // the list.
                    Trace.TraceWarning("Add Other Project warning:" + ex.ToString());
                }

                // Shows the empty-projects message when the scan produced no projects.
                IsShowNodata = ProjectList.Any() ? false : true;
                SetLastItem();
            });
        }

        /// <summary>
        /// Check is a project
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        private ProjectModel CheckIsProject(string path)
        {
           // A folder counts as a project when it has a "recording" subfolder and
           // recording\metadata.json deserialises to a non-null metadata object. Any exception,
           // such as a missing file or bad JSON, is swallowed and gives null.
           if(path.IsExistsFolder())
            {
                try
                {
                    //Directory creation time
                    var createtime = Directory.GetCreationTime(path);

                    // File.ReadAllText throws when metadata.json is absent, which lands in the
                    // empty catch and makes the method return null.
                    if (Path.Combine(path, "recording").IsExistsFolder() && JsonConvert.DeserializeObject<metadata>(File.ReadAllText(Path.Combine(path, "recording\\metadata.json"))) != null)
                    {
                        //Save the project
                        ProjectModel model = new ProjectModel();
                        model.FilePath = path;
                        DirectoryInfo info = new DirectoryInfo(path);
                        model.Filename = info.Name;
                        // The folder's creation time is used for both the create and modify
                        // stamps.
                        model.CreateData = ConvertDateTime.GetDateTimeStamp(createtime);
                        model.ModifyData = ConvertDateTime.GetDateTimeStamp(createtime);
                        // Side effect: every folder recognised here is inserted into the database,
                        // so on the next scan it appears in the records and is matched by path
                        // instead of being inserted again.
                        // InsertProject returns 1 or -1; the id the database assigned is read back.
                        projectManager.InsertProject(model);
                        // Falls back to an id of 0 when no record has exactly this path after the
                        // insert.
                        model.id = projectManager.GetAllProjectRecord().FirstOrDefault(x => x.FilePath == path)?.id ?? 0;
                        return model;
                    }
                }
                catch (Exception)
                {

                }

            }
            // Reached for a path that is not an existing folder, for a folder without a valid
            // recording, or after any exception.
            return null;         
        }

        /// <summary>
        /// Create data for share alias
        /// </summary>
        internal void CreateShareModel(bool isRefresh = false)
        {
            // The method only does anything while _isFirstLoad is true. Later calls do nothing
            // until OnRefresh or UpDateProjectList sets the flag again.
            if (_isFirstLoad)
            {
                // An empty token shows the login panel and sends no request. _isFirstLoad stays
                // true, so a later call made after signing in can still load.
                if (string.IsNullOrEmpty(UMSCenter.User.Token))
                {
                    //No longer logged in
                    this.IsShowPanelLogin = true;
                    this.IsShowPanelLoadFailed = false;
                    this.IsShowPanelLoadSuccess = false;
                    if (isRefresh)
                    {
                        // A refresh without a login is traced as Result 0.
                        _gA4.Tracing("File_History", "FH_Share_Refresh", "Result:{0}".FormatEx("0"));
                    }
                    return;
                }
                else
                {
                    //Login successful
                    this.IsShowPanelLogin = false;
                    this.IsShowPanelLoadFailed = false;
                    this.IsShowPanelLoadSuccess = true;
                }

                //Removes the flag bit of the first screen
                _isFirstLoad = false;
                //Starts loading
                this.IsLoadingShareList = true;
                //Create the data store that was shared
                HistoryList = new ObservableCollection<HistoryModel>();

                // The network request runs on a worker thread, so the caller returns before any
                // data arrives.
                FunctionInvoke.InvokeByThread(() =>
                {

                    // Requests the page in _currentpage with a page size of 10; in this path the
                    // counter has just been reset to 1.
                    var historylist = UMSCenter.GetShareList(_currentpage, 10);
                    // A null result is treated as a failed request and shows the failed panel.
                    // _isFirstLoad is already false at this point, so only a refresh or a sync
                    // event triggers another first-page load.
                    if (historylist == null)
                    {
                        #region UI update
                        this.IsShowPanelLogin = false;
                        this.IsShowPanelLoadFailed = true;
                        this.IsShowPanelLoadSuccess = false;

                        this.IsLoadingShareList = false;
                        #endregion

                        if (isRefresh)
                        {
                            _gA4.Tracing("File_History", "FH_Share_Refresh", "Result:{0}".FormatEx("0"));
                        }

                        return;
                    }

                    if (isRefresh)
                    {
                        _gA4.Tracing("File_History", "FH_Share_Refresh", "Result:{0}".FormatEx("1"));
                    }

                    //Last page of data
                    this.IsLastPage = !historylist.has_more;

                    // A null items list adds nothing, and the page then counts as empty.
                    historylist.items?.ForEach(proj =>
                    {
                        var model = new HistoryModel(this.fileHistoryWindow);
                        model.IsLastItem = false;
                        model.OriginItem = proj;

                        model.ShareID = proj.share_id;
                        model.Filename = proj.share_name;
                        model.ShareURL = proj.share_url;
                        model.IsSharedFile = true;
                        model.OperateEvent += HistoryModel_OperateEvent;
                        model.OpenEdit += HistoryModel_OpenEdit;
                        model.OpenEditComplete += HistoryModel_OpenEditComplete;

                        FunctionInvoke.InvokeByMainThread(() =>
                        {
                            //Insert data
                            HistoryList.Add(model);
                        });

                    });

                    // Shows the empty-shares message when the first page produced no items.
                    this.IsShowNoShareData = HistoryList.Any() ? false : true;
                    this.IsLoadingShareList = false;
                    SetLastItem();
                });
            }
        }


        /// <summary>
        /// Loads more historical data of shared video alias
        /// </summary>
        internal void LoadMoreShareData()
        {
            // Allows only one page request at a time and none after the last page. For example,
            // when page 1 reports has_more true, IsLastPage is false, so this call requests page
            // 2.
            if (IsLastPage || _isLoading) return;

            //Loading mark
            _isLoading = true;

            //Increase the number of pages
            _currentpage++;

            // The request runs on a worker thread; _isLoading stays true until the callback
            // finishes.
            FunctionInvoke.InvokeByThread(() =>
            {

                var historylist = UMSCenter.GetShareList(_currentpage, 10);
                // On failure the page counter is rolled back and the retry link is shown, so
                // RetryLoadData asks for the same page again.
                if (historylist == null)
                {
                    //Decrease the number of pages
                    _currentpage--;

                    IsLoadMoreFailed = true;
                    this._isLoading = false;
                    return;
                }

                // has_more false marks the last page, which stops further LoadMoreShareData calls.
                this.IsLastPage = !historylist.has_more;
                IsLoadMoreFailed = false;
                // New page items are appended after the existing ones; a null items list adds
                // nothing.
                historylist.items?.ForEach(proj =>
                {
                    var model = new HistoryModel(this.fileHistoryWindow);
                    model.IsLastItem = false;
                    model.OriginItem = proj;

                    model.ShareID = proj.share_id;
                    model.Filename = proj.share_name;
                    model.ShareURL = proj.share_url;
                    model.IsSharedFile = true;
                    model.OperateEvent += HistoryModel_OperateEvent;
                    model.OpenEdit += HistoryModel_OpenEdit;
                    model.OpenEditComplete += HistoryModel_OpenEditComplete;

                    FunctionInvoke.InvokeByMainThread(() =>
                    {
                        //Insert data
                        HistoryList.Add(model);
                    });

                });

                this.IsShowNoShareData = HistoryList.Any() ? false : true;
                this.IsLoadingShareList = false;
                SetLastItem();

                // Releasing the flag here allows the next scroll-triggered page request.
                _isLoading = false;
            });
        }

        /// <summary>
        /// Mark the last item of the history list
        /// </summary>
        private void SetLastItem()
        {
            // Runs on the main thread and flags the final item of each list for the view. The
            // load-more panel shows only from six shares up; for example, five items hide it and
            // ten show it.
            FunctionInvoke.InvokeByMainThread(() =>
            {
                if (ProjectList.Count > 0)
                {
                    ProjectList.LastOrDefault().IsLastItem = true;
                }
                if (HistoryList.Count > 0)
                {
                    HistoryList.LastOrDefault().IsLastItem = true;
                }
                if (HistoryList.Count < 6)
                {
                    IsShowLoadPannel = false;
                }
                else
                {
                    IsShowLoadPannel = true;
                }
            });
        }

        /// <summary>
        /// Closes the loading window once the model reports that opening the editor has finished.
        /// </summary>
        private void HistoryModel_OpenEditComplete(HistoryModel obj)
        {
            FunctionInvoke.InvokeByMainThread(() =>
            {
                _loadingWindow.Close();
            });
        }

        /// <summary>
        /// Shows the loading window with the project path. It then closes the history window, but
        /// only if its Handle is not zero.
        /// </summary>
        private void HistoryModel_OpenEdit(HistoryModel obj)
        {
            _loadingWindow.SetPath(obj.FilaPath);
            _loadingWindow.Show();
            if (this.fileHistoryWindow.Handle != IntPtr.Zero)
            {
                this.fileHistoryWindow.Close();
            }

        }

        private void EditorProc_Exited(object sender, EventArgs e)
        {
            var editorProc = sender as Process;
            if (editorProc != null)
            {
                var exc_value = editorProc.ExitCode;
            }
            (sender as Process).OutputDataReceived -= EditorProc_OutputDataReceived;
            (sender as Process).Exited -= EditorProc_Exited;

            FunctionInvoke.InvokeByMainThread(() =>
            {
                _loadingWindow.Close();
            });
        }

        private void EditorProc_OutputDataReceived(object sender, DataReceivedEventArgs e)
        {
            if (e != null && !e.Data.IsNullOrEmpty())
            {
                if (e.Data.StartsWith("Rendered!"))
                {
                    (sender as Process).OutputDataReceived -= EditorProc_OutputDataReceived;
                    (sender as Process).Exited -= EditorProc_Exited;

                    FunctionInvoke.InvokeByMainThread(() =>
                    {
                        _loadingWindow.Close();
                    });
                }
            }
        }

        /// <summary>
        /// Delete shared and project operations
        /// </summary>
        /// <param name="obj"></param>
        private void HistoryModel_OperateEvent(HistoryModel obj)
        {
            // Shared items are deleted through the delete-share dialog. Local projects are
            // confirmed first, then removed from the list, the database and the disk, in that
            // order. Exceptions are only traced.
            try
            {
                if (obj.IsSharedFile)
                {
                    _gA4.Tracing("File_History", "FH_Share_Delete");

                    //Delete the share
                    var ret = OpenDeleteShareWindow(obj.ShareID);
                    // ret is false when the user declines, true when they confirm, and null when
                    // the dialog is cancelled; each outcome except null is traced.
                    if (ret == false)
                    {
                        _gA4.Tracing("File_History", "FH_Share_Delete_Cancel");
                    }
                    else if (ret == true)
                    {
                        _gA4.Tracing("File_History", "FH_Share_Delete_Confirm");
                    }

                    // Both declining and cancelling leave the list untouched.
                    if (ret != true)
                    {
                        return;
                    }


                    // The item is removed from the list only after the user confirms in the
                    // dialog.
                    if (HistoryList.Contains(obj))
                    {
                        //Delete the data from the list so that the UI is no longer needed
                        HistoryList.Remove(obj);
                    }

                    //If it is empty, you need to display a description of the page with no data
                    this.IsShowNoShareData = HistoryList.Any() ? false : true;
                }
                else
                {
                    // The project currently open in the window cannot be deleted. Only an
                    // informational dialog with a single button is shown, and the delete is traced
                    // as failed.
                    if(obj.FilaPath==this.fileHistoryWindow.CurrenUserProject)
                    {
                        OpenConfirm(GetResourceStringValue("DeleteProject_Title"), GetResourceStringValue("DeleteProject_Tip"), DialogWindowButtonType.SingleConfirmButton, GetResourceStringValue("History_YES"), GetResourceStringValue("Hostory_NO"), this.fileHistoryWindow, false, false, null, true, DialogTitleFlags.Display, "fs_general_tipspage_remindDrawingImage");

                        _gA4.Tracing("Prompt", "Prompt_Project_Delete_Failed", "1");

                        return;
                    }

                    //Delete the project
                    var ret = OpenConfirm(GetResourceStringValue("History_Delete_Title"), GetResourceStringValue("History_Delete_Tip"),  DialogWindowButtonType.OKCancelButton, GetResourceStringValue("History_YES"), GetResourceStringValue("Hostory_NO"), this.fileHistoryWindow, false, false, null, true, DialogTitleFlags.Display, "fs_general_tipspage_remindDrawingImage");

                    // The trace records "Delete" only for a true result; false and null are both
                    // traced as Cancel.
                    _gA4.Tracing("File_History", "FH_Prompt_Delete", "Action=" + (ret == true ? "Delete" : "Cancel"));

                    if (ret != true)
                    {
                        return;
                    }

                    // The item leaves the UI list first, then the database, then the folder on
                    // disk.
                    if (ProjectList.Contains(obj))
                    {
                        //Delete the data from the list so that the UI is no longer needed
                        ProjectList.Remove(obj);
                    }

                    //Delete the db
                    projectManager.DeleteProjectFile(obj.ID);

                    // DeleteDirectory swallows its own errors, so a folder that cannot be deleted
                    // is left on disk without a message.
                    DeleteDirectory(obj.FilaPath);


                    this.IsShowNodata = ProjectList.Any() ? false : true;
                }
                // Re-marks the last items after a removal and updates the load-more panel.
                SetLastItem();
            }
            catch (Exception ex)
            {
                // Any failure in either delete branch is traced, not rethrown.
                Trace.TraceInformation("Delete history item error:" + ex.Message);
            }
        }

        /// <summary>
        /// 删除文件夹
        /// </summary>
        /// <param name="target_dir"></param>
        public static void DeleteDirectory(string target_dir)
        {
            // Deletes files first, clearing their attributes so read-only files can go. It then
            // recurses into each subfolder and finally removes the folder, which is now empty. Any
            // exception stops the work silently and can leave the folder partly deleted.
            try
            {

                string[] files = Directory.GetFiles(target_dir);
                string[] dirs = Directory.GetDirectories(target_dir);

                foreach (string file in files)
                {
                    File.SetAttributes(file, FileAttributes.Normal);
                    File.Delete(file);
                }

                foreach (string dir in dirs)
                {
                    DeleteDirectory(dir);
                }

                // The non-recursive delete is enough here because the files and subfolders have
                // already been removed above.
                Directory.Delete(target_dir, false);
            }
            catch (Exception)
            {

            }

        }

        /// <summary>
        /// Open the delete share window
        /// </summary>
        /// <returns></returns>
        private bool? OpenDeleteShareWindow(string shareid)
        {
            // The result starts as false, and the dialog runs on the main thread with the history
            // window as its owner. A true iscancel on the window turns the result into null.
            bool? ret = false;
            FunctionInvoke.InvokeByMainThread(() =>
            {
                //Select and edit window
                DeleteShareItemWindow window = new DeleteShareItemWindow();
                window.Owner = this.fileHistoryWindow;
                window.WindowStartupLocation = WindowStartupLocation.CenterOwner;//The window display is in the middle of the parent window
                var model = new DeleteShareItemViewModel(window, shareid);
                window.DataContext = model;
                // Takes its result from ShowDialogEX, unless the window's iscancel is set, in
                // which case the result becomes null.
                ret = VidHacker_Common.Utilities.ShowDialogHelper.ShowDialogEX(window);
                if (window.iscancel)
                {
                    ret = null;
                }
            });
            return ret;
        }
    }
}
