/*
 * Defines the background music JSON response, mapped with Newtonsoft attributes. An envelope holds
 * code, message and data; data holds a version string and music groups, and each group carries a
 * langs dictionary and a list of tracks.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Service.Background.Entity
{
  public class BGMData
  {
    [JsonProperty("code")]
    public int code { get; set; }

    [JsonProperty("message")]
    public string message { get; set; }

    [JsonProperty("data")]
    public BGMDataData data { get; set; }
  }

  public class BGMDataData
  {
    [JsonProperty("version")]
    public string version { get; set; }

    [JsonProperty("musics")]
    public List<musicItem> musics { get; set; }
  }

  public class BackgroundMusicInfo
  {
    [JsonProperty("unique_id")]
    public int UniqueId { get; set; }

    [JsonProperty("name")]
    public string Name { get; set; }

    [JsonProperty("size")]
    public long Size { get; set; }

    [JsonProperty("duration")]
    public long Duration { get; set; }

    [JsonProperty("type")]
    public string Type { get; set; }

    [JsonProperty("add_date")]
    public long AddDate { get; set; }

    [JsonProperty("update_date")]
    public long UpdateDate { get; set; }

    [JsonProperty("download_url")]
    public string DownloadUrl { get; set; }

    [JsonProperty("description")]
    public string Description { get; set; }
  }

  public class musicItem
  {
    [JsonProperty("type")]
    public string type { get; set; }

    [JsonProperty("langs")]
    public Dictionary<string, string> langs { get; set; }

    [JsonProperty("data")]
    public List<BackgroundMusicInfo> data { get; set; }
  }
}
