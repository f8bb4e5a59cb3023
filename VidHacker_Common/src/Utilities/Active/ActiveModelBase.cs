/*
 * Prepares one activity's local cache. It works out a per-activity folder under the application's
 * promote folder, loads the saved ActiceRecord from LocalActive.json there, and downloads the
 * activity's images through ActiveBuilder.Instance.DownloadFile. Each returned local path is
 * stored in the record. PrepareActiveinfo runs these steps in order, and WriteConfigToLocal saves
 * the record back as JSON. CheckURLSource uses the record's times to decide whether the cached
 * folder is still valid, and the configured button types decide which images are fetched.
 */
using Core.GA4Tracing;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using Project.Structure.SPrism;
using System;
using System.Net.Http;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Utilities.AppTool;
using Utilities.FileOperation;
using System.IO;
using VidHacker_Common.Model.Active;
using Core.Json;

namespace VidHacker_Common.Utilities.Active
{
    /// <summary>
    /// The base never assigns _activeUI or _activeFloat, so GetActiveUI and GetActiveFloat return
    /// null unless a subclass sets them, for example in CreateActiveContrl.
    /// </summary>
    public class ActiceModelBase
    {
        /// <summary>
        /// Must be set before PrepareActiveinfo, because the constructor leaves it at 0 and
        /// configPath is built from it.
        /// </summary>
        public int ActiveID { get; set; }
        protected IGA4Service _gA4;
        /// <summary>
        /// 当前活动记录
        /// </summary>
        protected ActiveInfoModel CurrentActive;

        protected Grid _activeUI;
        protected Grid _activeFloat;

        /// <summary>
        /// 活动本地缓存信息
        /// </summary>
        public ActiceRecord RecordActive;

        /// <summary>
        /// 获取配置文件存储路径（状态文件）
        /// </summary>
        public string configPath { get; set; }

        public String CloseButtonStyleKey { get; set; } = "IImageButtonBase2";

        public String UpgradeButtonStyleKey { get;set; } = "IImageButtonBase2";
        public ActiceModelBase(ActiveInfoModel CurrentActive)
        {
            this.CurrentActive = CurrentActive;
            _gA4 = ServiceLocator.GetInstance<IGA4Service>();

        }

        /// <summary>
        /// Order matters: GetConfigRecord sets configPath and RecordActive, and CheckURLSource
        /// reads both.
        /// </summary>
        internal virtual void PrepareActiveinfo()
        {
            GetConfigRecord();
            CheckURLSource();
        }

        internal virtual void CreateActiveContrl()
        {

        }

        public virtual Grid GetActiveUI()
        {
            return _activeUI;
        }

        public virtual Grid GetActiveFloat()
        {
            return _activeFloat;
        }

        /// <summary>
        /// 根据活动配置初始化配置资源，设置资源配置（保存路径以活动ID）
        /// </summary>
        private void GetConfigRecord()
        {
            string ACTIVEROOTPATH = ApplicationTool.GetAppPromoteSaveFolderPath();
            // For example, ActiveID 42 gives <promote folder>/42/LocalActive.json, so each
            // activity keeps its own folder.
            configPath = Path.Combine(ACTIVEROOTPATH, this.ActiveID.ToString(), "LocalActive.json");
            // A fresh record has endTime 0, so when no file exists CheckURLSource treats the cache
            // as stale.
            RecordActive = new ActiceRecord();
            if (File.Exists(configPath))
            {
                using (StreamReader sr = new StreamReader(configPath))
                {
                    var str = sr.ReadToEnd();
                   RecordActive = calriVioJsonConvert.DeserializeObject<ActiceRecord>(str);
                }
            }
        }

        /// <summary>
        /// Overwrites LocalActive.json with the current RecordActive. The folder must exist, which
        /// holds after CheckURLSource because its background download recreates the folder.
        /// </summary>
        protected void WriteConfigToLocal()
        {
            var jsonStr = calriVioJsonConvert.SerializeObject(RecordActive);
            using (StreamWriter sw = new StreamWriter(configPath))
            {
                sw.Write(jsonStr);
            }
        }

