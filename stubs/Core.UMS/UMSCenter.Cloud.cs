// Stand-in for the outside account service client (Core.UMS), part 2: cloud shares, uploads and AI
// jobs of the signed-in account. Uploads go to LocalStorage; a share is what an upload created, and
// its owner can list, protect, switch off and delete it. Space and AI credits are checked against the
// account (none unless a test gives some). There is no speech or audio engine behind the AI jobs:
// they finish at once, a transcript comes back with no sentences and a cleaned-up sound is the file
// that was sent.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using Core.Json;
using Core.UMS.Model;
using Core.UMS.Model.ShareModels;

namespace Core.UMS
{
    public partial class UMSCenter
    {
        /// <summary>Upload key to owner email, for uploads started in this run.</summary>
        static readonly Dictionary<string, string> uploads = new Dictionary<string, string>();
        static readonly Dictionary<string, (string Email, object Result)> tasks = new Dictionary<string, (string, object)>();

        public static ShareListData GetShareList(int page, int size) => WithAccount(a => new ShareListData
        {
            items = a.Shares.Skip((page - 1) * size).Take(size).ToList(),
            has_more = a.Shares.Count > page * size,
        });

        static Task<ShareItemResponse> ShareOp(string id, Action<share_item> change) => Task.FromResult(WithAccount(a =>
        {
            var item = a.Shares.FirstOrDefault(x => x.share_id == id);
            if (item == null) return new ShareItemResponse { Code = 404, Message = "This share no longer exists." };
            change(item);
            return new ShareItemResponse { Code = 200, Message = "", data = item };
        }));

        static string NewSharePassword() => Convert.ToHexString(RandomNumberGenerator.GetBytes(2)).ToLowerInvariant();

        /// <summary>status 2: opening the link asks the password (a new one if none was set); 1: it does not.</summary>
        public static Task<ShareItemResponse> SetShareItemPassowrdAsync(string id, int status) => ShareOp(id, i =>
        {
            i.password_status = status;
            if (status == 2 && string.IsNullOrEmpty(i.share_password)) i.share_password = NewSharePassword();
        });

        public static Task<ShareItemResponse> ResetShareItemPassowrdAsync(string id) => ShareOp(id, i => i.share_password = NewSharePassword());

        /// <summary>status 0 switches the link off, 1 on.</summary>
        public static Task<ShareItemResponse> SetShareItemStatusAsync(string id, int status) => ShareOp(id, i => i.access_status = status);

        public static Task<bool> DeleteShareItemAsync(string id) => Task.FromResult(WithAccount(a =>
        {
            if (a.Shares.RemoveAll(x => x.share_id == id) == 0)
            {
                Fail("NotFound", "This share no longer exists.");
                return null;
            }
            LocalStorage.Delete("cloud/" + id);
            return a;
        }) != null);

        static void CheckSpace(Account a, long sizeMB)
        {
            long left = Math.Max(0, a.CloudTotal - a.CloudUsed());
            if (sizeMB > left) throw new InsufficientSpaceException($"{sizeMB} MB do not fit in the {left} MB of cloud space left.");
        }

        static bool OwnUpload(Account a, string key)
        {
            if (key != null && uploads.TryGetValue(key, out var owner) && owner == a.Email) return true;
            return Fail("NotFound", "Unknown upload.");
        }

        public static Task<UploadData> UploadInitAsync(string name, int sizeMB, CancellationToken token) => Task.FromResult(WithAccount(a =>
        {
            CheckSpace(a, sizeMB);
            var key = NewKey();
            uploads[key] = a.Email;
            return new UploadData { upload = new Upload2 { upload_key = key } };
        }));

        public static Task<UploadData> GeUploadPresignedAsync(string fileName, string contentType, int sizeMB, string uploadKey, CancellationToken token) => Task.FromResult(WithAccount(a =>
        {
            if (!OwnUpload(a, uploadKey)) return null;
            CheckSpace(a, sizeMB);
            var url = LocalStorage.Url($"cloud/{uploadKey}/{fileName}");
            return new UploadData { upload = new Upload2 { upload_key = uploadKey, presigned_url = url, cloud_url = url } };
        }));

        /// <summary>Ends an upload: its playlist becomes a new share (link on, no password), counted against the space.</summary>
        public static Task<CreateItemData> UploadCreateAsync(string uploadKey, string name, int sizeMB, string m3u8Url, CancellationToken token) => Task.FromResult(WithAccount(a =>
        {
            if (!OwnUpload(a, uploadKey)) return null;
            CheckSpace(a, sizeMB);
            var item = new CreateItemData { share_id = uploadKey, share_name = name, share_url = m3u8Url, password_status = 1, access_status = 1, size = sizeMB };
            a.Shares.Insert(0, item);
            uploads.Remove(uploadKey);
            return item;
        }));

        /// <summary>A place to upload a file for an AI job; needs a login, not credits.</summary>
        public static Task<PresignedResponse> CreateStoragePreSigned(string fileName, CancellationToken token) => Task.FromResult(WithAccount(a =>
        {
            var url = LocalStorage.Url($"ai/{NewKey()}/{fileName}");
            return new PresignedResponse { Data = new PresignedData { presigned_url = url, storage_url = url, Headers = new Dictionary<string, string>() } };
        }));

        /// <summary>Starts a job on an uploaded file for one credit per started minute; too few credits: 4100.</summary>
        static T StartTask<T>(int duration, string storageUrl, object result) where T : AITaskData, new() => WithAccount(a =>
        {
            if (!LocalStorage.Exists(storageUrl))
            {
                Fail("NotFound", "The file was not uploaded.");
                return null;
            }
            long need = Math.Max(1, (duration + 59) / 60);
            if (a.Points - a.PointsUsed < need)
            {
                Fail("4100", "Not enough AI credits.");
                return null;
            }
            a.PointsUsed += need;
            var t = new T { CloudService = "local", TaskId = NewKey() };
            tasks[t.TaskId] = (a.Email, result);
            return t;
        });

        public static Task<AISubtitleRespone.AISubtitleData> GanerateSubtitle(int duration, string storageUrl, string languageCode, string outputLocale, CancellationToken token)
            => Task.FromResult(StartTask<AISubtitleRespone.AISubtitleData>(duration, storageUrl,
                new TaskResponse { Language = languageCode, Caption = new List<CaptionItem>(), Results = new List<ResultItem>() }));

        public static Task<AISoundBeautyResponse.AISoundBeautyData> SoundBeauty(int duration, string storageUrl, CancellationToken token)
            => Task.FromResult(StartTask<AISoundBeautyResponse.AISoundBeautyData>(duration, storageUrl, new SoundResultData { ResultUrls = new List<string> { storageUrl } }));

        /// <summary>A job's state as the service's JSON answer read into T: done (1), its result and the credits left.</summary>
        public static Task<T> Retrieve<T>(string cloudService, string taskId, CancellationToken token) where T : class => Task.FromResult(WithAccount(a =>
        {
            if (taskId == null || !tasks.TryGetValue(taskId, out var t) || t.Email != a.Email)
            {
                Fail("NotFound", "Unknown task.");
                return null;
            }
            var points = new PointsData { total = a.Points, used = a.PointsUsed, remain = a.Points - a.PointsUsed };
            return calriVioJsonConvert.DeserializeObject<T>(calriVioJsonConvert.SerializeObject(
                new { Code = 200, Message = "", Data = new { TaskStatus = 1, PointsInfo = points, TaskResponse = t.Result } }));
        }));
    }
}
