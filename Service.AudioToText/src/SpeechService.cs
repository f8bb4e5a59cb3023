/*
 * Turns an audio file into subtitle data through a remote recognition task and keeps the latest
 * result in memory as SpeechTaskResponse. That result is either loaded by Init from
 * audio_recognition.json in a project folder or replaced by GanerateSpeechText. GanerateSpeechText
 * uploads the audio, polls the task every 10 seconds, raises ResourceChanged and writes the same
 * file into the save folder. The reader methods build sentence-level and word-level subtitles or a
 * timeline of words and silent gaps from that stored result. Until Init or GanerateSpeechText
 * succeeds, the builders return null and the checks return false.
 */
using Core.Http;
using Core.Json;
using Core.UMS;
using Core.UMS.Model;
using Newtonsoft.Json;
using Service.AudioToText.Models;
using System.Diagnostics;
using Utilities.Extensions;
using Utilities.FileOperation;

namespace Service.AudioToText
{
    public class SpeechService : ISpeechService
    {
        /// <summary>
        /// Set to true after a result is loaded or produced. No shown code sets it back to false,
        /// so it stays true after a later failed run.
        /// </summary>
        public bool State { get; set; }
        /// <summary>
        /// Cache filled by GetSubtitleObject; it is kept between calls and returned unchanged when
        /// no captions are available.
        /// </summary>
        private Models.SubtitleObject SubtitleObject { get; set; }
        private SilenceObject SilenceObject { get; set; }
        /// <summary>
        /// The single piece of state every reader works from. It is replaced as a whole, never
        /// merged.
        /// </summary>
        private TaskResponse? SpeechTaskResponse { get; set; }
        /// <summary>
        /// Raised after a new result is stored, before the file is written and before State is set.
        /// </summary>
        public event Action ResourceChanged;

        /// <summary>
        /// Returns the full language name saved with the result, such as mandarinSimplified, or
        /// auto when nothing is loaded or no language was recorded.
        /// </summary>
        public string GetLanguageStr()
        {
            return this.SpeechTaskResponse?.Language ?? "auto";
        }

        /// <summary>
        /// Loads a previously saved result from the project folder, and a missing file leaves the
        /// current state untouched. A read or JSON exception is only logged and changes nothing. A
        /// deserialization that returns null replaces the stored result with null while State keeps
        /// its previous value.
        /// </summary>
        public void Init(string projectUri)
        {
            string speechFilePath = Path.Combine(projectUri, "audio_recognition.json");
            if (File.Exists(speechFilePath))
            {
                try
                {
                    string fileContent = File.ReadAllText(speechFilePath);
                    this.SpeechTaskResponse = calriVioJsonConvert.DeserializeObject<TaskResponse>(fileContent);
                    if (this.SpeechTaskResponse != null)
                    {
                        Trace.TraceInformation("Speech Service Init Success!");
                        this.State = true;
                    }
                }
                catch (Exception e)
                {
                    Trace.TraceInformation($"Speech Service Init Fail! Info:{e}");
                }
            }
        }

