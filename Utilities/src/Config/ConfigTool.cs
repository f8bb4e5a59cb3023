/*
 * Keeps the application's settings as a two-level dictionary persisted as a binary plist in the
 * config folder, with every key stored as the text EnctyptKey produces. A single lazily created
 * instance loads the file when it is constructed and merges in any default keys the file lacks.
 * After each change it writes the whole dictionary back, unless the caller passes isSave false.
 * File reads and writes go through a per-instance scratch file in the temp folder, and a named
 * mutex, visible to other processes, is taken around each file access. OnSave lets listeners react
 * after a completed write.
 */
using System;
using Utilities.FileOperation;
using Utilities.Extensions;
using System.IO;
using Utilities.AppTool;
using Utilities.Plist;
using System.Collections.Generic;
using System.Windows;
using System.Threading;


namespace Utilities.Config
{
    public class ConfigTool
    {
        /// <summary>
        /// Full path of the persisted config file, set once by InitPath.
        /// </summary>
        private string _configPath;
        /// <summary>
        /// Scratch file named by a fresh GUID, so each instance gets its own. LoadConfig parses a
        /// copy held here, and SaveConfig writes here before copying over the real file.
        /// </summary>
        private string _configCachePath;
        /// <summary>
        /// In-memory settings: top-level keys come from CRootKey values, and sections are nested
        /// dictionaries keyed from CSecondNodeKey values. Every getter and setter acts on this
        /// dictionary, and only SaveConfig puts it on disk.
        /// </summary>
        private Dictionary<string, object> _settings;
        /// <summary>
        /// Guards both singleton creation and LoadConfig. The constructor runs LoadConfig while the
        /// Instance getter already holds this lock, which works because a C# lock is reentrant on
        /// the same thread.
        /// </summary>
        private static object _lockInit = new object();
        /// <summary>
        /// Serializes SaveConfig calls within this process; the named mutex covers other processes.
        /// </summary>
        private static object _lockWrite = new object();
        private static ConfigTool _configTool;
        /// <summary>
        /// Raised on the saving thread, after the scratch file has been copied over the config.
        /// </summary>
        public event Action OnSave;
        public static ConfigTool Instance
        {
            get
            {
                lock (_lockInit)
                {
                    // The check runs inside the lock, so concurrent first calls create and load
                    // only one instance.
                    if (null == _configTool)
                    {
                        _configTool = new ConfigTool();
                    }
                }
                return _configTool;
            }
        }

        protected readonly string _configName = "config";
        /// <summary>
        /// Written under the Version key of each default tree; a loaded file keeps its stored
        /// version, because the merge never replaces an existing value.
        /// </summary>
        protected readonly int _configVersion = 3;

        /// <summary>
        /// Backup file name, placed next to the config file by BackupConfig and consumed by
        /// RestoreConfig.
        /// </summary>
        private string _backupConfigName = "config.bak";

        /// <summary>
        /// Margin values with fixed defaults, exposed statically through the DB properties; this
        /// class never reads them from or writes them to the config file.
        /// </summary>
        public double Left = 22;
        public double Top = 62;
        public double Right = 22;
        public double Bottom = 62;

        private ConfigTool()
        {
            // InitPath must run first, because LoadConfig needs both paths.
            InitPath();
            LoadConfig();
        }

        /// <summary>
        /// Rereads the file from disk, so values set with isSave false and not yet saved are
        /// replaced by what the file holds.
        /// </summary>
        public void Refresh()
        {
            LoadConfig();
        }

        private void InitPath()
        {
            // The config folder path comes from ApplicationTool, and the file name has no
            // extension.
            _configPath = Path.Combine(ApplicationTool.GetAppConfigSaveFolderPath(), _configName);
            _configCachePath = Path.Combine(ApplicationTool.GetAppDataTempPath(), Guid.NewGuid().ToString());
        }

