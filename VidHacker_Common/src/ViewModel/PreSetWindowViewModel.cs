/*
 * Backs the preset window: it lists preset folders ending in ".template" from a configured
 * directory, lets the user create a new preset from the current project, and reacts to per-preset
 * actions. InitionData scans the folder on a worker thread and builds one TemplateModel per folder
 * on the main thread, subscribing to each item's TemplateOperate event. Each TemplateModel records
 * the chosen action in templateFileOperate and raises that event, and
 * TemplateModel_TemplateOperate switches on it to apply, delete or change the default preset,
 * which configuration stores as a folder path. CurrenPojectDic and CurrenProjectModel must be set
 * before OnCreateTemplate runs, since it serializes that model and copies resources from beside
 * that path.
 */
using Project.Structure.SEnum;
using Project.Structure.SModel;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Utilities;
using Utilities.Config;
using Utilities.FileOperation;
using Utilities.ThreadInvoke;
using VidHacker_Common.Model;
using VidHacker_Common.Utilities;
using VidHacker_Common.Utilities.EventClass;
using VidHacker_Common.Utilities.Events;
using VidHacker_Common.View;

namespace VidHacker_Common.ViewModel
{
    public class PreSetWindowViewModel : ModuleBase
    {
        /// <summary>
        /// Root folder holding the preset folders, read from configuration once in the constructor;
        /// InitionData creates it when it is missing.
        /// </summary>
        private string modelDic;
        /// <summary>
        /// Full folder path of the default preset as stored in configuration; an item is marked
        /// default only when its path equals this string exactly.
        /// </summary>
        private string defaultTempaltePath;
        /// <summary>
        /// File name of the serialized project settings written into each new preset folder.
        /// </summary>
        private const string Templateconfig = "configure.allazoproj";

        /// <summary>
        /// Project location; OnCreateTemplate looks for a "resource" folder inside its parent
        /// directory.
        /// </summary>
        public string CurrenPojectDic { get; set; }
        public AllazoProjectModel OldProjectModel { get; set; }
        /// <summary>
        /// Project settings turned into a new preset; OnCreateTemplate clears several of its
        /// members on this same object before saving.
        /// </summary>
        public ProjectConfigV2 CurrenProjectModel { get; set; }

        private bool _HasPresetData;

        /// <summary>
        /// True when the list holds at least one preset; recomputed after loading and after each
        /// delete.
        /// </summary>
        public bool HasPresetData
        {
            get { return _HasPresetData; }
            set { SetProperty(ref _HasPresetData, value); }
        }

        private string _TemplateName;

        public string TemplateName
        {
            get { return _TemplateName; }
            set { SetProperty(ref _TemplateName, value); }
        }
        private ObservableCollection<TemplateModel> _TemplateModelItems;

        public ObservableCollection<TemplateModel> TemplateModelItems
        {
            get => _TemplateModelItems;
            set => SetProperty(ref _TemplateModelItems, value);
        }

