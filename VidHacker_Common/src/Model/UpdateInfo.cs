/*
 * Plain data for an update check: state, flags, version and release details, limits, a zip hash
 * and release logs. Each ReleaseLog holds detail lines for one language with page and download
 * URLs.
 */
using System;
using System.Collections.Generic;
using VidHacker_Common;

namespace VidHacker_Common.Model;

public class UpdateInfo
{
    public UpdateConfig.UpdateStatueEnum UpdateState { get; set; }

    public bool IsHasUpdate { get; set; }

    public bool IsMustUpdate { get; set; }
    public Version AppVersion { get; set; }
    public string ReleaseTime { get; set; }
    public string ProductName { get; set; }
    public string MinTime { get; set; }
    public bool MustUpdate { get; set; }
    public List<ReleaseLog> ReleaseLogList { get; set; }

    public bool IsTimeLimit { get; set; }
    public int LimitDays { get; set; }
    public int LimitItems { get; set; }
    public string ZipMD5 { get; set; }

    /// <summary>
    /// Starts true when built with new.
    /// </summary>
    public bool IsNotify { get; set; } = true;
}

public class ReleaseLog
{
    public List<string> Details { get; set; }
    public string Language { get; set; }

    public string Url { get; set; }

    public string NewExeDownloadUrl { get; set; }
}
