/*
 * Hosts a borderless WebView2 page whose window resizes itself to fit the page content.
 * Construction shows a loading overlay and starts asynchronous setup. Setup picks a runtime and
 * data folder, configures the browser, and registers page scripts. It then wires navigation and
 * message handlers and finally navigates. Page scripts report two things back through postMessage:
 * a frame_rendered signal, which hides the overlay and raises OnPageLoadSuccess, and JSON messages
 * carrying an action. Resize_Window actions size the window; every other action goes to
 * OnWebMessageReceived. NavigateTo, InjectJavaScriptAsync and Reload all move themselves onto the
 * UI thread before touching the control. Closing disposes the control once and turns the other
 * methods into no-ops.
 */
using Microsoft.Web.WebView2.Core;
using System;
using System.Diagnostics;
using System.IO;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using UI.Controls.Controls;
using Utilities.AppTool;

namespace VidHacker_Common.View;

/// <summary>
/// WebViewWindow.xaml 的交互逻辑
/// </summary>
public partial class WebViewWindow : Window
{
    /// <summary>
    /// Set only after setup fully succeeds; NavigateTo and InjectJavaScriptAsync do nothing until
    /// then.
    /// </summary>
    private bool _isWebViewInitialized = false;
    /// <summary>
    /// Set by CloseWindowSafe before the control is disposed, blocking further script calls.
    /// </summary>
    private bool _isDisposed = false;
    /// <summary>
    /// While false, Resize_Window messages also set Width; Reload resets it to false.
    /// </summary>
    private bool SetWidth = false;
    public WebViewWindow(string initialUrl)
    {
        InitializeComponent();
        this.LoadingC.Visibility = Visibility.Visible;
        // Not awaited: the constructor returns while setup continues, with failures handled inside
        // the method.
        InitializeWebViewAsync(initialUrl);
    }


