namespace Service.VideoCapture.Models
{
    /// <summary>
    /// A captured frame surface, as CaptureBase.WaitNextFrame hands it out; the GDI capture gives
    /// none.
    /// </summary>
    public class SurfaceWithInfo
    {
    }
}