        public ICommand CreateTemplateCommand { get; set; }
        public ICommand AboutPresetCommand { get; set; }
        /// <summary>
        /// Characters rejected in preset names on both create and rename, because the name becomes
        /// part of a folder name and Windows file names cannot contain them.
        /// </summary>
        internal static List<string> IllegalChar = new List<string>() { @"\", "/", ":", "*", "?", "<", ">", "|" };
        private string _ResultTip;

        public string ResultTip
        {
            get => _ResultTip;
            // Setting a non-empty tip also turns IsShowErrorTip on, and an empty one turns it off.
            set => SetProperty(ref _ResultTip, value, () => { IsShowErrorTip = !string.IsNullOrEmpty(ResultTip); });
        }
        public PreSetWindowViewModel()
        {
            // Only the folder path is read here; the list itself is filled later by InitionData.
            modelDic = ConfigTool.Instance.GetValueOfNode<string>(CRootKey.Configuration, CSecondNodeKey.Template);
            CreateTemplateCommand = new RelayCommand(OnCreateTemplate);
            AboutPresetCommand = new RelayCommand(OnAboutPreset);
        }

        private void OnAboutPreset()
        {
            _gA4.Tracing("Edit_Video", "EV_Preset_About", "1");
            global::Utilities.TWeb.WebTool.OpenWebPage(GetResourceStringValue("Link_AboutPreset"));
        }

        private Brush _TipForeground;

        public Brush TipForeground
        {
            get => _TipForeground;
            set => SetProperty(ref _TipForeground, value);
        }
        private bool _IsShowErrorTip;

        public bool IsShowErrorTip
        {
            get => _IsShowErrorTip;
            // The callback starts a background job that sleeps three seconds and then sets the
            // flag back to false, so a shown tip hides itself after about three seconds.
            set => SetProperty(ref _IsShowErrorTip, value, () =>
            {
                FunctionInvoke.InvokeByThread(() =>
                {
                    System.Threading.Thread.Sleep(3000);
                    IsShowErrorTip = false;
                });
            });
        }
        private ImageSource errorImage;

        public ImageSource ErrorImage
        {
            get => errorImage;
            set => SetProperty(ref errorImage, value);
        }

        /// <summary>
        /// Reloads configuration and rebuilds the preset list. If the root folder does not exist it
        /// is created and the method returns at once, leaving TemplateModelItems and HasPresetData
        /// as they were. Otherwise a fresh collection is assigned first, so the view binds to an
        /// empty list while the scan runs.
        /// </summary>
        public void InitionData()
        {
            ConfigTool.Instance.LoadConfig();
            if (!Directory.Exists(modelDic))
            {
                Directory.CreateDirectory(modelDic);
                return;
            }
            defaultTempaltePath = ConfigTool.Instance.GetValueOfNode<string>(CRootKey.Configuration, CSecondNodeKey.DefaultEditingPresetPath);
            TemplateModelItems = new ObservableCollection<TemplateModel>();
            // Directory listing runs off the UI thread; items are added back on the main thread
            // because the bound collection has to be changed there.
            FunctionInvoke.InvokeByThread(() =>
            {
                DirectoryInfo dic = new DirectoryInfo(modelDic);
                DirectoryInfo[] fileInfo = dic.GetDirectories("*.template");
                SortFolderByCreateTime(ref fileInfo);
                FunctionInvoke.InvokeByMainThread(() =>
                {
                    foreach (var item in fileInfo)
                    {
                        var temp = new TemplateModel();
                        var tempDicPath = item.FullName;
                        var tempFileName = Path.GetFileName(tempDicPath);
                        // ".template" is nine characters, so this strips the suffix:
                        // "Intro.template" has 14 characters, Remove(5, 9) leaves "Intro".
                        var tempName = tempFileName.Remove(tempFileName.Length - 9, 9);
                        temp.TemplateDicPath = tempDicPath;
                        temp.originalName = tempName;
                        temp.TemplateName = tempName;
                        temp.IsDefaultTemplate = tempDicPath == defaultTempaltePath;
                        temp.TemplateOperate += TemplateModel_TemplateOperate;
                        // The default preset moves to the front; all others keep the newest-first
                        // order from the sort.
                        if (temp.IsDefaultTemplate)
                        {
                            TemplateModelItems.Insert(0, temp);
                        }
                        else
                        {
                            TemplateModelItems.Add(temp);
                        }
                    }
                    HasPresetData = TemplateModelItems.Any();
                });
            });
        }

        /// <summary>
        /// Sorts in place by last write time, newest first, because the comparer compares y to x;
        /// of two folders written an hour apart, the later one comes first.
        /// </summary>
        private void SortFolderByCreateTime(ref DirectoryInfo[] files)
        {
            Array.Sort(files, (x, y) => y.LastWriteTime.CompareTo(x.LastWriteTime));
        }

        /// <summary>
        /// Handles the action an item stored in templateFileOperate before raising TemplateOperate.
        /// Rename needs nothing here because TemplateModel has already moved the folder and updated
        /// the default path itself.
        /// </summary>
        private void TemplateModel_TemplateOperate(TemplateModel obj)
        {
            switch (obj.templateFileOperate)
            {
                case TemplateFileOperate.Rename:
                    break;

                case TemplateFileOperate.Apply:
                    {
                        _gA4.Tracing("Edit_Video", "EV_Preset_Apply_Dialog_Show", "1");
                        // Only a true result from the confirmation shows the green success tip and
                        // publishes the preset folder path to subscribers of ApplyPresetMeaasge.
                        var ret = OpenConfirm(GetResourceStringValue("Edit_Template_History_Apply_Title"), GetResourceStringValue("Edit_Template_History_Apply_Desc"), DialogWindowButtonType.TwoButton, GetResourceStringValue("Edit_Template_History_Apply_Yes"), GetResourceStringValue("Edit_Template_History_Apply_No"), Application.Current.MainWindow, false, false, null, true, DialogTitleFlags.Error | DialogTitleFlags.CloseButton, "fs_general_tipspage_remindDrawingImage");
                        if (ret == true)
                        {
                            _gA4.Tracing("Edit_Video", "EV_Preset_Apply_Dialog", "Action:Apply");
                            TipForeground = GetResourceBrushValue("Brush_Foreground_Green");
                            ResultTip = GetResourceStringValue("Edit_Template_History_SetDefault_Success");
                            IsShowErrorTip = true;
                            EventTool.GetEvent<ApplyPresetMeaasge>().Publish(obj.TemplateDicPath);
                        }
                        else
                        {
                            _gA4.Tracing("Edit_Video", "EV_Preset_Apply_Dialog", "Action:Cancel");
                        }
                        break;
                    }

                case TemplateFileOperate.CancelDefault:
                    {
                        // Clearing the stored path means no item will match defaultTempaltePath on
                        // the next load.
                        ConfigTool.Instance.SetValueOfSecondNode(CRootKey.Configuration, CSecondNodeKey.DefaultEditingPresetPath, "");
                        obj.IsDefaultTemplate = false;
                        _gA4.Tracing("Edit_Video", "EV_Preset_Default_Cancel", "1");
                        break;
                    }

                case TemplateFileOperate.SetDefault:
                    {
                        // Every other default flag is cleared first so at most one item shows as
                        // default, matching the single path kept in configuration.
                        foreach (var item in TemplateModelItems)
                        {
                            if (item.IsDefaultTemplate)
                            {
                                item.IsDefaultTemplate = false;
                            }
                        }
                        ConfigTool.Instance.SetValueOfSecondNode(CRootKey.Configuration, CSecondNodeKey.DefaultEditingPresetPath, obj.TemplateDicPath);
                        obj.IsDefaultTemplate = true;
                        _gA4.Tracing("Edit_Video", "EV_Preset_Default", "1");
                        break;
                    }

                case TemplateFileOperate.Delete:
                    {
                        _gA4.Tracing("Edit_Video", "EV_Preset_Delete_Dialog_Show", "1");
                        // Delete uses its own ConfirmView owned by the main window and centered on
                        // it.
                        ConfirmView confirmWindow = new ConfirmView()
                        {
                            Owner = Application.Current.MainWindow,
                            WindowStartupLocation = WindowStartupLocation.CenterOwner
                        };
                        ConfirmViewModel viewModel = new ConfirmViewModel(confirmWindow);
                        viewModel.TipImage = GetResourceImageValue("fs_general_tipspage_remindDrawingImage");
                        viewModel.descrip = GetResourceStringValue("Edit_Template_History_Delete_Notice");
                        viewModel.bt = DialogWindowButtonType.TwoButton;
                        viewModel.leftcontent = GetResourceStringValue("Edit_Template_History_Delete_Yes");
                        viewModel.rightcontent = GetResourceStringValue("Edit_Template_History_Delete_No");
                        confirmWindow.DataContext = viewModel;
                        var result = ShowDialogHelper.ShowDialogEX(confirmWindow);
                        if (result == true)
                        {
                            _gA4.Tracing("Edit_Video", "EV_Preset_Delete_Dialog", "Action:Delete");
                            // The item leaves the list before its folder is removed, and the
                            // configured default is cleared only when this preset was the default,
                            // so the stored path does not keep pointing at the deleted folder.
                            TemplateModelItems.Remove(obj);
                            if (obj.IsDefaultTemplate)
                            {
                                ConfigTool.Instance.SetValueOfSecondNode(CRootKey.Configuration, CSecondNodeKey.DefaultEditingPresetPath, "");
                            }
                            DirectoryTool.DeleteFolder(obj.TemplateDicPath);
                            HasPresetData = TemplateModelItems.Any();
                        }
                        else
                        {
                            _gA4.Tracing("Edit_Video", "EV_Preset_Delete_Dialog", "Action:NO", false);
                        }
                        break;
                    }

                // Any other value returns without action.
                default:
                    return;
            }
        }

        /// <summary>
        /// Validates the typed name and, when it passes, turns the current project into a new
        /// preset folder. Checks run in this order: empty name, then an existing folder with the
        /// same name after trimming, then illegal characters; each failure shows a tip or dialog
        /// and returns before anything is written.
        /// </summary>
        private void OnCreateTemplate()
        {
            if (string.IsNullOrEmpty(TemplateName))
            {
                ResultTip = GetResourceStringValue("Edit_Template_NameEmpty_Notice");
                IsShowErrorTip = true;
                TipForeground = GetResourceBrushValue("Brush_Foreground_F5");
                ErrorImage = GetResourceImageValue("fs_other_remind_barDrawingImage");
                return;
            }
            ErrorImage = GetResourceImageValue("fs_sharehistory_sucessDrawingImage");
            _gA4.Tracing("Edit_Video", "EV_Preset_Prompt_Create", "1");
            ResultTip = "";
            // Only spaces are trimmed, so "  Demo " becomes "Demo" while tabs stay.
            TemplateName = TemplateName.TrimEnd(' ').TrimStart(' ');
            // Each subfolder name has its last nine characters dropped before comparing, matching
            // the ".template" suffix, so "Demo" clashes with an existing "Demo.template".
            foreach (var dic in Directory.GetDirectories(modelDic))
            {
                var name = Path.GetFileName(dic);
                if (name.Remove(name.Length - 9, 9) == TemplateName)
                {
                    _gA4.Tracing("Edit_Video", "EV_Preset__Rename_Dialog_Show", "1");
                    OpenConfirm(GetResourceStringValue("Edit_Template_History_Create_Fail"), GetResourceStringValue("Edit_Template_History_Create_Fail_Desc"), DialogWindowButtonType.TwoButton, GetResourceStringValue("Edit_Template_History_Create_Fail_Yes"), "", null, false, false, null, true, DialogTitleFlags.Error | DialogTitleFlags.CloseButton, "fs_general_tipspage_remindDrawingImage");
                    return;
                }
            }
            if (IllegalChar.Any(c => TemplateName.Contains(c)))
            {
                ResultTip = GetResourceStringValue("Edit_Template_History_Create_Fail");
                IsShowErrorTip = true;
                TipForeground = GetResourceBrushValue("Brush_Foreground_F5");
                ErrorImage = GetResourceImageValue("fs_other_remind_barDrawingImage");
                return;
            }
            // A preset is a folder named "<name>.template" holding the settings file and an
            // optional resource folder; the folder is created before the model is reduced and
            // saved.
            var dicName = TemplateName + ".template";
            var fullName = Path.Combine(modelDic, dicName);
            Directory.CreateDirectory(fullName);
            // Project-specific content such as tracks, crop rectangle, background audio,
            // enhancement flags, subtitles, portrait settings, zoom tracking and annotations is
            // reset so the preset keeps only general styling. These writes change the object
            // CurrenProjectModel refers to, so any other holder of that reference sees them too.
            CurrenProjectModel.projectname = "";
            CurrenProjectModel.background.crop.ratio = "custom";
            CurrenProjectModel.background.crop.rect = null;
            CurrenProjectModel.zoomTracks = null;
            CurrenProjectModel.typingTracks = null;
            CurrenProjectModel.playTracks = null;
            CurrenProjectModel.backgroundAudio = null;
            CurrenProjectModel.layoutTracks = null;

            //Enhance
            CurrenProjectModel.audio.isBeauty = false;
            CurrenProjectModel.audio.isDenoise = false;
            CurrenProjectModel.subtitles = new SubtitlesConfig();
            CurrenProjectModel.camera.aiPortrait = new AIPortrait();

            //预设默认去除标注
            CurrenProjectModel.trackZoom = 0;
            CurrenProjectModel.annotationTracks = null;
            // The reduced model is serialized to JSON and written under the Templateconfig name
            // inside the new folder.
            var vRet = Core.Json.calriVioJsonConvert.SerializeObject(CurrenProjectModel);
            var configPath = Path.Combine(fullName, Templateconfig);
            SaveTemplateModelConfig(configPath, vRet);
            var resource = Path.Combine(Directory.GetParent(CurrenPojectDic).FullName, "resource");
            if (Directory.Exists(resource))
            {
                var newResourePath = Path.Combine(fullName, "resource");
                DirectoryTool.CreateFolder(newResourePath);
                var files = Directory.GetFiles(resource);
                // A "_C" variant of the background or watermark image is preferred when present,
                // and whichever one is found is copied under the plain name, background.png or
                // watermark.png.
                var file = files.FirstOrDefault(f => f.Contains("background_C.png")) ?? files.FirstOrDefault(f => f.Contains("background.png"));
                if (file != null)
                {
                    var newPath = Path.Combine(newResourePath, "background.png");
                    FileTool.CopyFile(file, newPath);
                }
                var logo = files.FirstOrDefault(f => f.Contains("watermark_C.png")) ?? files.FirstOrDefault(f => f.Contains("watermark.png"));
                if (logo != null)
                {
                    var newPath = Path.Combine(newResourePath, "watermark.png");
                    FileTool.CopyFile(logo, newPath);
                }
                // A device overlay image is copied under its own name, since the saved model
                // refers to it by imageName.
                if (CurrenProjectModel.background.deviceOverlay != null)
                {
                    var sourcePath = Path.Combine(resource, CurrenProjectModel.background.deviceOverlay.imageName);
                    var targetPath = Path.Combine(newResourePath, CurrenProjectModel.background.deviceOverlay.imageName);
                    FileTool.CopyFile(sourcePath, targetPath);
                }
            }
            // Reloads the list so the new folder appears, then clears the input box.
            InitionData();
            TemplateName = "";
        }

        /// <summary>
        /// Creates or overwrites the file with the given text; returns false and traces the
        /// exception if writing fails.
        /// </summary>
        internal bool SaveTemplateModelConfig(string targetPath, string Content)
        {
            try
            {
                using (StreamWriter sw = new StreamWriter(targetPath))
                {
                    sw.Write(Content);
                }
                return true;
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.TraceInformation("Save TempalteModel Error:" + ex.ToString());
                return false;
            }
        }
    }

