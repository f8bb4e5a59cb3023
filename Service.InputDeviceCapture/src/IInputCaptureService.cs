namespace Service.InputDeviceCapture
{
    /// <summary>
    /// Counts of user input while recording, read when a recording stops and cleared after.
    /// </summary>
    public interface IInputCaptureService
    {
        int GetClickCount();

        int GetShortKeyCount();

        void Clear();
    }
}
