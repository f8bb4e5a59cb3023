/*
 * Stores a small set of root-level values in a separate binary plist in the config folder, using
 * the same singleton, scratch-file and default-merge pattern as the main settings. The instance
 * loads the file on construction, adds any missing default keys, and rewrites the file when a
 * value is set with isSave true. File access is bracketed by a named mutex obtained through
 * CheckModifyLock, which waits without a timeout.
 */
using System;
using Utilities.FileOperation;
using Utilities.Extensions;
using System.IO;
using Utilities.AppTool;
using Utilities.Plist;
using System.Collections.Generic;

namespace Utilities.Config
{
    public class InviteConfigTool
    {
        private string _configPath;
        protected readonly string _configName = "InviteConfig";

        /// <summary>
        /// Per-instance GUID-named scratch path in the temp folder.
        /// </summary>
        private string _configCachePath;
        private Dictionary<string, object> _settings;
        private static object _lockInit = new object();

        private static InviteConfigTool _configTool;
        public static InviteConfigTool Instance
        {
            get
            {
                lock (_lockInit)
                {
                    if (null == _configTool)
                    {
                        _configTool = new InviteConfigTool();
                    }
                }
                return _configTool;
            }
        }

        private InviteConfigTool()
        {
            InitPath();
            LoadConfig();

        }

        private void InitPath()
        {
            _configPath = Path.Combine(ApplicationTool.GetAppConfigSaveFolderPath(), _configName);
            _configCachePath = Path.Combine(ApplicationTool.GetAppDataTempPath(), Guid.NewGuid().ToString());
        }

        public void LoadConfig()
        {
            // The mutex is held only while copying and is released before parsing; SaveConfig
            // takes it again if a save follows.
            var mutex = CheckModifyLock();
            if (_configPath.IsExistsFile())
            {
                string path = _configPath;
                // A return of 0 from CopyFile selects the private copy; otherwise the original
                // file is read.
                if (FileTool.CopyFile(_configPath, _configCachePath) == 0)
                {
                    path = _configCachePath;
                }
                mutex.ReleaseMutex();
                _settings = PlistReadWrite.readPlist(path) as Dictionary<string, object>;
                if (_settings == null)
                {
                    CreateDefaultConfig();
                    return;
                }
                // Missing default keys are added and trigger a save, while existing values stay as
                // stored.
                if (CheckSetting(GetDefaultConfig(), _settings)) SaveConfig();

                FileTool.DeleteFile(_configCachePath);
            }
            else
            {
                mutex.ReleaseMutex();
                CreateDefaultConfig();
            }
        }


        /// <summary>
        /// Same merge as the main config: it adds absent keys, recurses into sections, replaces a
        /// non-dictionary value where the default is a section, and reports any change.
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

        private void CreateDefaultConfig()
        {
            _settings = GetDefaultConfig();
            SaveConfig();
        }

        #region Default Configuration

        private Dictionary<string, object> GetDefaultConfig()
        {
            // Builds a new dictionary on every call, so the merge can add its entries to the
            // settings.
            Dictionary<string, object> config = new Dictionary<string, object>()
            {
                { EnctyptKey(InviteRootKey.IsFirstOpen), true },
                { EnctyptKey(InviteRootKey.ActivityKey), "" }
            };

            return config;
        }

        #endregion

        #region Encrypt

        private string EnctyptKey(InviteRootKey key)
        {
            return key.ToString();
        }
        #endregion

        /// <summary>
        /// 获取根下的节点值
        /// </summary>
        public T GetValveOfNode<T>(InviteRootKey key)
        {
            return _settings.GetValue<object, T>(EnctyptKey(key));
        }

        #region 写入

        private static object _lockWrite = new object();

        /// <summary>
        /// 修改根节点键值
        /// </summary>
        public void SetValueOfRootNode(InviteRootKey key, object value, bool isSave = true)
        {
            // With isSave false the value lives only in memory until the next save.
            _settings[EnctyptKey(key)] = value;
            if (!isSave) return;
            SaveConfig();
        }

        /// <summary>
        /// 修改配置文件
        /// </summary>
        private void SaveConfig()
        {
            lock (_lockWrite)
            {
                var mutex = CheckModifyLock();
                try
                {
                    FileTool.DeleteFile(_configCachePath);
                    PlistReadWrite.writeBinary(_settings, _configCachePath);
                    FileTool.CopyFile(_configCachePath, _configPath);
                    FileTool.DeleteFile(_configCachePath);
                }
                finally
                {
                    // Runs even when writing or copying throws, so the mutex is released and the
                    // exception still reaches the caller.
                    mutex.ReleaseMutex();
                }
            }
        }

        /// <summary>
        /// 设置同步锁
        /// </summary>
        private System.Threading.Mutex CheckModifyLock()
        {
            bool createNew;
            // Asks for initial ownership, which is granted only when this call creates the mutex.
            // Otherwise WaitOne blocks without a timeout until the holder releases it. Each call
            // returns a new Mutex object that the caller must release on the same thread.
            System.Threading.Mutex mutex = new System.Threading.Mutex(true, "updateinvite", out createNew);
            if (!createNew)
            {
                mutex.WaitOne();
            }
            return mutex;
        }

        #endregion

    }
}
