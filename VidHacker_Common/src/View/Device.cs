/*
 * Holds a single device name in a plain read/write property, with no validation or change
 * notification.
 */
namespace VidHacker_Common.View
{
    public class Device
    {
        private string _DeviceName;
        public string DeviceName
        {
            get { return _DeviceName; }
            set
            {
                _DeviceName = value;
            }
        }
    }
}