    private async Task InitializeWebViewAsync(string initialUrl)
    {
        try
        {
            // 1. 浏览器参数：禁用 GPU、隐藏滚动条
            var options = new CoreWebView2EnvironmentOptions(
                "--disable-gpu --hide-scrollbars",
                null,
                null,
                false
            );

            // Data folder under the temp directory, shared between runs unless the permission
            // retry below adds a suffix.
            string userDataFolder = Path.Combine(Path.GetTempPath(), "AllaZo_WebView2UserData");
            string envPath = ApplicationTool.GetWebView2Path();

            CoreWebView2Environment? env = null;
            try
            {
                // First attempt uses the runtime at ApplicationTool's path. A missing runtime
                // there removes its install_success.flag, then retries with a null folder, which
                // makes WebView2 look for an installed runtime.
                env = await CoreWebView2Environment.CreateAsync(envPath, userDataFolder, options);
            }
            catch (WebView2RuntimeNotFoundException)
            {
                string successFlag = Path.Combine(envPath, "install_success.flag");
                if (File.Exists(successFlag))
                {
                    File.Delete(successFlag);
                }
                try
                {
                    env = await CoreWebView2Environment.CreateAsync(null, userDataFolder, options);
                    Trace.TraceWarning("Successfully fallback to System WebView2 Runtime.");
                }
                catch (WebView2RuntimeNotFoundException)
                {
                    // 只有两个都失败，才是真正的严重错误
                    MessageBox.Show("未检测到浏览器运行环境！\n软件环境已损坏，且您的系统缺少必要的组件。\n请重新启动软件进行修复，或联系客服。", "环境严重缺失");
                    // With neither runtime available the whole application shuts down rather than
                    // just this window.
                    Application.Current.Shutdown();
                    return;
                }
            }
            catch (UnauthorizedAccessException ex)
            {
                // 捕获权限错误，尝试换一个带随机后缀的文件夹
                userDataFolder = $"{userDataFolder}_{Guid.NewGuid().ToString("N").Substring(0, 5)}";
                // Retry with a folder suffixed by five hex characters of a new GUID. If that
                // fails, the window stays open showing only the overlay.
                try
                {
                    env = await CoreWebView2Environment.CreateAsync(envPath, userDataFolder, options);
                }
                catch (Exception innerEx)
                {
                    MessageBox.Show($"无法访问浏览器数据目录，请检查权限。\n{innerEx.Message}");
                    return;
                }
            }
            catch (Exception ex)
            {
                // Other creation errors return with no message, leaving the loading overlay
                // visible.
                return;
            }

            if (env != null && web2 != null)
            {
                try
                {
                    // Must complete before CoreWebView2 is non-null, so every setting below
                    // depends on this await.
                    await web2.EnsureCoreWebView2Async(env);

                    web2.DefaultBackgroundColor = System.Drawing.Color.Transparent;
                    // 关闭默认右键菜单
                    web2.CoreWebView2.Settings.AreDefaultContextMenusEnabled = false;
                    // 关闭状态栏
                    web2.CoreWebView2.Settings.IsStatusBarEnabled = false;
                    // 清理本地存储
                    await web2.CoreWebView2.Profile.ClearBrowsingDataAsync(CoreWebView2BrowsingDataKinds.LocalStorage);

                    // 透明化滚动条、自适应尺寸脚本
                    string injectStyleJs = @"
        (function() {
            const style = document.createElement('style');
            style.id = 'allazo-hide-scrollbar'; 
            style.innerHTML = `
                ::-webkit-scrollbar { display: none !important; width: 0 !important; height: 0 !important; }
                *, html, body { scrollbar-width: none !important; -ms-overflow-style: none !important; }
            `;
            const target = document.head || document.documentElement;
            if (target) target.appendChild(style);

            const observer = new MutationObserver(function() {
                if (!document.getElementById('allazo-hide-scrollbar')) {
                    (document.head || document.documentElement).appendChild(style);
                }
            });
            observer.observe(document.documentElement, { childList: true, subtree: true });
        })();
    ";
                    // Re-run on every new document; the MutationObserver re-appends the scrollbar
                    // style whenever the page removes its id.
                    await web2.CoreWebView2.AddScriptToExecuteOnDocumentCreatedAsync(injectStyleJs);

                    // Reports size changes debounced by 100 ms and ignores changes of 2 px or
                    // less. It forces html and body to auto height so content can shrink and
                    // report a smaller height.
                    string sizeSendingJsScript = @"
        let lastHeight = 0;
        let lastWidth = 0;
        let resizeTimer = null;

        const forceShrinkStyle = document.createElement('style');
        forceShrinkStyle.innerHTML = `html, body { height: auto !important; min-height: 0 !important; }`;
        const targetNode = document.head || document.documentElement;
        if (targetNode) targetNode.appendChild(forceShrinkStyle);

        const observer = new ResizeObserver(() => {
            clearTimeout(resizeTimer);
            resizeTimer = setTimeout(() => {
                const currentHeight = document.body ? Math.max(document.body.offsetHeight, document.body.getBoundingClientRect().height) : 0;
                const currentWidth = Math.ceil(Math.max(
                    document.documentElement.offsetWidth,
                    document.documentElement.scrollWidth
                ));
                
                const heightChanged = Math.abs(currentHeight - lastHeight) > 2;
                const widthChanged = Math.abs(currentWidth - lastWidth) > 2;
                
                if (heightChanged || widthChanged) {
                    lastHeight = currentHeight;
                    lastWidth = currentWidth;
                    
                    if (window.chrome && window.chrome.webview) {
                        window.chrome.webview.postMessage({
                            action: 'Resize_Window',
                            contentHeight: currentHeight,
                            contentWidth: currentWidth
                        });
                    }
                }
            }, 100);
        });

        document.addEventListener('DOMContentLoaded', function() {
            if (document.body) {
                observer.observe(document.body);
                observer.observe(document.documentElement);
            }
        });
    ";
                    await web2.CoreWebView2.AddScriptToExecuteOnDocumentCreatedAsync(sizeSendingJsScript);

                    // Handlers and the initialized flag are set before the first navigation, and
                    // the flag must be true or NavigateTo would drop the URL.
                    web2.NavigationCompleted += Web2_NavigationCompleted;
                    web2.WebMessageReceived += Web2_WebMessageReceived;

                    _isWebViewInitialized = true;
                    NavigateTo(initialUrl);
                }
                catch (Exception ex)
                {
                }
            }
        }
        catch (Exception ex)
        {
            MessageBox.Show("WebView2 初始化失败: " + ex.Message);
            if (IsLoaded) Close();
        }
    }