    /// <summary>
    /// One preset row. Each action command stores the chosen action in templateFileOperate and
    /// raises TemplateOperate so the owning view model decides what to do; renaming is handled here
    /// in OnLostFocus, which moves the folder before raising the event.
    /// </summary>
    public class TemplateModel : ModuleBase
    {
        private string _templateName;

        public string TemplateName
        {
            get { return _templateName; }
            set { SetProperty(ref _templateName, value); }
        }
        private bool _isDefaultTemplate;

        public bool IsDefaultTemplate
        {
            get { return _isDefaultTemplate; }
            set { SetProperty(ref _isDefaultTemplate, value); }
        }

        /// <summary>
        /// Must be set before TemplateOperate is raised, since the handler reads it to pick the
        /// action.
        /// </summary>
        internal TemplateFileOperate templateFileOperate { get; set; }

        public ICommand RenameComand { get; set; }
        public ICommand SetDefaultTemplateCommand { get; set; }
        public ICommand CancelDefaultTemplateCommand { get; set; }
        public ICommand ApplyTemplateCommand { get; set; }
        public ICommand DeleteTemplateCommand { get; set; }

        /// <summary>
        /// Last accepted name; TemplateName is restored from it when an edit is empty or the folder
        /// move fails.
        /// </summary>
        internal string originalName { get; set; }
        /// <summary>
        /// Full path of the preset folder, including the ".template" suffix; replaced after a
        /// successful rename.
        /// </summary>
        internal string TemplateDicPath { get; set; }

