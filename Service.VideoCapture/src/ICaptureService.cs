namespace Service.VideoCapture
{
    // The capture contracts the container registers (012 App.Init); nothing resolves them through
    // the interface, so they carry no members.
    public interface IVideoCaptureService
    {
    }

    public interface IDeviceCaptureService
    {
    }
}
