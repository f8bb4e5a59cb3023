/*
 * Abstract Exception base adding public exception and HResultCode fields.
 */
namespace Utilities.Exceptions
{
    using System;

    public abstract class ExceptionBase : Exception
    {
        public Exception exception;
        public int HResultCode;
    }
}
