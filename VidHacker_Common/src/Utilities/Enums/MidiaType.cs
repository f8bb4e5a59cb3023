/*
 * Media source kinds numbered 0 to 5 in declaration order, from Carera to DeviceAudio.
 */
namespace VidHacker_Common.Utilities.Enums
{
    public enum MidiaType
    {
        Carera,
        Audio,
        Video,
        SystemAudio,
        Microphone,
        DeviceAudio
    
    }
}
