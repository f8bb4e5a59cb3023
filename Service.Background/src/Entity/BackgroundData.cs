/*
 * Describes the background image response: an envelope with code, message and data, where data has
 * a version and material groups of image entries. DataItem maps wire names through DataContract
 * attributes; the other classes rely on their property names.
 */
using System.Runtime.Serialization;
using Utilities.Config;
#pragma warning disable CS8618

namespace Service.Background.Entity
{
  public class BackgroundData
  {
    public int code { get; set; }
    public string message { get; set; }

    public Data data { get; set; }
  }

  public class Data
  {
    /// <summary>
    /// Must read as yyyyMMdd for BackgroundService's comparison. The value from a full download is
    /// stored in config as the new local version.
    /// </summary>
    public string version { get; set; }

    public List<MaterialsItem> materials { get; set; }
  }

  [DataContract]
  public class DataItem
  {
    [DataMember(Name = "unique_Id")]
    public int uniqueId { get; set; }

    [DataMember(Name = "name")]
    public string name { get; set; }

    [DataMember(Name = "size")]
    public int size { get; set; }

    [DataMember(Name = "length")]
    public int length { get; set; }

    [DataMember(Name = "width")]
    public int width { get; set; }

    [DataMember(Name = "type")]
    public string type { get; set; }

    [DataMember(Name = "add_date")]
    public int addDate { get; set; }

    [DataMember(Name = "update_date")]
    public int updateDate { get; set; }

    [DataMember(Name = "download_url")]
    public string downloadurl { get; set; }

    [DataMember(Name = "thumbnail_download_url")]
    public string thumbnailDownloadUrl { get; set; }

    [DataMember(Name = "md5")]
    public string md5 { get; set; }

    [DataMember(Name = "description")]
    public string description { get; set; }
  }

  public class MaterialsItem
  {
    public string type { get; set; }

    public Dictionary<string, string> langs { get; set; }

    public List<DataItem> data { get; set; }
  }
}
