/*
 * Checks for a newer release of the application. It downloads a plist configuration into an
 * AutoUpdate folder under the application data path, parses its product and release-note sections
 * into an UpdateInfo, and then decides whether to offer the update. QuerySoftwareUpate is the
 * entry point: QueryServerUpdateInfo deletes the cached file, downloads a fresh copy and hands it
 * to AnalysisConfig1. CheckIsSkipThisTimeUpdate then compares numeric release stamps and the
 * user's stored skip setting. The single shared instance keeps IsConverInstall from the last
 * parse, and a lock serializes update queries.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Core.Downloader.Business;
using VidHacker_Common.Model;
using VidHacker_Common.Utilities;
using Resource.Utilities;
using Utilities.AppTool;
using Utilities.FileOperation;
using Utilities.Plist;
using Utilities.Extensions;

namespace VidHacker_Common.UpdateConfig
{
    /// <summary>
    /// Lazily created singleton: the private constructor leaves Instance as the only way to reach
    /// it.
    /// </summary>
    public class AutoUpdate
    {
        #region private field
        static AutoUpdate _autoUpdate;
        /// <summary>
        /// _lockInit guards creation of _autoUpdate, and _lockUpdate serializes QuerySoftwareUpate
        /// calls, which all download to and read from the same cached file path.
        /// </summary>
        static object _lockInit = new object();
        static object _lockUpdate = new object();
        #endregion

        #region 属性
        /// <summary>
        /// Set from the product section's coverInstall value while parsing. A missing or
        /// non-boolean value leaves it unchanged, so it can still hold the result of an earlier
        /// check.
        /// </summary>
        public bool IsConverInstall { get; set; }

        public static AutoUpdate Instance
        {
            get
            {
                // The lock is taken on every read, not just the first, so two threads cannot each
                // construct an instance.
                lock (_lockInit)
                {
                    if (_autoUpdate == null)
                    {
                        _autoUpdate = new AutoUpdate();
                    }
                    return _autoUpdate;
                }
            }
        }
        #endregion

        #region Public Member
        /// <summary>
        /// Address of the update configuration plist that DownloadUpdateConfigNew fetches; it is
        /// internal and not readonly, so code in the same assembly can change it.
        /// </summary>
        internal static string _configUrl = "https://dl.vendor.example/config/allazo-v2.xml";
        private AutoUpdate()
        {
        }
        /// <summary>
        /// 升级功能
        /// </summary>
        /// <returns></returns>
        public UpdateInfo QuerySoftwareUpate(bool isAutoCheck)
        {
            lock (_lockUpdate)
            {

                var updateInfo = new UpdateInfo();
                try
                {
                    //从服务器获取升级信息
                    QueryServerUpdateInfo(updateInfo);
                    if (updateInfo != null)
                    {
                        // IsHasUpdate is the inverse of the skip decision and is evaluated even
                        // after a failed download or parse; if AppVersion was never parsed, the
                        // skip check returns true and no update is reported.
                        updateInfo.IsHasUpdate = !this.CheckIsSkipThisTimeUpdate(isAutoCheck, updateInfo);
                    }
                }
                catch (Exception ex)
                {
                    // Any exception from download, parsing or the settings lookup marks the result
                    // Failed, and the partly filled object is still returned rather than null.
                    updateInfo.UpdateState = UpdateStatueEnum.Failed;
                    Trace.TraceWarning("check update exception: " + ex.Message);
                }
                return updateInfo;
            }
        }

        #endregion

        #region Private Member
        internal void QueryServerUpdateInfo(UpdateInfo updateInfo)
        {
            //配置文件保存路径
            string configSavePath = Path.Combine(GetUpdateCachePath(), "config-update.plist");
            // The stale copy is removed first so a failed download cannot leave an old
            // configuration to be parsed; if the delete fails, the check stops as Failed.
            if (!FileTool.DeleteFile(configSavePath))
            {
                updateInfo.UpdateState = UpdateStatueEnum.Failed;
                return;
            }

            //下载配置文件
            if (DownloadUpdateConfigNew(configSavePath))
            {
                //读取并解析升级信息               
                AnalysisConfig1(configSavePath, updateInfo);
            }
            else
            {
                updateInfo.UpdateState = UpdateStatueEnum.Failed;
            }
            return;
        }

        string GetUpdateCachePath()
        {
            // A null or empty base path is returned as is and no folder is created; with an empty
            // path the caller ends up with just the bare config file name as a relative path.
            var basePath = ApplicationTool.GetAPPDATAPath();
            if (!string.IsNullOrEmpty(basePath))
            {
                //配置文件保存路径
                basePath = Path.Combine(basePath, "AutoUpdate");
                if (!Directory.Exists(basePath))
                {
                    Directory.CreateDirectory(basePath);
                }
            }
            return basePath;
        }

        /// <summary>
        /// 下载升级配置文件
        /// </summary>
        /// <returns></returns>
        bool DownloadUpdateConfigNew(string configSavePath)
        {
            // A new Downloader is made per call, and its boolean result alone decides whether
            // parsing happens.
            Downloader downLoader = new Downloader();
            return downLoader.Download(_configUrl, configSavePath);
        }

     

        void AnalysisConfig1(string configSavePath, UpdateInfo updateInfo)
        {
            var dic = PlistReadWrite.readPlist(configSavePath) as Dictionary<string, object>;
            // A file that is missing, does not read as a plist, or whose root is not a dictionary
            // is reported as Failed.
            if (dic == null)
            {
                updateInfo.UpdateState = UpdateStatueEnum.Failed;
                return;
            }
            // Reads the winms section when utm_source equals the store marker, otherwise the win
            // section; either way a missing update section fails the check.
            var win = dic.GetValue<object, Dictionary<string, object>>(GoogleSubmitManager.utm_source == "MicrosoftStore" ? "winms" : "win");
            var update = win?.GetValue<object, Dictionary<string, object>>("update");
            if (update == null)
            {
                updateInfo.UpdateState = UpdateStatueEnum.Failed;
                return;
            }

            var product = update.GetValue<object, Dictionary<string, object>>("product");
            // A missing product section is tolerated and the result can still be Success, but
            // AppVersion then stays unset and the skip check reports no update.
            if (product != null)
            {
                bool isNotify;
                // Each product value is optional: a boolean or version that does not parse leaves
                // the existing property untouched instead of failing the parse.
                if (bool.TryParse(product.GetValue<object, string>("isNotify"), out isNotify))
                {
                    updateInfo.IsNotify = isNotify;
                }
                // build and min are kept as raw strings; CheckIsSkipThisTimeUpdate later parses
                // them as numbers.
                updateInfo.ReleaseTime = product.GetValue<object, string>("build");
                updateInfo.MinTime = product.GetValue<object, string>("min");
                Version version = null;
                if (Version.TryParse(product.GetValue<object, string>("version"), out version))
                {
                    updateInfo.AppVersion = version;
                }
                bool val;
                if (bool.TryParse(product.GetValue<object, string>("coverInstall"), out val))
                {
                    IsConverInstall = val;
                }
            }

            // Entries that are not dictionaries are skipped. Each remaining entry becomes one
            // ReleaseLog, with packageUrl taken as the installer download address.
            var textLst = update.GetValue<object, List<object>>("text");
            if (textLst != null)
            {
                updateInfo.ReleaseLogList = new List<ReleaseLog>();
                foreach (var t in textLst)
                {
                    var v = t as Dictionary<string, object>;
                    if (v != null)
                    {
                        var releaseLog = new ReleaseLog();
                        releaseLog.Language = v.GetValue<object, string>("language");

                        releaseLog.Url = v.GetValue<object, string>("url");
                        releaseLog.NewExeDownloadUrl = v.GetValue<object, string>("packageUrl");

                        releaseLog.Details = new List<string>();
                        // Nested text items go through ToString, so non-string plist values still
                        // become detail lines.
                        v.GetValue<object, List<object>>("text")?.ForEach(p => releaseLog.Details.Add(p.ToString()));

                        updateInfo.ReleaseLogList.Add(releaseLog);
                    }
                }
            }
            // Success is set even when the product or text sections are absent; only a missing
            // root or update section fails.
            updateInfo.UpdateState = UpdateStatueEnum.Success;
            return;
        }

        /// <summary>
        /// Returns a new UpdateInfo rather than filling one in, always reads the win section, and
        /// ignores isNotify, coverInstall and packageUrl; null means the file or update section
        /// could not be read.
        /// </summary>
        UpdateInfo AnalysisConfig(string configSavePath)
        {
            var dic = PlistReadWrite.readPlist(configSavePath) as Dictionary<string, object>;
            if (dic == null)
            {
                return null;
            }
            var win = dic.GetValue<object, Dictionary<string, object>>("win");
            var update = win?.GetValue<object, Dictionary<string, object>>("update");
            if (update == null)
            {
                return null;
            }
            UpdateInfo retInfo = new UpdateInfo();

            var product = update.GetValue<object, Dictionary<string, object>>("product");
            if (product != null)
            {
                retInfo.ReleaseTime = product.GetValue<object, string>("build");
                retInfo.MinTime = product.GetValue<object, string>("min");
                Version version = null;
                if (Version.TryParse(product.GetValue<object, string>("version"), out version))
                {
                    retInfo.AppVersion = version;
                }
            }
            
            var textLst = update.GetValue<object, List<object>>("text");
            if (textLst != null)
            {
                retInfo.ReleaseLogList = new List<ReleaseLog>();
                foreach (var t in textLst)
                {
                    var v = t as Dictionary<string, object>;
                    if (v != null)
                    {
                        var releaseLog = new ReleaseLog();
                        releaseLog.Language = v.GetValue<object, string>("language");
                        releaseLog.Url = v.GetValue<object, string>("url");

                        releaseLog.Details = new List<string>();
                        v.GetValue<object, List<object>>("text")?.ForEach(p => releaseLog.Details.Add(p.ToString()));

                        retInfo.ReleaseLogList.Add(releaseLog);
                    }
                }
            }
            retInfo.UpdateState = UpdateStatueEnum.Success;
            return retInfo;
        }

   

        /// <summary>
        /// Returns true when the update should not be offered.
        /// </summary>
        bool CheckIsSkipThisTimeUpdate(bool IsAutoUpdate, UpdateInfo updateItem)
        {
            if (updateItem.AppVersion == null)
            {
                return true;
            }
            bool ret = true;
            var releaseTime = ResourceManager.GetResourceValue("Product_ReleaseDate");
            double appReleaseTime;
            // The local release stamp comes from the Product_ReleaseDate resource. A value that
            // does not parse leaves 0, which disables both comparisons below.
            double.TryParse(releaseTime, out appReleaseTime);
            if (!string.IsNullOrEmpty(releaseTime))
            {
                double minReleaseTime = 0;
                if (!string.IsNullOrEmpty(updateItem.MinTime))
                {
                    double.TryParse(updateItem.MinTime, out minReleaseTime);
                }

                // Forces the update when the local stamp is older than the server minimum: local
                // 100 and min 120 gives MustUpdate true. If either stamp is 0, the flag is left as
                // it was.
                if (appReleaseTime != 0 && minReleaseTime != 0)
                {
                    updateItem.MustUpdate = appReleaseTime < minReleaseTime;
                }
            }

            //强制升级
            if (updateItem.MustUpdate)
            {
                // A forced update is always offered and ignores the user's skip setting.
                return false;
            }

            //自动检测升级
            if (ret && !string.IsNullOrEmpty(releaseTime))
            {
                double releaseTimeInDic;
                double.TryParse(updateItem.ReleaseTime, out releaseTimeInDic);

                // The update is offered when the server build stamp is newer: local 100 and build
                // 110 gives ret false. Without a local stamp ret stays true, so nothing is
                // offered.
                if (appReleaseTime != 0 && releaseTimeInDic != 0)
                {
                    ret = appReleaseTime >= releaseTimeInDic;
                }
            }
            //用户只对此版本（例如：1.0.0.985）不再升级
            if (IsAutoUpdate && !ret && IsSkippedVersion(updateItem.AppVersion))
            {
                // The stored skip is honoured only on automatic checks, so a manual check still
                // offers a skipped version.
                ret = true;
            }
            return ret;
        }

        /// <summary>
        /// The skip that the update window saves (CheckUpdateViewModel.OnSkipCommand): true when
        /// the user skipped this version or a later one.
        /// </summary>
        internal static bool IsSkippedVersion(Version appVersion)
        {
            bool ret = false;
            // The skip applies only while the IsNotAccepetUpdate setting is true and the stored
            // version parses. For example, a stored 2.1.0 hides offers of 2.0.5 and 2.1.0 but not
            // 2.2.0.
            if (global::Utilities.Config.ConfigTool.Instance.GetValueOfNode<bool>(global::Utilities.Config.CRootKey.Setting, global::Utilities.Config.CSecondNodeKey.IsNotAccepetUpdate))
            {
                Version version = null;
                if (Version.TryParse(global::Utilities.Config.ConfigTool.Instance.GetValueOfNode<string>(global::Utilities.Config.CRootKey.Setting, global::Utilities.Config.CSecondNodeKey.NotAccepetUpdateVersion), out version))
                {
                    if (appVersion <= version)
                    {
                        ret = true;
                    }
                    else
                    {
                        ret = false;
                    }
                }
            }
            return ret;
        }
      

        #endregion
    }
}
