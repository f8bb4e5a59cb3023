/*
 * Builds a short hardware string that describes the machine's display adapters, and shortens raw
 * adapter names for that string. GetGraphicInfo1 walks the DXGI adapter list and skips repeated
 * descriptions. For each adapter with dedicated video memory, it appends a '#'-prefixed short name
 * and a formatted memory size to the caller's string. SimplifyGpuName does the shortening: it
 * strips decoration words, then tries a fixed sequence of regular expressions and returns the
 * first match.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text.RegularExpressions;
using Utilities.UnitConversion;
using Vortice.DXGI;
using static System.Net.Mime.MediaTypeNames;

namespace Service.GPUImage
{
    public static class DXGIHelper
    {
        /// <summary>
        /// Get Computer Graphics Config Info
        /// </summary>
        public static void GetGraphicInfo1(ref string HardwareConfig)
        {
            IDXGIAdapter1 adapter = default;
            try
            {
                using var factory = DXGI.CreateDXGIFactory1<IDXGIFactory1>();
                uint index = 0;
          
                var seen = new HashSet<string>();
                // EnumAdapters1 stops succeeding once index passes the last adapter, which ends
                // the loop. index is incremented on both the duplicate path and the normal path,
                // so no adapter is visited twice.
                while (factory.EnumAdapters1(index, out adapter).Success)
                {
                    var desc = adapter.Description1;
                    // Adapters are deduplicated by description text only, so two cards reporting
                    // the same name contribute a single entry.
                    if (seen.Contains(desc.Description))
                    {
                        adapter.Dispose();
                        index++;
                        continue;
                    }
                    seen.Add(desc.Description);
                    string fullname = desc.Description;
                    var GraphicMemory = UnitTool.GetFileSizeString((long)desc.DedicatedVideoMemory, 1);
                    // Adapters reporting zero dedicated memory are still traced but add nothing to
                    // HardwareConfig. With two qualifying adapters the string grows by
                    // '#name1(size1)#name2(size2)'.
                    if (desc.DedicatedVideoMemory > 0)
                    {
                        HardwareConfig += "#"+SimplifyGpuName(fullname);
                        HardwareConfig += "(" + GraphicMemory + ")";
                    }

                    Trace.TraceInformation(@"Grraphics Name: " + fullname + "\r\n");
                    // Dividing by 1024 twice with integer division turns bytes into whole
                    // megabytes, e.g. 8589934592 becomes 8192.
                    Trace.TraceInformation($@"Grraphics Adapte RAM: {desc.DedicatedVideoMemory / 1024 / 1024} MB");
                    adapter.Dispose();
                    index++;
                }
            }
            catch (Exception ex)
            {
                // Any exception ends the enumeration; whatever was already appended to
                // HardwareConfig stays in the caller's string.
                Trace.TraceWarning($@"Get new graphics info error：{ex}");
            }
        }
        /// <summary>
        /// 提取GPU核心型号
        /// </summary>
        /// <param name="fullName">原始GPU名称（如NVIDIA GeForce RTX 4070 Ti SUPER）</param>
        /// <returns>简化后的GPU核心型号（如RTX 4070 SUPER）</returns>
        private static string SimplifyGpuName(string fullName)
        {
            if (string.IsNullOrWhiteSpace(fullName))
                return string.Empty;

            // Each Replace runs once, so a run of four spaces becomes two rather than one. The
            // later patterns see the name without the removed words.
            fullName = fullName.Replace("®", "").Replace("™", "").Replace("Graphics", "")
                               .Replace("GPU", "").Replace(",", "").Replace("  ", " ").Trim();

            // NVIDIA 系列（GeForce RTX/GTX + Quadro/Tesla）
            var nvidiaMatch = Regex.Match(fullName,
                @"\b(GTX|RTX)\s*\d{3,4}[A-Za-z]*\b",
                RegexOptions.IgnoreCase);
            // The patterns are tried in this fixed order and the first success wins. This one
            // needs one of the two series tokens followed by three or four digits and optional
            // letters, bounded as a whole word.
            if (nvidiaMatch.Success) return nvidiaMatch.Value.Trim();

            var nvidiaRtxAMatch = Regex.Match(fullName, @"RTX\s*A\d{3,4}", RegexOptions.IgnoreCase);
            if (nvidiaRtxAMatch.Success) return nvidiaRtxAMatch.Value.Trim();

            var nvidiaProMatch = Regex.Match(fullName,
                @"(Quadro|Tesla)\s+\w+",
                RegexOptions.IgnoreCase);
            if (nvidiaProMatch.Success) return nvidiaProMatch.Value.Trim();

            // AMD 系列（Radeon RX + AMD Pro W系列 + FirePro 老系列）
            var amdMatch = Regex.Match(fullName,
                @"(RX\s*\d{3,4}(\s*\w+)?|Pro\s*W\d+|FirePro\s+\w+|W\d{4})",
                RegexOptions.IgnoreCase);
            // The first alternative also takes one optional following word, so a suffix after the
            // digits stays in the returned text.
            if (amdMatch.Success) return amdMatch.Value.Trim();

            // Intel 核显（保留核心型号，如UHD Graphics 730/Iris Xe/HD Graphics 620）
            var intelMatch = Regex.Match(fullName,
                @"Intel.*?(UHD|Iris|HD|Xe)\s*([A-Za-z0-9]*)",
                RegexOptions.IgnoreCase);
            if (intelMatch.Success)
            {
                var serie = intelMatch.Groups[1].Value.Trim();
                var model = intelMatch.Groups[2].Value.Trim();
                // Series and model are re-joined behind the vendor word with single spaces. The
                // final Trim drops the trailing space when the model group captured nothing.
                return $"Intel {serie} {model}".Trim();
            }


            // AMD Radeon 核显匹配（适配Vega/RX Graphics/无型号的情况）
            var amdRadeonMatch = Regex.Match(fullName,
                @"Radeon\s*(Vega\s*\d+|RX\s*\d+|Graphics)",
                RegexOptions.IgnoreCase);
            if (amdRadeonMatch.Success)
            {
                
                // The matched text is returned with the vendor word prefixed.
                return $"AMD {amdRadeonMatch.Value.Trim()}";
            }

            // 可选：提取AMD Ryzen+Radeon组合核显的纯Radeon型号
            var amdRyzenRadeonMatch = Regex.Match(fullName, @"Ryzen.*Radeon\s*(Vega\s*\d+|RX\s*\d+|Graphics)", RegexOptions.IgnoreCase);
            if (amdRyzenRadeonMatch.Success)
            {
                var radeonMatch = Regex.Match(amdRyzenRadeonMatch.Value, @"Radeon\s*(Vega\s*\d+|RX\s*\d+|Graphics)", RegexOptions.IgnoreCase);
                if (radeonMatch.Success)
                    return $"AMD {radeonMatch.Value.Trim()}";
            }


            // Returns the cleaned string produced by the replacements above, not the untouched
            // input.
            return fullName; // 无匹配时返回原始名称

        }



    }
}
