/*
 * Collects environment and hardware details for the trace log and builds a compact hardware
 * summary string. A lazily created singleton parses startup arguments and reads, then deletes, an
 * update result file in its constructor. WriteInfo logs the OS version, drives, CPU, graphics,
 * memory and monitors. The CPU step resets the shared HardwareConfig string, and the memory and
 * monitor steps append '#'-separated parts to it. WriteInfo then picks the UI skin on the main
 * thread from the detected version and passes the summary to the tracing service. Static helpers
 * shorten CPU and GPU names and register a per-user URL protocol handler.
 */
using Microsoft.Win32;
using Resource.Utilities;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.Linq;
using System.Management;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Text.RegularExpressions;
using Utilities.AppTool;
using Utilities.Exceptions;
using Utilities.FileOperation;
using Utilities.ThreadInvoke;
using Utilities.Win32;
using static VidHacker_Common.Utilities.URlCenter;
using Convert = System.Convert;
using UnitConversion = Utilities.UnitConversion;

namespace VidHacker_Common.Utilities
{
    public class SoftwareDetailInfo
    {
        public const string ThirdPartLoginFileName = "{697FBA09-DCFF-4266-AD1B-2423F75BD3BB}.dat";
        public const string UserStatusChangedFileName = "{10D2AEE8-22D1-4332-87AD-A11B549F78E3}.dat";
        public const string LanguageChangedFileName = "{8DF67EAC-4341-4D07-87F3-605721DA1CF9}.dat";
        public const string UserOrderChangedFileName = "{8DF67EAC-4341-4D07-87F3-605ASDASD123}.dat";
		public const string InviteStatusChangeFileName = "{8DF67EAC-4341-4332-87F3-A11B549F78E3}.dat";

		private static SoftwareDetailInfo _instance;
        private static object _lockInit = new object();

        /// <summary>
        /// Stays null when no update file existed at construction; otherwise CheckUpdateResult sets
        /// it once.
        /// </summary>
        public bool? IsUpdateSuccess { get; protected set; }

        public Version SysVersion { get; protected set; }

        private Dictionary<Version, string> _windowsName;

        /// <summary>
        /// Summary that WriteInfo builds: the simplified CPU name followed by '#'-prefixed parts
        /// such as the memory size and 'manufacturer:name' for each monitor. It is empty until
        /// WriteInfo runs.
        /// </summary>
        public string HardwareConfig = "";

        /// <summary>
        /// Name of the file in the application folder that CheckUpdateResult reads at startup.
        /// </summary>
        private string _updateConfigName = "setup.ini";

        public static SoftwareDetailInfo Instance
        {
            get
            {
                // The lock makes the check and the creation atomic, so concurrent first callers
                // share one instance; the constructor's file and argument work runs inside the
                // lock.
                lock (_lockInit)
                {
                    return _instance ??= new SoftwareDetailInfo();
                }
            }
        }

        private SoftwareDetailInfo()
        {
            // GetSystemVersion needs the version table built here. CheckUpdateResult deletes the
            // file it reads, so a later launch does not see the same result again.
            InitWindowsNme();
            InitAllParameters();
            CheckUpdateResult();
        }

        private void InitAllParameters()
        {
            // Runs once, on the first access to Instance.
            GoogleSubmitManager.AnalysisStartupArguments();
        }

