namespace Utilities.Win32
{
    /// <summary>
    /// 系统版本判断
    /// </summary>
    public static class OSVersionHelper
    {
        public static bool IsWindowsVistaOrGreater => IsWindowsVersionOrGreater1(6, 0, 0, 0);

        public static bool IsWindows8Point1OrGreater => IsWindowsVersionOrGreater1(6, 3, 0, 0);

        public static bool IsWindows10OrGreater => IsWindowsVersionOrGreater1(10, 0, 0, 0);

        /// <summary>
        /// 按主版本、次版本、Service Pack 主版本、内部版本号依次比较
        /// </summary>
        public static bool IsWindowsVersionOrGreater1(int majorVersion, int minorVersion, int servicePackMajor, int buildNumber)
        {
            // On .NET, OSVersion is read with RtlGetVersion, so it is not capped by the app manifest;
            // Revision holds the service pack as (major << 16) | minor.
            Version v = Environment.OSVersion.Version;
            return (v.Major, v.Minor, v.Revision >> 16, v.Build).CompareTo((majorVersion, minorVersion, servicePackMajor, buildNumber)) >= 0;
        }
    }
}
