/*
 * Exposes a delegate through Target, so callers hold and fetch a handler indirectly.
 */
using System;

namespace VidHacker_Common.Utilities.Event
{
    public interface IDelegateReference
    {
        Delegate Target { get; }
    }
}
