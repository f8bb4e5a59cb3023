/*
 * Holds one device record that Program serializes into its JSON output.
 */
namespace DeviceScanner
{
    public class DeviceData
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public DeviceClassType Type { get; set; }
    }
}
