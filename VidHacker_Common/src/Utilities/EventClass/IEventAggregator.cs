/*
 * Hands out event instances by type; the new() constraint lets an implementation create any
 * EventBase type on demand.
 */
using VidHacker_Common.Utilities.Event;

namespace VidHacker_Common.Utilities.EventClass
{
    /// <summary>
    /// 事件集合
    /// </summary>
    public interface IEventAggregator
    {
        TEventType GetEvent<TEventType>() where TEventType : EventBase,new();//获取当前使用的事件
    }
}
