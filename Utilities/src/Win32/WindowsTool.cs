/*
 * Collects information about the local Windows host: local account names through NetUserEnum, the
 * current user name, an XP version check, WMI properties, the graphics adapter name and a machine
 * identifier. GetComputerCpuID is the central path for the identifier. In new-way mode it joins
 * processor, baseboard and BIOS serials through identifier, hashes them with GetStringMD5, and
 * falls back to GetSystemId's product UUID. In old-way mode it reads the C: volume serial or the
 * registry ProductId. Each mode caches its result in static fields and reuses it once it is
 * non-empty, and most failures are logged through Trace instead of being thrown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Management;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

namespace Utilities.Win32
{
    /// <summary>
    /// Windows操作类
    /// </summary>
    public static class WindowsTool
    {
        /// <summary>
        /// 获取计算机中全部用户信息
        /// </summary>
        /// <returns></returns>
        public static List<string> GetAllUsersOfSystem()
        {
            List<string> users = new List<string>();
            int entriesRead, totalEntries, resumeHandle;
            IntPtr varPtr;

            // A prefmaxlen of -1 asks for every entry in one buffer, so no resume loop follows;
            // the return code is not inspected, so entriesRead alone decides whether the buffer is
            // read.
            Win32API.NetUserEnum(null, 0, 2, out varPtr, -1, out entriesRead, out totalEntries, out resumeHandle);

            try
            {
                // When nothing was read, the list comes back empty.
                if (entriesRead > 0)
                {
                    Win32API.USER_INFO_0[] info = new Win32API.USER_INFO_0[entriesRead];
                    IntPtr iter = varPtr;
                    for (int i = 0; i < entriesRead; i++)
                    {
                        info[i] = (Win32API.USER_INFO_0)Marshal.PtrToStructure(iter, typeof(Win32API.USER_INFO_0));
                        // Entries sit back to back in the returned buffer, so the pointer advances
                        // by one structure size per entry.
                        iter = IntPtr.Add(iter, Marshal.SizeOf(typeof(Win32API.USER_INFO_0)));
                        users.Add(info[i].UserName);
                    }
                    // Released only after every name has been copied into users.
                    Win32API.NetApiBufferFree(varPtr);
                }
            }
            catch
            {
            }

            return users;
        }

        /// <summary>
        /// 获取系统WMI检索的内容
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public static string GetOSInfo(string key)
        {
            string value = "";
            try
            {
                // Only the first Win32_OperatingSystem instance is examined, because both the
                // success path and the catch path reach a break.
                ManagementClass wmi = new ManagementClass("Win32_OperatingSystem");
                ManagementObjectCollection instances = wmi.GetInstances();
                if (instances != null)
                {
                    foreach (ManagementObject res in instances)
                    {
                        try
                        {
                            // An unknown property name or a null property value throws here; the
                            // warning is logged and value stays "".
                            value = res[key].ToString();
                            break;
                        }
                        catch (Exception ex)
                        {
                            Trace.TraceWarning(string.Format("GetOSInfo {0} Exception:{1}", key, ex.ToString()));
                        }
                        break;
                    }
                }
            }
            catch (Exception e)
            {
                Trace.TraceWarning(string.Format("GetOSInfo {0} Exception:{1}", key, e.ToString()));
            }
            return value;
        }

        /// <summary>
        /// 使用API方法获取当前windows登录系统
        /// </summary>
        /// <returns></returns>
        public static string GetCurrentUserOfSystemByAPI()
        {
            // The 256-byte buffer size is passed in through the length array.
            byte[] bytes = new byte[256];
            int[] length = { 256 };
            Win32API.GetUserName(bytes, length);
            // Bytes are decoded as ASCII, so any byte above 127 becomes '?'; Trim removes the
            // zero-filled unused tail.
            return Encoding.ASCII.GetString(bytes).Trim('\0');
        }

        /// <summary>
        /// 检测系统是否为xp
        /// </summary>
        /// <returns> true:xp; false:not xp</returns>
        public static bool VerifySystemIsXp()
        {
            bool isXp= false;
            // Version 5.1 on the NT platform is treated as XP; every other version returns false.
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
            {
                // Windows NT and higher
                if (Environment.OSVersion.Version.Major == 5
                    && Environment.OSVersion.Version.Minor == 1)
                {
                    isXp = true;
                }
            } 
            return isXp;
        }

        /// <summary>
        /// Scratch result shared by both branches of GetComputerCpuID, which is why each branch
        /// resets or overwrites it before use.
        /// </summary>
        private static string ProcessID = null;

        /// <summary>
        /// Cache for the new-way result, which may be the UUID fallback rather than a hash.
        /// </summary>
        private static string newComputerID = "";
        /// <summary>
        /// Cache for the old-way result: the volume serial or the registry ProductId.
        /// </summary>
        private static string oldComputerID = "";
        /// <summary>
        /// Holds only the MD5 of the hardware serials, never the UUID fallback.
        /// </summary>
        private static string newWayComputerID= "";
        /// <summary>
        /// 获取系统ID
        /// </summary>
        /// <param name="isUseNewWay">是否使用新算法获取CPU ID，防止新算法失败，已之前算法获得ID</param>
        /// <returns></returns>
        public static string GetComputerCpuID(bool isUseNewWay = false)
        {
            if (isUseNewWay)
            {
                if (!string.IsNullOrEmpty(newComputerID))
                {
                    return newComputerID;
                }
                // An old-way ID already in ProcessID is not a new-way result.
                ProcessID = null;
                try
                {
                    string machineCode = GetMachineCodeNew();
                    if (!string.IsNullOrEmpty(machineCode))
                    {
                        if (string.IsNullOrEmpty(newWayComputerID))
                        {
                            // For example, serials "A", "B" and "C" join to "ABC", and the ID
                            // becomes that string's 32-character upper-case MD5 hex.
                            ProcessID = GetStringMD5(machineCode);
                            newWayComputerID = ProcessID;
                        }
                        else
                        {
                            ProcessID = newWayComputerID;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Trace.TraceInformation("GetComputerCpuID Exception:" + ex.Message);
                }
                // Reached when the serials were all empty or GetMachineCodeNew threw; the product
                // UUID is used instead.
                if (string.IsNullOrEmpty(ProcessID))
                {
                    ProcessID = GetSystemId();
                }
                // A null or empty result is still stored, but the IsNullOrEmpty check above then
                // recomputes it on the next call.
                newComputerID = ProcessID;
            }
            else 
            {
                if (!string.IsNullOrEmpty(oldComputerID))
                {
                    return oldComputerID;
                }
                // Read afresh, so a new-way ID already in ProcessID is not taken for the C:
                // volume serial.
                ProcessID = GetMachineCode();
                // An empty result caches "", so the next old-way call reads the disk and registry
                // again.
                oldComputerID = ProcessID;
            }
            return ProcessID;
        }

        private static string GetMachineCode()
        {
            string strComputerID = "";
            try
            {
                // WMI object path for the C: logical disk; a missing drive or a null
                // VolumeSerialNumber throws into the catch, leaving strComputerID empty.
                var mc = new ManagementObject("win32_logicaldisk.deviceid=\"c:\"");
                //调用方法，把c盘的“卷标序列号”属性值弹出来
                strComputerID = mc.Properties["VolumeSerialNumber"].Value.ToString().Trim();//卷标序列号
            }
            catch (Exception ex)
            {
                Trace.TraceInformation("Get computer id failed, message:" + ex.Message);
            }

            if (string.IsNullOrEmpty(strComputerID))
            {
                try
                {
                    // Registry.GetValue returns the "" default when the value is absent and null
                    // when the key is absent; the cast accepts both.
                    strComputerID = (string)Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows NT\CurrentVersion", "ProductId", "");
                }
                catch (Exception ex)
                {
                    Trace.TraceInformation(string.Format("GetComputerCpuID method,Registry.GetValue Message:{0},Stack:{1}", ex.Message, ex.StackTrace));
                }
            }
            return strComputerID;
        }

        private static string GetMachineCodeNew()
        {
            string cpuInfo = identifier("Win32_Processor", "ProcessorId"); //cpu序列号
            string board = identifier("Win32_BaseBoard", "SerialNumber"); //主板序列号
            string bios = identifier("Win32_BIOS", "SerialNumber");  //BIOS序列号
            string disk = identifier("Win32_DiskDrive", "SerialNumber"); //硬盘序列号

            // Parts are joined without separators, so an empty serial simply drops out; if all
            // three are empty the caller sees "" and falls back to the UUID.
            return cpuInfo + board + bios;
        }

        /// <summary>  
        /// 返回wmiClass中wmiProperty的值  
        /// </summary>  
        /// <param name="wmiClass"></param>  
        /// <param name="wmiProperty"></param>  
        /// <returns>object</returns> 
        private static string identifier(string wmiClass, string wmiProperty)
        {
            string result = "";
            ManagementClass mc = new ManagementClass(wmiClass);
            ManagementObjectCollection moc = mc.GetInstances();
            // Exceptions from ManagementClass or GetInstances are not caught here and propagate to
            // the caller.
            foreach (ManagementObject mo in moc)
            {
                if (result == "")
                {
                    try
                    {
                        // Instances whose property is missing or null throw and are skipped, so
                        // the first instance with a readable value wins.
                        result = mo[wmiProperty].ToString();
                        break;
                    }
                    catch
                    {
                    }
                }
            }
            return result;
        }

        /// <summary>  
        /// 返回wmiClass中wmiProperty的值[筛选]  
        /// </summary>  
        /// <param name="wmiClass"></param>  
        /// <param name="wmiProperty"></param>  
        /// <param name="key">过滤wmiClass对象</param>  
        /// <param name="value">过滤关键字的值</param>  
        /// <returns>返回wmiClass中wmiProperty的值</returns>  
        private static string identifier(string wmiClass, string wmiProperty, string key, object value)
        {
            string result = "";
            ManagementClass mc = new ManagementClass(wmiClass);
            ManagementObjectCollection moc = mc.GetInstances();
            foreach (ManagementObject mo in moc)
            {
                // object.Equals compares the boxed values, so value must have the property's own
                // type; a string never equals a numeric WMI property.
                if (object.Equals(mo[key], value))
                {
                    if (result == "")
                    {
                        try
                        {
                            result = mo[wmiProperty].ToString();
                            break;
                        }
                        catch
                        {
                        }
                    }
                }
            }
            // Returns "" when no instance matches the filter or none has a readable property.
            return result;
        }

        /// <summary>
        /// 字符串MD5加密
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static string GetStringMD5(string str)
        {
            // A null str throws from GetBytes, since nothing here catches it.
            MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(str));
            MD5CryptoServiceProvider cryptoServiceProvider = new MD5CryptoServiceProvider();
            byte[] bArr = cryptoServiceProvider.ComputeHash(stream);
            cryptoServiceProvider.Clear();
            string result = "";
            for (int i = 0; i < bArr.Length; i++)
            {
                // ToString("X") drops leading zeros, so PadLeft restores them: byte 10 gives "A"
                // and then "0A". Sixteen bytes give 32 upper-case hex characters.
                result += bArr[i].ToString("X").PadLeft(2, '0');
            }
            return result;
        }

        private static string GetSystemId()
        {
            string systemId = null;
            try
            {
                using (var searcher = new ManagementObjectSearcher(new SelectQuery("select * from Win32_ComputerSystemProduct")))
                {
                    // Every instance is visited, so the UUID of the last one is kept; each object
                    // is disposed after reading.
                    foreach (var o in searcher.Get())
                    {
                        using (o)
                        {
                            // A null UUID throws; the catch then leaves systemId at the value of
                            // any earlier instance, or null.
                            systemId = o["UUID"].ToString();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.TraceInformation("GetSystemId Exception:" + ex.Message);
            }
            return systemId;
        }

        /// <summary>
        /// 获取系统信息(WMI语法)
        /// </summary>
        /// <param name="query"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public static string GetSystemInfomation(string query, string key)
        {
            string systemId = null;
            try
            {
                // Runs any WQL query, for example "select * from Win32_BIOS" with key
                // "SerialNumber", and returns the key's value from the last result object.
                using (var searcher = new ManagementObjectSearcher(query))
                {
                    foreach (var o in searcher.Get())
                    {
                        using (o)
                        {
                            systemId = o[key].ToString();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.TraceInformation("GetSystemId Exception:" + ex.Message);
            }
            // Null when the query returns nothing or any step throws.
            return systemId;
        }
        /// <summary>
        /// 获取显卡名称
        /// </summary>
        /// <returns></returns>
        public static string GetGraphicsName()
        {
            string name = string.Empty;
            try
            {
                ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT * FROM Win32_VideoController");
                foreach (ManagementObject obj in searcher.Get())
                {
                    // Only the first controller is read; ?. yields null when its Name is null,
                    // while no controllers at all leaves string.Empty.
                    name = obj["Name"]?.ToString();
                    break;
                }
            }
            catch (Exception ex)
            {
                Trace.TraceInformation("GetGraphicsName Exception:" + ex.Message);
            }
            return name;
        }

        public static void OpenInFolder(string folderPath, string selectFile = "")
        {
            // Runs on a background task, so the caller returns at once and never sees a failure,
            // which is only logged.
            Task.Factory.StartNew(() =>
            {
                try
                {
                    // With a file given, Explorer's /select switch opens its containing folder
                    // with the file highlighted, and folderPath is then unused except in the
                    // failure log.
                    if (!string.IsNullOrEmpty(selectFile))
                        Process.Start("Explorer", string.Format("/select,{0}", selectFile));
                    else
                        Process.Start("Explorer", folderPath);
                }
                catch (Exception ex)
                {
                    Trace.TraceWarning("open <" + folderPath + "> failed: " + ex.Message);
                }
            });
        }
    }
}