        private void InitWindowsNme()
        {
            // GetSystemVersion walks Keys and Values by index from the end. The entries must
            // therefore stay in ascending version order, and the two lists must line up.
            _windowsName = new Dictionary<Version, string>();
            _windowsName.Add(new Version(4, 0, 0), "Windows 95  |  Windows NT 4.0");
            _windowsName.Add(new Version(4, 10, 0), "Windows 98");
            _windowsName.Add(new Version(4, 90, 0), "Windows Me");
            _windowsName.Add(new Version(5, 0, 0), "Windows 2000");
            _windowsName.Add(new Version(5, 1, 0), "Windows XP");
            _windowsName.Add(new Version(5, 2, 0), "Windows 2003 | Windows Server 2003 | Windows Server 2003 R2");
            _windowsName.Add(new Version(6, 0, 0), "Windows Vista | Windows 2008 | Windows Server 2008");
            _windowsName.Add(new Version(6, 1, 0), "Windows 7 | Windows 2008 R2 | Windows Server 2008 R2");
            _windowsName.Add(new Version(6, 2, 0), "Windows 8 | Windows Server 2012");
            _windowsName.Add(new Version(6, 3, 0), "Windows 8.1 | Windows Server 2012 R2");
            _windowsName.Add(new Version(10, 0, 0), "Windows 10");
        }
        /// <summary>
        /// Replace is case-sensitive, so only the listed spellings are stripped. The patterns are
        /// case-insensitive and are tried in a fixed order, and the first match wins. Example:
        /// 'Intel(R) Core(TM) i7-10700K CPU @ 3.80GHz' loses '(R)' and 'CPU', and the first pattern
        /// returns 'i7-10700K'. A null or empty name gives an empty string.
        /// </summary>
        public static string SimplifyCpuName(string fullName)
        {
            if (string.IsNullOrEmpty(fullName))
                return string.Empty;

            string cleanName = fullName
                .Replace("®", "")
                .Replace("(R)", "")
                .Replace("™", "")
                .Replace("CPU", "")
                .Replace("Processor", "")
                .Replace("Six-Core", "")
                .Replace("Six-Processor", "")
                .Replace("Eight-Core", "")
                .Replace("Twelve-Core", "")
                .Replace("with Radeon Graphics", "")
                .Trim();

            // 常见品牌：Intel, AMD, Xeon, Ryzen, Pentium, Celeron
            Match match;

            // 1. Intel Core 处理器（如 i5-8500, i7-10700K）
            match = Regex.Match(cleanName, @"\b[iI][3579]-\d{4,5}[A-Za-z0-9]*\b", RegexOptions.IgnoreCase);
            if (match.Success)
                return match.Value.Trim();

            // 2. Xeon（如 E5-2698 v4）
            match = Regex.Match(cleanName, @"Xeon\s+(E\d{1,4}-\d{3,4}(?:\s*v\d)?)", RegexOptions.IgnoreCase);
            // Only the model is kept once 'Xeon' is removed. For example, 'Xeon E5-2698 v4 @
            // 2.20GHz' matches 'Xeon E5-2698 v4' and yields 'E5-2698 v4'.
            if (match.Success)
                return match.Value.Replace("Xeon", "").Trim();

            // 3. Xeon Gold/Silver（如 Gold 6258R）
            match = Regex.Match(cleanName, @"Xeon\s+(Gold|Silver|Platinum)\s+\w+", RegexOptions.IgnoreCase);
            if (match.Success)
                return match.Value.Replace("Xeon", "").Trim();

            // 4. Intel Pentium/Celeron
            match = Regex.Match(cleanName, @"(Pentium|Celeron)\s+\w+", RegexOptions.IgnoreCase);
            if (match.Success)
                return match.Value.Replace("Pentium", "").Replace("Celeron", "").Trim();

            // 5. AMD Ryzen（如 RYZEN 5 5600G）
            match = Regex.Match(cleanName, @"Ryzen\s+[3579]\s+\d{4,5}[A-Za-z0-9]*", RegexOptions.IgnoreCase);
            if (match.Success)
                return match.Value.Trim();

            // 6. AMD Threadripper
            match = Regex.Match(cleanName, @"Threadripper\s+\d{4,5}[A-Za-z]*", RegexOptions.IgnoreCase);
            if (match.Success)
                return match.Value.Trim();

            // 7. EPYC 服务器芯片
            match = Regex.Match(cleanName, @"EPYC\s+\d{4,5}[Pp]?", RegexOptions.IgnoreCase);
            if (match.Success)
                return match.Value.Trim();

            // 8. AMD FX/Athlon
            match = Regex.Match(cleanName, @"(Athlon|FX|Pentium|Celeron)\s+\w+", RegexOptions.IgnoreCase);
            if (match.Success)
                return match.Value.Trim();

            // 9. FALLBACK：尝试提取最后两个词
            var words = Regex.Split(cleanName.Trim(), @"\s+");
            // The last two whitespace-separated words are returned, or the whole cleaned name when
            // there are fewer than two. A name ending in '@ 3.20GHz' would therefore give '@
            // 3.20GHz'.
            return words.Length >= 2 ? words[words.Length - 2] + " " + words[words.Length - 1] : cleanName;
        }

