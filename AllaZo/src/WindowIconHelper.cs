/*
 * Turns a window handle into a frozen WPF ImageSource of its owning program's icon. The handle is
 * mapped to a process ID and an executable path. The icon is then pulled from that executable
 * through shell32, trying up to three extraction methods in turn, and the resulting GDI bitmap is
 * converted to a BitmapSource. Results are cached per executable path in a process-wide concurrent
 * dictionary, so repeat lookups skip extraction. Failures during process lookup and icon
 * extraction are traced and produce null.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Drawing = System.Drawing;
using Media = System.Windows.Media;


public class WindowIconHelper
{
    /// <summary>
    /// Arguments for the public SHChangeNotify below; SHCNE_ASSOCCHANGED tells the shell that file
    /// associations changed.
    /// </summary>
    public const uint SHCNE_ASSOCCHANGED = 0x0800_0000;  // SHCNE_ASSOCCHANGED
    public const uint SHCNF_IDLIST = 0x0000_0000;        // SHCNF_IDLIST

    private const uint SHGFI_LARGEICON = 0x000000000;    // 获取大图标（32x32）
    private const uint SHGFI_SMALLICON = 0x000000001;    // 获取小图标（16x16）

    [DllImport("user32.dll", SetLastError = true)]
    private static extern uint GetWindowThreadProcessId(IntPtr hWnd, out uint processId);

    /// <summary>
    /// Keys ignore case, so differently cased paths to the same executable share one entry. Only
    /// non-null results are added, and this class never removes any.
    /// </summary>
    private static readonly System.Collections.Concurrent.ConcurrentDictionary<string, ImageSource> _iconCache =
        new System.Collections.Concurrent.ConcurrentDictionary<string, ImageSource>(StringComparer.OrdinalIgnoreCase);

    [DllImport("shell32.dll", CharSet = CharSet.Auto)]
    private static extern IntPtr ExtractIconEx(string lpszFile, int nIconIndex, out IntPtr phiconLarge, out IntPtr phiconSmall, uint nIcons);
    [DllImport("user32.dll", SetLastError = true)]
    private static extern bool DestroyIcon(IntPtr hIcon);

    [DllImport("gdi32.dll", SetLastError = true)]
    private static extern bool DeleteObject(IntPtr hObject);

    [DllImport("shell32.dll", CharSet = CharSet.Auto)]
    private static extern int SHDefExtractIcon(string pszIconFile, int iIndex, uint uFlags, out IntPtr phiconLarge, out IntPtr phiconSmall, uint nIconSize);

    [DllImport("shell32.dll", CharSet = CharSet.Auto, SetLastError = true)]
    public static extern void SHChangeNotify(uint wEventId, uint uFlags, IntPtr dwItem1, IntPtr dwItem2);

    public static ImageSource GetAppIconImageSource(IntPtr windowHandle)
    {
        string exePath = GetExePathFromWindowHandle(windowHandle);
        // If no path resolves, ExtractIconFromHandle resolves it again and gets null for an empty
        // path, so ToImageSource returns null. A using block over a null icon is allowed.
        if (String.IsNullOrEmpty(exePath))
        {
            // fallback: 使用 ExtractIconFromHandle 提取图标
            using (Drawing.Icon icon = ExtractIconFromHandle(windowHandle))
            {
                return ToImageSource(icon);
            }
        }
        else
        {
            // Two threads that miss the cache at the same moment both extract. TryAdd keeps the
            // first result, and each caller returns its own image.
            if (_iconCache.TryGetValue(exePath, out ImageSource cachedIcon))
            {
                return cachedIcon;
            }
            return GenerateAndCacheIcon(exePath);
        }
    }
    private static ImageSource GenerateAndCacheIcon(string exePath)
    {
        using (Drawing.Icon icon = ExtractIconFromExePath(exePath))
        {
            ImageSource imageSource = ToImageSource(icon);
            if (imageSource != null)
                _iconCache.TryAdd(exePath, imageSource);
            return imageSource;
        }
    }
    static string GetExePathFromWindowHandle(IntPtr windowHandle)
    {
        GetWindowThreadProcessId(windowHandle, out uint processId);
        try
        {
            using var process = Process.GetProcessById((int)processId);
            
            try
            {
                // MainModule reads another process's memory. Error 5 is access denied and 299 is a
                // partial read; both are traced and end in null.
                return process.MainModule?.FileName;
            }
            catch (System.ComponentModel.Win32Exception ex) when (ex.NativeErrorCode == 5 || ex.NativeErrorCode == 299)
            {
                Trace.TraceInformation($"Access denied for process {processId}: {ex.Message}");
            }
            catch (InvalidOperationException ex)
            {
                Trace.TraceInformation($"Process {processId} exited: {ex.Message}");
            }
        }
        catch (ArgumentException ex)
        {
            Trace.TraceInformation($"Process not found: {ex.Message}");
        }
        catch (Exception ex)
        {
            Trace.TraceInformation($"Process {processId} exited: {ex.Message}");
        }
        return null;
    }

    private static Drawing.Icon ExtractIconFromExePath(string exePath)
    {
        if (string.IsNullOrEmpty(exePath)) return null;
        IntPtr hLargeIcon = IntPtr.Zero;
        IntPtr hSmallIcon = IntPtr.Zero;
        try
        {
            // 使用 SHDefExtractIcon 提取图标
            int result = SHDefExtractIcon(exePath, 0, 0, out hLargeIcon, out hSmallIcon, 128);
            if (result == 0 && hLargeIcon != IntPtr.Zero)
            {
                // Clone makes an independent icon, so the returned object stays valid after
                // finally destroys the native handle.
                return (Drawing.Icon)Drawing.Icon.FromHandle(hLargeIcon).Clone();
            }

            // 如果 SHDefExtractIcon 失败，尝试使用 ExtractIconEx
            ExtractIconEx(exePath, 0, out hLargeIcon, out hSmallIcon, 1);
            if (hLargeIcon != IntPtr.Zero)
            {
                return (Drawing.Icon)Drawing.Icon.FromHandle(hLargeIcon).Clone();
            }

            // 最后尝试使用 System.Drawing.Icon.ExtractAssociatedIcon
            return Drawing.Icon.ExtractAssociatedIcon(exePath);
        }
        catch (Exception ex)
        {
            Trace.TraceInformation($"Icon extraction failed: {ex.Message}");
            return null;
        }
        finally
        {
            // Runs after the early returns too, which is why the successful branches return clones
            // rather than wrappers around these handles.
            if (hLargeIcon != IntPtr.Zero)
                DestroyIcon(hLargeIcon);
            if (hSmallIcon != IntPtr.Zero)
                DestroyIcon(hSmallIcon);
        }
    }
    private static System.Drawing.Icon ExtractIconFromHandle(IntPtr windowHandle)
    {
        string exePath = GetExePathFromWindowHandle(windowHandle);
        return ExtractIconFromExePath(exePath);
    }

    private static ImageSource ToImageSource(Drawing.Icon icon)
    {
        if (icon == null) return null;

        // The chain is Icon to Bitmap to HBITMAP to BitmapSource. GetHbitmap creates a GDI object
        // that must be released with DeleteObject, and finally does this even if the conversion
        // throws.
        var bitmap = icon.ToBitmap();
        IntPtr hBitmap = bitmap.GetHbitmap();

        try
        {
            var imageSource = Imaging.CreateBitmapSourceFromHBitmap(
                hBitmap,
                IntPtr.Zero,
                Int32Rect.Empty,
                BitmapSizeOptions.FromEmptyOptions());
            // Freezing also lets cached instances be shared across threads.
            imageSource.Freeze(); // 冻结以提升性能
            return imageSource;
        }
        finally
        {
            DeleteObject(hBitmap);
            bitmap.Dispose();
        }
    }
}