    public void NavigateTo(string url)
    {
        // Blank URLs are ignored; calls made before setup finishes are dropped, not queued.
        if (string.IsNullOrWhiteSpace(url)) return;
        if (!Application.Current.Dispatcher.CheckAccess())
        {
            Application.Current.Dispatcher.BeginInvoke(() => NavigateTo(url));
            return;
        }

        // After disposal CoreWebView2 is not checked through _isDisposed here, only through the
        // null check.
        if (_isWebViewInitialized && web2?.CoreWebView2 != null)
        {
            web2.CoreWebView2.Navigate(url);
        }
    }

    /// <summary>
    /// Returns the script result as the JSON string from ExecuteScriptAsync, or null when disposed,
    /// not yet initialized, or the script call throws.
    /// </summary>
    public async Task<string?> InjectJavaScriptAsync(string script)
    {
        // 1. 线程切换检查
        if (!Application.Current.Dispatcher.CheckAccess())
        {
            // 注意这里使用 invoke 并返回结果
            return await Application.Current.Dispatcher.Invoke(() => InjectJavaScriptAsync(script));
        }

        if (!_isDisposed && _isWebViewInitialized && web2 != null && web2.CoreWebView2 != null)
        {
            try
            {
                return await web2.ExecuteScriptAsync(script);
            }
            catch (Exception ex)
            {
                return null;
            }
        }
        return null;
    }

    private async void Web2_NavigationCompleted(object? sender, CoreWebView2NavigationCompletedEventArgs e)
    {
        // Success defers hiding the overlay until the page signals two animation frames later.
        // Failure hides it at once, and OnPageLoadSuccess is not raised.
        if (e.IsSuccess)
        {
            // 这里的 JS 代码利用浏览器的渲染帧回调
            // 只有当浏览器确认图片已经上屏后，才发送通知
            string jsFrameWaiter = @"
            // 使用两次 requestAnimationFrame 确保画面已经提交给显卡
            window.requestAnimationFrame(function() {
                window.requestAnimationFrame(function() {
                    // 通知 C# 画面已经画好了
                    window.chrome.webview.postMessage('frame_rendered');
                });
            });
        ";
            await web2.ExecuteScriptAsync(jsFrameWaiter);
        }
        else
        {
            // 导航失败（比如断网），为了不卡死，也直接隐藏
            this.LoadingC.Visibility = Visibility.Collapsed;
        }
    }

    public event Action<WebViewWindow>? OnPageLoadSuccess;

