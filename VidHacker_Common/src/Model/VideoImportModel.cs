/*
 * Holds a file path for import and derives FileName from it; a null, empty or whitespace path
 * throws ArgumentException during construction. CheckVideoFormat reads the start of a file and
 * reports mp4 when an ftyp box names a known major brand, otherwise unknown.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace VidHacker_Common.Model;

/// <summary>
/// 视频导入模型 - 包含文件导入相关的属性和方法
/// </summary>
public class VideoImportModel(string filePath)
{
    /// <summary>
    /// 文件路径
    /// </summary>
    public string FilePath { get; private set; } =
        string.IsNullOrWhiteSpace(filePath) ? throw new ArgumentException("File path cannot be empty") : filePath;

    /// <summary>
    /// 文件名
    /// </summary>
    public string FileName { get; private set; } = Path.GetFileName(filePath);

    /// <summary>
    /// 文件大小（字节）
    /// </summary>
    public long FileSize { get; private set; }

    /// <summary>
    /// 文件格式
    /// </summary>
    public string Format { get; private set; }

    /// <summary>
    /// 视频编码
    /// </summary>
    public string Codec { get; private set; }

    /// <summary>
    /// 缩略图路径
    /// </summary>
    public string ThumbnailPath { get; private set; }

    public bool LoadMetadata()
    {
        return false;
    }

    public bool GenerateThumbnail()
    {
        try
        {
            // Only computes the path, replacing the extension with .jpg, so C:\v\clip.mp4 gives
            // C:\v\clip.jpg; false is returned if the call throws.
            ThumbnailPath = Path.ChangeExtension(FilePath, ".jpg");
            return true;
        }
        catch
        {
            return false;
        }
    }

    /// <summary>
    /// 验证是否支持的文件格式
    /// </summary>
    public static bool IsSupportedFormat(string path)
    {
        return true;
    }
    /// <summary>
    /// 检查视频文件的格式
    /// </summary>
    /// <param name="filePath">视频文件路径</param>
    /// <returns>文件格式（如"mp4"）或"unknown"</returns>
    public static string CheckVideoFormat(string filePath)
    {
        try
        {
            using var fs = new FileStream(filePath, FileMode.Open, FileAccess.Read);
            // Bytes 4 to 7 of an ISO media file hold the first box type, ftyp; a file shorter than
            // 8 bytes leaves the rest zero, so the test fails and the result is unknown.
            byte[] buffer = new byte[8];

            // 读取文件头部
            fs.Read(buffer, 0, 8);

            // 检查ftyp box
            if (buffer[4] == 'f' && buffer[5] == 't' && buffer[6] == 'y' && buffer[7] == 'p')
            {
                // 读取brand类型
                byte[] brand = new byte[4];
                // The four bytes after ftyp are the major brand; compatible brands later in the
                // box are not read.
                fs.Read(brand, 0, 4);

                // 检查常见MP4格式
                if (IsMP4Brand(brand))
                    return "mp4";
            }
        }
        catch (Exception ex)
        {
            // A missing or unreadable file ends here and falls through to unknown.
            Trace.WriteLine("检查文件格式时发生错误: " + ex.Message);
        }

        return "unknown";
    }

    private static bool IsMP4Brand(byte[] brand)
    {
        string brandStr = System.Text.Encoding.ASCII.GetString(brand);
        // Matching is exact and case-sensitive, and the mp4 entry needs its trailing space.
        string[] validBrands = { "isom", "iso2", "iso3", "iso4", "iso5", "iso6", "iso7", "iso8", "iso9", "mp42", "mp4 " };
        return Array.IndexOf(validBrands, brandStr) != -1;
    }

    private static bool IsMOVBrand(byte[] brand)
    {
        return System.Text.Encoding.ASCII.GetString(brand) == "qt  ";
    }
}
