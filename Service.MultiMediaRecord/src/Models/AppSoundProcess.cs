/*
 * Holds one app audio source as listed by RefreshApp, identified by process id.
 */
namespace Service.MultiMediaRecord.Models
{
    public class AppSoundProcess
    {
        public string DisplayName { get; set; }
        public string ExcutableName { get; set; }
        public uint pid { get; internal set; }
    }
}
