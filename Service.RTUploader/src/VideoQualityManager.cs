/*
 * Maps an output's width, height, frame rate and quality level to a target bitrate in bits per
 * second and quantizer bounds. The pixel count picks a table row and the nearest listed frame rate
 * picks a column. The table value in Mbps is then scaled by a factor for the quality level and
 * converted to bits per second.
 */
using NamePipe.Core.IPC;
using System;

namespace Service.RTUploader
{
    public class VideoQualityManager
    {
        // 分辨率常规 16:9 与 4:3（以 16:9 为主参考）
        private static readonly int[] frameRates = { 10, 20, 24, 25, 30, 50, 60 };
        /// <summary>
        /// Rows follow GetResolutionIndex and columns follow frameRates, with values in Mbps:
        /// 1280×720 at 60 fps reads 7.5.
        /// </summary>
        private static readonly double[,] bitrateTable = new double[,]
        {
        //     10     20     24     25     30     50     60
            {  0.9,   1.6,   1.8,   1.9,   2.2,   2.9,   3.3 }, // 480p   ≈ 0.90M
            {  2.0,   3.5,   4.0    ,  4.2,   5.0,   6.5,   7.5 }, // 720p   ≈ 2.0M
            {  4.0,   6.5,   7.5,   8.0,  10.0,  12.5,  14.0 }, // 1080p  ≈ 4.5M
            {  6.0,  10,   11.5,  12.0,  16.0,  19.0,  22.0 }, // 2K/1440p ≈ 8M
            { 12.0,  20.0,  23.0,  24.0,  30.0,  38.0,  45.0 }  // 4K/UHD  ≈ 20M
        };

        // 获取分辨率索引
        private static int GetResolutionIndex(int width, int height)
        {
            // Only the pixel count matters, so 1920×1200 = 2,304,000 exceeds the 1080p bound and
            // uses the 1440p row.
            int pixels = width * height;

            // 480p      = 854×480   = 409,920  ≈ 0.41MP
            // 720p      = 1280×720  = 921,600  ≈ 0.92MP
            // 1080p     = 1920×1080 = 2,073,600 ≈ 2.07MP
            // 1440p     = 2560×1440 = 3,686,400 ≈ 3.69MP
            // 4K        = 3840×2160 = 8,294,400 ≈ 8.29MP

            if (pixels <= 409_920)     // ≤0.41MP → 480p
                return 0;
            else if (pixels <= 921_600)  // ≤0.92MP → 720p
                return 1;
            else if (pixels <= 2_073_600) // ≤2.07MP → 1080p
                return 2;
            else if (pixels <= 3_686_400) // ≤3.69MP → 1440p(2K)
                return 3;
            else                       // >3.69MP → 4K/8K
                return 4;
        }

        // 获取帧率索引
        private static int GetFrameRateIndex(int fps)
        {
            // Picks the listed rate closest to fps. On a tie the lower rate wins, because only a
            // strictly smaller difference replaces the current pick, so 22 maps to 20 and 29 maps
            // to 30.
            int index = 0;
            int minDiff = 9999;
            for (int i = 0; i < frameRates.Length; i++)
            {
                int diff = Math.Abs(fps - frameRates[i]);
                if (diff < minDiff)
                {
                    minDiff = diff;
                    index = i;
                }
            }
            return index;
        }

        public static void CalculateQuality(
            int width, int height, int fps, VideoQuality quality,
            out long outBitrate, out int outQmin, out int outQmax)
        {
            // A zero width or height returns all zeros without reading the table.
            if (width == 0 || height == 0)
            {
                outBitrate = 0;
                outQmin = 0;
                outQmax = 0;
                return;
            }

            int resIndex = GetResolutionIndex(width, height);
            int fpsIndex = GetFrameRateIndex(fps);

            // 基础比特率（Mbps）
            double baseBitrate = bitrateTable[resIndex, fpsIndex];

            // 质量调整系数
            double qualityFactor = 1.0;
            outQmin = 0;
            outQmax = 0;

            // A quality level not listed here keeps the factor 1.0 and leaves qmin and qmax at 0.
            switch (quality)
            {
                case VideoQuality.High:
                    qualityFactor = 1.2;
                    outQmin = 10;
                    outQmax = 15;
                    break;

                case VideoQuality.Medium:
                    qualityFactor = 1.0;
                    outQmin = 14;
                    outQmax = 19;
                    break;

                case VideoQuality.Low:
                    qualityFactor = 0.9;
                    outQmin = 19;
                    outQmax = 24;
                    break;

                case VideoQuality.Lowest:
                    qualityFactor = 0.8;
                    outQmin = 24;
                    outQmax = 30;
                    break;
                // super 组合质量
                case VideoQuality.HighMedium_super:
                    qualityFactor = 1.2;
                    outQmin = 12;
                    outQmax = 16;
                    break;
                case VideoQuality.HighLow_super:
                    qualityFactor = 1.2;
                    outQmin = 15;
                    outQmax = 19;
                    break;
                case VideoQuality.Lowest_super:
                    qualityFactor = 0.8;
                    outQmin = 22;
                    outQmax = 28;
                    break;
            }

            // 最终比特率（截断为整数）
            double finalBitrate = baseBitrate * qualityFactor;
            // The cast drops any fraction of a bit. Worked case: 1920×1080 at 30 fps with Medium
            // gives 10.0 × 1.0 Mbps, so 10,000,000.
            outBitrate = (long)(finalBitrate * 1_000_000);
        }
    }
}
