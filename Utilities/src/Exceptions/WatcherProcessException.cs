/*
 * Empty ExceptionBase subtype with only a parameterless constructor.
 */
namespace Utilities.Exceptions
{
    public class WatcherProcessException : ExceptionBase
    {
        public WatcherProcessException()
        { }
    }
}
