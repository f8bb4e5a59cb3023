/*
 * Holds one microphone or speaker entry copied from the capture daemon's device list.
 */
namespace Service.MultiMediaRecord.Models
{
    public class MultiMediaDevice
    {
        public string DisplayName { get; set; }
        
        public string ID { get; set; }

        public bool IsDefault { get; internal set; }
    }
}