        /// <summary>
        /// The work is handed to FunctionInvoke.InvokeByThread, so HardwareConfig is complete only
        /// after that delegate finishes. The order matters: GetCPUInfo assigns HardwareConfig, so
        /// it must run before the steps that append. The summary is passed to the tracing service
        /// last, after every part has been added.
        /// </summary>
        public void WriteInfo()
        {
            FunctionInvoke.InvokeByThread(() =>
            {
                Log($"---------------------{Path.GetFileNameWithoutExtension(AppDomain.CurrentDomain.FriendlyName)} (x{(Environment.Is64BitProcess ? "64" : "86")})---------------------");
                Log($"startup folder path: {AppDomain.CurrentDomain.BaseDirectory}");
                Log($"Release Version: {ResourceManager.GetResourceValue("Product_Version_GA")}");
                Log($"Release Date: {ResourceManager.GetResourceValue("Product_ReleaseDate")}");

                // SysVersion is only set when the version parses, so the theme check below uses
                // the default skin if this step fails.
                GetSystemVersion();
                GetDriverInfo();
                GetCPUInfo();
                // Passed by ref so the graphics step can extend the summary between the CPU name
                // and the memory part.
                Service.GPUImage.DXGIHelper.GetGraphicInfo1(ref HardwareConfig);
                Log($"System Memory: {GetTotalPhysicalMemory()} ");
                GetMonitorInfo();
                WriteSystemLog();
                Log("software info end\r\n");

                FunctionInvoke.InvokeByMainThread(() =>
                {
                    // Major version 10 with build 22000 or higher selects the Win11 skin. For
                    // example, 10.0.22631 does and 10.0.19045 does not, and a null SysVersion
                    // falls to the default skin.
                    if (SysVersion != null && SysVersion.Major == 10 && SysVersion.Build >= 22000)
                    {
                        ThemeSwitchTool.Instance.SetTheme(SkinType.Win11);
                    }
                    else
                    {
                        ThemeSwitchTool.Instance.SetTheme(SkinType.Skin);
                    }
                });

                Project.Structure.SPrism.ServiceLocator.GetInstance<Core.GA4Tracing.IGA4Service>().SetConfig(HardwareConfig);
            });
        }

        /// <summary>
        /// Reads only the first Win32_Processor instance, so on multi-socket machines the later
        /// CPUs are ignored. The name is assigned rather than appended, which resets HardwareConfig
        /// on each WriteInfo call.
        /// </summary>
        private void GetCPUInfo()
        {
            using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT * FROM Win32_Processor"))
            {
                foreach (ManagementObject obj in searcher.Get())
                {
                    string cpuName = obj["Name"].ToString();
                    Log($"CPU Name:{cpuName}");
                    HardwareConfig = SimplifyCpuName(cpuName);

                    break;
                }
            }
        }

