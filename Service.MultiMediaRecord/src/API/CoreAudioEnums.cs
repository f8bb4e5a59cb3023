namespace Service.MultiMediaRecord.API
{
    // Windows Core Audio (mmdeviceapi.h) enums passed to DeviceChangedCallback.
    public enum EDataFlow
    {
        eRender,
        eCapture,
        eAll,
    }

    public enum ERole
    {
        eConsole,
        eMultimedia,
        eCommunications,
    }
}
