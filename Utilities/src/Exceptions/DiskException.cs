/*
 * Empty ExceptionBase subtype; it adds only a parameterless constructor.
 */
namespace Utilities.Exceptions
{
    public class DiskException : ExceptionBase
    {
        public DiskException()
        { }
    }
}
