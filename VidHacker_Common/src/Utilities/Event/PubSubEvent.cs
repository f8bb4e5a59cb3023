using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace VidHacker_Common.Utilities.Event
{
    /// <summary>
    /// Represents the base class that manages subscribing to and publishing
    /// events that are associated with a type that does not need a payload
    /// </summary>
    /// <remarks>
    /// Use this class if you do not need to send a payload to an event.
    /// </remarks>
    public class PubSubEvent : VidHacker_Common.Utilities.Event.EventBase
    {
        /// <summary>
        /// Subscribes a delegate to an event. 
        /// A <see cref="VidHacker_Common.Utilities.Event.SubscriptionToken"/> object instance is returned, which can be used to unsubscribe the delegate
        /// from the event in the future.
        /// </summary>
        /// <param name="action">Action to invoke when the event is published.</param>
        /// <returns>A <see cref="VidHacker_Common.Utilities.Event.SubscriptionToken"/> to unsubscribe.</returns>
        public VidHacker_Common.Utilities.Event.SubscriptionToken Subscribe(Action action)
        {
            return this.Subscribe(action, ThreadOption.PublisherThread);
        }

        /// <summary>
        /// Subscribes a delegate to an event that will be published on the thread that is requested.
        /// A <see cref="VidHacker_Common.Utilities.Event.SubscriptionToken"/> object instance is returned, which can be used to unsubscribe the delegate
        /// from the event in the future.
        /// </summary>
        /// <param name="action">Action to invoke when the event is published.</param>
        /// <param name="threadOption">Specifies on which thread to receive the delegate callback.</param>
        /// <returns>A <see cref="VidHacker_Common.Utilities.Event.SubscriptionToken"/> to unsubscribe.</returns>
        public VidHacker_Common.Utilities.Event.SubscriptionToken Subscribe(Action action, ThreadOption threadOption)
        {
            return this.Subscribe(action, threadOption, false);
        }

        /// <summary>
        /// Subscribes a delegate to an event that will be published on the publisher's thread.
        /// A <see cref="VidHacker_Common.Utilities.Event.SubscriptionToken"/> object instance is returned, which can be used to unsubscribe the delegate
        /// from the event in the future.
        /// </summary>
        /// <param name="action">Action to invoke when the event is published.</param>
        /// <param name="keepSubscriberReferenceAlive">When <see langword="true" /> the subscription will keep a reference to the <paramref name="action"/>'s target.</param>
        /// <returns>A <see cref="VidHacker_Common.Utilities.Event.SubscriptionToken"/> to unsubscribe.</returns>
        public VidHacker_Common.Utilities.Event.SubscriptionToken Subscribe(Action action, bool keepSubscriberReferenceAlive)
        {
            return this.Subscribe(action, ThreadOption.PublisherThread, keepSubscriberReferenceAlive);
        }

        /// <summary>
        /// Subscribes a delegate to an event.
        /// A <see cref="VidHacker_Common.Utilities.Event.SubscriptionToken"/> object instance is returned, which can be used to unsubscribe the delegate
        /// from the event in the future.
        /// </summary>
        /// <param name="action">Action to invoke when the event is published.</param>
        /// <param name="threadOption">Specifies on which thread the delegate callback will be invoked.</param>
        /// <param name="keepSubscriberReferenceAlive">When <see langword="true" /> the subscription will keep a reference to the <paramref name="action"/>'s target.</param>
        /// <returns>A <see cref="VidHacker_Common.Utilities.Event.SubscriptionToken"/> to unsubscribe.</returns>
        public virtual VidHacker_Common.Utilities.Event.SubscriptionToken Subscribe(Action action, ThreadOption threadOption, bool keepSubscriberReferenceAlive)
        {
            // There is no filter in the payload-less form; every publish reaches every live
            // subscription.
            IDelegateReference actionReference = new DelegateReference(action, keepSubscriberReferenceAlive);
         
          EventSubscription eventSubscription;
            // As in the generic form: inline on the publisher, Task.Run for background, or posted
            // to the captured context. Values not listed fall back to the publisher thread.
            switch (threadOption)
            {
                case ThreadOption.PublisherThread:
                    eventSubscription = new VidHacker_Common.Utilities.Event.EventSubscription(actionReference);
                    break;
                case ThreadOption.BackgroundThread:
                    eventSubscription = new VidHacker_Common.Utilities.Event.BackgroundEventSubscription(actionReference);
                    break;
                case ThreadOption.UIThread:
                    // Fails at subscribe time when the aggregator captured no context, instead of
                    // failing later at publish.
                    if (this.SynchronizationContext == null)
                        throw new InvalidOperationException("EventAggregatorNotConstructedOnUIThread");
                    eventSubscription = new VidHacker_Common.Utilities.Event.DispatcherEventSubscription(actionReference, this.SynchronizationContext);
                    break;
                default:
                    eventSubscription = new VidHacker_Common.Utilities.Event.EventSubscription(actionReference);
                    break;
            }
            return this.InternalSubscribe(eventSubscription);
        }

      
        /// <summary>
        /// Publishes the <see cref="VidHacker_Common.Utilities.Event.PubSubEvent"/>.
        /// </summary>
        /// <remarks>
        /// Uses the <see cref="VidHacker_Common.Utilities.Event.IEventAggregator"/> to locate all implementations of the specific <see cref="PubSubEvent"/> type
        /// and publish the event.
        /// </remarks>
        public virtual void Publish()
        {
            // Array.Empty passes zero arguments without allocating a new array on each publish.
            this.InternalPublish(Array.Empty<object>());
        }

        /// <summary>
        /// Unsubscribes the subscriber from the event.
        /// </summary>
        /// <param name="subscriber">The <see cref="IEventSubscription"/> to be unsubscribed.</param>
        public virtual void Unsubscribe(Action subscriber)
        {
            // Removes only the first matching subscription; a delegate subscribed twice stays
            // once. An unknown subscriber is a no-op.
            lock (this.Subscriptions)
            {
                // The cast holds for everything Subscribe adds, since the background and
                // dispatcher variants both derive from EventSubscription.
                IEventSubscription eventSubscription = Enumerable.Cast<VidHacker_Common.Utilities.Event.EventSubscription>((IEnumerable)this.Subscriptions)
                    .FirstOrDefault((Func<EventSubscription, bool>)(evt => evt.Action == (Delegate)subscriber));
                if (eventSubscription == null)
                    return;
                this.Subscriptions.Remove(eventSubscription);
            }
        }

        /// <summary>
        /// Determines whether the specified subscriber is subscribed to the event.
        /// </summary>
        /// <param name="subscriber">The subscriber.</param>
        /// <returns>
        /// 	<see langword="true" /> if the specified subscriber is subscribed; otherwise, <see langword="false" />.
        /// </returns>
        public virtual bool Contains(Action subscriber)
        {
            IEventSubscription eventSubscription;
            // Same first-match delegate-equality rule as Unsubscribe; the answer may be out of
            // date once the lock is released.
            lock (this.Subscriptions)
                eventSubscription = Enumerable.Cast<VidHacker_Common.Utilities.Event.EventSubscription>((IEnumerable)this.Subscriptions).FirstOrDefault((Func<EventSubscription, bool>)(evt => evt.Action == (Delegate)subscriber));
            return eventSubscription != null;
        }

    }
}
