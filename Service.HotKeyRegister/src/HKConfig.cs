/*
 * Keeps the app's key bindings in two maps, system-wide recording hotkeys and in-app editor
 * shortcuts, and stores both in a binary plist in the app config folder. The single instance is
 * built on first access of Instance. Its constructor runs ReadConfig, which builds the default
 * maps, loads the file, fills in missing defaults and swaps a few earlier default combinations for
 * current ones, saving in the background if anything changed. Edits made through the set and
 * remove methods stay in memory until SaveConfig runs. Each plist key is the enum's hash code as a
 * string, the same number HKRegister uses as the Win32 hotkey id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Utilities;
using System.Windows.Controls;
using System.Threading.Tasks;
using Service.HotKeyRegister.Enums;
using Service.HotKeyRegister.Model;
using Utilities.FileOperation;
using Utilities.AppTool;

namespace Service.HotKeyRegister
{
    public class HKConfig
    {
        /// <summary>
        /// Held while ReLoadKey reads the file and while SaveConfig's background task deletes and
        /// rewrites it, so those two never overlap.
        /// </summary>
        private object _lockSave = new object();

        internal const string configName = "hotKey.plist";
        private static HKConfig _instance;

        /// <summary>
        /// System-wide recording hotkeys, the enum values below HotKeyEnum.FS_Split.
        /// </summary>
        private Dictionary<HotKeyEnum, HKModel> hotKeys = new Dictionary<HotKeyEnum, HKModel>();
        /// <summary>
        /// Editor shortcuts, FS_Split and above; being public, it can be changed without going
        /// through SetHotKey.
        /// </summary>
        public Dictionary<HotKeyEnum, HKModel> ShortcutKeys = new Dictionary<HotKeyEnum, HKModel>();
        private string configPath;
        /// <summary>
        /// Rebuilt on every ReadConfig call, and read by its gap-filling and migration steps.
        /// </summary>
        public  Dictionary<HotKeyEnum, HKModel> defaultHotKeys;
        public Dictionary<HotKeyEnum, HKModel> defaultShortcutKeys;

        private HKConfig()
        {
            this.ReadConfig();
        }
        static object _lockInit = new object();
        public static HKConfig Instance
        {
            get
            {
                // Double-checked locking: the outer test skips the lock once the instance exists,
                // and the inner test stops two threads that both saw null from each constructing
                // an instance and reading the file.
                if (_instance == null)
                {
                    lock (_lockInit)
                    {
                        if (_instance == null)
                        {
                            _instance = new HKConfig();
                        }
                    }
                }
                return _instance;
            }
        }

        /// <summary>
        /// Rereads the file into both maps under _lockSave. Unlike ReadConfig, it adds no defaults,
        /// migrates nothing and never saves. A binding missing from the file is therefore absent
        /// afterwards, and GetHotKey returns null for it. With no file, both maps end up empty.
        /// </summary>
        public void ReLoadKey()
        {
            lock (_lockSave)
            {
                this.hotKeys.Clear();
                this.ShortcutKeys.Clear();

                if (File.Exists(configPath))
                {
                    // The result is used only if it is a string-keyed dictionary; anything else
                    // leaves both maps empty.
                    var dic = Utilities.Plist.PlistReadWrite.readPlist(configPath) as Dictionary<string, object>;
                    if (dic != null)
                    {
                        // Distinct skips enum names that share a value, because a second Add of
                        // the same key would throw.
                        foreach (HotKeyEnum key in Enum.GetValues(typeof(HotKeyEnum)).Cast<HotKeyEnum>().Distinct())
                        {
                            // Values below FS_Split are system-wide recording keys and go to
                            // hotKeys; all others are editor shortcuts, so the split depends on
                            // the enum order.
                            if (key < HotKeyEnum.FS_Split)
                            {
                                if (dic.ContainsKey(key.GetHashCode().ToString()))
                                {
                                    HKModel model;
                                    // An entry that HKModel.TryParse rejects is skipped, so that
                                    // key stays unset.
                                    if (HKModel.TryParse(dic[key.GetHashCode().ToString()].ToString(), out model))
                                    {
                                        this.hotKeys.Add(key, model);
                                    }
                                }
                            }
                            else
                            {
                                if (dic.ContainsKey(key.GetHashCode().ToString()))
                                {
                                    HKModel model;
                                    if (HKModel.TryParse(dic[key.GetHashCode().ToString()].ToString(), out model))
                                    {
                                        this.ShortcutKeys.Add(key, model);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        private void ReadConfig()
        {
            // Defaults must exist before the gap-filling and migration loops below read them.
            CreateDefaultHotKey();

            // configPath is first set here, and ReLoadKey and SaveConfig rely on it; the
            // constructor ensures ReadConfig has run.
            this.configPath = Path.Combine(Utilities.AppTool.ApplicationTool.GetAppConfigSaveFolderPath(), configName);//取默认

            this.hotKeys.Clear();
            this.ShortcutKeys.Clear();
            if (File.Exists(configPath))
            {
                var dic = Utilities.Plist.PlistReadWrite.readPlist(configPath) as Dictionary<string, object>;
                if (dic != null)
                {
                    foreach (HotKeyEnum key in Enum.GetValues(typeof(HotKeyEnum)).Cast<HotKeyEnum>().Distinct())
                    {
                        if (key < HotKeyEnum.FS_Split)
                        {
                            if (dic.ContainsKey(key.GetHashCode().ToString()))
                            {
                                HKModel model;
                                if (HKModel.TryParse(dic[key.GetHashCode().ToString()].ToString(), out model))
                                {
                                    this.hotKeys.Add(key, model);
                                }
                            }
                        }
                        else
                        {
                            if (dic.ContainsKey(key.GetHashCode().ToString()))
                            {
                                HKModel model;
                                if (HKModel.TryParse(dic[key.GetHashCode().ToString()].ToString(), out model))
                                {
                                    this.ShortcutKeys.Add(key, model);
                                }
                            }
                        }
                    }
                }
            }
            // Set whenever a default is added or an old default is replaced, so a file that is
            // already current is not rewritten.
            var isNeedSave = false;
            // Only keys absent from the file receive their defaults; any binding the file supplied
            // is kept.
            foreach (var modelItem in this.defaultHotKeys)
            {
                if (!this.hotKeys.ContainsKey(modelItem.Key))
                {
                    this.hotKeys.Add(modelItem.Key, modelItem.Value);
                    isNeedSave = true;
                }
            }
            // ToList snapshots the keys so that entries can be reassigned inside the loop.
            foreach (var enumKey in this.hotKeys.Keys.ToList())
            {
                switch (enumKey)
                {
                    #region 旧版默认快捷键替换为新的默认值
                    // Each case replaces a stored earlier default with the current one. For
                    // example, a stored Ctrl+F1 for FS_CallRecordScreen becomes Ctrl+Shift+1 and
                    // sets isNeedSave, while any other combination the user picked is left
                    // unchanged. FS_CallRecordDevice has no case here.
                    case HotKeyEnum.FS_NewRecord:
                        {
                            if (HKModel.New(KeyModifiers.Ctrl, System.Windows.Forms.Keys.D0).Equals(this.hotKeys[enumKey]))
                            {
                                if (defaultHotKeys.ContainsKey(enumKey))
                                {
                                    this.hotKeys[enumKey] = defaultHotKeys[enumKey];
                                    isNeedSave = true;
                                }
                            }
                        }
                        break;
                    case HotKeyEnum.FS_CallRecordScreen:
                        {
                            if (HKModel.New(KeyModifiers.Ctrl, System.Windows.Forms.Keys.F1).Equals(this.hotKeys[enumKey]))
                            {
                                if (defaultHotKeys.ContainsKey(enumKey))
                                {
                                    this.hotKeys[enumKey] = defaultHotKeys[enumKey];
                                    isNeedSave = true;
                                }
                            }
                        }
                        break;
                    case HotKeyEnum.FS_CallRecordCustom:
                        {
                            if (HKModel.New(KeyModifiers.Ctrl, System.Windows.Forms.Keys.F2).Equals(this.hotKeys[enumKey]))
                            {
                                if (defaultHotKeys.ContainsKey(enumKey))
                                {
                                    this.hotKeys[enumKey] = defaultHotKeys[enumKey];
                                    isNeedSave = true;
                                }
                            }
                        }
                        break;
                    case HotKeyEnum.FS_CallRecordWindow:
                        {
                            if (HKModel.New(KeyModifiers.Ctrl, System.Windows.Forms.Keys.F3).Equals(this.hotKeys[enumKey]))
                            {
                                if (defaultHotKeys.ContainsKey(enumKey))
                                {
                                    this.hotKeys[enumKey] = defaultHotKeys[enumKey];
                                    isNeedSave = true;
                                }
                            }
                        }
                        break;
                    case HotKeyEnum.FS_RecordingPauseResume:
                        {
                            if (HKModel.New(KeyModifiers.Ctrl, System.Windows.Forms.Keys.F4).Equals(this.hotKeys[enumKey]))
                            {
                                if (defaultHotKeys.ContainsKey(enumKey))
                                {
                                    this.hotKeys[enumKey] = defaultHotKeys[enumKey];
                                    isNeedSave = true;
                                }
                            }
                        }
                        break;
                    case HotKeyEnum.FS_RecordingStop:
                        {
                            if (HKModel.New(KeyModifiers.Ctrl, System.Windows.Forms.Keys.F5).Equals(this.hotKeys[enumKey]))
                            {
                                if (defaultHotKeys.ContainsKey(enumKey))
                                {
                                    this.hotKeys[enumKey] = defaultHotKeys[enumKey];
                                    isNeedSave = true;
                                }
                            }
                        }
                        break;
                        #endregion

                }
            }

            // Editor shortcuts only get missing entries filled in; they have no migration step.
            foreach (var modelItem in this.defaultShortcutKeys)
            {
                if (!this.ShortcutKeys.ContainsKey(modelItem.Key))
                {
                    this.ShortcutKeys.Add(modelItem.Key, modelItem.Value);
                    isNeedSave = true;
                }
            }
            if (isNeedSave)
            {
               // The returned task is not awaited, so ReadConfig, and with it the constructor, can
               // return before the write completes.
               this.SaveConfig();
            }
           
        }





        /// <summary>
        /// Builds new default maps on each call. Global defaults are Ctrl+Shift with the digits 0
        /// to 6. Editor defaults are mostly Ctrl-based, and FS_NewRecording starts as HKModel.Empty
        /// instead of a key combination.
        /// </summary>
        private void CreateDefaultHotKey()
        {
            #region 全局快捷键
            this.defaultHotKeys = new Dictionary<HotKeyEnum, HKModel>();
            this.defaultHotKeys.Add(HotKeyEnum.FS_NewRecord, HKModel.New(KeyModifiers.Ctrl | KeyModifiers.Shift, System.Windows.Forms.Keys.D0));//新建，需要判断是否有其他项目打开。
            this.defaultHotKeys.Add(HotKeyEnum.FS_CallRecordScreen, HKModel.New(KeyModifiers.Ctrl | KeyModifiers.Shift, System.Windows.Forms.Keys.D1));//开始录制屏幕
            this.defaultHotKeys.Add(HotKeyEnum.FS_CallRecordCustom, HKModel.New(KeyModifiers.Ctrl | KeyModifiers.Shift, System.Windows.Forms.Keys.D2));//开始录制区域
            this.defaultHotKeys.Add(HotKeyEnum.FS_CallRecordWindow, HKModel.New(KeyModifiers.Ctrl | KeyModifiers.Shift, System.Windows.Forms.Keys.D3));//开始录制窗口
            this.defaultHotKeys.Add(HotKeyEnum.FS_RecordingPauseResume, HKModel.New(KeyModifiers.Ctrl | KeyModifiers.Shift, System.Windows.Forms.Keys.D4));//暂停/恢复录制
            this.defaultHotKeys.Add(HotKeyEnum.FS_RecordingStop, HKModel.New(KeyModifiers.Ctrl | KeyModifiers.Shift, System.Windows.Forms.Keys.D5));//停止录制
            this.defaultHotKeys.Add(HotKeyEnum.FS_CallRecordDevice, HKModel.New(KeyModifiers.Ctrl | KeyModifiers.Shift, System.Windows.Forms.Keys.D6));//录制设备
            #endregion

            #region 快捷键
            this.defaultShortcutKeys = new Dictionary<HotKeyEnum, HKModel>();
            this.defaultShortcutKeys.Add(HotKeyEnum.FS_Split, HKModel.New(KeyModifiers.Ctrl, System.Windows.Forms.Keys.B));
            this.defaultShortcutKeys.Add(HotKeyEnum.FS_Crop, HKModel.New(KeyModifiers.Ctrl, System.Windows.Forms.Keys.P));
            this.defaultShortcutKeys.Add(HotKeyEnum.FS_AddZoom, HKModel.New(KeyModifiers.Ctrl, System.Windows.Forms.Keys.O));
            this.defaultShortcutKeys.Add(HotKeyEnum.FS_NewRecording, HKModel.Empty);
            this.defaultShortcutKeys.Add(HotKeyEnum.SAVE, HKModel.New(KeyModifiers.Ctrl, System.Windows.Forms.Keys.S));
            this.defaultShortcutKeys.Add(HotKeyEnum.SAVEAS, HKModel.New(KeyModifiers.Ctrl | KeyModifiers.Shift, System.Windows.Forms.Keys.S));
            this.defaultShortcutKeys.Add(HotKeyEnum.FS_TimelineStart, HKModel.New(KeyModifiers.Ctrl, System.Windows.Forms.Keys.Left));
            this.defaultShortcutKeys.Add(HotKeyEnum.FS_TimelineEnd, HKModel.New(KeyModifiers.Ctrl, System.Windows.Forms.Keys.Right));
            this.defaultShortcutKeys.Add(HotKeyEnum.FS_TimelineZoomIn, HKModel.New(KeyModifiers.Ctrl, System.Windows.Forms.Keys.Oemplus));
            this.defaultShortcutKeys.Add(HotKeyEnum.FS_TimelineZoomOut, HKModel.New(KeyModifiers.Ctrl, System.Windows.Forms.Keys.OemMinus));
            this.defaultShortcutKeys.Add(HotKeyEnum.FS_CopyStyle, HKModel.New(KeyModifiers.Ctrl | KeyModifiers.Shift, System.Windows.Forms.Keys.C));
            this.defaultShortcutKeys.Add(HotKeyEnum.FS_PasteStyle, HKModel.New(KeyModifiers.Ctrl | KeyModifiers.Shift, System.Windows.Forms.Keys.V));
            this.defaultShortcutKeys.Add(HotKeyEnum.FS_OpenHistory, HKModel.New(KeyModifiers.Ctrl, System.Windows.Forms.Keys.H));

            this.defaultShortcutKeys.Add(HotKeyEnum.FS_Undo, HKModel.New(KeyModifiers.Ctrl, System.Windows.Forms.Keys.Z));//撤销
            this.defaultShortcutKeys.Add(HotKeyEnum.FS_Redo, HKModel.New(KeyModifiers.Ctrl | KeyModifiers.Shift, System.Windows.Forms.Keys.Z));//重做
            #endregion
        }


        /// <summary>
        /// 获取某一枚举对应的Model
        /// </summary>
        /// <param name="hotKeyEnum"></param>
        /// <returns></returns>
        public HKModel GetHotKey(HotKeyEnum hotKeyEnum)
        {
            // Only the global map is searched, so a shortcut enum or an unknown enum yields null;
            // after RemoveHotKey, the result is HKModel.Empty, not null.
            if (this.hotKeys.ContainsKey(hotKeyEnum))
            {
                return this.hotKeys[hotKeyEnum];
            }
            return null;
        }

        public HKModel GetShortcutKey(HotKeyEnum shortcutEnum)
        {
            // Searches only the editor map, and returns null when the enum is not there.
            if (this.ShortcutKeys.ContainsKey(shortcutEnum))
            {
                return this.ShortcutKeys[shortcutEnum];
            }
            return null;
        }

        /// <summary>
        /// 设置某一枚举对应的Model.
        /// </summary>
        /// <param name="hotKeyEnum"></param>
        /// <param name="model"></param>
        public void SetHotKey(HotKeyEnum hotKeyEnum, HKModel model)
        {
            // Only existing entries are replaced; an enum in neither map is ignored. The change
            // stays in memory until SaveConfig is called.
            if (this.hotKeys.ContainsKey(hotKeyEnum))
            {
                this.hotKeys[hotKeyEnum] = model;
            }
            if (this.ShortcutKeys.ContainsKey(hotKeyEnum))
            {
                this.ShortcutKeys[hotKeyEnum] = model;
            }
        }

        /// <summary>
        /// Clears a binding by storing HKModel.Empty instead of removing the key, so the key stays
        /// in the map and SaveConfig still writes an entry for it.
        /// </summary>
        public void RemoveHotKey(HotKeyEnum hotKeyEnum)
        {
            if (this.hotKeys.ContainsKey(hotKeyEnum))
            {
                this.hotKeys[hotKeyEnum] = HKModel.Empty;
            }
            if (this.ShortcutKeys.ContainsKey(hotKeyEnum))
            {
                this.ShortcutKeys[hotKeyEnum] = HKModel.Empty;
            }
        }

        /// <summary>
        /// 获取所有的快捷键Map
        /// </summary>
        /// <returns></returns>
        public Dictionary<HotKeyEnum, HKModel> GetAllHotKeys()
        {
            // Add throws if the same enum sits in both maps, which the split by FS_Split
            // normally prevents.
            var allHotKeys = new Dictionary<HotKeyEnum, HKModel>();
            foreach (var hotKey in this.hotKeys)
            {
                allHotKeys.Add(hotKey.Key, hotKey.Value);
            }
            foreach (var shortcutKey in this.ShortcutKeys)
            {
                allHotKeys.Add(shortcutKey.Key, shortcutKey.Value);
            }
            return allHotKeys;
        }

        public async Task<bool> SaveConfig()
        {
            // The map is filled on the calling thread before Task.Run, and its values are strings,
            // so in-memory edits made after this point do not change what this call writes.
            var dic = new Dictionary<string, object>();

            //保存valueCode，便于复用
            foreach(var key in this.hotKeys.Keys.ToList().OrderBy(p=>p))
            {
                // Keys are written in enum order, and each value is HKModel's ToString text, the
                // form TryParse reads back.
                dic.Add(key.GetHashCode().ToString(), this.hotKeys[key].ToString());
            }

            foreach (var key in this.ShortcutKeys.Keys.ToList().OrderBy(p => p))
            {
                dic.Add(key.GetHashCode().ToString(), this.ShortcutKeys[key].ToString());
            }

            return await Task.Run<bool>(() =>
            {
                lock (_lockSave)
                {
                    try
                    {
                        // If deleting or writing throws, a warning is traced and the task yields
                        // false instead of faulting.
                        FileTool.DeleteFile(configPath);
                        Utilities.Plist.PlistReadWrite.writeBinary(dic, configPath);//序列化到本地保存 
                        return true;

                    }
                    catch (Exception ex)
                    {
                        System.Diagnostics.Trace.TraceWarning($"save hot key config exception: {ex.Message}");
                        return false;
                    }
                }
            });
        }

        /// <summary>
        /// 重新读取配置
        /// </summary>
        public void Refresh()
        {
            // Unlike ReLoadKey, this rebuilds the defaults, fills gaps and migrates, and may save
            // the file.
            this.ReadConfig();
        }
    }
}
