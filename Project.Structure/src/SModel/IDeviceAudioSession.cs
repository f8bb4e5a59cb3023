/*
 * Extends the webcam session contract with a settable output file name.
 */
namespace Project.Structure.SModel
{
    public interface IDeviceAudioSession:IWebcamSession
    {
        string outputFilename { get; set; }

    }


}
