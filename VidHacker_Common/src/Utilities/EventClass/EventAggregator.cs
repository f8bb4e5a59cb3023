/*
 * Keeps one event object per event type. GetEvent looks the type up in a dictionary under a lock
 * and, on the first request, creates the event and hands it the aggregator's
 * SynchronizationContext. EventTool.GetEvent does the same through the IEventAggregator resolved
 * from ServiceLocator.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using VidHacker_Common.Utilities.Event;
using VidHacker_Common.Utilities.Events;

namespace VidHacker_Common.Utilities.EventClass
{
    public class EventAggregator : IEventAggregator
    {
        readonly Dictionary<Type, VidHacker_Common.Utilities.Event.EventBase>  events = new Dictionary<Type, VidHacker_Common.Utilities.Event.EventBase>();

        /// <summary>
        /// Captured when the aggregator is constructed. Off the UI thread this may be null, and
        /// UIThread subscriptions then throw InvalidOperationException.
        /// </summary>
        readonly SynchronizationContext syncContext = SynchronizationContext.Current;
        public TEventType GetEvent<TEventType>()
            where TEventType : VidHacker_Common.Utilities.Event.EventBase, new()
        {
            lock (this.events)
            {
                VidHacker_Common.Utilities.Event.EventBase existingEvent = null;
                if (!this.events.TryGetValue(typeof(TEventType), out existingEvent))
                {
                    TEventType newEvent = new TEventType();
                    newEvent.SynchronizationContext = this.syncContext;
                    existingEvent = newEvent;
                    this.events[typeof(TEventType)] = existingEvent;
                }

                return (TEventType)existingEvent;
            }
        }
    }

    public static class EventTool   
    {
        public static TEventType GetEvent<TEventType>()  where TEventType : VidHacker_Common.Utilities.Event.EventBase, new()
        {
            return Project.Structure.SPrism.ServiceLocator.GetInstance<IEventAggregator>().GetEvent<TEventType>();
        }
    }

}