        /// <summary>
        /// Removes marks and filler words, then returns the first of several model patterns that
        /// matches, or the cleaned name if none does. Example: 'NVIDIA GeForce RTX 3060 Laptop GPU'
        /// becomes 'NVIDIA GeForce RTX 3060 Laptop', and the first pattern returns 'RTX 3060'.
        /// </summary>
        private static string SimplifyGpuName(string fullName)
        {
            if (string.IsNullOrWhiteSpace(fullName))
                return string.Empty;

            fullName = fullName
                .Replace("®", "")
                .Replace("™", "")
                .Replace("Graphics", "")
                .Replace("GPU", "")
                .Replace(",", "")
                .Replace("  ", " ")
                .Trim();

            Match match;

            // 1. NVIDIA GeForce GTX/RTX
            match = Regex.Match(fullName, @"\b(GTX|RTX)\s*\d{3,4}[A-Za-z]*\b", RegexOptions.IgnoreCase);
            if (match.Success)
                return match.Value.Trim();

            // 2. NVIDIA RTX A-Series
            match = Regex.Match(fullName, @"RTX\s*A\d{3,4}", RegexOptions.IgnoreCase);
            if (match.Success)
                return match.Value.Trim();

            // 3. NVIDIA Quadro / Tesla
            match = Regex.Match(fullName, @"(Quadro|Tesla)\s+\w+", RegexOptions.IgnoreCase);
            if (match.Success)
                return match.Value.Trim();

            // 4. AMD RX / Pro / FirePro
            match = Regex.Match(fullName, @"(RX\s*\d{3,4}(\s*\w+)?|Pro\s*W\d+|FirePro\s+\w+|W\d{4})", RegexOptions.IgnoreCase);
            if (match.Success)
                return match.Value.Trim();

            // 5. Intel Integrated Graphics (Iris Xe, UHD, HD)
            match = Regex.Match(fullName, @"Intel.*?(UHD|Iris|HD|Xe)\s*([A-Za-z0-9]*)", RegexOptions.IgnoreCase);
            if (match.Success)
            {
                string series = match.Groups[1].Value.Trim();
                string model = match.Groups[2].Value.Trim();
                return $"Intel {series} {model}".Trim();
            }

            // 6. AMD Integrated Graphics（如 Radeon Vega）
            match = Regex.Match(fullName, @"Radeon\s*(Vega\s*\d+|RX\s*\d+|Graphics)", RegexOptions.IgnoreCase);
            // Adds an 'AMD' prefix: 'AMD Radeon Vega 8 Graphics' is cleaned to 'AMD Radeon Vega
            // 8', matches 'Radeon Vega 8' and gives 'AMD Radeon Vega 8'.
            if (match.Success)
                return $"AMD {match.Value.Trim()}";

            // 7. AMD Ryzen 内置 GPU（如 Ryzen 5 5600G with Radeon Graphics）
            match = Regex.Match(fullName, @"Ryzen.*Radeon\s*(Vega\s*\d+|RX\s*\d+|Graphics)", RegexOptions.IgnoreCase);
            if (match.Success)
            {
                var clean = Regex.Match(match.Value, @"Radeon\s*(Vega\s*\d+|RX\s*\d+|Graphics)", RegexOptions.IgnoreCase);
                if (clean.Success)
                    return $"AMD {clean.Value.Trim()}";
            }

            // 8. 默认 fallback: 返回清理后的名称
            return fullName;
        }


        /// <summary>
        /// For each video controller, this appends '#name(sizeUnit)' when the converted RAM text
        /// does not start with 'Null'. Any exception is swallowed, so the parts already appended
        /// stay in the summary.
        /// </summary>
        private void GetGraphicInfo()
        {
            try
            {
                ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT * FROM Win32_VideoController");
                foreach (ManagementObject obj in searcher.Get())
                {
                    string name = obj["Name"].ToString();
                    Log($"Grraphics Name: {name}\r\n");

                    UnitConversion.UnitType type = UnitConversion.UnitType.KB;
                    string ramSize = UnitConversion.UnitTool.GetStorageStandard(obj["AdapterRAM"], ref type);
                    Log($"Grraphics Adapte RAM: {ramSize} {type}\r\n");

                    if (!ramSize.StartsWith("Null"))
                    {
                        HardwareConfig += $"#{SimplifyGpuName(name)}";
                        HardwareConfig += $"({ramSize}{type})";
                    }
                    Log($"Grraphics Driver Version: {obj["DriverVersion"]}\r\n");
                }
            }
            catch (Exception)
            {

            }
        }
        /// <summary>
        /// Casts each UInt16 code to a char and trims the trailing zero padding. A null array gives
        /// an empty string.
        /// </summary>
        private string GetStringFromUInt16Array(UInt16[] arr)
        {
            if (arr == null)
                return string.Empty;

            return new string(Array.ConvertAll(arr, (c) => { return (char)c; })).TrimEnd('\0');
        }

        /// <summary>
        /// Reads WmiMonitorID from root\WMI, writes the decoded fields to the console and appends
        /// one '#manufacturer:name' part per monitor, so two monitors add two parts. A failed query
        /// is only logged.
        /// </summary>
        private void GetMonitorInfo()
        {

            //获取显示器信息
            try
            {
            using (var searcher = new ManagementObjectSearcher("root\\WMI", "SELECT * FROM WmiMonitorID"))
            {
                //获取显示信息
                foreach (ManagementObject wmi in searcher.Get())
                {
                    // A missing field casts to null and becomes an empty string, so a monitor with
                    // no data adds '#:'.
                    string manufacturer = GetStringFromUInt16Array((UInt16[])wmi["ManufacturerName"]);
                    string productCode = GetStringFromUInt16Array((UInt16[])wmi["ProductCodeID"]);
                    string serial = GetStringFromUInt16Array((UInt16[])wmi["SerialNumberID"]);
                    string userFriendlyName = GetStringFromUInt16Array((UInt16[])wmi["UserFriendlyName"]);

                    //获取制造商信息
                    Console.WriteLine("Manufacturer: " + manufacturer);
                    //获取型号
                    Console.WriteLine("Model: " + userFriendlyName);
                    Console.WriteLine("ProductCode: " + productCode);
                    Console.WriteLine("Serial: " + serial);

                    HardwareConfig += "#" + manufacturer + ":" + userFriendlyName;
                }
            }
            }
            catch (Exception e)
            {
                Log("get monitor info failed: " + e.Message);
            }
        }