        /// <summary>
        /// Runs the whole recognition task and maps each outcome to a SpeechAPIResult. Success and
        /// Cancel are returned as named. AiPointNot means error code 4100 when the task cannot
        /// start, and ServerError means the final response code is not 200; anything else is Error.
        /// parameter.Language must be non-null, since its code and locale are read to start the
        /// task. The presign call sits outside the try, so an exception from it reaches the caller
        /// instead of becoming Error.
        /// </summary>
        public async Task<SpeechAPIResult> GanerateSpeechText(GanerateSpeechTextParameter parameter)
        {
            var audioFilePath = parameter.AudioFile;
            var duation = parameter.Duration;
            var language = parameter.Language;
            var dataSaveDir = parameter.SavePath;
            var token = parameter.Token;
            PresignedResponse response = await UMSCenter.CreateStoragePreSigned(Path.GetFileName(audioFilePath), token);
            if (response != null)
            {
                string? presignedUrl = response.Data.presigned_url;
                try
                {
                    bool isUploaded = await UploadFileUtil.UploadAsync(audioFilePath, presignedUrl, response.Data.Headers, token);
                    if (isUploaded)
                    {
                        // The cast truncates duration to whole seconds; for example, 12.9 becomes
                        // 12.
                        AISubtitleRespone.AISubtitleData? AISubtitleData = await UMSCenter.GanerateSubtitle((int)duation, response.Data.storage_url, language.LanguageCode, language.LanguageOutpotLocate, token);
                        if (AISubtitleData != null)
                        {
                            SpeechRetrieveResponse? speechResponse = null;
                            var time = 0;
                            // The token is checked before each poll, and a null poll response ends
                            // the loop. The 10-second wait itself is not tied to the token.
                            while (!token.IsCancellationRequested)
                            {
                                speechResponse = await UMSCenter.Retrieve<SpeechRetrieveResponse>(AISubtitleData.CloudService, AISubtitleData.TaskId, token);
                                if (speechResponse != null)
                                {
                                    if (speechResponse.Data.PointsInfo != null)
                                    {
                                        UMSCenter.PointsInfo.total = speechResponse.Data.PointsInfo.total;
                                        UMSCenter.PointsInfo.used = speechResponse.Data.PointsInfo.used;
                                        UMSCenter.PointsInfo.remain = speechResponse.Data.PointsInfo.remain;
                                    }
                                    Trace.TraceInformation($"Get SpeechResponse State:{speechResponse.Data.TaskStatus}");
                                    if (speechResponse.Data.TaskStatus != 0)
                                    {
                                        break;
                                    }
                                    else
                                    {
                                        Trace.TraceInformation($"Get Subtitle Retrieve Time:{time++}");
                                        await Task.Delay(10000);
                                    }
                                }
                                else
                                {
                                    break;
                                }
                            }
                            // If the token was cancelled before the first poll, speechResponse is
                            // still null, so this returns Error rather than Cancel.
                            if (speechResponse == null)
                            {
                                return SpeechAPIResult.Error;
                            }
                            // Cancellation is tested after the loop, so a cancel that lands during
                            // the final poll also returns Cancel.
                            if (token.IsCancellationRequested)
                            {
                                Trace.TraceInformation("Ganerate Subtitle Canceled When Retrieve!");
                                return SpeechAPIResult.Cancel;
                            }
                            if (speechResponse.Code == 200)
                            {
                                if (speechResponse.Data != null && speechResponse.Data.TaskStatus == 1 && speechResponse.Data.TaskResponse != null)
                                {
                                    Trace.TraceInformation("Ganerate Subtitle Success!");
                                    // The stored result and the object serialized below are the
                                    // same instance. The language name set next is therefore also
                                    // written into the saved JSON and comes back through Init.
                                    this.SpeechTaskResponse = speechResponse.Data.TaskResponse;
                                    this.SpeechTaskResponse.Language = language.GetLanguageFullName();
                                    // Listeners run synchronously here, before the file is saved
                                    // and before State becomes true.
                                    this.ResourceChanged?.Invoke();
                                    // The file goes to the caller's SavePath, while Init reads
                                    // from its projectUri; a reload finds it only if both point to
                                    // the same folder.
                                    var fileSavePath = Path.Combine(dataSaveDir, "audio_recognition.json");
                                    if (File.Exists(fileSavePath))
                                    {
                                        FileTool.DeleteFile(fileSavePath);
                                    }
                                    string fileStr = calriVioJsonConvert.SerializeObject(speechResponse.Data.TaskResponse);
                                    File.WriteAllText(fileSavePath, fileStr);
                                    Trace.TraceInformation("Subtitle Data Save Success!");
                                    State = true;
                                    return SpeechAPIResult.Success;
                                }
                                else
                                {
                                    return SpeechAPIResult.Error;
                                }
                            }
                            else
                            {
                                return SpeechAPIResult.ServerError;
                            }
                        }
                        else
                        {
                            if (token.IsCancellationRequested)
                            {
                                Trace.TraceInformation("Ganerate Subtitle Canceled When Uploading!");
                                return SpeechAPIResult.Cancel;
                            }
                            int errorCode;
                            if (int.TryParse(UMSCenter.LastErrorCode, out errorCode) && errorCode == 4100)
                            {
                                return SpeechAPIResult.AiPointNot;
                            }
                            return SpeechAPIResult.Error;
                        }
                    }
                    else
                    {
                        if (token.IsCancellationRequested)
                        {
                            Trace.TraceInformation("Ganerate Subtitle Canceled When Uploading!");
                            return SpeechAPIResult.Cancel;
                        }
                        return SpeechAPIResult.Error;
                    }
                }
                catch (Exception ex)
                {
                    Trace.TraceWarning("GanerateSubtitle Warning :" + ex.ToString());
                    return SpeechAPIResult.Error;
                }
            }
            else
            {
                Trace.TraceWarning("Create Speech Presigned Fail!");
                return SpeechAPIResult.Error;
            }
        }

