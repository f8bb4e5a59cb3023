/*
 * Empty base class with only a public parameterless constructor.
 */
namespace VidHacker_Common.Utilities
{
    public class EventModelBase
    {
        public EventModelBase() { }
    }

}