        /// <summary>
        /// Loads the file and fills in any missing defaults. A file that is missing or cannot be
        /// parsed as a dictionary is replaced by the full default set. The catch swallows every
        /// exception, so a failed load leaves _settings as it was, or the in-memory defaults when
        /// nothing was loaded yet.
        /// </summary>
        public void LoadConfig()
        {
            lock (_lockInit)
            {
                try
                {
                    // Waits up to 3000 ms for the cross-process mutex before touching the file.
                    WaitOneSemaphore();
                    if (_configPath.IsExistsFile())
                    {
                        string path = _configPath;
                        // A return of 0 from CopyFile selects the private copy for parsing; any
                        // other result falls back to reading the original file.
                        if (FileTool.CopyFile(_configPath, _configCachePath) == 0)
                        {
                            path = _configCachePath;
                        }
                        // A root that is not a dictionary makes the cast yield null and leads to
                        // the default branch below; an exception from the reader goes to the catch
                        // instead.
                        _settings = PlistReadWrite.readPlist(path) as Dictionary<string, object>;
                        // Released here because CreateDefaultConfig and SaveConfig take the mutex
                        // again themselves.
                        ReleaseSemaphore();
                        if (_settings == null)
                        {
                            System.Diagnostics.Trace.TraceInformation("LoadConfig _settings is null, Create Default Config.");
                            // Writing defaults replaces the unreadable file content on disk.
                            CreateDefaultConfig();
                            return;
                        }
                        //软件首面板关闭
                        _settings[EnctyptKey(CRootKey.IsFirstOpen)] = false;
                        // Merges defaults into the loaded data and saves only when something was
                        // added. Example: a file lacking IsAutoZoom under Settings gains it as
                        // true and is rewritten, while a stored Version of 2 stays 2. The
                        // IsFirstOpen value set just above reaches disk only through this save or
                        // a later one, but every load from an existing file sets it to false
                        // again.
                        if (CheckSetting(GetDefaultConfig(), _settings)) SaveConfig();

                        // Removes the scratch copy after a successful parse; on the error paths it
                        // stays until the next SaveConfig, which deletes it first.
                        FileTool.DeleteFile(_configCachePath);
                    }
                    else
                    {
                        // No file yet: defaults are built and written, so the first run creates
                        // the config.
                        ReleaseSemaphore();
                        CreateDefaultConfig();
                    }
                }
                catch (Exception)
                {
                    // Release errors are swallowed, so this is harmless when the mutex was already
                    // released before the exception.
                    ReleaseSemaphore();
                    // A failed reload keeps the previously loaded settings. Only a failed first
                    // load falls back to defaults, which are then held in memory without being
                    // saved.
                    if (_settings == null)
                    {
                        _settings = GetDefaultConfig();
                    }
                }
            }
        }
        static int _timeOut = 3000;
        /// <summary>
        /// Created without initial ownership. Every process that opens this name shares it, and it
        /// is held only between WaitOneSemaphore and ReleaseSemaphore.
        /// </summary>
        static Mutex semaphore = new Mutex(false, "updateconfig_mutex");
        private void WaitOneSemaphore()
        {
            try
            {
                // An AbandonedMutexException means a previous holder ended without releasing; the
                // wait still gives ownership to this thread, so work continues.
                semaphore.WaitOne(_timeOut);
            }
            catch (AbandonedMutexException)
            {

            }
        }
        private void ReleaseSemaphore()
        {
            try
            {
                // ReleaseMutex throws when this thread does not own the mutex, for instance after
                // a timed-out wait or a second release on an error path, and the empty catch
                // absorbs that.
                semaphore.ReleaseMutex();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Recursively copies into target each key from source that it lacks, and returns true when
        /// anything changed. Existing leaf values are kept even if their type differs, and keys
        /// absent from source are left in place. A default section replaces a target value under
        /// the same key that is not a dictionary.
        /// </summary>
        private bool CheckSetting(Dictionary<string, object> source, Dictionary<string, object> target)
        {
            bool isNeedSave = false;
            foreach (var value in source)
            {
                if (!target.ContainsKey(value.Key))
                {
                    target.Add(value.Key, value.Value);
                    isNeedSave = true;
                }
                else if (value.Value is Dictionary<string, object>)
                {
                    if (target[value.Key] is Dictionary<string, object>)
                    {
                        var result = CheckSetting(value.Value as Dictionary<string, object>, target[value.Key] as Dictionary<string, object>);
                        // Same as isNeedSave |= result: a change found in any nested section
                        // forces a save.
                        if (!isNeedSave)
                        {
                            isNeedSave = result;
                        }
                    }
                    else
                    {
                        target[value.Key] = value.Value;
                        isNeedSave = true;
                    }
                }
            }
            return isNeedSave;
        }

        /// <summary>
        /// Replaces all in-memory settings and then saves; both the first run and BackupConfig use
        /// this.
        /// </summary>
        private void CreateDefaultConfig()
        {
            _settings = GetDefaultConfig();
            SaveConfig();
        }


        public T GetValveOfNode<T>(CRootKey key)
        {
            // Reads a root-level value; conversion and missing-key handling come from the GetValue
            // extension.
            return _settings.GetValue<object, T>(EnctyptKey(key));
        }

        public T GetValueOfNode<T>(CRootKey rootKey, CSecondNodeKey sceondKey)
        {
            // Two-step lookup, first the section dictionary, then the value inside it. When the
            // section lookup yields null the result is default(T), such as 0 for int or null for
            // string.
            var root = _settings.GetValue<object, Dictionary<string, object>>(EnctyptKey(rootKey));
            if (root == null) return default(T);
            return root.GetValue<object, T>(EnctyptKey(sceondKey));
        }

        /// <summary>
        /// Writes the value into the given dictionary, or, when root is null, into the stored
        /// section found by rootKey; nothing is saved to disk.
        /// </summary>
        public void CreateNode(Dictionary<string, object> root, CRootKey rootKey, CSecondNodeKey key, object value)
        {
            if (root == null)
            {
                root = _settings.GetValue<object, Dictionary<string, object>>(EnctyptKey(rootKey));
            }
            if (root == null)
            {
                root = new Dictionary<string, object>();
            }
            root[EnctyptKey(key)] = value;
        }

        /// <summary>
        /// Like the overload above but without the section lookup: the caller supplies the target
        /// dictionary, and nothing is saved.
        /// </summary>
        public void CreateNode(Dictionary<string, object> root, CSecondNodeKey key, object value)
        {
            if (root == null)
            {
                root = new Dictionary<string, object>();
            }
            root[EnctyptKey(key)] = value;
        }


        public void SetValueOfRootNode(CRootKey key, object value, bool isSave = true)
        {
            // With isSave false the change stays in memory until a later save, and a LoadConfig or
            // Refresh before then discards it.
            _settings[EnctyptKey(key)] = value;
            if (!isSave) return;
            SaveConfig();
        }

        public void SetValueOfSecondNode(CRootKey rootKey, CSecondNodeKey nodeKey, object value, bool isSave = true)
        {
            Dictionary<string, object> root = null;
            // A missing section, or a non-dictionary value under the root key, is replaced by a
            // new empty section attached to _settings, so the write below lands in the stored
            // tree.
            if (_settings.ContainsKey(EnctyptKey(rootKey)))
            {
                root = _settings[EnctyptKey(rootKey)] as Dictionary<string, object>;
            }

            if (root == null)
            {
                root = new Dictionary<string, object>();
                _settings[EnctyptKey(rootKey)] = root;
            }

            root[EnctyptKey(nodeKey)] = value;

            if (!isSave) return;
            SaveConfig();
        }


        public void SetValueOfSecondNode<T>(CRootKey rootKey, CSecondNodeKey nodeKey, T value, bool isSave = true)
        {
            // Boxes the value and forwards, so both overloads store it the same way.
            SetValueOfSecondNode(rootKey, nodeKey, (object)value, isSave);
        }

        public void RemoveValueOfNode(CRootKey key, bool isSave = true)
        {
            // Removing an absent key returns early without saving.
            if (!_settings.ContainsKey(EnctyptKey(key)))
            {
                return;
            }

            _settings.Remove(EnctyptKey(key));
            if (!isSave)
            {
                return;
            }

            SaveConfig();
        }

        public void RemoveValueOfNode(CRootKey rootKey, CSecondNodeKey secondKey, bool isSave = true)
        {
            // Returns without saving when the section or the key inside it is missing.
            var root = _settings.GetValue<object, Dictionary<string, object>>(EnctyptKey(rootKey));
            if (root == null) return;
            if (!root.ContainsKey(EnctyptKey(secondKey)))
            {
                return;
            }

            root.Remove(EnctyptKey(secondKey));
            if (!isSave)
            {
                return;
            }

            SaveConfig();
        }

        /// <summary>
        /// Writes to the private scratch file first and then copies it over the config, so the
        /// shared file is touched only by a single copy. The catch swallows failures, and
        /// OnSave is raised only after a full write.
        /// </summary>
        private void SaveConfig()
        {
            // Taken before the named mutex; LoadConfig reaches this point while also holding
            // _lockInit.
            lock (_lockWrite)
            {
                try
                {
                    WaitOneSemaphore();
                    FileTool.DeleteFile(_configCachePath);
                    // The whole dictionary is serialized each time, so one changed value rewrites
                    // the entire file.
                    PlistReadWrite.writeBinary(_settings, _configCachePath);
                    FileTool.CopyFile(_configCachePath, _configPath);
                    FileTool.DeleteFile(_configCachePath);
                    ReleaseSemaphore();
                    // An exception from an OnSave handler is also caught below, and the second
                    // release there fails quietly.
                    OnSave?.Invoke();
                }
                catch (Exception)
                {
                    ReleaseSemaphore();
                }

            }
        }

        #region Backup

        /// <summary>
        /// Reading any of these on first use creates the singleton and so loads the config file.
        /// </summary>
        public static double DBLeft => Instance.Left;
        public static double DBTop => Instance.Top;
        public static double DBRight => Instance.Right;
        public static double DBBottom => Instance.Bottom;

        public void BackupConfig()
        {
            string temp = Path.Combine(ApplicationTool.GetAppConfigSaveFolderPath(), _backupConfigName);
            // Copies the file on disk, so in-memory changes made with isSave false are not in the
            // backup.
            FileTool.CopyFile(_configPath, temp);
            // The culture is read before CreateDefaultConfig replaces _settings; it is then
            // written back and saved, so after a backup the file holds the defaults plus the
            // previous culture.
            var culture = GetValueOfNode<string>(CRootKey.Settings, CSecondNodeKey.Culture);
            CreateDefaultConfig();

            SetValueOfSecondNode(CRootKey.Settings, CSecondNodeKey.Culture, culture);
        }

        public void RestoreConfig()
        {
            string temp = Path.Combine(ApplicationTool.GetAppConfigSaveFolderPath(), _backupConfigName);
            // Overwrites the config with the backup and deletes the backup. The reload then merges
            // in defaults and sets IsFirstOpen false, as it does for any file.
            FileTool.CopyFile(temp, _configPath);
            FileTool.DeleteFile(temp);
            LoadConfig();
        }

        #endregion

        #region Default Configuration

        private Dictionary<string, object> GetDefaultConfig()
        {
            // Builds a fresh tree on every call, with paths and screen-based sizes computed at
            // call time. Dictionary.Add throws on a duplicate key, so each root or section key may
            // be added by only one helper.
            Dictionary<string, object> config = new Dictionary<string, object>();

            config.Add(EnctyptKey(CRootKey.Version), _configVersion);
            SetDefaultSetting(config);
            SetDefaultUpdate(config);
            SetDefaultResolution(config);
            SetDefaultRecording(config);
            SetDefaultCanvas(config);
            SetDefaultWaterMark(config);
            SetDefaultCameraBeauty(config);
            SetBeginGuider(config);
            SetDefaultPromote(config);
            SetDefaultSubtitle(config);
            SetDefaultOneTimeItem(config);
            return config;
        }

        private void SetDefaultSetting(Dictionary<string, object> config)
        {
            // Besides the Settings section, this helper also adds several root-level flags
            // directly to config.
            Dictionary<string, object> settings = new Dictionary<string, object>();

            settings.Add(EnctyptKey(CSecondNodeKey.Culture), "");
            settings.Add(EnctyptKey(CSecondNodeKey.RetainAnnotations), false);
            settings.Add(EnctyptKey(CSecondNodeKey.ReservedDisplayTime), 5);
            settings.Add(EnctyptKey(CSecondNodeKey.CountDownEnable), true);
            settings.Add(EnctyptKey( CSecondNodeKey.ToolbarAutoCollapse),false);
            settings.Add(EnctyptKey(CSecondNodeKey.ExitDemo), "Escape");
            settings.Add(EnctyptKey(CSecondNodeKey.DemoBoxSelection), "LeftCtrl");
            settings.Add(EnctyptKey(CSecondNodeKey.ShapeToSquare), "LeftShift");
            settings.Add(EnctyptKey(CSecondNodeKey.IsShowRecoredTipWindow), true);
            settings.Add(EnctyptKey(CSecondNodeKey.NoCameraTip), true);
            settings.Add(EnctyptKey(CSecondNodeKey.NoMicphoneTip), true);
            settings.Add(EnctyptKey(CSecondNodeKey.NoCameraMicphoneTip), true);
            settings.Add(EnctyptKey(CSecondNodeKey.NoRecordEndTip), false);
            settings.Add(EnctyptKey(CSecondNodeKey.UnreadCloud), 0);
            settings.Add(EnctyptKey(CSecondNodeKey.UnreadFailed), 0);
            settings.Add(EnctyptKey(CSecondNodeKey.UnreadLocal), 0);
            settings.Add(EnctyptKey(CSecondNodeKey.IsAutoStartup), true);
            settings.Add(EnctyptKey(CSecondNodeKey.IsExported), false);
            settings.Add(EnctyptKey(CSecondNodeKey.ExportTimeSpan), ApplicationTool.GetAppExportRecordTimeSpan());

            settings.Add(EnctyptKey(CSecondNodeKey.TemplateModelPath), ApplicationTool.GetAppTemplateSaveFolderPath());
            // Paths are fixed when defaults are built; because the merge never overwrites existing
            // values, a stored path stays as first written.
            settings.Add(EnctyptKey(CSecondNodeKey.RecordFileSaveDic), Path.Combine(ApplicationTool.GetMaxDisSpaceDataSavePath(), "AllaZo", "AllaZo Projects"));
            settings.Add(EnctyptKey(CSecondNodeKey.ExportFileSaveDic), Path.Combine(ApplicationTool.GetMaxDisSpaceDataSavePath(), "AllaZo", "Video"));
            settings.Add(EnctyptKey(CSecondNodeKey.DefaultTemplatePath), "");

            settings.Add(EnctyptKey(CSecondNodeKey.IsAutoZoom), true);
            settings.Add(EnctyptKey(CSecondNodeKey.IsHideDesktop), false);
            settings.Add(EnctyptKey(CSecondNodeKey.IsHideTaskbar), false);
            settings.Add(EnctyptKey(CSecondNodeKey.IsEnableInputZoom), false);
            settings.Add(EnctyptKey(CSecondNodeKey.IsEnableGpuAcceleration), true);
            settings.Add(EnctyptKey(CSecondNodeKey.RecordLevel), 1);
            settings.Add(EnctyptKey(CSecondNodeKey.RecordCountdown), 0);
            settings.Add(EnctyptKey(CSecondNodeKey.RecordZoom), 1);
            settings.Add(EnctyptKey(CSecondNodeKey.IsAutoPlay), true);
            settings.Add(EnctyptKey(CSecondNodeKey.IsShowUserCredit), true);

            settings.Add(EnctyptKey(CSecondNodeKey.IsShowFunction3DMainPoint), true);
            settings.Add(EnctyptKey(CSecondNodeKey.IsShowFunction3DEdit), true);
            settings.Add(EnctyptKey(CSecondNodeKey.IsShowFunction3DEditPoint), true);
            settings.Add(EnctyptKey(CSecondNodeKey.ShowRecordBarSettingPointRevision), 0);
            settings.Add(EnctyptKey(CSecondNodeKey.ShowRecordSettingPointRevision), 0);

            config.Add(EnctyptKey(CRootKey.Settings), settings);

            config.Add(EnctyptKey(CRootKey.DeviceIdentify), "");
            config.Add(EnctyptKey(CRootKey.IsFirstOpen), true);
            config.Add(EnctyptKey(CRootKey.isHideSuggest), false);
            config.Add(EnctyptKey(CRootKey.IsFirstChooseMicphone), true);
            config.Add(EnctyptKey(CRootKey.IsFirstOpenVideoLib), true);
            config.Add(EnctyptKey(CRootKey.HasUpdateDB), false);
            config.Add(EnctyptKey(CRootKey.StartupLocation), "NaN,NaN");
            config.Add(EnctyptKey(CRootKey.NoMoreTipMultiLayout), false);
            config.Add(EnctyptKey(CRootKey.NoMoreTipHighGPU), false);
            config.Add(EnctyptKey(CRootKey.FirstBuiltDate), 0);
            config.Add(EnctyptKey(CRootKey.FirstOpenDate), 0);
        }

        private void SetDefaultUpdate(Dictionary<string, object> config)
        {
            Dictionary<string, object> update = new Dictionary<string, object>();
            update.Add(EnctyptKey(CSecondNodeKey.IsSkip), false);

            config.Add(EnctyptKey(CRootKey.CheckUpdate), update);
        }

        private void SetDefaultResolution(Dictionary<string, object> config)
        {
            Dictionary<string, object> resolution = new Dictionary<string, object>();

            double defaultWidth = SystemParameters.PrimaryScreenWidth * 0.72 * 3 / 2, defaultHeight = SystemParameters.PrimaryScreenHeight * 0.72;
            // The default size is 72% of the shorter screen side at a 3:2 ratio, or 2:3 on a
            // portrait screen, in WPF device-independent units. Example: 1920x1080 gives height
            // 777.6 and width 1166.4, while 1080x1920 gives height 777.6 and width 518.4.
            if (SystemParameters.PrimaryScreenHeight > SystemParameters.PrimaryScreenWidth)
            {
                defaultHeight = SystemParameters.PrimaryScreenWidth * 0.72;
                defaultWidth = defaultHeight * 2 / 3;
            }
            else
            {
                defaultHeight = SystemParameters.PrimaryScreenHeight * 0.72;
                defaultWidth = defaultHeight * 3 / 2;
            }

            resolution.Add(EnctyptKey(CSecondNodeKey.IsOrinalRatio), true);
            resolution.Add(EnctyptKey(CSecondNodeKey.DefaultWidth), defaultWidth);
            resolution.Add(EnctyptKey(CSecondNodeKey.DefaultHeight), defaultHeight);
            resolution.Add(EnctyptKey(CSecondNodeKey.ResolutionType), -1);

            config.Add(EnctyptKey(CRootKey.Resolution), resolution);
        }

        private void SetDefaultRecording(Dictionary<string, object> config)
        {
            // Each section helper builds its own dictionary and adds it under one root key; these
            // values become the defaults the merge fills in.
            Dictionary<string, object> video = new Dictionary<string, object>();
            video.Add(EnctyptKey(CSecondNodeKey.FPS), 30);
            video.Add(EnctyptKey(CSecondNodeKey.Quality), 2);
            video.Add(EnctyptKey(CSecondNodeKey.Format), 0);
            video.Add(EnctyptKey(CSecondNodeKey.SavePath), Path.Combine(ApplicationTool.GetMaxDisSpaceDataSavePath(), "Video"));
            video.Add(EnctyptKey(CSecondNodeKey.SelectMode), -1);
            video.Add(EnctyptKey(CSecondNodeKey.SavePosition), 0);
            video.Add(EnctyptKey(CSecondNodeKey.SaveCamera), "");
            video.Add(EnctyptKey(CSecondNodeKey.SaveMicroPhone), "");
            video.Add(EnctyptKey(CSecondNodeKey.SaveResolution), 1080);
            video.Add(EnctyptKey(CSecondNodeKey.SaveScreenArea), 0);
            video.Add(EnctyptKey(CSecondNodeKey.RemindMemory), 1);
            video.Add(EnctyptKey(CSecondNodeKey.LastCustomRecordRect), "");
            config.Add(EnctyptKey(CRootKey.Recording), video);
        }

        private void SetDefaultPromote(Dictionary<string, object> config)
        {
            Dictionary<string, object> promote = new Dictionary<string, object>();

            promote.Add(EnctyptKey(CSecondNodeKey.InviteLoginPromoteShow), false);
            promote.Add(EnctyptKey(CSecondNodeKey.ShowInvitedTip), false);
            promote.Add(EnctyptKey(CSecondNodeKey.IsExportedGotd202608), false);
            promote.Add(EnctyptKey(CSecondNodeKey.ShowGotdTip), false);
            promote.Add(EnctyptKey(CSecondNodeKey.ShowGotdTipFree), false);
            promote.Add(EnctyptKey(CSecondNodeKey.ShowGotdTipVip), false);
            promote.Add(EnctyptKey(CSecondNodeKey.ShowGotdIntegralTip), false);

            config.Add(EnctyptKey(CRootKey.Promote), promote);
        }

        private void SetDefaultSubtitle(Dictionary<string, object> config)
        {
            Dictionary<string, object> subtitle = new Dictionary<string, object>();
            subtitle.Add(EnctyptKey(CSecondNodeKey.SubtitleModelDic), ApplicationTool.GetAppSubtielSaveFolderPath());
            config.Add(EnctyptKey(CRootKey.Subtitle), subtitle);
        }

        private void SetDefaultCanvas(Dictionary<string, object> config)
        {
            Dictionary<string, object> canvas = new Dictionary<string, object>();
            canvas.Add(EnctyptKey(CSecondNodeKey.DeviceModeEnabled), false);
            canvas.Add(EnctyptKey(CSecondNodeKey.ColorEnabled), true);
            canvas.Add(EnctyptKey(CSecondNodeKey.Color), "#161616");
            canvas.Add(EnctyptKey(CSecondNodeKey.Image), "");
            canvas.Add(EnctyptKey(CSecondNodeKey.FontFamily), "");
            config.Add(EnctyptKey(CRootKey.Canvas), canvas);
        }

        private void SetBeginGuider(Dictionary<string, object> config)
        {
            Dictionary<string, object> step = new Dictionary<string, object>();

            step.Add(EnctyptKey(CSecondNodeKey.WelComeWindow2), false);
            step.Add(EnctyptKey(CSecondNodeKey.IsShowStep1), true);
            step.Add(EnctyptKey(CSecondNodeKey.IsShowStep2), true);
            step.Add(EnctyptKey(CSecondNodeKey.IsShowStep3), false);
            step.Add(EnctyptKey(CSecondNodeKey.IsShowStep4), false);
            step.Add(EnctyptKey(CSecondNodeKey.IsShowStep5), false);
            step.Add(EnctyptKey(CSecondNodeKey.IsShowStep_Zoom), false);
            step.Add(EnctyptKey(CSecondNodeKey.IsShowStep_Export), false);
            step.Add(EnctyptKey(CSecondNodeKey.Check3sNoClick), false);
            step.Add(EnctyptKey(CSecondNodeKey.BackgroundGuideShow), false);

            step.Add(EnctyptKey(CSecondNodeKey.MouseGuideShow), false);
            step.Add(EnctyptKey(CSecondNodeKey.CameraGuideShow), false);
            step.Add(EnctyptKey(CSecondNodeKey.FitGuideShow), true);
            step.Add(EnctyptKey(CSecondNodeKey.SpotGuideShow), true);
            step.Add(EnctyptKey(CSecondNodeKey.ClipGuideShow), true);
            step.Add(EnctyptKey(CSecondNodeKey.LayerGuideShow), true);
            step.Add(EnctyptKey(CSecondNodeKey.ShareGuideShow), true);
            step.Add(EnctyptKey(CSecondNodeKey.MosaicGuideShow), true);
            step.Add(EnctyptKey(CSecondNodeKey.AnnoationGuideShow), true);
            step.Add(EnctyptKey(CSecondNodeKey.Mac26CursorNew), true);
            step.Add(EnctyptKey(CSecondNodeKey.Onboarding), true);
            
            config.Add(EnctyptKey(CRootKey.BeginneGuide), step);
        }

        private void SetDefaultOneTimeItem(Dictionary<string, object> config)
        {
            // One-time markers under OneTimeItem, all starting false.
            Dictionary<string, object> itemProcesses = new Dictionary<string, object>();
            itemProcesses.Add(EnctyptKey(CSecondNodeKey.Newuser_first_click_export), false);
            //第一次点击录制
            itemProcesses.Add(EnctyptKey(CSecondNodeKey.Newuser_first_click_rec), false);
            //引导登录
            itemProcesses.Add(EnctyptKey(CSecondNodeKey.Newuser_first_click_sign), false);
            //第一次导出确认
            itemProcesses.Add(EnctyptKey(CSecondNodeKey.Newuser_first_comfirm_export), false);
            //首次进入编辑器
            itemProcesses.Add(EnctyptKey(CSecondNodeKey.Newuser_first_enter_editor), false);
            //注册登录成功
            itemProcesses.Add(EnctyptKey(CSecondNodeKey.Newuser_first_sign_scuess), false);
            //首次点击结束录制
            itemProcesses.Add(EnctyptKey(CSecondNodeKey.Newuser_first_stop_rec), false);

            config.Add(EnctyptKey(CRootKey.OneTimeItem), itemProcesses);
        }

        private void SetDefaultWaterMark(Dictionary<string, object> config)
        {
            Dictionary<string, object> watermark = new Dictionary<string, object>();
            watermark.Add(EnctyptKey(CSecondNodeKey.WaterMarkEnabled), true);
            watermark.Add(EnctyptKey(CSecondNodeKey.Text), "calriVio");
            watermark.Add(EnctyptKey(CSecondNodeKey.Opcity), 100);
            watermark.Add(EnctyptKey(CSecondNodeKey.WaterType), "Default");
            watermark.Add(EnctyptKey(CSecondNodeKey.WaterLeft), 0);
            watermark.Add(EnctyptKey(CSecondNodeKey.WaterTop), 0);
            watermark.Add(EnctyptKey(CSecondNodeKey.WaterimgTop), 0);
            watermark.Add(EnctyptKey(CSecondNodeKey.WaterimgLeft), 0);
            watermark.Add(EnctyptKey(CSecondNodeKey.WaterWidth), 30);
            watermark.Add(EnctyptKey(CSecondNodeKey.WaterHeight), 40);
            watermark.Add(EnctyptKey(CSecondNodeKey.proheight), 0);
            watermark.Add(EnctyptKey(CSecondNodeKey.prowidth), 0);
            config.Add(EnctyptKey(CRootKey.WaterMark), watermark);
        }

        private void SetDefaultCameraBeauty(Dictionary<string, object> config)
        {
            Dictionary<string, object> cameraBeauty = new Dictionary<string, object>();
            cameraBeauty.Add(EnctyptKey(CSecondNodeKey.AIPortrait), false);
            cameraBeauty.Add(EnctyptKey(CSecondNodeKey.FilterEnum), 0);
            cameraBeauty.Add(EnctyptKey(CSecondNodeKey.VirtualBackground), "None");
            cameraBeauty.Add(EnctyptKey(CSecondNodeKey.Round), true);
            cameraBeauty.Add(EnctyptKey(CSecondNodeKey.FrameMode), "None");
            cameraBeauty.Add(EnctyptKey(CSecondNodeKey.AvatarPath), "");
            config.Add(EnctyptKey(CRootKey.CameraBeauty), cameraBeauty);
        }
        #endregion

        #region Path

        /// <summary>
        /// Picks a base folder: the user's Documents folder, else the public Documents folder, else
        /// the application directory when neither exists or the lookup threw. It then appends a
        /// fixed folder name and the optional subfolder. Example: folderName "Logs" gives the
        /// Documents path, then the fixed name, then Logs. The folder is not created here.
        /// </summary>
        private string GetCacheFolderPath(string folderName = "")
        {
            string folderPath = string.Empty;
            try
            {
                folderPath = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
                if (!folderPath.IsExistsFolder())
                {
                    folderPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments);
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.TraceWarning("get cache folder path faile: " + ex.Message);
            }

            if (!folderPath.IsExistsFolder())
            {
                folderPath = AppDomain.CurrentDomain.BaseDirectory;
            }
            folderPath = Path.Combine(folderPath, "calriVio Recorder");

            if (!string.IsNullOrEmpty(folderName))
            {
                folderPath = Path.Combine(folderPath, folderName);
            }
            return folderPath;
        }

        #endregion

        #region Encrypt

        private string EnctyptKey(CRootKey key)
        {
            // Stored keys are the text of key.ToString(). If that text changes, values saved under
            // the old text stay in the file, and the next load adds the new text with its default
            // value.
            return key.ToString();
        }
        private string EnctyptKey(CSecondNodeKey key)
        {
            return key.ToString();
        }
        #endregion
    }
}
