/*
 * Finds fixed or removable drives through WMI and answers questions about their free space and
 * volume flags. GetMaxDiskSpace picks the drive with the most free space and, if asked, creates a
 * backup folder there, falling back to an earlier candidate when creation fails. The free-space
 * and drive-info lookups reduce any path to its "X:\" root and match it against DriveInfo names,
 * while IsSystemDriveAdvanced asks Kernel32 for the volume's flags. Each call queries the system
 * afresh, and no state is kept between calls.
 */
namespace Utilities.Disk
{
    using System;
    using System.Diagnostics;
    using System.Management;
    using System.IO;
    using Utilities.Extensions;
    using Utilities.Win32;

    public static class DiskTool
    {
        //实际：1,000,000,000
        public const long DiskSize_1G = 1073741824L;
        public static string GetMaxDiskSpace(string BackupDir = "Allazo", bool isCreateDir = true)
        {
            string _path = "";
            var drives = new ManagementClass("Win32_LogicalDisk").GetInstances();
            long maxSpace = 0;
            string maxDiskName = "";
            string secondMaxDiskName = "";
            foreach (ManagementObject d in drives)
            {
                try
                {
                    string driveType = d["DriveType"].ToString();
                    // WMI's Win32_LogicalDisk reports DriveType as a number, and only 2 (removable
                    // disk) and 3 (local disk) are candidates, so network, CD and RAM drives are
                    // passed over; drives reporting a size of 0 are skipped below.
                    if (driveType != "2" && driveType != "3")
                    {
                        continue;
                    }
                    var size = Convert.ToInt64(d["Size"]);
                    if (size > 0)
                    {
                        var free = Convert.ToInt64(d["FreeSpace"]);
                        if (maxSpace < free)
                        {
                            // secondMaxDiskName takes the old maximum only when a new one replaces
                            // it. Example: free space C 50 GB, D 100 GB, E 80 GB gives max D and
                            // second C; E, seen after D, is never recorded.
                            secondMaxDiskName = maxDiskName;
                            maxDiskName = d["Name"].ToString();
                            maxSpace = free;
                        }
                    }
                }
                catch // this disk has not service 
                {
                    // Any failure reading this disk's properties, such as a missing DriveType,
                    // skips the disk rather than aborting the scan.
                    continue;
                }
            }

            if (!maxDiskName.IsNullOrEmpty())
            {
                // With no candidate drive, _path stays empty and is returned as is unless a folder
                // is requested.
                _path = maxDiskName + "\\";
            }

            try
            {
                // Both BackupDir and isCreateDir must allow it; otherwise the result is just the
                // drive root, e.g. "D:\".
                if (!(string.IsNullOrEmpty(BackupDir)) & isCreateDir)//不为空则创建目录
                {
                    _path = Path.Combine(maxDiskName + "\\", BackupDir);
                    if (!Directory.Exists(_path))
                    {
                        Directory.CreateDirectory(_path);
                    }
                }
            }
            catch (Exception ex)
            {
                // On failure the second candidate is tried once; whether that succeeds or not,
                // _path ends as the last path attempted, so the caller may receive a folder that
                // was not created.
                Trace.TraceInformation("get mask disk exception:" + ex.Message + "Path:" + _path);
                if (!string.IsNullOrEmpty(secondMaxDiskName))
                {
                    try
                    {
                        if (!(string.IsNullOrEmpty(BackupDir)) & isCreateDir)//不为空则创建目录
                        {
                            _path = Path.Combine(secondMaxDiskName + "\\", BackupDir);
                            if (!Directory.Exists(_path))
                            {
                                Directory.CreateDirectory(_path);
                            }
                        }
                    }
                    catch (Exception ex2)
                    {
                        Trace.TraceError("create mask disk path failed:" + ex2.Message + "Path:" + _path);
                    }
                }
                else
                {
                    Trace.TraceInformation("can not get mask disk space");
                }
            }

            return _path;
        }

        /// <summary>
        /// Cuts the argument at its first backslash and re-appends one, so "C:\data\x" and "C:"
        /// both become "C:\", the form DriveInfo.Name uses; the comparison is case-sensitive.
        /// Returns TotalFreeSpace in bytes, which ignores per-user quotas, or -1 when no drive
        /// matches.
        /// </summary>
        public static long GetHardDiskFreeSpace(string str_HardDiskName)
        {
            bool driveFound = false;
            long _long_FreeSpace = 0;
            str_HardDiskName = str_HardDiskName.Split('\\')[0] + "\\";
            // 获取本地计算机上所有逻辑驱动器的名称。
            foreach (var drive in System.IO.DriveInfo.GetDrives())
            {
                if (drive.Name == str_HardDiskName)
                {
                    _long_FreeSpace = drive.TotalFreeSpace;
                    driveFound = true;
                }
            }
            if (driveFound == false)
            {
                _long_FreeSpace = -1;
            }
            return _long_FreeSpace;
        }

        /// <summary>
        /// 获取HardDisk磁盘信息
        /// </summary>
        /// <param name="str_HardDiskName">磁盘名DiskName</param>
        /// <returns>DriveInfo</returns>
        public static System.IO.DriveInfo GetHardDiskInfo(string str_HardDiskName)
        {
            // Same normalisation as GetHardDiskFreeSpace; returns null when no drive name matches.
            str_HardDiskName = str_HardDiskName.Split('\\')[0] + "\\";
            var drives = System.IO.DriveInfo.GetDrives();
            System.IO.DriveInfo _result = null;
            foreach (var drive in drives)
            {
                if (drive.Name == str_HardDiskName)
                {
                    _result = drive;
                    break;
                }
            }
            return _result;
        }

        public static long GetDiskFreeSpace(string path)
        {
            // Only the empty string gets -1 here; a null path or a one-character path makes
            // Substring throw.
            if (path == "")
            {
                return -1;
            }
            else
            {
                // The first two characters are taken as the drive, so "D:\backup" queries "D:"; a
                // relative or UNC path yields a prefix that matches no drive and returns -1.
                return GetHardDiskFreeSpace(path.Substring(0, 2));
            }
        }

        /// <summary>
        /// Identifies the drive specified as having caching ability handled by the OS,
        /// not the drive itself.  This is useful for assigning different thread
        /// counts for example.
        /// </summary>
        /// <param name="path">The directory or drive symbol to get the volume information about since each drive may have different settings.</param>
        /// <returns>True if the drive does its own caching., false if it uses the system.</returns>
        public static bool IsSystemDriveAdvanced(string path)
        {
            // GetFullPath resolves relative input against the current directory before GetPathRoot
            // takes its root, so "data" in a process running in C:\work becomes "C:\". Returns
            // true only when GetVolumeInformation succeeds and the high bit 0x80000000 of fl is
            // set; any exception, such as from an invalid path, gives false.
            try
            {
                uint mfl, sn, fl;
                return (
                Kernel32.GetVolumeInformation(
                    System.IO.Path.GetPathRoot(Path.GetFullPath(path)),
                    null,
                    0,
                    out sn,
                    out mfl,
                    out fl,
                    null,
                    0) && (fl & 0x80000000) != 0);
            }
            catch
            {
                return false;
            }
        }
    }
}
