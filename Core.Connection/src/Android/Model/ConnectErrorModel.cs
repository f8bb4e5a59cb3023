/*
 * Pairs a connection error type with the serial number of its device.
 */
using Core.Connection.Android.Enums;

namespace Core.Connection.Android.Model
{
    public class ConnectErrorModel
    {
        public ConnectErrorType connectErrorType { get; set; }

        public string SerialNumber { get; set; }
    }
}
