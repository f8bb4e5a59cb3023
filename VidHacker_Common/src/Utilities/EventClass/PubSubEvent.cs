using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using VidHacker_Common.Utilities.Event;

namespace VidHacker_Common.Utilities.EventClass
{
    /// <summary>
    /// Represents the base class that manages subscribing to and publishing
    /// events that are associated with a payload of type <typeparamref name="TPayload"/>.
    /// This class considers the use of a filter if provided.
    /// </summary>
    /// <typeparam name="TPayload">The type of payload for the event.</typeparam>
    public class PubSubEvent<TPayload> : VidHacker_Common.Utilities.Event.EventBase
    {
        /// <summary>
        /// Subscribes a delegate to an event that will be published on the thread that is requested.
        /// A <see cref="VidHacker_Common.Utilities.Event.SubscriptionToken"/> object instance is returned, which can be used to unsubscribe the delegate
        /// from the event in the future.
        /// </summary>
        /// <param name="action">Action to invoke when the event is published.</param>
        /// <returns>A <see cref="VidHacker_Common.Utilities.Event.SubscriptionToken"/> to unsubscribe.</returns>
        
        public VidHacker_Common.Utilities.Event.SubscriptionToken Subscribe(Action<TPayload> action)
        {
            // The shorthand overloads all funnel into the four-argument Subscribe. Their defaults
            // are the publisher thread, no kept-alive reference and no filter.
            return this.Subscribe(action, VidHacker_Common.Utilities.Event.ThreadOption.PublisherThread);
        }

