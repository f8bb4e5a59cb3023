using System;
using System.Threading.Tasks;

namespace VidHacker_Common.Utilities.Event
{
    /// <summary>
    /// An <see cref="VidHacker_Common.Utilities.Event.IEventSubscription"/> that will execute the action on a background thread.
    /// </summary>
    /// <typeparam name="TPayload">Specifies the type of message that the action expects.</typeparam>
    public class BackgroundEventSubscription<TPayload> : EventSubscription<TPayload>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="VidHacker_Common.Utilities.Event.BackgroundEventSubscription&lt;TPayload &gt;"/> class. 
        /// </summary>
        /// <param name="actionReference">A reference to the action to be invoked when the event is published.</param>
        /// <param name="filterReference">A reference to a filter function that will be evaluated before publishing the event to the subscriber.</param>
        public BackgroundEventSubscription(IDelegateReference actionReference, IDelegateReference filterReference)
            : base(actionReference, filterReference)
        {
        }

        /// <summary>
        /// Invokes the action on a background thread from the thread pool.
        /// </summary>
        /// <param name="action">The action delegate to execute.</param>
        /// <param name="argument">The argument to pass to the action.</param>
        public override void InvokeAction(Action<TPayload> action, TPayload argument)
        {
            // The argument is captured at publish time, but the action runs later on a pool
            // thread. A mutable payload can change before the action sees it. Exceptions stay on
            // the discarded task.
            Task.Run(() => action(argument));
        }
    }
}
