using System;
using System.Threading;

namespace VidHacker_Common.Utilities.Event
{
    /// <summary>
    /// An <see cref="VidHacker_Common.Utilities.Event.IEventSubscription"/> that will executes the action on the proper context.
    /// It uses the <see cref="SynchronizationContext"/> to determine on which thread to execute the action.
    /// </summary>
    /// <typeparam name="TPayload">Specifies the type of message that the action expects.</typeparam>
    public class DispatcherEventSubscription<TPayload> : EventSubscription<TPayload>
    {
        /// <summary>
        /// Not checked for null here; PubSubEvent&lt;TPayload&gt; constructs this only after
        /// rejecting a null context.
        /// </summary>
        private readonly SynchronizationContext syncContext;

        /// <summary>
        /// Initializes a new instance of the <see cref="VidHacker_Common.Utilities.Event.DispatcherEventSubscription&lt;TPayload &gt;"/> class.
        /// </summary>
        /// <param name="actionReference">A reference to the action to be invoked when the event is published.</param>
        /// <param name="filterReference">A reference to a filter function that will be evaluated before publishing the event to the subscriber.</param>
        /// <param name="context">The <see cref="SynchronizationContext"/> which will invoke the delegate.</param>
        public DispatcherEventSubscription(IDelegateReference actionReference, IDelegateReference filterReference, SynchronizationContext context)
            : base(actionReference, filterReference)
        {
            this.syncContext = context;
        }

        /// <summary>
        /// Invokes the <see cref="Action"/> via the <see cref="SynchronizationContext"/>.
        /// </summary>
        /// <param name="action">The action delegate to execute.</param>
        /// <param name="argument">The argument to pass to the action.</param>
        public override void InvokeAction(Action<TPayload> action, TPayload argument)
        {
            // The argument travels as Post's state object and is cast back, which boxes a
            // value-type payload. The publisher continues before the action runs on the context's
            // thread.
            this.syncContext.Post(o => action((TPayload)o), argument);
        }
    }

}