        private bool _isEditName;

        public bool IsEditName
        {
            get { return _isEditName; }
            set { SetProperty(ref _isEditName, value); }
        }
        public ICommand LostFocusAction { get; set; }

        public ICommand GotFocusAction { get; set; }

        public TemplateModel()
        {
            RenameComand = new RelayCommand(OnRename);
            SetDefaultTemplateCommand = new RelayCommand(OnSetDefaultTemplate);
            CancelDefaultTemplateCommand = new RelayCommand(OnCancelDefaultTemplate);
            ApplyTemplateCommand = new RelayCommand(OnApplyTemplate);
            DeleteTemplateCommand = new RelayCommand(OnDeleteTemplate);
            GotFocusAction = new RelayCommand<object>(OnGetFocus);
            LostFocusAction = new RelayCommand<object>(OnLostFocus);
            TextLoadedCommand = new RelayCommand<object>(OnTextloaded);
        }

        private string _TemplateNameShowName;

        public string TemplateNameShowName
        {
            get => _TemplateNameShowName;
            set => SetProperty(ref _TemplateNameShowName, value);
        }
        public ICommand TextLoadedCommand { get; set; }
        /// <summary>
        /// Captured by OnTextloaded; OnRename and OnGetFocus use it to focus the box and place the
        /// caret.
        /// </summary>
        private UI.Controls.Controls.IElement.ITextBoxBase textBox;

