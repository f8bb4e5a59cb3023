/*
 * Describes the device catalogue response: code, message, and a data block with a version and a
 * list of entries. Each entry field carries a DataMember name that matches its snake_case wire
 * key. DeviceDBManager copies each entry one-to-one into a DeviceModel row.
 */
using System.Runtime.Serialization;

namespace Service.Background.Entity
{
  public class DeviceData
  {
    public int code { get; set; }
    public string message { get; set; }

    public PData data { get; set; }
  }

  public class PData
  {
    [DataMember(Name = "version")]
    public string? version { get; set; }

    [DataMember(Name = "pictures")]
    public List<DeviceJsonData>? pictures { get; set; }
  }

  [DataContract]
  public class DeviceJsonData
  {
    [DataMember(Name = "phone_model")]
    public string? phone_model { get; set; }

    [DataMember(Name = "type")]
    public string type { get; set; }

    [DataMember(Name = "name")]
    public string? name { get; set; }

    [DataMember(Name = "model_width")]
    public int model_width { get; set; }

    [DataMember(Name = "model_height")]
    public int model_height { get; set; }

    [DataMember(Name = "original_width")]
    public int original_width { get; set; }

    [DataMember(Name = "original_height")]
    public int original_height { get; set; }

    [DataMember(Name = "screen_width")]
    public int screen_width { get; set; }

    [DataMember(Name = "screen_height")]
    public int screen_height { get; set; }

    [DataMember(Name = "screen_roundness")]
    public int screen_roundness { get; set; }

    [DataMember(Name = "color")]
    public string color { get; set; }

    [DataMember(Name = "color_value")]
    public string? color_value { get; set; }

    [DataMember(Name = "download_url")]
    public string? download_url { get; set; }

    [DataMember(Name = "md5")]
    public string? md5 { get; set; }

    [DataMember(Name = "description")]
    public string? description { get; set; }
  }
}
