/*
 * Declares an event type whose payload is a bare TrackType value.
 */
using VidHacker_Common.Utilities.Enums;
using VidHacker_Common.Utilities.EventClass;

namespace VidHacker_Common.Utilities.Events
{
    public class TrackLineStateChangedEvent : Eventbasic<TrackType>
    {
    }
}
