namespace Service.AudioToText;
using Service.AudioToText.Models;
using System;
using System.Threading.Tasks;

/// <summary>
/// 线性语音转文本服务
/// </summary>
public interface ISpeechService
{
    /// <summary>
    /// Raised without arguments, so handlers must query the service again for the changed state.
    /// </summary>
    event Action ResourceChanged;
    /// <summary>
    /// 检查服务是否合法
    /// </summary>
    /// <returns></returns>
    bool CheckState();

    /// <summary>
    /// 判断是否能进行去静音操作
    /// </summary>
    /// <returns></returns>
    bool CheckRemoveState();

    /// <summary>
    /// 获取字幕
    /// </summary>
    /// <returns></returns>
    SubtitleObject GetSubtitleObject();
    /// <summary>
    /// Asynchronous form of GetSubtitleObject; it yields the same subtitle shape.
    /// </summary>
    Task<SubtitleObject> GetSubtitleObjectAsync();

    /// <summary>
    /// Ai生成转文本
    /// </summary>
    /// <param name="parameter"></param>
    /// <returns></returns>
    Task<SpeechAPIResult> GanerateSpeechText(GanerateSpeechTextParameter parameter);

    /// <summary>
    /// 获取去静音点集合
    /// </summary>
    /// <returns></returns>
    SilenceObject GetSilenceObject();

    /// <summary>
    /// Asynchronous form of GetSilenceObject, returning the same blocks used for cutting silent
    /// stretches.
    /// </summary>
    Task<SilenceObject> GetSilenceObjectAsync();

    /// <summary>
    /// Binds the service to one project; the getters read that project's subtitles and silence
    /// data.
    /// </summary>
    void Init(string projectUri);

    /// <summary>
    ///语言类型, 例中文普通话:zh_cmn
    /// </summary>
    /// <returns></returns>
    string GetLanguageStr();
}

/// <summary>
/// Callers branch on these outcomes; NoSpeech and AiPointNot are distinct from Error so each can be
/// reported separately.
/// </summary>
public enum SpeechAPIResult
{
    Success,
    Error,
    NoSpeech,
    Cancel,

    ServerError,

    /// <summary>
    /// 积分不足
    /// </summary>
    AiPointNot
}