        /// <summary>
        /// Stores the loaded text box and computes the shortened display name. Any character
        /// outside the range 'A' to 'z' marks the name as non-Latin, and that includes digits and
        /// spaces. Only such names longer than 16 characters are shortened, to the first 6
        /// characters, "..." and the last 8: a 20-character name shows as 17 characters.
        /// </summary>
        private void OnTextloaded(object obj)
        {
            textBox = (UI.Controls.Controls.IElement.ITextBoxBase)obj;
            if (textBox == null) { return; }
            var tailLenth = 10;
            var isOtherLanguage = false;
            if (TemplateName.ToArray().Any(c => c < 'A' || c > 'z'))
            {
                isOtherLanguage = true;
                tailLenth = 8;
            }
            if (TemplateName.Count() > 16 & isOtherLanguage)
            {
                TemplateNameShowName = TemplateName.Substring(0, 6) + "..." + TemplateName.Substring(TemplateName.Length - tailLenth, tailLenth);
            }
            else
            {
                TemplateNameShowName = TemplateName;
            }
        }

        /// <summary>
        /// Ends editing and commits the rename. An empty name restores originalName without
        /// touching the folder. Otherwise the display name is recomputed, the illegal-character
        /// check runs before UpdateDirectoryName so a rejected name never reaches Directory.Move,
        /// and on success the stored default path follows the moved folder.
        /// </summary>
        private void OnLostFocus(object arg1)
        {
            IsEditName = false;
            if (string.IsNullOrEmpty(TemplateName))
            {
                TemplateName = originalName;
                return;
            }
            var tailLenth = 10;
            var isOtherLanguage = false;
            if (TemplateName.ToArray().Any(c => c < 'A' || c > 'z'))
            {
                isOtherLanguage = true;
                tailLenth = 8;
            }
            if (TemplateName.Count() > 16 & isOtherLanguage)
            {
                TemplateNameShowName = TemplateName.Substring(0, 6) + "..." + TemplateName.Substring(TemplateName.Length - tailLenth, tailLenth);
            }
            else
            {
                TemplateNameShowName = TemplateName;
            }
            // The new path keeps the same parent folder; only the last segment changes, to the
            // name plus ".template".
            var folderPath = Directory.GetParent(TemplateDicPath).FullName;
            var Path = System.IO.Path.Combine(folderPath, TemplateName);
            var result = !PreSetWindowViewModel.IllegalChar.Any(c => TemplateName.Contains(c)) && UpdateDirectoryName(TemplateDicPath, Path + ".template");
            // If the name holds an illegal character, or the move fails because the target exists
            // or the source is missing, the display falls back to the old name.
            if (!result)
            {
                TemplateName = originalName;
                if (TemplateName.Count() > 16 & isOtherLanguage)
                {
                    TemplateNameShowName = TemplateName.Substring(0, 6) + "..." + TemplateName.Substring(TemplateName.Length - tailLenth, tailLenth);
                }
                else
                {
                    TemplateNameShowName = TemplateName;
                }
            }
            else
            {
                TemplateDicPath = Path + ".template";
                if (IsDefaultTemplate)
                {
                    ConfigTool.Instance.SetValueOfSecondNode(CRootKey.Configuration, CSecondNodeKey.DefaultEditingPresetPath, TemplateDicPath);
                }
            }
            // After either branch originalName matches the shown name, so a later failed edit
            // restores this one.
            originalName = TemplateName;
            templateFileOperate = TemplateFileOperate.Rename;
            TemplateOperate?.Invoke(this);
        }

