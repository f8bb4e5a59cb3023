using System;
using System.Threading.Tasks;

namespace VidHacker_Common.Utilities.Event
{
    /// <summary>
    /// An <see cref="VidHacker_Common.Utilities.Event.IEventSubscription"/> that will execute the action on a background thread.
    /// </summary>
    public class BackgroundEventSubscription : EventSubscription
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="VidHacker_Common.Utilities.Event.BackgroundEventSubscription"/> class.
        /// </summary>
        /// <param name="actionReference">A reference to the <see cref="Action"/> to be invoked when the event is published.</param>
        public BackgroundEventSubscription(IDelegateReference actionReference) : base(actionReference)
        {
        }

        /// <summary>
        /// Invokes the action on a background thread from the thread pool.
        /// </summary>
        public override void InvokeAction(Action action)
        {
            // Fire and forget: the task is never awaited, so an exception from the action stays on
            // the task and never reaches the publisher. Order across subscribers is not
            // guaranteed.
            Task.Run(action);
        }
    }
}