        /// <summary>
        /// 检查配置文件，确认是否缓存已过期
        /// </summary>
        internal void CheckURLSource()
        {
            string activeFolder = Path.GetDirectoryName(configPath);
            // Deletes the whole activity folder, including LocalActive.json, when no record was
            // stored (endTime 0) or the server's updated_at differs. For example, a stored
            // updateTime of 100 against an updated_at of 120 clears the folder, and every asset is
            // downloaded again.
            if (RecordActive.endTime == 0 || RecordActive.updateTime != this.CurrentActive.updated_at)
            {
                DirectoryTool.DeleteFolder(activeFolder);
            }

            // Stamped after the check so the next run compares against this version. These values
            // reach disk only through WriteConfigToLocal.
            RecordActive.updateTime = this.CurrentActive.updated_at;
            RecordActive.endTime = CurrentActive.endTime;

            var normal_SILVERFLOAT = CurrentActive.configer.floatConfiger.type;

            // Float type 1 is a single GIF stored as the normal path, and type 2 downloads normal,
            // hover and click images. Any other type leaves the float paths unchanged.
            if (normal_SILVERFLOAT == 1) {
                string gifUrl = CurrentActive.configer.floatConfiger.gif;
                RecordActive.floatButtonPath_Normal = ActiveBuilder.Instance.DownloadFile(gifUrl, activeFolder);
            }
            else if (normal_SILVERFLOAT == 2) {
                string rurl = CurrentActive.configer.floatConfiger.normal;
                RecordActive.floatButtonPath_Normal = ActiveBuilder.Instance.DownloadFile(rurl, activeFolder);
                string hoverurl = CurrentActive.configer.floatConfiger.hover;
                RecordActive.floatButtonPath_Hover = ActiveBuilder.Instance.DownloadFile(hoverurl, activeFolder);
                string clickurl = CurrentActive.configer.floatConfiger.click;
                RecordActive.floatButtonPath_Click = ActiveBuilder.Instance.DownloadFile(clickurl, activeFolder);
            }
            
            string backgroundurl = CurrentActive.configer.fullBackground;
            // The background is fetched whatever the types, and DownloadFile recreates
            // activeFolder if it was deleted.
            RecordActive.backgroundPath = ActiveBuilder.Instance.DownloadFile(backgroundurl, activeFolder);
            
            // Full and close buttons fetch their three state images only for type 2. Other types
            // keep whatever paths the record already held.
            if (CurrentActive.configer.fullButton.type == 2)
            {
                string normalurl = CurrentActive.configer.fullButton.normal;
                RecordActive.fullButtonPath_Normal = ActiveBuilder.Instance.DownloadFile(normalurl, activeFolder);
                string overurl = CurrentActive.configer.fullButton.hover;
                RecordActive.fullButtonPath_Hover = ActiveBuilder.Instance.DownloadFile(overurl, activeFolder);
                string downurl = CurrentActive.configer.fullButton.click;
                RecordActive.fullButtonPath_Click = ActiveBuilder.Instance.DownloadFile(downurl, activeFolder);
            }
            
            if (CurrentActive.configer.closeButton.type == 2)
            {
                string normalurl = CurrentActive.configer.closeButton.normal;
                RecordActive.closeButtonPath_Normal = ActiveBuilder.Instance.DownloadFile(normalurl, activeFolder);
                string overurl = CurrentActive.configer.closeButton.hover;
                RecordActive.closeButtonPath_Hover = ActiveBuilder.Instance.DownloadFile(overurl, activeFolder);
                string mouseDownurl = CurrentActive.configer.closeButton.click;
                RecordActive.closeButtonPath_Click = ActiveBuilder.Instance.DownloadFile(mouseDownurl, activeFolder);
            }
        }


    }

    /// <summary>
    /// Serialized to LocalActive.json. It holds the times that CheckURLSource compares and the
    /// local paths of the downloaded images.
    /// </summary>
    public class ActiceRecord
    {
        public bool IsHasOpen { get; set; } = false;
        /// <summary>
        /// 活动终止时间
        /// </summary>

        public Int64 endTime { get; set; }
        /// <summary>
        /// 活动更新时间
        /// </summary>
        public Int64 updateTime { get; set; }
        /// <summary>
        /// 最后显示时间
        /// </summary>
        public Int64 lastShowTime { get; set; }
        /// <summary>
        /// 背景地址
        /// </summary>
        public string backgroundPath { get; set; }
        /// <summary>
        /// 悬浮按钮正常状态
        /// </summary>
        public string floatButtonPath_Normal { get; set; }

        /// <summary>
        /// 悬浮按钮鼠标滑过
        /// </summary>
        public string floatButtonPath_Hover { get; set; }

        /// <summary>
        /// 悬浮按钮鼠标点击
        /// </summary>
        public string floatButtonPath_Click { get; set; }

        /// <summary>
        /// 关闭按钮
        /// </summary>
        public string closeButtonPath_Normal { get; set; }

        /// <summary>
        /// 关闭按钮-鼠标滑过
        /// </summary>
        public string closeButtonPath_Hover { get; set; }

        /// <summary>
        /// 关闭按钮-点击
        /// </summary>
        public string closeButtonPath_Click { get; set; }

        /// <summary>
        /// 升级按钮
        /// </summary>
        public string fullButtonPath_Normal { get; set; }

        /// <summary>
        /// 升级按钮-鼠标滑过
        /// </summary>
        public string fullButtonPath_Hover { get; set; }

        /// <summary>
        /// 升级按钮-点击
        /// </summary>
        public string fullButtonPath_Click { get; set; }
    }
}