        /// <summary>
        /// Builds sentences on a pool thread. When a caption has word indexes and the result has
        /// words, the text is rebuilt from those words, with a space before each non-punctuation
        /// word, and WordInfo records where each word sits. Otherwise the caption's own text is
        /// used and WordInfo stays null. Indexes beyond the word list are skipped, and a caption
        /// whose indexes are all skipped ends with empty text and an empty WordInfo list.
        /// </summary>
        public async Task<SubtitleObject?> GetSubtitleObjectAsync()
        {
            if (this.SpeechTaskResponse?.Caption == null)
            {
                return null;
            }
            else
            {
                return (await Task.Run(() =>
                {
                    SubtitleObject subtitleObject = new SubtitleObject();
                    subtitleObject.Senteces = new List<SubtitleSentence>();
                    for (int j = 0; j < this.SpeechTaskResponse.Caption.Count; j++)
                    {
                        var caption = this.SpeechTaskResponse.Caption[j];
                        SubtitleSentence subtitleSentence = new SubtitleSentence();
                        subtitleSentence.startTime = TimeSpan.FromSeconds(caption.StartTime);
                        subtitleSentence.endTime = TimeSpan.FromSeconds(caption.EndTime);
                        subtitleSentence.index = j;
                        subtitleSentence.context = "";
                        if (caption.Index?.Count > 0)
                        {
                            if (this.SpeechTaskResponse.Results?.Count > 0)
                            {
                                subtitleSentence.WordInfo = new List<SubtitleSentenceWordInfo>();
                                foreach (var result in caption.Index)
                                {
                                    if (this.SpeechTaskResponse.Results.Count > result)
                                    {
                                        var resultItem = this.SpeechTaskResponse.Results[result];
                                        var alternative = resultItem?.Alternatives?.First();
                                        if (alternative != null && !alternative.Content.IsNullOrEmpty())
                                        {
                                            SubtitleSentenceWordInfo wordInfo = new SubtitleSentenceWordInfo();
                                            // Any result type containing the word punctuation is
                                            // appended without a leading space.
                                            var isPunctuation = resultItem.Type.Contains("punctuation");
                                            var content = isPunctuation ? alternative.Content : " " + alternative.Content;
                                            wordInfo.context = content;
                                            wordInfo.startTime = TimeSpan.FromSeconds(resultItem.StartTime);
                                            wordInfo.endTime = TimeSpan.FromSeconds(resultItem.EndTime);
                                            // Location points past the inserted space to the word
                                            // itself. For Hello, comma, world: Hello gets Location
                                            // 1 and the text becomes " Hello". The comma gets
                                            // Location 6 and the text becomes " Hello,". world
                                            // gets Location 8, giving " Hello, world", so the text
                                            // begins with a space when its first item is a word.
                                            wordInfo.Location = subtitleSentence.context.Length + (isPunctuation ? 0 : 1);
                                            wordInfo.Length = alternative.Content.Length;
                                            subtitleSentence.WordInfo.Add(wordInfo);
                                            subtitleSentence.context += content;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                subtitleSentence.context = caption.Content;
                            }
                        }
                        else
                        {
                            subtitleSentence.context = caption.Content;
                        }
                        subtitleObject.Senteces.Add(subtitleSentence);
                    }
                    return subtitleObject;
                }));
            }
        }

        /// <summary>
        /// Synchronous, sentence-only version: it uses each caption's text and times, sets no
        /// WordInfo, and stores the result in the SubtitleObject cache. With no captions it returns
        /// the cache from an earlier call, or null if none was built.
        /// </summary>
        public Models.SubtitleObject GetSubtitleObject()
        {
            if (this.SpeechTaskResponse?.Caption != null)
            {
                SubtitleObject = new Models.SubtitleObject();
                SubtitleObject.Senteces = new List<SubtitleSentence>();
                for (int j = 0; j < this.SpeechTaskResponse.Caption.Count; j++)
                {
                    var caption = this.SpeechTaskResponse.Caption[j];
                    SubtitleSentence subtitleSentence = new SubtitleSentence();
                    subtitleSentence.context = caption.Content;
                    subtitleSentence.startTime = TimeSpan.FromSeconds(caption.StartTime);
                    subtitleSentence.endTime = TimeSpan.FromSeconds(caption.EndTime);
                    subtitleSentence.index = j;
                    SubtitleObject.Senteces.Add(subtitleSentence);
                }
            }
            return SubtitleObject;
        }

        public SilenceObject GetSilenceObject()
        {
            return null;
        }

        /// <summary>
        /// Builds one block per caption on a pool thread, listing its words in order. A silence
        /// item is inserted before any word that starts more than 0.8 seconds after the previous
        /// word ended. lastEndTime starts at 0 and carries across captions, so gaps between
        /// captions are detected too; a first word at 1.5 s gets a silence item from 0 to 1.5.
        /// </summary>
        public async Task<SilenceObject?> GetSilenceObjectAsync()
        {
            if (this.SpeechTaskResponse?.Caption == null)
            {
                return null;
            }
            else
            {
                return (await Task.Run(() =>
                {
                    SilenceObject silenceObject = new SilenceObject();
                    silenceObject.Blocks = new List<SilenceBlock>();
                    double lastEndTime = 0;
                    objectType type = default;
                    for (int i = 0; i < this.SpeechTaskResponse.Caption.Count; i++)
                    {
                        var caption = this.SpeechTaskResponse.Caption[i];
                        SilenceBlock block = new SilenceBlock();
                        block.startTime = caption.StartTime;
                        block.endTime = caption.EndTime;
                        block.items = new List<SilenceItem>();
                        for (int j = 0; j < (caption.Index?.Count ?? 0); j++)
                        {
                            var result = this.SpeechTaskResponse.Results?.Count > caption.Index[j] ? this.SpeechTaskResponse.Results[caption.Index[j]] : null;
                            if (result != null && result.Alternatives != null && result.Alternatives.Count > 0)
                            {
                                var alternative = result.Alternatives.First();
                                // For example, a previous end of 3.2 and a next start of 4.1 give
                                // a 0.9 gap and a silence item from 3.2 to 4.1. A gap of exactly
                                // 0.8 adds nothing.
                                if (result.StartTime - lastEndTime > 0.8)
                                {
                                    SilenceItem nullObject = new SilenceItem();
                                    nullObject.startTime = lastEndTime;
                                    nullObject.endTime = result.StartTime;
                                    nullObject.type = objectType.silence;
                                    block.items.Add(nullObject);
                                }
                                SilenceItem contentObject = new SilenceItem();
                                // A tagged word is marked disfluency only if one tag equals
                                // disfluency; with other tags its type is left unassigned.
                                // Untagged words take the type parsed from result.Type when
                                // TryToEnum reports success.
                                if (alternative.Tags != null && alternative.Tags.Count > 0)
                                {
                                    if (alternative.Tags.Contains("disfluency"))
                                    {
                                        contentObject.type = objectType.disfluency;
                                    }
                                }
                                else
                                {
                                    if (result.Type.TryToEnum<objectType>(ref type))
                                    {
                                        contentObject.type = type;
                                    }
                                }
                                contentObject.Content = alternative.Content;
                                contentObject.startTime = result.StartTime;
                                contentObject.endTime = result.EndTime;
                                lastEndTime = result.EndTime;
                                block.items.Add(contentObject);
                            }
                        }
                        // The block start moves to its first item, which may be a silence item. A
                        // block can therefore begin at the previous word's end, before the
                        // caption's own start, while its end stays the caption end. A caption with
                        // no usable words still adds a block with the caption's times.
                        if (block.items.Any())
                        {
                            if (block.items.FirstOrDefault() != null)
                            {
                                block.startTime = block.items.FirstOrDefault().startTime;
                            }
                        }
                        silenceObject.Blocks.Add(block);
                    }
                    return silenceObject;
                }));
            }
        }

        /// <summary>
        /// True only when a result with captions is present, which is when the subtitle builders
        /// have data.
        /// </summary>
        public bool CheckState()
        {
            return this.SpeechTaskResponse?.Caption != null;
        }

        /// <summary>
        /// True whenever any result is loaded, even one without captions.
        /// </summary>
        public bool CheckRemoveState()
        {
            return this.SpeechTaskResponse != null;
        }
    }
}
