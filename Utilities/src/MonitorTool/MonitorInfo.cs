namespace Utilities.MonitorTool
{
    /// <summary>
    /// Entry of a monitor list. Callers only declare such lists, so it has no members yet.
    /// </summary>
    public class MonitorInfo
    {
    }
}
