using System.Collections.Generic;

namespace Core.Connection.Apple.Manager
{
    /// <summary>
    /// The run of one libimobiledevice tool: exit code, both outputs and what its error text tells.
    /// </summary>
    public class ToolResult
    {
        public bool Success { get; set; }
        public string Output { get; set; }
        public string Error { get; set; }
        public int ExitCode { get; set; }
        public string ToolName { get; set; }
        /// <summary>
        /// ideviceinfo's "Key: Value" lines; null for every other tool or a failed run.
        /// </summary>
        public Dictionary<string, string> DeviceInfo { get; set; }
        public string ErrorType { get; set; }
        public bool PairingRequired { get; set; }
        public bool PasscodeRequired { get; set; }
        public bool UserDeniedTrust { get; set; }
        public bool WaitingUserTrust { get; set; }
    }

    public class PairingResult
    {
        public bool Success { get; set; }
        public string Message { get; set; }
        public string Error { get; set; }
        public string DeviceId { get; set; }
        public bool RequiresUserAction { get; set; }
        public bool AlreadyPaired { get; set; }
        public bool PasscodeRequired { get; set; }
        public bool UserDeniedTrust { get; set; }
        public bool WaitingUserTrust { get; set; }
    }

    public class ValidationResult
    {
        public bool IsValid { get; set; }
        public string RawOutput { get; set; }
        public string ErrorMessage { get; set; }
        public bool PasscodeRequired { get; set; }
        public bool UserDeniedTrust { get; set; }
        public bool WaitingUserTrust { get; set; }
        /// <summary>
        /// The tool found no device with the UDID, so it has to be plugged in again.
        /// </summary>
        public bool NeedReplugin { get; set; }
    }

    public class DeviceStatusReport
    {
        public bool DeviceConnected { get; set; }
        public bool DevicePaired { get; set; }
        public bool PasscodeRequired { get; set; }
        public bool UserDeniedTrust { get; set; }
        public bool WaitingUserTrust { get; set; }
        public bool InfoAvailable { get; set; }
        public Dictionary<string, string> FullDeviceInfo { get; set; }
        public string DeviceName { get; set; }
        public string IOSVersion { get; set; }
        public string ActivationState { get; set; }
        public string ErrorMessage { get; set; }
    }
}
