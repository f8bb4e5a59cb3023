/*
 * Holds one IP address, settable only inside this assembly.
 */
namespace Service.Mirroring.Model
{
    public class AvailableIP
    {
        /// <summary>
        /// 可用的IP
        /// </summary>
        public string IP { get; internal set; }
    }
}
