/*
 * Installs Apple device drivers on Windows as hidden child processes: an .inf through pnputil, a
 * device-support MSI through msiexec, and a libusb0 filter through an installer decrypted from
 * filter.bin. Init stores a DriverState flag set and can connect to a named pipe. Start then runs
 * each step whose flag is set, in a fixed order. It reports progress either as text lines written
 * to the pipe or as percentages passed to a callback, and returns a bitmask of the steps that
 * failed. Start reads the state and the writer that Init sets, so Init must run first. Every
 * installer enforces a timeout and writes timestamped lines to the console.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.ServiceProcess;
using System.IO.Pipes;
using System.Diagnostics;
using System.Threading;
using System.Runtime.InteropServices;
using Core.Connection.Apple.Enum;
using Utilities.EncryptAndDecrypt;
using Utilities.FileOperation;

namespace Core.Connection.Apple.Driver
{
    public static class DriverInstaller
    {
        /// <summary>
        /// 静默安装MSI包（参考InstallDriver的风格）
        /// </summary>
        public static bool InstallMSI(string msiPath, int timeoutMilliseconds = 600000) // 默认超时10分钟
        {
            try
            {
                if (!File.Exists(msiPath))
                {
                    Console.WriteLine($"{GetTimestamp()} 安装包不存在: {msiPath}");
                    return false;
                }

                Console.WriteLine($"{GetTimestamp()} 正在静默安装: {Path.GetFileName(msiPath)}");

                using (var process = new Process())
                {
                    process.StartInfo.FileName = "msiexec.exe";

                    // MSI静默安装参数说明：
                    // /i : 安装操作
                    // /qn : 无界面安装（不显示任何对话框）
                    // /norestart : 安装完成后不自动重启
                    process.StartInfo.Arguments = $"/i \"{msiPath}\" /quiet /norestart /qn";
                    process.StartInfo.UseShellExecute = false;
                    process.StartInfo.CreateNoWindow = true;
                    process.StartInfo.RedirectStandardOutput = true;
                    process.StartInfo.RedirectStandardError = true;

                    process.Start();

                    // 读取输出（避免死锁）
                    string output = process.StandardOutput.ReadToEnd();
                    string error = process.StandardError.ReadToEnd();

                    // 等待退出（带超时处理）
                    if (!process.WaitForExit(timeoutMilliseconds))
                    {
                        Console.WriteLine($"{GetTimestamp()} MSI安装超时，已终止进程");
                        process.Kill();
                        return false;
                    }

                    // MSI安装成功通常返回0或3010（需要重启）
                    // 其他非0值通常表示安装失败
                    if (process.ExitCode == 0 || process.ExitCode == 3010)
                    {
                        // 添加退出的具体解释
                        string exitMessage = process.ExitCode == 3010 ? " (需要重启系统)" : "";
                        Console.WriteLine($"{GetTimestamp()} ✓ MSI安装成功{exitMessage}");
                        return true;
                    }
                    else
                    {
                        // 安装失败，提供详细错误信息
                        Console.WriteLine($"{GetTimestamp()} ✗ MSI安装失败，退出代码: 0x{process.ExitCode:X8} ({process.ExitCode})");
                        if (!string.IsNullOrEmpty(error))
                        {
                            Console.WriteLine($"{GetTimestamp()} 错误信息: {error}");
                        }
                        return false;
                    }
                }
            }
            catch (System.ComponentModel.Win32Exception ex)
            {
                // 处理Win32异常，特别是权限问题
                Console.WriteLine($"{GetTimestamp()} ✗ 系统错误: {ex.Message} (错误代码: {ex.NativeErrorCode})");
                return false;
            }
            catch (Exception ex)
            {
                Console.WriteLine($"{GetTimestamp()} ✗ 安装MSI失败: {ex.Message}");
                return false;
            }
        }

        /// <summary>
        /// Gets a decrypted installer from GetTempFilterPath and stops the mobile device service.
        /// It runs the installer with "i", waits for it, restarts one fixed USB device instance and
        /// starts the service again. It then deletes the temp folder and decides the result from
        /// the exit code. Returns false if the installer is not available, on timeout, on a nonzero
        /// exit code or on any exception.
        /// </summary>
        public static bool InstallLibusbDriver(string binPath, int timeoutMilliseconds = 120000)
        {
            try
            {
                string filter = GetTempFilterPath(binPath);
                if (string.IsNullOrEmpty(filter))
                    return false;

                // The service is stopped, followed by a one-second pause, before the filter
                // installer starts.
                DriverChecker.CloseAppleMobileDeviceService();
                Thread.Sleep(1000);
                Console.WriteLine($"{GetTimestamp()} 正在安装libusb0驱动: {Path.GetFileName(filter)}");

                using (var process = new Process())
                {
                    process.StartInfo.FileName = filter;  // install-filter-win_64.exe
                    process.StartInfo.Arguments = "i";  // 必须带 i 参数！
                    process.StartInfo.UseShellExecute = false;  // 必须false以便重定向输出
                    process.StartInfo.CreateNoWindow = true;    // 隐藏窗口
                    process.StartInfo.RedirectStandardOutput = true;
                    process.StartInfo.RedirectStandardError = true;
                    process.StartInfo.WorkingDirectory = Path.GetDirectoryName(filter); // 确保工作目录

                    process.Start();

                    // 读取输出（避免死锁）
                    string output = process.StandardOutput.ReadToEnd();
                    string error = process.StandardError.ReadToEnd();

                    if (!process.WaitForExit(timeoutMilliseconds))
                    {
                        Console.WriteLine($"{GetTimestamp()} libusb0驱动安装超时，已终止进程");
                        process.Kill();
                        return false;
                    }
                    Thread.Sleep(1000);
                    // The instance ID is a constant string, not one taken from the devices that
                    // are connected.
                    DriverChecker.RestartDevice($@"USB\VID_05AC&PID_12AB\000081010005195C28C1401E");
                    DriverChecker.OpenAppleMobileDeviceService();
                    Thread.Sleep(2000);
                    // The temp folder with the decrypted executable is deleted before the exit
                    // code is checked, so it is removed after both success and failure.
                    DirectoryTool.DeleteFolder(Path.GetDirectoryName(filter), null);

                    if (process.ExitCode == 0)
                    {
                        Console.WriteLine($"{GetTimestamp()} ✓ libusb0驱动安装成功");
                        return true;
                    }
                    else
                    {
                        Console.WriteLine($"{GetTimestamp()} ✗ libusb0驱动安装失败，退出代码: {process.ExitCode}");
                        if (!string.IsNullOrEmpty(error))
                        {
                            Console.WriteLine($"{GetTimestamp()} 错误信息: {error}");
                        }
                        return false;
                    }
                }
            }
            catch (System.ComponentModel.Win32Exception ex)
            {
                // 处理Win32异常，特别是权限问题
                Console.WriteLine($"{GetTimestamp()} ✗ 系统错误: {ex.Message} (错误代码: {ex.NativeErrorCode})");
                return false;
            }
            catch (Exception ex)
            {
                Console.WriteLine($"{GetTimestamp()} ✗ 安装libusb0驱动失败: {ex.Message}");
                return false;
            }
        }
        /// <summary>
        /// Requires filter.bin and a libusb_drive_x64 folder inside binPath. It copies the folder
        /// to %TEMP%\FSDriverTemp and decrypts filter.bin to %TEMP%\FSDriverTemp\filter.exe. It
        /// returns that path only if the file's MD5 matches MD5_filter, and otherwise null.
        /// </summary>
        public static string GetTempFilterPath(string binPath)
        {
            string filterPath = Path.Combine(binPath, FILENAME_filter);
            string driverPath = Path.Combine(binPath, FOLDERNAME_filter);

            if (!File.Exists(filterPath))
            {
                Console.WriteLine($"{GetTimestamp()} 安装程序不存在: {filterPath}");
                return null;
            }

            if (!Directory.Exists(driverPath))
            {
                Console.WriteLine($"{GetTimestamp()} Libusb0 Driver Dot Exist: {driverPath}");
                return null;
            }

            // The temp folder name is fixed, so every call reuses the same folder and decrypts
            // over the earlier filter.exe.
            string tempPath = Path.Combine(Path.GetTempPath(), TEMP_SUBFOLDER_NAME);
            string tempFilterExePath = Path.Combine(tempPath, "filter.exe");
            string tempDriverFolderPath = Path.Combine(tempPath, FOLDERNAME_filter);
            string tempDriverPath = Path.Combine(tempPath, FOLDERNAME_filter);
            try
            {
                Directory.CreateDirectory(tempPath);
            }
            catch (Exception ex)
            {
                return null;
            }
            // If the driver folder cannot be copied, no decryption is attempted.
            if (!DirectoryTool.CopyFolder(driverPath, tempDriverFolderPath, true, null))
            {
                return null;
            }

            SecureAesFileCryptor.DecryptFile(filterPath, tempFilterExePath, FILTER_PWD);
            // The hash is checked on the decrypted output, so a wrong key or a damaged filter.bin
            // gives null instead of a path to a bad executable.
            if (File.Exists(tempFilterExePath) && FileTool.MatchFileMD5(tempFilterExePath, MD5_filter))
            {
                return tempFilterExePath;
            }
            return null;
        }

        /// <summary>
        /// 安装驱动（使用 pnputil.exe）
        /// </summary>
        /// <param name="infPath">驱动INF文件路径</param>
        /// <param name="timeoutMilliseconds">超时时间（毫秒），默认3分钟</param>
        /// <returns>是否安装成功</returns>
        public static bool InstallDriver(string infPath, int timeoutMilliseconds = 180000) // 默认3分钟超时
        {
            try
            {
                if (!File.Exists(infPath))
                {
                    Console.WriteLine($"{GetTimestamp()} 驱动文件不存在: {infPath}");
                    return false;
                }

                Console.WriteLine($"{GetTimestamp()} 正在安装驱动: {Path.GetFileName(infPath)}");

                using (var process = new Process())
                {
                    process.StartInfo.FileName = "pnputil.exe";
                    process.StartInfo.Arguments = $"/add-driver \"{infPath}\" /install";
                    process.StartInfo.UseShellExecute = false;
                    process.StartInfo.CreateNoWindow = true;
                    process.StartInfo.RedirectStandardOutput = true;
                    process.StartInfo.RedirectStandardError = true;

                    // ⭐ 关键：请求管理员权限
                    process.StartInfo.Verb = "runas";

                    process.Start();

                    // 读取输出
                    string output = process.StandardOutput.ReadToEnd();
                    string error = process.StandardError.ReadToEnd();

                    // 等待退出（带超时处理）
                    if (!process.WaitForExit(timeoutMilliseconds))
                    {
                        Console.WriteLine($"{GetTimestamp()} 驱动安装超时，已终止进程");
                        process.Kill();
                        return false;
                    }

                    if (process.ExitCode == 0)
                    {
                        Console.WriteLine($"{GetTimestamp()} ✓ 驱动安装成功");
                        return true;
                    }
                    else if (process.ExitCode == 3010)
                    {
                        return true;
                    }
                    else
                    {
                        Console.WriteLine($"{GetTimestamp()} ✗ 驱动安装失败，退出代码: {process.ExitCode}");
                        if (!string.IsNullOrEmpty(output))
                        {
                            Console.WriteLine($"{GetTimestamp()} 输出信息: {output}");
                        }
                        if (!string.IsNullOrEmpty(error))
                        {
                            Console.WriteLine($"{GetTimestamp()} 错误信息: {error}");
                        }
                        return false;
                    }
                }
            }
            catch (System.ComponentModel.Win32Exception ex)
            {
                // 处理Win32异常，特别是权限问题
                if (ex.NativeErrorCode == 1223)
                {
                    Console.WriteLine($"{GetTimestamp()} ✗ 用户取消了安装操作");
                }
                else
                {
                    Console.WriteLine($"{GetTimestamp()} ✗ 系统错误: {ex.Message} (错误代码: {ex.NativeErrorCode})");
                }
                return false;
            }
            catch (Exception ex)
            {
                Console.WriteLine($"{GetTimestamp()} ✗ 安装驱动失败: {ex.Message}");
                return false;
            }
        }

        /// <summary>
        /// 使用DPInst安装驱动（备用方案）
        /// </summary>
        public static bool InstallDriverWithDPInst(string infPath, int timeoutMilliseconds = 180000) // 默认3分钟超时
        {
            try
            {
                // 检查是否有dpinst.exe（通常位于驱动包中）
                string dpInstPath = Path.Combine(Path.GetDirectoryName(infPath), "dpinst.exe");

                if (!File.Exists(dpInstPath))
                {
                    // 如果没找到，使用默认的dpinst
                    dpInstPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "dpinst.exe");
                }

                if (!File.Exists(dpInstPath))
                {
                    Console.WriteLine($"{GetTimestamp()} 未找到dpinst.exe，使用pnputil安装");
                    return InstallDriver(infPath, timeoutMilliseconds);
                }

                Console.WriteLine($"{GetTimestamp()} 使用DPInst安装驱动: {Path.GetFileName(infPath)}");

                using (var process = new Process())
                {
                    process.StartInfo.FileName = dpInstPath;
                    // /PATH is given the .inf file's folder, not the file itself, so DPInst works
                    // on the driver packages in that folder.
                    process.StartInfo.Arguments = $"/SE /SW /PATH \"{Path.GetDirectoryName(infPath)}\"";
                    process.StartInfo.UseShellExecute = false;
                    process.StartInfo.CreateNoWindow = true;
                    process.StartInfo.RedirectStandardOutput = true;
                    process.StartInfo.RedirectStandardError = true;
                    process.StartInfo.Verb = "runas"; // 请求管理员权限

                    process.Start();

                    // 等待退出（带超时处理）
                    if (!process.WaitForExit(timeoutMilliseconds))
                    {
                        Console.WriteLine($"{GetTimestamp()} DPInst安装超时，已终止进程");
                        process.Kill();
                        return false;
                    }

                    // Only exit code 0 is treated as success here.
                    if (process.ExitCode == 0)
                    {
                        Console.WriteLine($"{GetTimestamp()} ✓ DPInst驱动安装成功");
                        return true;
                    }
                    else
                    {
                        Console.WriteLine($"{GetTimestamp()} ✗ DPInst驱动安装失败，退出代码: {process.ExitCode}");
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine($"{GetTimestamp()} ✗ DPInst安装失败: {ex.Message}");
                return false;
            }
        }

        /// <summary>
        /// 批量安装多个驱动（顺序执行）
        /// </summary>
        public static bool InstallAllDrivers(string[] driverPaths)
        {
            Console.WriteLine($"{GetTimestamp()} 开始批量安装 {driverPaths.Length} 个驱动");

            int successCount = 0;

            foreach (string driverPath in driverPaths)
            {
                if (string.IsNullOrEmpty(driverPath))
                    continue;

                // 根据文件类型选择安装方式
                string extension = Path.GetExtension(driverPath).ToLower();
                bool installed = false;

                switch (extension)
                {
                    case ".msi":
                        installed = InstallMSI(driverPath);
                        break;

                    case ".exe":
                        // The folder of any .exe path is passed to InstallLibusbDriver, which treats
                        // it as the bin folder holding filter.bin.
                        installed = InstallLibusbDriver(Path.GetDirectoryName(driverPath));
                        break;

                    case ".inf":
                        installed = InstallDriver(driverPath);
                        break;

                    default:
                        Console.WriteLine($"{GetTimestamp()}  不支持的驱动文件格式: {extension}");
                        break;
                }

                if (installed)
                    successCount++;

                // 短暂延迟，避免并发问题
                Thread.Sleep(1000);
            }

            bool allSuccess = (successCount == driverPaths.Length);
            Console.WriteLine($"{GetTimestamp()} 批量安装完成: {successCount}/{driverPaths.Length} 成功");

            return allSuccess;
        }

        // 辅助方法
        private static string GetTimestamp()
        {
            return DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
        }
        /// <summary>
        /// Init connects to this pipe on the local machine (".") as a write-only client.
        /// </summary>
        public static readonly string DriverPipeName = "FS_DriverInstall";
        /// <summary>
        /// The same key encrypts filter.bin in GetDriver and decrypts it in GetTempFilterPath.
        /// </summary>
        public static readonly string FILTER_PWD = "FILTER_PASSWORD_PLACEHOLDER";

        /// <summary>
        /// pipe and writer exist only when Init was called with openpip true. Start writes to
        /// writer without a null check whenever _openPip is set.
        /// </summary>
        private static NamedPipeClientStream? pipe;
        private static StreamWriter? writer;
        /// <summary>
        /// Holds the flags that tell Start which components to install.
        /// </summary>
        private static DriverState _state;
        private static bool _openPip;

        /// <summary>
        /// flag is cast straight to DriverState. Connect without a timeout waits until a server
        /// offers the pipe. Returns false if connecting or creating the writer throws, and true
        /// when openpip is false.
        /// </summary>
        public static bool Init(int flag, bool openpip = true)
        {
            try
            {
                _state = (DriverState)flag;
                _openPip = openpip;
                if (openpip)
                {
                    pipe = new NamedPipeClientStream(".", DriverPipeName, PipeDirection.Out);
                    pipe.Connect();
                    writer = new StreamWriter(pipe) { AutoFlush = true };
                }
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        private const string TEMP_SUBFOLDER_NAME = "FSDriverTemp";
        private const string FILENAME_filter = "filter.bin";
        /// <summary>
        /// Expected MD5 of the decrypted filter executable, checked with FileTool.MatchFileMD5.
        /// </summary>
        private const string MD5_filter = "74fcecf42a759c6039a875f2154487ca";
        private const string FOLDERNAME_filter = "libusb_drive_x64";
        /// <summary>
        /// Returns a bitmask of failed steps: 2 for the USB .inf, 1 for the MSI and 4 for libusb0.
        /// For example, failures of the MSI and libusb0 give 1 | 4 = 5, and 0 means every needed
        /// step succeeded. In callback mode, progress is reported at the points 0, 33, 66 and 100.
        /// </summary>
        public static int Start(Action<double>? process = null)
        {
            int state = 0;
            // Each step runs only when its flag is set. When it is not set, an "ok" line or the
            // step's end percentage is reported instead.
            if (_state.HasFlag(DriverState.NotAppleDriver))
            {
                if (_openPip)
                {
                    writer.WriteLine("appleusb start.");
                }
                else
                {
                    if (process != null)
                    {
                        process.Invoke(0);
                    }
                }
                // The .inf path is fixed relative to the application folder.
                if (InstallDriver(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "apple\\files\\iosdriver\\AppleUsb.inf")))
                {
                    Thread.Sleep(2000);
                    if (_openPip)
                    {
                        writer.WriteLine("appleusb success!");
                    }
                    else
                    {
                        if (process != null)
                        {
                            process.Invoke(33);
                        }
                    }
                }
                else
                {
                    // Plain assignment works here because this is the first step, and state is
                    // still 0 at this point.
                    state = 2;
                    if (_openPip)
                    {
                        writer.WriteLine("appleusb failed!");
                    }
                    else
                    {
                        if (process != null)
                        {
                            process.Invoke(100);
                        }
                    }
                }
            }
            else
            {
                if (_openPip)
                {
                    writer.WriteLine("appleusb ok.");
                }
                else
                {
                    if (process != null)
                    {
                        process.Invoke(33);
                    }
                }
            }
            if (_state.HasFlag(DriverState.NotDeviceSupport))
            {
                if (_openPip)
                {
                    writer.WriteLine("AMDS start.");
                }
                else
                {
                    if (process != null)
                    {
                        process.Invoke(33);
                    }
                }
                // Uses the fixed 64-bit MSI under apple\files in the application folder, with
                // InstallMSI's default ten-minute timeout.
                if (InstallMSI(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "apple\\files\\AppleMobileDeviceSupport64.msi")))
                {
                    Thread.Sleep(2000);
                    if (_openPip)
                    {
                        writer.WriteLine("AMDS success!");
                    }
                    else
                    {
                        if (process != null)
                        {
                            process.Invoke(66);
                        }
                    }
                }
                else
                {
                    state |= 1;
                    if (_openPip)
                    {
                        writer.WriteLine("AMDS failed!");
                    }
                    else
                    {
                        if (process != null)
                        {
                            process.Invoke(66);
                        }
                    }
                }
            }
            else
            {
                if (_openPip)
                {
                    writer.WriteLine("AMDS ok.");
                }
                else
                {
                    if (process != null)
                    {
                        process.Invoke(66);
                    }
                }
            }
            // Unlike the other steps, the start of this step is reported only to the pipe, and no
            // callback value is sent.
            if (_state.HasFlag(DriverState.NotLibusb0))
            {
                if (_openPip)
                {
                    writer.WriteLine("libusb0 start.");
                }
                // The airplayer folder is passed as binPath, so it must hold both filter.bin and
                // libusb_drive_x64.
                if (InstallLibusbDriver(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "airplayer")))
                {
                    if (_openPip)
                    {
                        writer.WriteLine("libusb0 success!");
                    }
                    else
                    {
                        if (process != null)
                        {
                            process.Invoke(100);
                        }
                    }
                }
                else
                {
                    state |= 4;
                    if (_openPip)
                    {
                        writer.WriteLine("libusb0 failed!");
                    }
                    else
                    {
                        if (process != null)
                        {
                            process.Invoke(100);
                        }
                    }
                }
            }
            else
            {
                if (_openPip)
                {
                    writer.WriteLine("libusb0 ok.");
                }
                else
                {
                    if (process != null)
                    {
                        process.Invoke(100);
                    }
                }
            }
            return state;
        }

        /// <summary>
        /// Creates airplayer\filter.bin by encrypting airplayer\install-filter-win_64.exe with
        /// FILTER_PWD. GetTempFilterPath reverses this and checks the result against MD5_filter.
        /// </summary>
        public static void GetDriver()
        {
            string filterPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "airplayer\\install-filter-win_64.exe");
            string tempPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "airplayer\\filter.bin");
            SecureAesFileCryptor.EncryptFile(filterPath, tempPath, FILTER_PWD);
        }
    }
}
