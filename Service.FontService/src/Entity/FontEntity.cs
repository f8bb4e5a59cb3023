using System.Runtime.Serialization;

namespace Service.FontService.Entity
{
    /// <summary>
    /// Font Data.
    /// </summary>
    public class FontData
    {
        /// <summary>
        /// code.
        /// </summary>
        public int code { get; set; }

        /// <summary>
        /// message.
        /// </summary>
        public string message { get; set; }

        /// <summary>
        /// Font data.
        /// </summary>
        public PData data { get; set; }
    }

    /// <summary>
    /// Font Data.
    /// </summary>
    public class PData
    {
        /// <summary>
        /// version.
        /// </summary>
        [DataMember(Name = "version")]
        public string version { get; set; }

        /// <summary>
        /// Font list.
        /// </summary>
        [DataMember(Name = "fonts")]
        public List<FontJsonData> fonts { get; set; }
    }

    /// <summary>
    /// Font Data.
    /// </summary>
    [DataContract]
    public class FontJsonData
    {
        /// <summary>
        /// name.
        /// </summary>
        [DataMember(Name = "name")]
        public string name { get; set; }

        /// <summary>
        /// type.
        /// </summary>
        [DataMember(Name = "type")]
        public List<typeData> type { get; set; }
    }

    /// <summary>
    /// Font type.
    /// </summary>
    [DataContract]
    public class typeData
    {
        /// <summary>
        /// type.
        /// </summary>
        [DataMember(Name = "type")]
        public string type { get; set; }

        /// <summary>
        /// size.
        /// </summary>
        [DataMember(Name = "size")]
        public int size { get; set; }

        /// <summary>
        /// download_url.
        /// </summary>
        [DataMember(Name = "download_url")]
        public string download_url { get; set; }

        /// <summary>
        /// description
        /// </summary>
        [DataMember(Name = "description")]
        public string description { get; set; }

        /// <summary>
        /// thumbnail_download_url.
        /// </summary>
        [DataMember(Name = "thumbnail_download_url")]
        public string thumbnail_download_url { get; set; }
        /// <summary>
        /// thumbnail_hover_download_url
        /// </summary>
        [DataMember(Name = "thumbnail_hover_download_url")]
        public string thumbnail_hover_download_url { get; set; }

        /// <summary>
        /// thumbnail_check_download_url.
        /// </summary>
        [DataMember(Name = "thumbnail_check_download_url")]
        public string thumbnail_check_download_url { get; set; }
    }
}
