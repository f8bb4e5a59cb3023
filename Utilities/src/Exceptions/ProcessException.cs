/*
 * Plain holder pairing an Exception with a message; not itself an exception.
 */
namespace Utilities.Exceptions
{
    using System;

    public class ProcessException
    {
        public Exception Exception { get; set; }
        public string Message { get; set; }
    }
}
