namespace Utilities.ThreadOperation;

/// <summary>
/// 线程句柄
/// </summary>
public class ThreadHandle
{
    /// <summary>
    /// 是否已处理
    /// </summary>
    public bool IsHandled { get; set; }

    /// <summary>
    /// 是否跳过
    /// </summary>
    public bool IsSkip { get; set; }
}
