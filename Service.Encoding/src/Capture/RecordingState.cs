/*
 * Carries a disk-space or crash code raised through the capture service's RecordingEvent.
 */
namespace Service.Encoding.Capture
{
    public enum RecordingStateEnum
    {
        SpaceLow = 0,
        SpaceCritical = 1,
        CrashStop = 2
    }

    public class RecordingState
    {
        public RecordingStateEnum state { get; set; }
    }
}
