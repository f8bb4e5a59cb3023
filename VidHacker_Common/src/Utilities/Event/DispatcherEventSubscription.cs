using System;
using System.Threading;

namespace VidHacker_Common.Utilities.Event
{
    /// <summary>
    /// An <see cref="VidHacker_Common.Utilities.Event.IEventSubscription"/> that will executes the action on the proper context.
    /// It uses the <see cref="SynchronizationContext"/> to determine on which thread to execute the action.
    /// </summary>
    public class DispatcherEventSubscription : EventSubscription
    {
        /// <summary>
        /// Not checked for null here; PubSubEvent only builds this after rejecting a null context.
        /// </summary>
        private readonly SynchronizationContext syncContext;

        /// <summary>
        /// Initializes a new instance of the <see cref="VidHacker_Common.Utilities.Event.DispatcherEventSubscription"/> class.
        /// </summary>
        /// <param name="actionReference">A reference to the <see cref="Action"/> to be invoked when the event is published.</param>
        /// <param name="context">The <see cref="SynchronizationContext"/> which will invoke the delegate.</param>
        public DispatcherEventSubscription(IDelegateReference actionReference, SynchronizationContext context)
            : base(actionReference)
        {
            this.syncContext = context;
        }

        /// <summary>
        /// Invokes the <see cref="Action"/> via the <see cref="SynchronizationContext"/>.
        /// </summary>
        /// <param name="action">The action delegate to execute.</param>
        public override void InvokeAction(Action action)
        {
            // Post is asynchronous. Publish returns before the action runs on the context's
            // thread, and any exception surfaces on that thread, not at the publisher.
            this.syncContext.Post((c) => action(), null);
        }
    }
}