        /// <summary>
        /// Returns true without moving when the path is unchanged, so finishing an edit with no
        /// change is accepted. A missing source gives false without a message; an existing target
        /// shows a dialog and gives false.
        /// </summary>
        private bool UpdateDirectoryName(string currentPath, string targetPath)
        {
            if (currentPath == targetPath)
            {
                return true;
            }
            if (!Directory.Exists(currentPath))
            {
                return false;
            }
            if (Directory.Exists(targetPath))
            {
                OpenConfirm(GetResourceStringValue("Edit_Template_History_Create_Fail"), GetResourceStringValue("Edit_Template_History_Create_Fail_Desc"), DialogWindowButtonType.OneButton, "", "", null, false, false, null, true, DialogTitleFlags.Error | DialogTitleFlags.CloseButton, "fs_general_tipspage_remindDrawingImage");
                _gA4.Tracing("Edit_Video", "EV_Preset__Rename_Dialog_Show", "1");
                return false;
            }
            Directory.Move(currentPath, targetPath);
            return true;
        }

        /// <summary>
        /// Places the caret after the last character when the box gains focus.
        /// </summary>
        private void OnGetFocus(object arg1)
        {
            IsEditName = true;
            ((System.Windows.Controls.TextBox)textBox).CaretIndex = ((System.Windows.Controls.TextBox)textBox).Text.Length;
        }

        private void OnDeleteTemplate()
        {
            templateFileOperate = TemplateFileOperate.Delete;
            TemplateOperate?.Invoke(this);
        }

        private void OnApplyTemplate()
        {
            templateFileOperate = TemplateFileOperate.Apply;
            TemplateOperate?.Invoke(this);
        }

        private void OnCancelDefaultTemplate()
        {
            templateFileOperate = TemplateFileOperate.CancelDefault;
            TemplateOperate?.Invoke(this);
        }

        private void OnSetDefaultTemplate()
        {
            templateFileOperate = TemplateFileOperate.SetDefault;
            TemplateOperate?.Invoke(this);
        }

        /// <summary>
        /// Starts with an empty handler, so raising it does nothing harmful before the view model
        /// subscribes.
        /// </summary>
        internal event Action<TemplateModel> TemplateOperate = (c) => { };

        /// <summary>
        /// Switches the row into edit mode and focuses the text box captured on load.
        /// </summary>
        private void OnRename()
        {
            IsEditName = true;
            ((UIElement)textBox).Focus();
        }
    }
}