    /// <summary>
    /// 当 WebView2 收到 js 发回来的消息时触发
    /// </summary>
    public event Action<string, JsonDocument>? OnWebMessageReceived;
    private void Web2_WebMessageReceived(object? sender, CoreWebView2WebMessageReceivedEventArgs e)
    {
        // 接收来自 JS 的“画好了”信号
        string message = e.WebMessageAsJson?.Trim('"');
        if (message == "frame_rendered")
        {
            // 此时此刻，WPF 的 Border 已经上屏显示了，我们可以安心撤遮罩了
            this.LoadingC.Visibility = Visibility.Collapsed;

            // 触发事件，通知外部窗口允许开始动画
            OnPageLoadSuccess?.Invoke(this);
            return;
        }

        // Parsing runs later at Background priority on the UI thread. A using declaration disposes
        // the document when this lambda ends, so OnWebMessageReceived handlers must read it
        // synchronously.
        Application.Current.Dispatcher.BeginInvoke(() =>
        {
            using var jsonDoc = JsonDocument.Parse(message);

            // 兼容格式：尝试读取根目录的 action 字段
            if (jsonDoc.RootElement.TryGetProperty("action", out var actionElement))
            {
                string action = actionElement.GetString();

                // 1. 处理公共组件内部调整窗口大小
                if (action == "Resize_Window")
                {
                    // 这里直接读取 jsonDoc.RootElement，因为它本身就含有 contentHeight
                    if (jsonDoc.RootElement.TryGetProperty("contentHeight", out var heightElement) &&
                        jsonDoc.RootElement.TryGetProperty("contentWidth", out var widthElement))
                    {
                        // Read into doubles before the inner BeginInvoke, since the document is
                        // disposed by the time that runs.
                        double webHeight = heightElement.GetDouble();
                        double webWidth = widthElement.GetDouble();
                        Application.Current.Dispatcher.BeginInvoke(() =>
                        {
                            double header = 38;      // 标题栏 38
                            double borderSize = 1;   // 外层 1px Margin
                            double padding = 15;     // Border 的 15px Margin

                            // Adds chrome around the page: content 400×600 gives height
                            // 400+38+2+30=470 and width 600+2+30=632. Each is capped at 90% of the
                            // work area.
                            double totalHeightWithHeader = webHeight + header + (borderSize * 2) + (padding * 2);
                            double totalWidth = webWidth + (borderSize * 2) + (padding * 2);

                            double maxWorkHeight = SystemParameters.WorkArea.Height * 0.9;
                            double maxWorkWidth = SystemParameters.WorkArea.Width * 0.9;

                            if (!SetWidth)
                            {
                                this.Width = Math.Min(totalWidth, maxWorkWidth);
                            }
                            this.Height = Math.Min(totalHeightWithHeader, maxWorkHeight);
                        }, DispatcherPriority.Background);

                        // A Resize_Window message lacking either size property falls through
                        // without resizing and is not forwarded.
                        return;
                    }
                }
                else
                {
                    // 2. 透传给其他组件处理
                    OnWebMessageReceived?.Invoke(action, jsonDoc);
                }
            }
        }, DispatcherPriority.Background);
    }
    private void TitleBar_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        // DragMove is called only while the left button is down, as it requires.
        if (e.ButtonState == MouseButtonState.Pressed) DragMove();
    }
    private void CloseButton_Click(object sender, RoutedEventArgs e) => CloseWindowSafe();

    private void CloseWindowSafe()
    {
        // Guard makes repeated close requests harmless, since the control can be disposed only
        // once.
        if (_isDisposed) return;
        _isDisposed = true;

        if (web2 != null)
        {
            web2.WebMessageReceived -= Web2_WebMessageReceived;
            web2.Dispose();
        }

        Close();
    }

    internal void Reload(string url)
    {
        // 如果不是在 UI 线程调用的，强制切回去，保证所有 WebView2 操作都在 UI 线程
        if (!Application.Current.Dispatcher.CheckAccess())
        {
            Application.Current.Dispatcher.BeginInvoke(() => Reload(url));
            return;
        }
        // Re-enables width fitting so the next page's size report can set Width again.
        SetWidth = false;
        if (web2?.CoreWebView2 == null) return;

        try
        {
            // Overlay is shown again and later hidden by frame_rendered or a failed navigation;
            // the catch hides it if the call throws.
            if (this.LoadingC != null)
                this.LoadingC.Visibility = Visibility.Visible;
            string currentUrl = web2.CoreWebView2.Source;
            // An empty URL or the current URL (ignoring case) reloads the page; anything else
            // navigates.
            if (string.IsNullOrWhiteSpace(url) || url.Equals(currentUrl, StringComparison.OrdinalIgnoreCase))
            {
                web2.CoreWebView2.Reload();
            }
            else
            {
                web2.CoreWebView2.Navigate(url);
            }
        }
        catch (Exception ex)
        {
            if (this.LoadingC != null)
                this.LoadingC.Visibility = Visibility.Collapsed;
        }
    }
}
