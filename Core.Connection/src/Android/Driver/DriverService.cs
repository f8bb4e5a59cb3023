/*
 * Checks and installs the Android USB driver on Windows through WMI and an embedded installer.
 * Check asks WMI for every Win32_PnPEntity whose PNPDeviceID contains a VID and a PID, and keeps
 * those with an interface number. The first kept device whose Status property is "Error" decides
 * the result. InstallDriver writes an installer executable and a 32-bit or 64-bit driver archive
 * from embedded resources into the application folder. It then runs the installer on the first
 * .inf file it finds and deletes both.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Management;
using System.Text.RegularExpressions;
using Core.Connection.Android.Enums;
using Core.Connection.Util;
using Utilities.Extensions;
using System.IO;
using Utilities.ZIP;
using Utilities.FileOperation;

namespace Core.Connection.Android.Driver
{
    public class DriverService
    {
        /// <summary>
        /// Returns true when no matching interface reports an error, when the query fails (null
        /// collection), or when the first erroring interface has the caption "HDB Interface". Any
        /// other erroring interface, or any exception, gives false.
        /// </summary>
        public bool Check()
        {
            try
            {
                // Zero vendor and product IDs with an empty GUID give the broadest pattern, which
                // matches any VID/PID pair in any device class.
                ManagementObjectCollection managementObjectCollection = this.GetManagementObjectCollection(this.GetQueryPNPString(0, 0, Guid.Empty));
                if (managementObjectCollection != null)
                {
                    foreach (ManagementBaseObject managementBaseObject in managementObjectCollection)
                    {
                        // Only composite-device interfaces match, for example
                        // "USB\VID_1234&PID_5678&MI_01\...". A null PNPDeviceID makes Regex.Match
                        // throw, and the catch below then returns false.
                        if (Regex.Match(managementBaseObject["PNPDeviceID"] as string, "VID_[0-9|A-F]{4}&PID_[0-9|A-F]{4}&MI_[0-9]{2}").Success)
                        {
                            foreach (object obj in managementBaseObject.Properties)
                            {
                                var property = (PropertyData)obj;
                                if (property.Value != null && property.Name.Equals("Status") && property.Value.Equals("Error"))
                                {
                                    // A missing caption makes the comparison null, which is not
                                    // equal to true, so the method returns false.
                                    if (managementBaseObject.Properties["Caption"]?.Value?.ToString().Equals("HDB Interface") == true)
                                    {
                                        return true;
                                    }
                                    else
                                    {
                                        return false;
                                    }
                                }
                            }
                        }
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                Trace.TraceInformation("check adb driver error: " + ex.Message);
                return false;
            }
        }
        /// <summary>
        /// Returns true only when an .inf file was found and the installer exited with exactly
        /// 1024. Any other exit code, including 0, gives false.
        /// </summary>
        public bool InstallDriver()
        {
            bool result = false;
            string driverFilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AndroidDriverInstall.exe");
            if (!File.Exists(driverFilePath))
            {
                // The installer is written only when it is missing, while the driver archive below
                // is written on every call.
                ResourceTool.ReleaseResource("AndroidDriverInstall.exe", driverFilePath);
            }
            // On 64-bit Windows the name is "driver.android_x64.zip". ReleaseResource adds the
            // resource namespace prefix to it.
            string name = "driver." + (Environment.Is64BitOperatingSystem ? "android_x64.zip" : "android_x32.zip");
            string driverFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Driver");
            var directoryInfo = new DirectoryInfo(driverFolder);
            directoryInfo.Create();
            string driverZipPath = driverFolder.Combine("driver.zip");
            ResourceTool.ReleaseResource(name, driverZipPath);
            string extractFolder = driverFolder.Combine("driver");
            new FolderToPackTool().Extration(driverZipPath, extractFolder, OperationInType.UnPack | (OperationInType)16);
            // Directory.GetFiles does not search subfolders, so the .inf file must sit directly in
            // the extract folder. The first match, compared case-insensitively, is used.
            string infFilePath = (from p in Directory.GetFiles(extractFolder).ToList<string>()
                            where p.ToLower().EndsWith(".inf")
                            select p).FirstOrDefault<string>();
            if (!infFilePath.IsNullOrEmpty())
            {
                int exitCode = ProcessTool.RunProcessWidthExitCode(driverFilePath, infFilePath, true);
                Trace.TraceInformation("install adb driver result: " + exitCode.ToString());
                result = (exitCode == 1024);
            }
            else
            {
                Trace.TraceWarning("can not find android driver file(.inf)");
            }
            // Both the unpacked driver folder and the installer are removed whether or not
            // installation succeeded.
            DirectoryTool.DeleteFolder(driverFolder, null);
            FileTool.DeleteFile(driverFilePath, null);
            return result;
        }
        /// <summary>
        /// Logs the failure and returns null, which Check treats as "no devices".
        /// </summary>
        private ManagementObjectCollection GetManagementObjectCollection(string queryString)
        {
            ManagementObjectCollection managementObjectCollection = null;
            try
            {
                managementObjectCollection = new ManagementObjectSearcher(queryString).Get();
            }
            catch (Exception ex)
            {
                Trace.TraceError(string.Concat(new string[]
                {
                    "get ManagementObjectCollection of <",
                    queryString,
                    "> failed: ",
                    ex.Message
                }));
            }
            return managementObjectCollection;
        }
        /// <summary>
        /// Builds a WQL query in which [_] matches a literal underscore and each bare _ matches any
        /// single character. Example: vendor 0x1234 with product 0 gives
        /// '%VID[_]1234&amp;PID[_]____%'. X4 pads to four upper-case hex digits, so 0x5 gives
        /// "0005".
        /// </summary>
        private string GetQueryPNPString(ushort vendorID, ushort productID, Guid classGuid)
        {
            string likePattern = "";
            if (vendorID == 0)
            {
                if (productID == 0)
                {
                    likePattern = "'%VID[_]____&PID[_]____%'";
                }
                else
                {
                    likePattern = "'%VID[_]____&PID[_]" + productID.ToString("X4") + "%'";
                }
            }
            else if (productID == 0)
            {
                likePattern = "'%VID[_]" + vendorID.ToString("X4") + "&PID[_]____%'";
            }
            else
            {
                likePattern = "'%VID[_]" + vendorID.ToString("X4") + "&PID[_]" + productID.ToString("X4") + "%'";
            }
            string query;
            if (classGuid == Guid.Empty)
            {
                query = "SELECT * FROM Win32_PnPEntity WHERE PNPDeviceID LIKE" + likePattern;
            }
            else
            {
                // Format "B" writes the GUID in braces, as in {xxxxxxxx-...}.
                query = "SELECT * FROM Win32_PnPEntity WHERE PNPDeviceID LIKE" + likePattern + " AND ClassGuid='" + classGuid.ToString("B") + "'";
            }
            return query;
        }
    }
}
