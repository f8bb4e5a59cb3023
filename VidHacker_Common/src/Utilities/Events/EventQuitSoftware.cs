/*
 * Declares a payload-free event type for quitting the software.
 */
using VidHacker_Common.Utilities.EventClass;

namespace VidHacker_Common.Utilities.Events
{
    public class EventQuitSoftware:Eventbasic
    {
      
    }
}