        /// <summary>
        /// Scans the Application event log from the newest entry backwards and collects only Error
        /// messages into a single warning trace. It stops at the first entry older than ten hours,
        /// which assumes the entries are in time order.
        /// </summary>
        private void WriteSystemLog()
        {
            FunctionInvoke.InvokeByTaskFactory(() =>
            {
                StringBuilder logSb = new StringBuilder();
                EventLog systemLog = new EventLog("Application");
                EventLogEntryCollection logEntries = systemLog.Entries;
                logSb.AppendLine();
                for (int i = logEntries.Count - 1; i >= 0; i--)
                {
                    // The entry is more than ten hours old when its time plus ten hours is before
                    // now. For example, an entry written at 01:00 stops the scan at 11:01 the same
                    // day.
                    if (logEntries[i].TimeWritten.AddHours(10) < DateTime.Now)
                        break;
                    if (logEntries[i].EntryType == EventLogEntryType.Error)
                    {
                        logSb.AppendLine($"System log: {logEntries[i].Message}");
                        logSb.AppendLine();
                    }
                }
                if (logSb.Length > 0)
                {
                    Trace.TraceWarning(logSb.ToString());
                }
            });
        }

        /// <summary>
        /// Logs used and total space for each ready drive, labelled by the first letter of its
        /// name. Drives that are not ready are skipped because reading their sizes would throw.
        /// </summary>
        private void GetDriverInfo()
        {
            foreach (var drive in DriveInfo.GetDrives())
            {
                if (drive.IsReady)
                {
                    Log($"Driver({drive.Name.First()}): {UnitConversion.UnitTool.GetFileSizeString(drive.TotalSize - drive.TotalFreeSpace, 2)}/{UnitConversion.UnitTool.GetFileSizeString(drive.TotalSize, 2)}");
                }
            }
        }

        /// <summary>
        /// Parses the Version of the last Win32_OperatingSystem instance, stores it and logs the
        /// name of the highest table entry not above it. For example, '10.0.19045' matches 10.0.0
        /// at once and logs 'Windows 10'. '6.1.7601' passes 10.0.0, 6.3.0 and 6.2.0 and stops at
        /// 6.1.0. A version below 4.0.0 logs no system type.
        /// </summary>
        private void GetSystemVersion()
        {
            try
            {
                var scope = new ManagementScope(@"\\.\ROOT\cimv2");
                var query = new ObjectQuery("SELECT * FROM Win32_OperatingSystem");
                var searcher = new ManagementObjectSearcher(scope, query);
                ManagementObjectCollection retObjectCollection = searcher.Get();

                var versionStr = string.Empty;
                var serialnumber = string.Empty;
                foreach (var retObject in retObjectCollection)
                {
                    versionStr = retObject["Version"] as string;
                    serialnumber = retObject["SerialNumber"] as string;
                }

                Version sysVersion;
                if (Version.TryParse(versionStr, out sysVersion))
                {
                    this.SysVersion = sysVersion;
                    var versions = _windowsName.Keys.ToList();
                    for (int i = versions.Count - 1; i >= 0; i--)
                    {
                        if (sysVersion >= versions[i])
                        {
                            Log($"System Type: {_windowsName.Values.ToList()[i]} ({versionStr})");
                            break;
                        }
                    }
                }
                else
                {
                    // A non-string or absent Version leaves versionStr null or empty, which also
                    // fails the parse and lands here.
                    Log("system version convert failed: " + versionStr + ", serialnumber: " + serialnumber);
                }

            }
            catch (Exception e)
            {
                Log("get system version failed: " + e.Message);
            }
        }
        /// <summary>
        /// Takes TotalPhysicalMemory in bytes from the last Win32_ComputerSystem instance, formats
        /// it to two decimals, appends it as a '#' part and returns it. With no instance, 0 is
        /// formatted. On any exception, both the summary part and the return value are 'unknow'.
        /// Each call appends, so calling it again adds a second memory part.
        /// </summary>
        public string GetTotalPhysicalMemory()
        {
            try
            {
                long memory = 0;
                string memoryStr = "";

                ManagementClass mclass = new ManagementClass("Win32_ComputerSystem");
                ManagementObjectCollection moc = mclass.GetInstances();
                foreach (ManagementObject mo in moc)
                {
                    memory = Convert.ToInt64(mo["TotalPhysicalMemory"]);
                }
                memoryStr = UnitConversion.UnitTool.GetFileSizeString(memory, 2);
                HardwareConfig += "#" + memoryStr;
                return memoryStr;
            }
            catch
            {
                HardwareConfig += "#unknow";
                return "unknow";
            }

        }