        /// <summary>
        /// Subscribes a delegate to an event that will be published on the thread that is requested.
        /// A <see cref="VidHacker_Common.Utilities.Event.SubscriptionToken"/> object instance is returned, which can be used to unsubscribe the delegate
        /// from the event in the future.
        /// </summary>
        /// <param name="action">Action to invoke when the event is published.</param>
        /// <param name="threadOption">Specifies on which thread to receive the delegate callback.</param>
        /// <returns>A <see cref="VidHacker_Common.Utilities.Event.SubscriptionToken"/> to unsubscribe.</returns>
        public VidHacker_Common.Utilities.Event.SubscriptionToken Subscribe(Action<TPayload> action, VidHacker_Common.Utilities.Event.ThreadOption threadOption)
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
        public VidHacker_Common.Utilities.Event.SubscriptionToken Subscribe(
          Action<TPayload> action,
          bool keepSubscriberReferenceAlive)
        {
            return this.Subscribe(action, VidHacker_Common.Utilities.Event.ThreadOption.PublisherThread, keepSubscriberReferenceAlive);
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
        public VidHacker_Common.Utilities.Event.SubscriptionToken Subscribe(
          Action<TPayload> action,
          VidHacker_Common.Utilities.Event.ThreadOption threadOption,
          bool keepSubscriberReferenceAlive)
        {
            // A null filter means every payload passes; an accept-all predicate is substituted
            // below.
            return this.Subscribe(action, threadOption, keepSubscriberReferenceAlive, (Predicate<TPayload>)null);
        }

        /// <summary>
        /// Subscribes a delegate to an event.
        /// A <see cref="VidHacker_Common.Utilities.Event.SubscriptionToken"/> object instance is returned, which can be used to unsubscribe the delegate
        /// from the event in the future.
        /// </summary>
        /// <param name="action">Action to invoke when the event is published.</param>
        /// <param name="threadOption">Specifies on which thread the delegate callback will be invoked.</param>
        /// <param name="keepSubscriberReferenceAlive">When <see langword="true" /> the subscription will keep a reference to the <paramref name="action"/>'s target.</param>
        /// <param name="filter">Property filter expressed as a <see cref="Predicate{TPayload}"/>.</param>
        /// <returns>A <see cref="VidHacker_Common.Utilities.Event.SubscriptionToken"/> to unsubscribe.</returns>
        public virtual VidHacker_Common.Utilities.Event.SubscriptionToken Subscribe(Action<TPayload> action, VidHacker_Common.Utilities.Event.ThreadOption threadOption, bool keepSubscriberReferenceAlive, Predicate<TPayload> filter)
        {
            // The parameter docs say only a true flag keeps a reference to the action's target.
            // With false, the caller has to hold that target for as long as events are wanted.
            VidHacker_Common.Utilities.Event.IDelegateReference actionReference = new VidHacker_Common.Utilities.Event.DelegateReference(action, keepSubscriberReferenceAlive);
            // When no filter is given, an accept-all predicate is stored and held alive, so every
            // subscription has a filter to evaluate.
            VidHacker_Common.Utilities.Event.IDelegateReference filterReference = filter != null ? new VidHacker_Common.Utilities.Event.DelegateReference(filter, keepSubscriberReferenceAlive) : new VidHacker_Common.Utilities.Event.DelegateReference(new Predicate<TPayload>((p) => true), true);
            VidHacker_Common.Utilities.Event.EventSubscription<TPayload> eventSubscription;
            // The thread option selects the subscription type, and that type decides where the
            // action runs: inline on the publisher, through Task.Run, or posted to the captured
            // context. Values not listed fall back to the publisher thread.
            switch (threadOption)
            {
                case VidHacker_Common.Utilities.Event.ThreadOption.PublisherThread:
                    eventSubscription = new VidHacker_Common.Utilities.Event.EventSubscription<TPayload>(actionReference, filterReference);
                    break;
                case VidHacker_Common.Utilities.Event.ThreadOption.BackgroundThread:
                    eventSubscription = (VidHacker_Common.Utilities.Event.EventSubscription<TPayload>)new VidHacker_Common.Utilities.Event.BackgroundEventSubscription<TPayload>(actionReference, filterReference);
                    break;
                case VidHacker_Common.Utilities.Event.ThreadOption.UIThread:
                    // UIThread needs the context the aggregator captured. Without one this fails
                    // here, at subscribe time, instead of at publish time.
                    if (this.SynchronizationContext == null)
                        throw new InvalidOperationException("EventAggregatorNotConstructedOnUIThread");
                    eventSubscription = (VidHacker_Common.Utilities.Event.EventSubscription<TPayload>)new VidHacker_Common.Utilities.Event.DispatcherEventSubscription<TPayload>(actionReference, filterReference, this.SynchronizationContext);
                    break;
                default:
                    eventSubscription = new VidHacker_Common.Utilities.Event.EventSubscription<TPayload>(actionReference, filterReference);
                    break;
            }
            return this.InternalSubscribe(eventSubscription);
        }

        /// <summary>
        /// Publishes the <see cref="VidHacker_Common.Utilities.Event.PubSubEvent"/>.
        /// </summary>
        /// <param name="payload">Message to pass to the subscribers.</param>
        /// <remarks>
        /// Uses the <see cref="VidHacker_Common.Utilities.Event.IEventAggregator"/> to locate all implementations of the specific <see cref="PubSubEvent"/> type
        /// and publish the event.
        /// </remarks>
        public virtual void Publish(TPayload payload)
        {
            // The payload is always wrapped as a single argument; a null payload is passed as that
            // one null element.
            this.InternalPublish(new object[1] { payload });
        }
        /// <summary>
        /// Unsubscribes the subscriber from the event.
        /// </summary>
        /// <param name="subscriber">The <see cref="IEventSubscription"/> to be unsubscribed.</param>
        public virtual void Unsubscribe(Action<TPayload> subscriber)
        {
            // Only the first subscription whose action equals the subscriber is removed, so a
            // delegate subscribed twice stays once. No match is a no-op. Delegate equality
            // compares target and method, so a lambda created again with a different closure does
            // not match.
            lock (this.Subscriptions)
            {
                // The cast holds for everything Subscribe adds here, because all three
                // subscription types derive from EventSubscription<TPayload>.
                VidHacker_Common.Utilities.Event.IEventSubscription eventSubscription = Enumerable.Cast<VidHacker_Common.Utilities.Event.EventSubscription<TPayload>>((IEnumerable)this.Subscriptions).FirstOrDefault<VidHacker_Common.Utilities.Event.EventSubscription<TPayload>>((Func<VidHacker_Common.Utilities.Event.EventSubscription<TPayload>, bool>)(evt => evt.Action == (Delegate)subscriber));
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
        public virtual bool Contains(Action<TPayload> subscriber)
        {
            VidHacker_Common.Utilities.Event.IEventSubscription eventSubscription;
            // Uses the same first-match rule as Unsubscribe under the same lock. The answer can be
            // out of date as soon as the lock is released.
            lock (this.Subscriptions)
                eventSubscription = Enumerable.Cast<VidHacker_Common.Utilities.Event.EventSubscription<TPayload>>((IEnumerable)this.Subscriptions).FirstOrDefault<VidHacker_Common.Utilities.Event.EventSubscription<TPayload>>((Func<VidHacker_Common.Utilities.Event.EventSubscription<TPayload>, bool>)(evt => evt.Action == (Delegate)subscriber));
            return eventSubscription != null;
        }

       
    }

}
