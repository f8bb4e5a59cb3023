namespace Service.GFFMediaPlayer
{
    /// <summary>
    /// A player over several files at once; the players here only follow the clock of its first
    /// native handle.
    /// </summary>
    public class GMediaPlayer_M
    {
        internal IntPtr[] _handles = new IntPtr[1];
    }
}
