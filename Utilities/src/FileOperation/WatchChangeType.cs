namespace Utilities.FileOperation
{
    public enum WatchChangeType
    {
        Created,
        Changed,
        Deleted,
        Rename,
        Error,
    }
}
