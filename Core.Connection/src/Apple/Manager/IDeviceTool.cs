/*
 * Runs command-line tools from an "apple" folder to list devices, read device info, and pair,
 * unpair or validate pairing, and turns each process's exit code and text into result objects.
 * ExecuteTool is the one path for every tool run: it starts the executable, captures both streams,
 * and tags known error phrases through AnalyzeErrorConditions. CompletePairingProcess,
 * AutoPairAndGetInfo and GetDeviceStatusReport chain these calls with delays and polling. The
 * instance remembers the last device ID passed in explicitly in _currentDeviceId. The pair, unpair
 * and validate commands fall back to it when called without a UUID, so an instance shared across
 * devices targets whichever device was named last.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace Core.Connection.Apple.Manager
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Text;
    using System.Text.RegularExpressions;

    public class IDeviceTool
    {
        /// <summary>
        /// Folder that holds the executables; it is also used as the working directory of each
        /// started process.
        /// </summary>
        private string _toolDirectory;
        /// <summary>
        /// Set by GetDeviceInfo, PairDevice and CompletePairingProcess when they receive a
        /// non-empty UUID. PairDevice, UnpairDevice and ValidatePairing append it as -u when their
        /// own UUID is empty; GetDeviceInfo does not.
        /// </summary>
        private string _currentDeviceId;  // 添加字段来存储当前设备ID
        /// <summary>
        /// 初始化iDevice工具类
        /// </summary>
        /// <param name="toolDirectory">工具目录，默认为应用程序目录下的apple文件夹</param>
        public IDeviceTool(string toolDirectory = null)
        {
            // Only a null argument selects the apple subfolder of the application base directory;
            // any other value, even an empty string, is used as given.
            _toolDirectory = toolDirectory ?? Path.Combine(
                AppDomain.CurrentDomain.BaseDirectory,
                "apple");
        }
        /// <summary>
        /// 格式化UUID，支持多种格式
        /// </summary>
        /// <param name="uuid">原始UUID</param>
        /// <returns>格式化后的UUID</returns>
        private string FormatUuid(string uuid)
        {
            // Null or empty input yields null, which the callers here treat as "no device given".
            if (string.IsNullOrEmpty(uuid))
                return null;

            // 只保留字母、数字和分隔符，避免拼入命令行参数
            uuid = Regex.Replace(uuid, "[^A-Za-z0-9-]", "");

            // 如果是24字符的存储格式，转换为标准格式
            if (uuid.Length == 24 && !uuid.Contains("-"))
            {
                // The characters were already filtered, so spaces and other symbols are gone by
                // now. A 24-character ID without a dash gets a dash after its eighth character:
                // AAAAAAAABBBBBBBBBBBBBBBB becomes AAAAAAAA-BBBBBBBBBBBBBBBB. Its case is kept,
                // because this return comes before the lowercase step.
                return uuid.Substring(0, 8) + "-" + uuid.Substring(8, 16);
            }

            // 不含分隔符时转为小写
            if (!uuid.Contains("-"))
            {
                // Other dash-free IDs are lowercased. Input made only of stripped characters, such
                // as "!!!", ends here as an empty string, which callers treat like no UUID.
                return uuid.ToLower();
            }

            // IDs that already contain a dash pass through unchanged. This makes the method
            // idempotent, so a formatted ID passed back in, as the nested pairing calls do, comes
            // out the same.
            return uuid;
        }

        /// <summary>
        /// 获取iOS设备信息 - 不包含配对逻辑
        /// </summary>
        /// <param name="uuid">设备UUID，如果为null则使用第一个找到的设备</param>
        /// <returns>设备信息结果</returns>
        public ToolResult GetDeviceInfo(string uuid = null)
        {
            // Unlike the pairing commands, this method does not replace a missing UUID with
            // _currentDeviceId; the tool then runs with no -u argument.
            string formattedUuid = FormatUuid(uuid);
            string actualUuidArg = string.IsNullOrEmpty(formattedUuid) ? "" : $"-u {formattedUuid}";

            // 保存当前设备ID
            if (!string.IsNullOrEmpty(formattedUuid))
            {
                _currentDeviceId = formattedUuid;
            }

            // ExecuteTool also fills DeviceInfo when this tool exits with 0 and prints something.
            var result = ExecuteTool("ideviceinfo.exe", actualUuidArg);

            // 分析是否是配对相关的错误
            AnalyzeErrorConditions(result);

            return result;
        }
        /// <summary>
        /// 尝试与iOS设备建立信任关系（配对） - 只进行配对尝试
        /// </summary>
        /// <param name="uuid">设备UUID，如果为null则使用第一个找到的设备</param>
        /// <returns>配对结果</returns>
        public PairingResult PairDevice(string uuid = null)
        {
            // A given UUID wins and becomes the remembered device. Without one, the remembered ID
            // is used. With neither, pair runs without -u.
            string formattedUuid = FormatUuid(uuid);
            string arguments = "pair";
            if (!string.IsNullOrEmpty(formattedUuid))
            {
                arguments += $" -u {formattedUuid}";
                _currentDeviceId = formattedUuid; // 保存当前设备ID
            }
            else if (!string.IsNullOrEmpty(_currentDeviceId))
            {
                arguments += $" -u {_currentDeviceId}";
            }

            var result = ExecuteTool("idevicepair.exe", arguments);

            // Success starts from the exit code. DeviceId falls back to the remembered ID and
            // stays null if neither ID exists.
            var pairingResult = new PairingResult
            {
                Success = result.Success,
                Message = result.Output,
                Error = result.Error,
                DeviceId = formattedUuid ?? _currentDeviceId
            };

            // 分析配对状态
            if (result.Success)
            {
                // Matching the success phrase only logs and clears RequiresUserAction. Success is
                // already true from the exit code, even when the phrase is absent.
                if (result.Output?.Contains("SUCCESS: Paired with device") == true)
                {
                    pairingResult.Success = true;
                    pairingResult.RequiresUserAction = false;
                    Console.WriteLine($"配对成功: {result.Output}");
                }
            }
            else
            {
                // 分析具体的错误情况
                if (result.Error?.Contains("accept the trust dialog") == true || 
                    result.Error?.Contains("Please accept the trust dialog") == true)
                {
                    // Failure phrases are searched in stderr and the first match wins, so a
                    // message containing both the trust-dialog and passcode phrases is reported as
                    // waiting for trust.
                    pairingResult.WaitingUserTrust = true;
                    pairingResult.RequiresUserAction = true;
                    Console.WriteLine("等待用户在设备上点击'信任'...");
                }
                else if (result.Error?.Contains("passcode is set") == true)
                {
                    pairingResult.PasscodeRequired = true;
                    pairingResult.RequiresUserAction = true;
                    Console.WriteLine("设备设置了密码，需要输入密码...");
                }
                else if (result.Error?.Contains("user denied the trust dialog") == true)
                {
                    pairingResult.UserDeniedTrust = true;
                    pairingResult.RequiresUserAction = true;
                    Console.WriteLine("用户拒绝了信任请求...");
                }
                else if (result.Error?.Contains("already paired") == true)
                {
                    // An already-paired device counts as success although the tool failed, which
                    // lets CompletePairingProcess stop retrying.
                    pairingResult.AlreadyPaired = true;
                    pairingResult.Success = true;
                    Console.WriteLine("设备已经配对...");
                }
            }

            return pairingResult;
        }
        /// <summary>
        /// 取消与iOS设备的配对
        /// </summary>
        /// <param name="uuid">设备UUID</param>
        /// <returns></returns>
        public ToolResult UnpairDevice(string uuid = null)
        {
            // Uses the same UUID fallback as PairDevice, but a given UUID is not stored as the
            // remembered device.
            string formattedUuid = FormatUuid(uuid);
            string arguments = "unpair";
            if (!string.IsNullOrEmpty(formattedUuid))
            {
                arguments += $" -u {formattedUuid}";
            }
            else if (!string.IsNullOrEmpty(_currentDeviceId))
            {
                arguments += $" -u {_currentDeviceId}";
            }

            return ExecuteTool("idevicepair.exe", arguments);
        }
        /// <summary>
        /// 检查配对状态 - 不修改系统状态
        /// </summary>
        /// <param name="uuid">设备UUID</param>
        /// <returns>验证结果</returns>
        public ValidationResult ValidatePairing(string uuid = null)
        {
            // Uses the remembered ID when none is given and never changes it, so this check leaves
            // the instance state as it was.
            string formattedUuid = FormatUuid(uuid);
            string arguments = "validate";
            if (!string.IsNullOrEmpty(formattedUuid))
            {
                arguments += $" -u {formattedUuid}";
            }
            else if (!string.IsNullOrEmpty(_currentDeviceId))
            {
                arguments += $" -u {_currentDeviceId}";
            }

            var result = ExecuteTool("idevicepair.exe", arguments);

            var validationResult = new ValidationResult
            {
                RawOutput = result.Output,
                ErrorMessage = result.Error
            };

            if (result.Success)
            {
                // Exit code 0 alone is not enough: the lowercased stdout must also contain
                // "validated".
                validationResult.IsValid = result.Output?.ToLower().Contains("validated") == true;
            }
            else
            {
                // On failure the phrases are searched in stdout, not in stderr as in PairDevice.
                // The first match in the order passcode, denied, waiting, no device sets a single
                // flag.
                validationResult.IsValid = false;

                // 分析特定的错误情况
                if (result.Output?.Contains("passcode is set") == true)
                {
                    validationResult.PasscodeRequired = true;
                }
                else if (result.Output?.Contains("user denied the trust dialog") == true)
                {
                    validationResult.UserDeniedTrust = true;
                }
                else if (result.Output?.Contains("accept the trust dialog") == true)
                {
                    validationResult.WaitingUserTrust = true;
                }
                else if (result.Output?.Contains("No device found with udid") == true)
                {
                    // A device ID the tool cannot find is marked as needing to be plugged in
                    // again.
                    validationResult.NeedReplugin = true;
                }
            }

            return validationResult;
        }
        /// <summary>
        /// 列出连接的所有iOS设备
        /// </summary>
        /// <returns>设备列表结果</returns>
        public ToolResult ListDevices()
        {
            // Prints the IDs of connected devices; the callers here only check that the output is
            // non-empty.
            return ExecuteTool("idevice_id.exe", "-l");
        }
        /// <summary>
        /// Runs one executable from the tool folder and catches every exception. A missing file or
        /// a failed start returns Success false with ExitCode -1; any exception is reported as a
        /// message in Error.
        /// </summary>
        private ToolResult ExecuteTool(string toolName, string arguments = "")
        {
            var result = new ToolResult
            {
                Success = false,
                Output = "",
                Error = "",
                ExitCode = -1,
                ToolName = toolName
            };

            try
            {
                string fullPath = Path.Combine(_toolDirectory, toolName);

                // Checked before starting, so a missing tool reports its full path in Error
                // instead of surfacing as a start exception.
                if (!File.Exists(fullPath))
                {
                    result.Error = $"工具不存在: {fullPath}";
                    return result;
                }

                // Only stdout is decoded as UTF-8; stderr keeps the default encoding.
                var startInfo = new ProcessStartInfo
                {
                    FileName = fullPath,
                    Arguments = arguments,
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                    CreateNoWindow = true,
                    StandardOutputEncoding = Encoding.UTF8,
                    WorkingDirectory = _toolDirectory
                };

                using var process = Process.Start(startInfo);
                // Process.Start can return null without throwing, so this case is handled apart
                // from the catch block.
                if (process == null)
                {
                    result.Error = "无法启动进程";
                    return result;
                }

                // Both streams are read at the same time, so neither pipe can fill up and stall the
                // tool.
                var outputTask = process.StandardOutput.ReadToEndAsync();
                var errorTask = process.StandardError.ReadToEndAsync();

                // A tool still running after 15 seconds is killed, and its exit is awaited before
                // ExitCode is read.
                bool exited = process.WaitForExit(15000);
                if (!exited)
                {
                    // Kill can throw if the process exited in the meantime. That is ignored, and
                    // the unbounded wait that follows still collects the exit.
                    try { process.Kill(); } catch (Exception) { }
                    process.WaitForExit();
                }
                // The read tasks are blocked on only after the process has ended, so the full text
                // is returned.
                var output = outputTask.Result;
                var error = errorTask.Result;

                result.ExitCode = process.ExitCode;
                result.Output = output;
                result.Error = error;
                // Success depends only on exit code 0; text on stderr does not change it.
                result.Success = process.ExitCode == 0;

                // 特殊处理设备信息获取
                if (toolName == "ideviceinfo.exe" && result.Success && !string.IsNullOrEmpty(output))
                {
                    // Only ideviceinfo.exe output is parsed, and only on success with output.
                    // DeviceInfo is left unset for other tools and for failures.
                    result.DeviceInfo = ParseDeviceInfo(output);
                }

                // 分析错误情况
                AnalyzeErrorConditions(result);
                return result;
            }
            catch (Exception ex)
            {
                result.Error = $"执行命令时出错: {ex.Message}";
                return result;
            }
        }
        /// <summary>
        /// 分析错误情况
        /// </summary>
        private void AnalyzeErrorConditions(ToolResult result)
        {
            // Only failed results with stderr text are tagged. The first matching phrase sets one
            // flag plus an ErrorType string, and lockdownd connection failures are grouped under
            // pairing_pending.
            if (!result.Success && !string.IsNullOrEmpty(result.Error))
            {
                if (result.Error.Contains("Pairing dialog response pending") ||
                    result.Error.Contains("Could not connect to lockdownd"))
                {
                    result.PairingRequired = true;
                    result.ErrorType = "pairing_pending";
                }
                else if (result.Error.Contains("passcode is set"))
                {
                    result.PasscodeRequired = true;
                    result.ErrorType = "passcode_required";
                }
                else if (result.Error.Contains("user denied the trust dialog"))
                {
                    result.UserDeniedTrust = true;
                    result.ErrorType = "user_denied_trust";
                }
                else if (result.Error.Contains("accept the trust dialog"))
                {
                    result.WaitingUserTrust = true;
                    result.ErrorType = "waiting_user_trust";
                }
            }
        }

        private Dictionary<string, string> ParseDeviceInfo(string output)
        {
            var info = new Dictionary<string, string>();
            // Each non-empty line is split at its first colon only, so "A: b:c" gives key "A" and
            // value "b:c". Lines without a colon are skipped, and a repeated key keeps its last
            // value.
            var lines = output.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (var line in lines)
            {
                var parts = line.Split(new[] { ':' }, 2);
                if (parts.Length == 2)
                {
                    string key = parts[0].Trim();
                    string value = parts[1].Trim();
                    info[key] = value;
                }
            }
            return info;
        }

        /// <summary>
        /// 获取特定的设备信息字段
        /// </summary>
        /// <param name="fieldName">字段名</param>
        /// <param name="uuid">设备UUID</param>
        /// <returns>字段值</returns>
        public string GetDeviceInfoField(string fieldName, string uuid = null)
        {
            // Each call runs the tool again; nothing is cached between calls.
            var result = GetDeviceInfo(uuid);
            // A field the tool did not print gives null.
            if (!result.DeviceInfo.ContainsKey(fieldName))
                return null;

            return result.DeviceInfo[fieldName];
        }

        /// <summary>
        /// 检查设备配对状态
        /// </summary>
        /// <param name="uuid">设备UUID</param>
        /// <returns>配对状态</returns>
        public ValidationResult CheckPairingStatus(string uuid = null)
        {
            // Forwards to ValidatePairing, including its fallback to the remembered device.
            return ValidatePairing(uuid);
        }

        /// <summary>
        /// 完整的配对流程
        /// </summary>
        /// <param name="uuid">设备UUID</param>
        /// <param name="maxRetries">最大重试次数</param>
        /// <param name="waitInterval">等待间隔（毫秒）</param>
        /// <returns>配对结果</returns>
        public async Task<PairingResult> CompletePairingProcess(string uuid = null, int maxRetries = 3, int waitInterval = 3000)
        {
            // Checks the current status first and stops early if the device is already paired or
            // is blocked by a passcode or a denial. Otherwise it makes up to maxRetries pair
            // attempts, with trust polling and pauses between them.
            string formattedUuid = FormatUuid(uuid);
            if (!string.IsNullOrEmpty(formattedUuid))
            {
                _currentDeviceId = formattedUuid;
            }

            Console.WriteLine("开始配对流程...");

            // 首先检查当前配对状态
            var initialStatus = CheckPairingStatus(formattedUuid);

            // A null formattedUuid still checks the remembered device, because ValidatePairing
            // falls back to it, but DeviceId in the results returned here stays null.
            if (initialStatus.IsValid)
            {
                Console.WriteLine("设备已经配对");
                return new PairingResult { Success = true, AlreadyPaired = true, DeviceId = formattedUuid };
            }

            if (initialStatus.PasscodeRequired)
            {
                return new PairingResult
                {
                    Success = false,
                    PasscodeRequired = true,
                    Error = "设备设置了密码，请在设备上输入密码",
                    DeviceId = formattedUuid
                };
            }

            if (initialStatus.UserDeniedTrust)
            {
                return new PairingResult
                {
                    Success = false,
                    UserDeniedTrust = true,
                    Error = "用户拒绝了信任请求",
                    DeviceId = formattedUuid
                };
            }

            // 尝试配对
            int retryCount = 0;
            while (retryCount < maxRetries)
            {
                // retryCount is incremented inside this log line; removing the line without moving
                // the increment would make the loop endless.
                Console.WriteLine($"配对尝试 {++retryCount}/{maxRetries}...");

                var pairResult = PairDevice(formattedUuid);

                // WaitingUserTrust is only set on failed runs, so this test comes down to
                // PairDevice's Success flag, which also covers the already-paired case.
                if (pairResult.Success && !pairResult.WaitingUserTrust)
                {
                    Console.WriteLine("配对成功完成");
                    return pairResult;
                }

                if (pairResult.WaitingUserTrust)
                {
                    Console.WriteLine("等待用户在设备上点击'信任'...");
                    Console.WriteLine("请在iOS设备上点击'信任'此电脑");

                    // 等待用户点击信任，但有超时机制
                    for (int i = 0; i < 30; i++) // 最多等待30秒
                    {
                        // Polls once a second, 30 times. Each poll also runs the validate tool,
                        // which may take up to 15 seconds, so the whole wait can last well beyond
                        // 30 seconds.
                        await Task.Delay(1000);

                        var status = CheckPairingStatus(formattedUuid);
                        if (status.IsValid)
                        {
                            Console.WriteLine("用户已点击信任，配对完成");
                            return new PairingResult { Success = true, DeviceId = formattedUuid };
                        }

                        if (status.UserDeniedTrust)
                        {
                            Console.WriteLine("用户拒绝了信任");
                            return new PairingResult
                            {
                                Success = false,
                                UserDeniedTrust = true,
                                DeviceId = formattedUuid
                            };
                        }

                        Console.Write(".");
                    }

                    // After a timeout the loop moves on to the next attempt, if any remain, after
                    // waitInterval.
                    Console.WriteLine("\n等待超时，用户未点击信任");
                }

                if (pairResult.PasscodeRequired)
                {
                    Console.WriteLine("需要输入密码，请在设备上输入密码后重试");
                    return pairResult;
                }

                // Also reached after ordinary failures. With maxRetries 3 and 3000 ms, there are
                // three attempts with a 3-second pause after each one, including the last.
                await Task.Delay(waitInterval);
            }

            // Also returned at once when maxRetries is 0 or less, because the loop body never
            // runs.
            return new PairingResult
            {
                Success = false,
                Error = $"配对失败，已达到最大重试次数 {maxRetries}",
                DeviceId = formattedUuid
            };
        }

        /// <summary>
        /// 自动配对并获取设备信息
        /// </summary>
        /// <param name="uuid">设备UUID</param>
        /// <returns>设备信息结果</returns>
        public async Task<ToolResult> AutoPairAndGetInfo(string uuid = null)
        {
            var result = new ToolResult();

            string formattedUuid = FormatUuid(uuid);

            // 第一阶段：完成配对流程（只尝试一次）并等待结果
            var pairResult = await CompletePairingProcess(formattedUuid, maxRetries: 1, waitInterval: 3000);

            // Pairing gets a single attempt here. This path succeeds only if the device was
            // already paired, pairs on the first try, or is trusted within the polling window.
            if (pairResult.Success)
            {
                Console.WriteLine("配对成功，正在获取设备信息...");

                // 短暂延迟确保配对稳定
                await Task.Delay(2000);

                // 第二阶段：使用确认配对成功的UUID获取设备信息
                return GetDeviceInfo(formattedUuid);
            }
            else
            {
                // On failure only the error text and the three user-action flags are carried over
                // from the pairing result.
                result.Success = false;
                result.Error = pairResult.Error;
                result.PasscodeRequired = pairResult.PasscodeRequired;
                result.UserDeniedTrust = pairResult.UserDeniedTrust;
                result.WaitingUserTrust = pairResult.WaitingUserTrust;
                return result;
            }
        }

        /// <summary>
        /// 强制重新配对设备
        /// </summary>
        /// <param name="uuid">设备UUID</param>
        /// <returns>配对结果</returns>
        public async Task<PairingResult> ForceRepairDevice(string uuid = null)
        {
            string formattedUuid = FormatUuid(uuid);

            Console.WriteLine("开始强制重新配对...");

            // 先取消配对
            var unpairResult = UnpairDevice(formattedUuid);
            // An unpair failure is only logged; re-pairing continues regardless.
            if (!unpairResult.Success)
            {
                Console.WriteLine($"取消配对警告: {unpairResult.Error}");
            }

            // 等待后重新配对
            await Task.Delay(2000);

            // Three attempts here, against one in AutoPairAndGetInfo.
            return await CompletePairingProcess(formattedUuid, maxRetries: 3, waitInterval: 3000);
        }

        /// <summary>
        /// 获取设备状态报告
        /// </summary>
        /// <param name="uuid">设备UUID</param>
        /// <returns>设备状态报告</returns>
        public async Task<DeviceStatusReport> GetDeviceStatusReport(string uuid = null)
        {
            var report = new DeviceStatusReport();
            string formattedUuid = FormatUuid(uuid);

            try
            {
                // 检查设备连接
                var deviceList = ListDevices();
                // True when the tool lists any device at all, not necessarily the one requested.
                report.DeviceConnected = deviceList.Success && !string.IsNullOrEmpty(deviceList.Output);

                // 检查配对状态
                var pairingStatus = CheckPairingStatus(formattedUuid);
                // These flags describe the state before the pairing attempt below and are not
                // updated by it.
                report.DevicePaired = pairingStatus.IsValid;
                report.PasscodeRequired = pairingStatus.PasscodeRequired;
                report.UserDeniedTrust = pairingStatus.UserDeniedTrust;
                report.WaitingUserTrust = pairingStatus.WaitingUserTrust;

                // 尝试自动配对并获取信息
                var deviceInfoResult = await AutoPairAndGetInfo(formattedUuid);
                // AutoPairAndGetInfo may pair and wait for trust, so building a report can take
                // tens of seconds and can change the pairing state of the device.
                report.InfoAvailable = deviceInfoResult.Success;

                if (deviceInfoResult.Success)
                {
                    report.FullDeviceInfo = deviceInfoResult.DeviceInfo;
                    // Keys missing from the tool output fall back to "Unknown".
                    report.DeviceName = deviceInfoResult.DeviceInfo.ContainsKey("DeviceName") ? deviceInfoResult.DeviceInfo["DeviceName"] : "Unknown";
                    report.IOSVersion = deviceInfoResult.DeviceInfo.ContainsKey("ProductVersion") ? deviceInfoResult.DeviceInfo["ProductVersion"] : "Unknown";
                    report.ActivationState = deviceInfoResult.DeviceInfo.ContainsKey("ActivationState") ? deviceInfoResult.DeviceInfo["ActivationState"] : "Unknown";
                }
                else
                {
                    report.ErrorMessage = deviceInfoResult.Error;
                }
            }
            catch (Exception ex)
            {
                // Any exception raised while building the report is turned into ErrorMessage, and
                // the partly filled report is still returned.
                report.ErrorMessage = $"生成状态报告时出错: {ex.Message}";
            }

            return report;
        }

        /// <summary>
        /// 获取错误描述
        /// </summary>
        /// <param name="result">工具结果</param>
        /// <returns>错误描述</returns>
        public string GetErrorDescription(ToolResult result)
        {
            // Flags are checked in a fixed priority order and the first one set decides the
            // message. Error is used only when no flag is set.
            if (result.Success)
                return "操作成功";

            if (result.PasscodeRequired)
                return "设备设置了密码，请在设备上输入密码后重试";

            if (result.UserDeniedTrust)
                return "用户拒绝了信任请求，请在设备上点击'信任'此电脑";

            if (result.WaitingUserTrust)
                return "等待用户在设备上点击'信任'此电脑";

            if (result.PairingRequired)
                return "设备需要配对";

            return result.Error ?? "未知错误";
        }
    }
}
