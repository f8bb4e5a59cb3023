/*
 * Thread choices numbered 0 to 2: the publisher's thread, the UI thread or a background thread.
 */
namespace VidHacker_Common.Utilities.Event
{
    /// <summary>
    /// 线程选项
    /// </summary>
    public enum ThreadOption
    {
        PublisherThread = 0,
        UIThread = 1,
        BackgroundThread = 2
    }
}
