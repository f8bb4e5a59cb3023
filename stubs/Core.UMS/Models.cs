// Stand-in for the models of the outside account service client (Core.UMS): the shapes its answers
// take, with only the fields the program reads or sets. Filled by UMSCenter from its local accounts.
using System;
using System.Collections.Generic;

namespace Core.UMS
{
    public enum UserType { NotLoged, Free, Trial, UnActivated, Activated, Paid, Vip, Version1Vip, AllazoProVip }

    public enum PlanType { Free, Paid }

    public enum UMSStatusCode { Success, Failed }
}

namespace Core.UMS.Model
{
    public class User
    {
        public string Token { get; set; }
        public UserType UserType { get; set; }
        public UserInfo UserInfo { get; set; }
        /// <summary>Plan label the program keeps for analytics ("Out", "Log", "Exp" or a plan name).</summary>
        public string Uplan { get; set; }
        /// <summary>Set by the program when the login came from another instance.</summary>
        public bool IsNotify { get; set; }
    }

    public class UserInfo
    {
        public string uname { get; set; }
        public string email { get; set; }
        public string avatar { get; set; }
    }

    public class ThirdAccountInfo { }

    /// <summary>Storage in MB.</summary>
    public class CloudData
    {
        public long total;
        public long used;
        public long available;
    }

    public class PointsData
    {
        public long total;
        public long used;
        public long remain;
    }

    public class ActivityResponse
    {
        public int Code { get; set; }
        public string Message { get; set; }
    }

    public class ActivityData
    {
        public string Version { get; set; }
        public Activation Activation { get; set; }
    }

    public class Activation
    {
        public string PlanVersion { get; set; }
    }

    public class PrivilegeData
    {
        public UserPrivilege UserPrivilege { get; set; }
        public BindDetail BindDetail { get; set; }
        public CloudDetail CloudDetail { get; set; }
        public IntelligencePoints PointsDetail { get; set; }
    }

    public class UserPrivilege
    {
        public string PlanVersion { get; set; }
        public string ExpirationAt { get; set; }
    }

    public class BindDetail
    {
        public int HasBind { get; set; }
        public int MaxBind { get; set; }
        public List<string> BindDevices { get; set; }
    }

    public class PlanDetail
    {
        public string Plan { get; set; }
        public long Total { get; set; }
        public long Points { get; set; }
        public string Expiration { get; set; }
    }

    public class CloudDetail
    {
        public long Used { get; set; }
        public long Total { get; set; }
        public List<PlanDetail> Detail { get; set; }
    }

    public class IntelligencePoints
    {
        public long Used { get; set; }
        public long Total { get; set; }
        public List<PlanDetail> Detail { get; set; }
    }

    public class OrderServiceInfo
    {
        public DateTime created_at { get; set; }
    }

    public class PresignedResponse
    {
        public PresignedData Data { get; set; }
    }

    public class PresignedData
    {
        public string presigned_url { get; set; }
        public string storage_url { get; set; }
        public Dictionary<string, string> Headers { get; set; }
    }

    /// <summary>Handle of a started cloud task, polled with UMSCenter.Retrieve.</summary>
    public class AITaskData
    {
        public string CloudService { get; set; }
        public string TaskId { get; set; }
    }

    public class AISubtitleRespone
    {
        public class AISubtitleData : AITaskData { }
    }

    public class AISoundBeautyResponse
    {
        public class AISoundBeautyData : AITaskData { }
    }

    /// <summary>TaskStatus: 0 running, 1 done, anything else failed.</summary>
    public class RetrieveData<T>
    {
        public int TaskStatus { get; set; }
        public PointsData PointsInfo { get; set; }
        public T TaskResponse { get; set; }
    }

    public class SpeechRetrieveResponse
    {
        public int Code { get; set; }
        public string Message { get; set; }
        public RetrieveData<TaskResponse> Data { get; set; }
    }

    public class SoundBeautyRetrieveResponse
    {
        public int Code { get; set; }
        public string Message { get; set; }
        public RetrieveData<SoundResultData> Data { get; set; }
    }

    public class SoundResultData
    {
        public List<string> ResultUrls { get; set; }
    }

    /// <summary>A transcript: sentences (Caption) pointing by Index into the words (Results).</summary>
    public class TaskResponse
    {
        public string Language { get; set; }
        public List<CaptionItem> Caption { get; set; }
        public List<ResultItem> Results { get; set; }
    }

    public class CaptionItem
    {
        public double StartTime { get; set; }
        public double EndTime { get; set; }
        public string Content { get; set; }
        public List<int> Index { get; set; }
    }

    public class ResultItem
    {
        public string Type { get; set; }
        public double StartTime { get; set; }
        public double EndTime { get; set; }
        public List<Alternative> Alternatives { get; set; }
    }

    public class Alternative
    {
        public string Content { get; set; }
        public List<string> Tags { get; set; }
    }

    public class InviteModel
    {
        public InviteInfo InviteInfo { get; set; }
    }

    public class InviteInfo
    {
        public bool InviteToggle { get; set; }
        public int InviteDays { get; set; }
        public int InvitePoints { get; set; }
    }

    public class RetentionModel
    {
        public RetentionInfo RetentionInfo { get; set; }
    }

    public class RetentionInfo { }
}

namespace Core.UMS.Model.ShareModels
{
    public class share_item
    {
        public string share_id { get; set; }
        public string share_name { get; set; }
        public string share_url { get; set; }
        public string share_password { get; set; }
        /// <summary>2: a password is asked, 1: none.</summary>
        public int password_status { get; set; }
        /// <summary>0: the link is switched off, 1: on.</summary>
        public int access_status { get; set; }
        /// <summary>Size in MB, counted against the owner's cloud space.</summary>
        public int size { get; set; }
    }

    public class ShareItemResponse
    {
        public int Code { get; set; }
        public string Message { get; set; }
        public share_item data { get; set; }
    }

    public class ShareListData
    {
        public bool has_more { get; set; }
        public List<share_item> items { get; set; }
    }

    /// <summary>The share created by a finished upload.</summary>
    public class CreateItemData : share_item { }

    public class UploadData
    {
        public Upload2 upload { get; set; }
    }

    public class Upload2
    {
        public string upload_key { get; set; }
        public string presigned_url { get; set; }
        public string cloud_url { get; set; }
    }

    /// <summary>Thrown when an upload would not fit in the account's cloud space.</summary>
    public class InsufficientSpaceException : Exception
    {
        public InsufficientSpaceException(string message) : base(message) { }
    }
}
