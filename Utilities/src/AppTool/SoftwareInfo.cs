using System.Text.RegularExpressions;

namespace Utilities.AppTool
{
    /// <summary>
    /// What this run of the software is: its version, language, module and install channel.
    /// </summary>
    public class SoftwareInfo
    {
        private static readonly SoftwareInfo _instance = new SoftwareInfo();

        /// <summary>
        /// Name of the recorder's own module; the editor runs under another name.
        /// </summary>
        public static readonly string MianModuleName = "Main";

        public static string ModuleName { get; set; }

        public static string Version { get; set; }

        /// <summary>
        /// The numeric part of Version, such as "2.1.0" of "V2.1.0".
        /// </summary>
        public static string VersionNumber => Regex.Match(Version ?? "", @"\d+(\.\d+)*").Value;

        public static string CurrentLang { get; set; }

        /// <summary>
        /// The invite code the installer handed over as the install source; empty when none.
        /// </summary>
        public static string InviteCode { get; private set; } = "";

        public bool IsMainModule => ModuleName == MianModuleName;

        public static SoftwareInfo getInstence()
        {
            return _instance;
        }

        public static void GetInstallChannelId(string installSource)
        {
            InviteCode = installSource?.Trim() ?? "";
        }
    }

    public enum TransmissionType
    {
        Upload,
        Download,
    }

    public enum EnumTransferResult
    {
        Unknown,
        Skip,
        TransferError,
        CompletionWithoutData,
    }
}
