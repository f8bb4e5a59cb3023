/*
 * ExceptionBase subtype that also carries a path and an isFile flag.
 */
namespace Utilities.Exceptions
{
    public class FileToolException : ExceptionBase
    {
        public string path;
        public bool isFile;
        public FileToolException()
        { }
    }
}
