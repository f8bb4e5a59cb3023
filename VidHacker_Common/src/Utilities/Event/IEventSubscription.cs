/*
 * A subscription carries its token and supplies an action over an object array as its execution
 * strategy.
 */
using System;

namespace VidHacker_Common.Utilities.Event
{
    public interface IEventSubscription
    {
        SubscriptionToken SubscriptionToken { get; set; }

        Action<object[]> GetExecutionStrategy();
    }
}
