/*
 * Wraps an UpdateInfo and picks the release log entry that matches a culture name. It exposes the
 * entry's update link, exe download link and formatted log text, plus the update's version and
 * release date. The selection happens once in the constructor; later reads of the properties only
 * reflect that choice.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Utilities;
using System.Windows;
using VidHacker_Common.Model;
using Project.Structure.SModel;
using Utilities.Extensions;

using Utilities.Config;
using Microsoft.Win32;

namespace  VidHacker_Common.ViewModel
{
    public class UpdateDetailViewModel
    {
        public string NewExeDownloadUrl { get; set; }
        private readonly UpdateInfo _updateInfo;

        readonly string culture;
        /// <summary>
        /// updateInfo is dereferenced at once, so it must not be null; culture is a name such as
        /// "zh-CN".
        /// </summary>
        public UpdateDetailViewModel(UpdateInfo updateInfo,string culture)
        {
            _updateInfo = updateInfo;
            this.culture = culture;
            GetInfo(updateInfo.ReleaseLogList, culture);
        }

        /// <summary>
        /// Empty when the update carries no AppVersion; CheckUpdateViewModel parses this string.
        /// </summary>
        public string Version
        {
            get
            {
                if (_updateInfo.AppVersion != null)
                {
                    return _updateInfo.AppVersion.ToString();
                }
                return "";
            }

        }
        public string Releasedate
        {
            get
            {
                return _updateInfo.ReleaseTime;
            }
        }

        string _updateUri;

        public string UpdateUri
        {
            get
            {
                return _updateUri;
            }
            set
            {
                _updateUri = value;
            }
        }


        string _releaselog;
        public string Releaselog
        {
            get
            {
                return _releaselog;
            }
            set
            {
                _releaselog = value;
            }
        }


        string _messageTips;

      

        public string MessageTips
        {
            get
            {
                return _messageTips;
            }
            set
            {
                _messageTips = value;

            }
        }

        /// <summary>
        /// Fills UpdateUri, NewExeDownloadUrl and Releaselog; with a null or empty list all three
        /// stay null.
        /// </summary>
        private void GetInfo(List<ReleaseLog> ReleaseLoglist,string cultre)
        {
            if (ReleaseLoglist == null )
                return;
            if (ReleaseLoglist.Count() <= 0)
                return;

            ReleaseLog Loginfo = null;

            // An empty culture skips matching and goes straight to the en-US fallback.
            if (!string.IsNullOrEmpty(cultre))
            {
                foreach (var info in ReleaseLoglist)
                {
                    //如果是中文,区分简体与繁体
                    if (cultre.ToLower().Contains("zh"))
                    {
                        // Chinese cultures match only by "tw" or "cn", and continue skips the
                        // generic prefix test. Example: "zh-TW" selects a log whose language
                        // contains "tw", while "zh-HK" matches nothing and falls back to English.
                        if (cultre.ToLower().Contains("tw") && info.Language.ToLower().Contains("tw"))
                        {
                            Loginfo = info;
                            break;
                        }
                        else if (cultre.ToLower().Contains("cn") && info.Language.ToLower().Contains("cn"))
                        {
                            Loginfo = info;
                            break;
                        }
                        continue;
                    }
                    else
                    {
                        // Other cultures match on their first two letters; for example, "fr-FR"
                        // selects a log whose language contains "fr". The culture is assumed to
                        // have at least two characters.
                        if (info.Language.ToLower().Contains(cultre.Substring(0, 2).ToLower()))
                        {
                            Loginfo = info;
                            break;
                        }
                    }
                }
            }

            //如果上面的匹配没有，则将英文的返回
            if ((Loginfo == null))
            {
                foreach (var info in ReleaseLoglist)
                {
                    // Fallback is the first entry whose language is exactly "en-US", compared
                    // case-sensitively; if none exists nothing is set.
                    if (info.Language == "en-US")
                    {
                        Loginfo = info;
                        break;
                    }
                }
            }

            //设置更新日志实体信息
            if ((Loginfo != null))
            {
                // The header line is formatted from Version and Releasedate and ends in a newline
                // before the detail lines.
                var ReleaseLogPrefixes =
                    string.Format(Resource.Utilities.ResourceManager.GetResourceValue("Update_NewVersion_Info"), Version, Releasedate)+"\n";
                UpdateUri = Loginfo.Url;
                NewExeDownloadUrl = Loginfo.NewExeDownloadUrl;
                //显示日志内容
                string log = "";
                if (Loginfo.Details != null && Loginfo.Details.Count > 0)
                {
                    for (var i = 0; i < Loginfo.Details.Count; i++)
                    {
                        // Details are joined with "\n" and no trailing newline; for example, ["A",
                        // "B"] gives "A\nB".
                        log += (Loginfo.Details[i]);
                        if (i < Loginfo.Details.Count - 1) //最后一行无需添加换行符
                        {
                            log += ("\n");
                        }
                       
                    }
                }
                // With no detail text, Releaselog stays null even though both links were already
                // set from the entry.
                if (!string.IsNullOrEmpty(log))
                {
                    Releaselog = ReleaseLogPrefixes + log;
                }
            }
        }




    }

}
