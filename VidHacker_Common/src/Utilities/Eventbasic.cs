/*
 * Abstract event bases, without and with a payload type, that derive from PubSubEvent and
 * PubSubEvent<T> and add nothing but protected constructors.
 */
using VidHacker_Common.Utilities.Event;
using VidHacker_Common.Utilities.EventClass;

namespace VidHacker_Common.Utilities
{
    public abstract class Eventbasic : PubSubEvent
    {
        protected Eventbasic() : base()
        {
        }
    }

    public abstract class Eventbasic<T> : PubSubEvent<T>
    {
        protected Eventbasic() : base()
        {
        }
    }

}