        /// <summary>
        /// Content of exactly '1' sets IsUpdateSuccess to true, and anything else sets it to false.
        /// A trailing newline or byte order mark therefore reads as false. A missing file leaves
        /// the flag null, and a null read leaves the file in place undeleted.
        /// </summary>
        private void CheckUpdateResult()
        {
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, _updateConfigName);
            if (!File.Exists(path)) return;
            byte[] buffer = FileTool.ReadFile(path);
            if (buffer != null)
            {
                var str = Encoding.UTF8.GetString(buffer);
                IsUpdateSuccess = str == "1";
                FileTool.DeleteFile(path);
            }
        }

        /// <summary>
        /// Registers a per-user URL protocol under HKCU\SOFTWARE\Classes whose open command runs
        /// this executable with the URL as "%1". If the key is missing, it builds the key, shell,
        /// Open and command chain and returns true only when every subkey was created. If the key
        /// exists, the command is rewritten when it differs, so a moved install is repointed, and
        /// the result is true. Either way, the executable's FriendlyAppName value is then removed
        /// from the shell's MuiCache.
        /// </summary>
        public static bool CheckURLProtocl(string protocol = "com.calrivio.allazo.oauthredirecturl")
        {
            var exePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ResourceManager.GetResourceValue("Software_Name_Main"));
            // Both parts are quoted so paths with spaces survive; C:\App\x.exe gives
            // "C:\App\x.exe" "%1".
            var regPath = "\"" + exePath + "\" \"%1\"";
            bool result = false;
            if (!ApplicationTool.CheckRegisterKey(Registry.CurrentUser, "SOFTWARE\\Classes\\" + protocol))
            {
                var root = ApplicationTool.CreateSubKey(Registry.CurrentUser, "SOFTWARE\\Classes\\" + protocol, "url:" + protocol,
                new Dictionary<string, object>() { { "URL Protocol", "" } });
                if (root != null)
                {
                    var shell = ApplicationTool.CreateSubKey(root, "shell", "");
                    if (shell != null)
                    {
                        var open = ApplicationTool.CreateSubKey(shell, "Open", "");
                        if (open != null)
                        {
                            var command = ApplicationTool.CreateSubKey(open, "command", regPath);
                            if (command != null)
                            {
                                command.Close();
                                result = true;
                            }
                        }
                    }
                }
            }
            else
            {
                var commandPath = "SOFTWARE\\Classes\\" + protocol + "\\shell\\Open\\command";
                if (!ApplicationTool.CheckRegisterPathValue(Registry.CurrentUser, commandPath, "", regPath))
                {
                    ApplicationTool.SetSubKey(Registry.CurrentUser, commandPath, "", regPath);
                    result = true;
                }
                else
                {
                    result = true;
                }
            }
            ApplicationTool.DeleteRegister(Registry.CurrentUser, @"SOFTWARE\Classes\Local Settings\Software\Microsoft\Windows\Shell\MuiCache", exePath + ".FriendlyAppName");
            return result;
        }

        /// <summary>
        /// All output goes through Trace.TraceInformation and reaches whatever trace listeners the
        /// application has configured.
        /// </summary>
        private void Log(string msg)
        {
            Trace.TraceInformation(msg);
        }

    }
}
