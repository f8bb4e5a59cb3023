/*
 * WPF helpers for searching the visual and logical trees, measuring and middle-trimming text, and
 * building TextBlocks from a message that is split at mask strings, with highlighted runs, buttons
 * or hyperlinks inserted between the pieces. The three rich-text builders share one pattern: the
 * pieces are added as plain text, and item i follows piece i. The only shared state is the cached
 * screen scale, which is filled lazily on the first read of DpiScale. Button and hyperlink styles
 * are looked up in Application.Current resources. Clip builds a rounded-corner clip path from the
 * element's current size.
 */
namespace Utilities.UI.UI
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Documents;
    using System.Windows.Input;
    using System.Windows.Media;

    using global::UI.Controls;

    using Utilities.Win32;

    public static class UITool
    {
        /// <summary>
        /// Cached screen scale. An X of 0 means "not measured yet", so the field starts at (0,0).
        /// </summary>
        private static Point dpiScale = new Point(0, 0);

        public static Point DpiScale
        {
            get
            {
                // Once measured, the value stays until the setter assigns a point whose X is 0,
                // which makes the next read measure the screen again. A failed measurement yields
                // (1,1), which is cached like any other result.
                if (dpiScale.X == 0)
                {
                    dpiScale = GetCurrentDIPScale();
                }
                return dpiScale;
            }
            // Lets callers replace the measured scale. Any value with a non-zero X is then
            // returned as it is.
            set => dpiScale = value;
        }

        /// <summary>
        /// 根據目前元件往父層搜尋指定類型，用來判斷目前位於哪個 <br />
        /// View 區域中
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static T FindAncestor<T>(DependencyObject obj)
            where T : DependencyObject
        {
            // The walk starts with obj itself, so obj is returned when it is already a T. It
            // returns null once GetParent reaches the root.
            while (obj != null)
            {
                if (obj is T target)
                {
                    return target;
                }

                obj = VisualTreeHelper.GetParent(obj);
            }

            return null;
        }

        /// <summary>
        /// 子項物件搜尋,基於參考元素往子項找到最接近的元件,先進先出
        /// 如果都找不到會吐出null
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="reference"></param>
        /// <returns></returns>
        public static T FindChild<T>(DependencyObject reference)
            where T : class
        {
            // Breadth-first search. The reference itself is tested first, then its direct children
            // in child-index order, then the grandchildren, so the match returned is the one at
            // the smallest depth.
            var dependQueue = new Queue<DependencyObject>();
            dependQueue.Enqueue(reference);
            while (dependQueue.Count > 0)
            {
                var depend = dependQueue.Dequeue();
                if (depend is T target)
                {
                    return target;
                }

                // Each visited node enqueues all of its visual children. No visited set is kept
                // because the visual tree has no cycles.
                for (int i = 0; i < VisualTreeHelper.GetChildrenCount(depend); i++)
                {
                    dependQueue.Enqueue(VisualTreeHelper.GetChild(depend, i));
                }
            }

            return null;
        }

        private static Point GetCurrentDIPScale()
        {
            // Starts at (1,1), which is returned when any of the native calls below throws.
            Point scalePointWPF = new Point(1, 1);
            try
            {
                // Runs each time the scale is measured, before the screen device context is read.
                NativeSharedMethods.SetProcessDPIAware();
                // GetDC with a zero window handle returns the device context of the whole screen.
                // It is released after both values are read.
                IntPtr screen = NativeSharedMethods.GetDC(IntPtr.Zero);
                int width = GDI.GetDeviceCaps(screen, 88);
                int height = GDI.GetDeviceCaps(screen, 90);
                // Each device value is divided by 96 to give a scale factor: a reading of 144
                // gives 1.5, and a reading of 96 gives 1.0.
                scalePointWPF.X = width / 96f;//dpi
                scalePointWPF.Y = height / 96f;
                NativeSharedMethods.ReleaseDC(IntPtr.Zero, screen);
                return scalePointWPF;
            }
            catch (Exception) { }

            return scalePointWPF;
        }

        /// <summary>
        /// 創建一個TEXT控制項
        /// </summary>
        /// <param name="text">文字描述</param>
        /// <param name="foreground">文字顏色</param>
        /// <returns></returns>
        public static TextBlock CreateTextBlock(string text, Brush foreground, bool isWarp = true)
        {
            // Wrapping is on by default. Passing false leaves the TextBlock default of no
            // wrapping.
            var textBlock = new TextBlock { Text = text, Foreground = foreground };
            if (isWarp)
            {
                textBlock.TextWrapping = TextWrapping.Wrap;
            }

            return textBlock;
        }

        /// <summary>
        /// 處理文字溢位以中間加"..."顯示
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        public static string IsTextTrimCenter(object text)
        {
            // Any argument that is not a TextBlock yields an empty string.
            string strName = "";
            if (text is TextBlock textBlock)
            {
                var title = textBlock.Text;
                Typeface typeface = new Typeface(
                                                 textBlock.FontFamily,
                                                 textBlock.FontStyle,
                                                 textBlock.FontWeight,
                                                 textBlock.FontStretch);
                // Measures the whole title as a single line, using the TextBlock's own font
                // settings and the current thread culture.
                FormattedText flaFormatText = new FormattedText(
                                                                title,
                                                                Thread.CurrentThread.CurrentCulture,
                                                                textBlock.FlowDirection,
                                                                typeface,
                                                                textBlock.FontSize,
                                                                textBlock.Foreground);

                // Trims only when the single-line width exceeds MaxWidth by more than one unit.
                // MaxWidth defaults to infinity, so a TextBlock without a MaxWidth is never
                // trimmed.
                if (textBlock.MaxWidth + 1 < flaFormatText.Width)
                {
                    var str = textBlock.Text;
                    // The front length comes from the text and the end length from the reversed
                    // text. Each is the longest part that fits in (MaxWidth - 10) / 2. Example:
                    // twenty 10-unit characters with MaxWidth 110 are 200 wide, so trimming
                    // applies, each half gets 5 characters, and "abcdefghijklmnopqrst" becomes
                    // "abcde...pqrst".
                    var frontIndex = FindPosition(str, typeface, textBlock);
                    var endIndex = FindPosition(string.Concat(str.ToCharArray().Reverse()), typeface, textBlock);
                    // This method joins with three dots. GetMidTrim uses the single ellipsis
                    // character instead.
                    strName = title.Substring(0, frontIndex) + "..." + title.Substring(title.Length - endIndex, endIndex);
                }
                else
                {
                    strName = title;
                }
            }

            return strName;
        }

        /// <summary>
        /// Same trimming as IsTextTrimCenter, except that the given string is measured against tb's
        /// font and MaxWidth instead of tb.Text. The string is returned unchanged when it fits, and
        /// the halves are joined with "…".
        /// </summary>
        internal static string GetMidTrim(TextBlock tb, string str)
        {
            string result = str;
            Typeface typeface = new Typeface(
                                             tb.FontFamily,
                                             tb.FontStyle,
                                             tb.FontWeight,
                                             tb.FontStretch);
            FormattedText flaFormatText = new FormattedText(
                                                            str,
                                                            Thread.CurrentThread.CurrentCulture,
                                                            tb.FlowDirection,
                                                            typeface,
                                                            tb.FontSize,
                                                            tb.Foreground);

            if (tb.MaxWidth + 1 < flaFormatText.Width)
            {
                var frontIndex = FindPosition(str, typeface, tb);
                var endIndex = FindPosition(string.Concat(str.ToCharArray().Reverse()), typeface, tb);
                result = str.Substring(0, frontIndex) + "…" + str.Substring(str.Length - endIndex, endIndex);
            }

            return result;
        }

        private static int FindPosition(string str, Typeface typeface, TextBlock textBlock)
        {
            // Binary search over prefix lengths 0 to Length-1 for the longest prefix whose width
            // is at most (MaxWidth - 10) / 2. It relies on a prefix never being narrower than a
            // shorter prefix.
            int left = 0;
            int right = str.Length - 1;

            while (left <= right)
            {
                int mid = (left + right) / 2;
                FormattedText midFormattedText = new FormattedText(str.Substring(0, mid),
                                                                   Thread.CurrentThread.CurrentCulture,
                                                                   textBlock.FlowDirection,
                                                                   typeface,
                                                                   textBlock.FontSize,
                                                                   textBlock.Foreground);

                // Trace: ten 10-unit characters with MaxWidth 110 give a budget of 50. mid 4 fits
                // (left 5), mid 7 is too wide (right 6), mid 5 fits (left 6), mid 6 is too wide
                // (right 5). The loop ends with left 6, and the method returns 5.
                if (midFormattedText.Width <= (textBlock.MaxWidth - 10) / 2)
                {
                    left = mid + 1;
                }
                else
                {
                    right = mid - 1;
                }
            }

            // left stays 0 only when the loop never runs, for an empty string, or when even the
            // empty prefix is over budget, which happens when MaxWidth is below 10.
            if (left == 0)
            {
                return -1;
            }

            return left - 1;
        }

        /// <summary>
        /// Wraps each argument in a one-element array. A given weight becomes a one-element weight
        /// array; without one, the weights stay null and the highlight runs keep their inherited
        /// weight.
        /// </summary>
        public static TextBlock CreateColorTextBlock(string message, Brush foreground, Brush higtLightBrush, string mask, string HigtlightText, int? fontWeight = null)
        {
            int[] fontWeights = null;
            if (fontWeight.HasValue)
            {
                fontWeights = new[] { fontWeight.Value };
            }

            return CreateColorTextBlock(message, foreground, higtLightBrush, new[] { mask }, new[] { HigtlightText }, fontWeights: fontWeights);
        }

        /// <summary>
        /// 產生富文本TextBlock,會自已檢查判斷該種樣貌是否存在,供特殊文本顯示使用 <br />
        /// 使用範例 <br />
        /// this.ResultReviewCountMessage.Inlines.Clear(); <br />
        /// string encodeMessages = "編碼文件．共編碼{0}．成功{0}．錯誤．共{0}頁抽驗了{0}"; <br />
        /// string[] mask = { "{0}", "{0}", "{0}", "{0}", "{0}" }; <br />
        /// string[] HigtlightText = { "0", "1", "0", "5", "5" }; <br />
        /// this.ResultReviewCountMessage.Inlines.Add(UITool.CreateColorTextBlock(encodeMessages, mask, new[] { "0", "1", "0", "5", "5" })); <br />
        /// </summary>
        /// <param name="message">使用範例：編碼文件．共編碼{0}．成功{0}．錯誤．共{0}頁抽驗了{0}</param>
        /// <param name="foreground">一般字體顏色</param>
        /// <param name="higtLightBrush">高亮字體顏色</param>
        /// <param name="mask">定義REGION範圍：使用範例： {"{0}", "{0}", "{0}", "{0}", "{0}"}</param>
        /// <param name="HigtlightText">高亮字體內容文本：使用範例： {"0", "1", "0", "5", "5"}</param>
        /// <param name="fontWeights">字號高亮顯示將依定義內容設置</param>
        /// <returns></returns>
        public static TextBlock CreateColorTextBlock(string message, Brush foreground, Brush higtLightBrush, string[] mask, string[] HigtlightText, int[] fontWeights = null)
        {
            var staticTextBlock = new TextBlock();
            staticTextBlock.TextWrapping = TextWrapping.Wrap;
            staticTextBlock.Foreground = foreground;
            // With no mask or no highlight entries, the message is shown as plain text.
            if (mask.Length == 0 || HigtlightText.Length == 0)
            {
                staticTextBlock.Text = message;
                return staticTextBlock;
            }

            // Split cuts at every occurrence of any mask string, so there is always one more piece
            // than there are occurrences: "A{0}B{0}C" with mask {"{0}","{0}"} gives "A", "B", "C".
            string[] list = message.Split(mask, StringSplitOptions.None);
            // Rich text is built only when the message holds at least as many mask occurrences as
            // there are mask entries. Otherwise the whole message is shown as plain text with no
            // highlights.
            if (list.Length > mask.Length)
            {
                for (int i = 0; i < list.Length; i++)
                {
                    staticTextBlock.Inlines.Add(list[i]);
                    // Highlight i is appended after piece i, so with three pieces and three
                    // highlights the last highlight follows the final piece. A null or empty
                    // highlight adds nothing at its position.
                    if (i < HigtlightText.Length)
                    {
                        if (!string.IsNullOrEmpty(HigtlightText[i]))
                        {
                            var tempHigtLightText = new Run();
                            tempHigtLightText.Foreground = higtLightBrush;
                            if (fontWeights != null)
                            {
                                // Weights are indexed in step with the highlights, so fontWeights
                                // needs an entry at every highlighted index. FromOpenTypeWeight
                                // takes values from 1 to 999, for example 700 for bold.
                                tempHigtLightText.FontWeight = FontWeight.FromOpenTypeWeight(fontWeights[i]);
                            }

                            tempHigtLightText.Text = HigtlightText[i];
                            staticTextBlock.Inlines.Add(tempHigtLightText);
                        }
                    }
                }
            }
            else
            {
                staticTextBlock.Text = message;
            }

            return staticTextBlock;
        }

        /// <summary>
        /// 產生富文本TextBlock,會自已檢查判斷該種樣貌是否存在_(按鈕動作),供特殊文本顯示使用<br />
        /// 使用範例 <br />
        /// this.ResultReviewCountMessage.Inlines.Clear(); <br />
        /// string encodeMessages = "編碼文件．共編碼{0}．成功{0}．錯誤．共{0}頁抽驗了{0}"; <br />
        /// string[] mask = { "{0}", "{0}", "{0}", "{0}", "{0}" }; <br />
        /// string[] buttonText = {"0", "1", "0", "5", "5" }; <br />
        /// this.ResultReviewCountMessage.Inlines.Add(UITool.CreateClickTextBlock(encodeMessages,this.Resources["BD000004"] as Brush, mask, buttonText, action)); <br />
        /// private void actionBtnMethod(int data) <br />
        /// { <br />
        ///     MessageBox.Show(data.ToString()); <br />
        /// } <br />
        /// </summary> 
        /// <param name="message">使用範例：編碼文件．共編碼{0}．成功{0}．錯誤．共{0}頁抽驗了{0}</param>
        /// <param name="foreground">一般字體顏色</param>
        /// <param name="mask">定義REGION範圍：使用範例： {"{0}", "{0}", "{0}", "{0}", "{0}"}</param>
        /// <param name="buttonText">按鈕內容文本：使用範例： {"0", "1", "0", "5", "5"}</param>
        /// <param name="action">繫結按鈕命令</param>
        /// <returns></returns>
        public static TextBlock CreateClickTextBlock(string message, Brush foreground, string mask, string buttonText, ICommand action, string buttonStyleKey = "StyleFontButton")
        {
            // Wraps the single mask, text, command and style key in one-element arrays and uses
            // zero margin.
            return CreateClickTextBlock(message, foreground, new[] { mask }, new[] { buttonText }, new[] { action }, new[] { buttonStyleKey });
        }

        /// <summary>
        /// 產生富文本TextBlock,會自已檢查判斷該種樣貌是否存在_(按鈕動作),供特殊文本顯示使用<br />
        /// 使用範例 <br />
        /// this.ResultReviewCountMessage.Inlines.Clear(); <br />
        /// string encodeMessages = "編碼文件．共編碼{0}．成功{0}．錯誤．共{0}頁抽驗了{0}"; <br />
        /// string[] mask = { "{0}", "{0}", "{0}", "{0}", "{0}" }; <br />
        /// string[] buttonText = {"0", "1", "0", "5", "5" }; <br />
        /// this.ResultReviewCountMessage.Inlines.Add(UITool.CreateClickTextBlock(encodeMessages,this.Resources["BD000004"] as Brush, mask, buttonText, action)); <br />
        /// private void actionBtnMethod(int data) <br />
        /// { <br />
        ///     MessageBox.Show(data.ToString()); <br />
        /// } <br />
        /// </summary> 
        /// <param name="message">使用範例：編碼文件．共編碼{0}．成功{0}．錯誤．共{0}頁抽驗了{0}</param>
        /// <param name="foreground">一般字體顏色</param>
        /// <param name="mask">定義REGION範圍：使用範例： {"{0}", "{0}", "{0}", "{0}", "{0}"}</param>
        /// <param name="buttonText">按鈕內容文本：使用範例： {"0", "1", "0", "5", "5"}</param>
        /// <param name="action">繫結按鈕命令</param>
        /// <param name="maskMargin">按鈕邊界</param>
        /// <param name="buttonStyleKey"></param>
        /// <returns></returns>
        public static TextBlock CreateClickTextBlock(string message, Brush foreground, string mask, string buttonText, ICommand action, Thickness maskMargin, string buttonStyleKey = "StyleFontButton")
        {
            // Same as the overload above, but the given margin is passed on to the button.
            return CreateClickTextBlock(message, foreground, new[] { mask }, new[] { buttonText }, new[] { action }, new[] { buttonStyleKey }, maskMargin);
        }

        /// <summary>
        /// 產生富文本TextBlock,會自已檢查判斷該種樣貌是否存在_(按鈕動作),供特殊文本顯示使用<br />
        /// 使用範例 <br />
        /// this.ResultReviewCountMessage.Inlines.Clear(); <br />
        /// string encodeMessages = "編碼文件．共編碼{0}．成功{0}．錯誤．共{0}頁抽驗了{0}"; <br />
        /// string[] mask = { "{0}", "{0}", "{0}", "{0}", "{0}" }; <br />
        /// string[] buttonText = {"0", "1", "0", "5", "5" }; <br />
        /// this.ResultReviewCountMessage.Inlines.Add(UITool.CreateClickTextBlock(encodeMessages,this.Resources["BD000004"] as Brush, mask, buttonText, action)); <br />
        /// private void actionBtnMethod(int data) <br />
        /// { <br />
        ///     MessageBox.Show(data.ToString()); <br />
        /// } <br />
        /// </summary> 
        /// <param name="message">使用範例：編碼文件．共編碼{0}．成功{0}．錯誤．共{0}頁抽驗了{0}</param>
        /// <param name="foreground">一般字體顏色</param>
        /// <param name="mask">定義REGION範圍：使用範例： {"{0}", "{0}", "{0}", "{0}", "{0}"}</param>
        /// <param name="buttonText">按鈕內容文本：使用範例： {"0", "1", "0", "5", "5"}</param>
        /// <param name="action">繫結按鈕命令</param>
        /// <param name="buttonStyleKey"></param>
        /// <returns></returns>
        public static TextBlock CreateClickTextBlock(string message, Brush foreground, string[] mask, string[] buttonText, ICommand[] action, string[] buttonStyleKey)
        {
            // Array overload that uses zero margin for every button.
            return CreateClickTextBlock(message, foreground, mask, buttonText, action, buttonStyleKey, new Thickness(0, 0, 0, 0));
        }

        /// <summary>
        /// 產生富文本TextBlock,會自已檢查判斷該種樣貌是否存在_(按鈕動作),供特殊文本顯示使用<br />
        /// 使用範例 <br />
        /// this.ResultReviewCountMessage.Inlines.Clear(); <br />
        /// string encodeMessages = "編碼文件．共編碼{0}．成功{0}．錯誤．共{0}頁抽驗了{0}"; <br />
        /// string[] mask = { "{0}", "{0}", "{0}", "{0}", "{0}" }; <br />
        /// string[] buttonText = {"0", "1", "0", "5", "5" }; <br />
        /// this.ResultReviewCountMessage.Inlines.Add(UITool.CreateClickTextBlock(encodeMessages,this.Resources["BD000004"] as Brush, mask, buttonText, action)); <br />
        /// private void actionBtnMethod(int data) <br />
        /// { <br />
        ///     MessageBox.Show(data.ToString()); <br />
        /// } <br />
        /// </summary> 
        /// <param name="message">使用範例：編碼文件．共編碼{0}．成功{0}．錯誤．共{0}頁抽驗了{0}</param>
        /// <param name="foreground">一般字體顏色</param>
        /// <param name="mask">定義REGION範圍：使用範例： {"{0}", "{0}", "{0}", "{0}", "{0}"}</param>
        /// <param name="buttonText">按鈕內容文本：使用範例： {"0", "1", "0", "5", "5"}</param>
        /// <param name="action">繫結按鈕命令</param>
        /// <param name="buttonStyleKey"></param>
        /// <param name="maskMargin">按鈕邊界</param>
        /// <returns></returns>
        public static TextBlock CreateClickTextBlock(string message, Brush foreground, string[] mask, string[] buttonText, ICommand[] action, string[] buttonStyleKey, Thickness maskMargin)
        {
            var staticTextBlock = new TextBlock();
            staticTextBlock.TextWrapping = TextWrapping.Wrap;
            staticTextBlock.Foreground = foreground;
            // A null array or an empty message gives a block with just the message text. Empty
            // arrays are handled the same way below.
            if (mask == null || buttonText == null || action == null || string.IsNullOrEmpty(message))
            {
                staticTextBlock.Text = message;
                return staticTextBlock;
            }

            if (mask.Length == 0 || buttonText.Length == 0 || action.Length == 0)
            {
                staticTextBlock.Text = message;
                return staticTextBlock;
            }

            string[] list = message.Split(mask, StringSplitOptions.None);
            // Unlike CreateColorTextBlock, this also accepts one fewer occurrence than there are
            // mask entries. For example, with one mask entry and a message that lacks it, the
            // single piece is the whole message and a button is still appended after it.
            if (list.Length >= mask.Length)
            {
                for (int i = 0; i < list.Length; i++)
                {
                    staticTextBlock.Inlines.Add(list[i]);

                    // Button i follows piece i whenever both a text and a command exist at index
                    // i. Pieces beyond either array stay plain text.
                    if (i < buttonText.Length && i < action.Length)
                    {
                        Button mybtn = null;
                        // When there is one style key per mask entry, each button gets its own
                        // key. Otherwise every button uses the first key, so a one-key array
                        // styles all buttons alike.
                        if (buttonStyleKey.Length == mask.Length)
                        {
                            mybtn = CreateReviewBtn(buttonStyleKey[i]);
                        }
                        else
                        {
                            mybtn = CreateReviewBtn(buttonStyleKey[0]);
                        }

                        // The same margin is applied to every button.
                        mybtn.Margin = maskMargin;
                        mybtn.Content = buttonText[i];
                        mybtn.Command = action[i];

                        // The InlineUIContainer lets the button flow with the text, and the center
                        // baseline aligns it vertically within the line.
                        InlineUIContainer inlineUIContainer = new InlineUIContainer(mybtn)
                        {
                            BaselineAlignment = BaselineAlignment.Center
                        };
                        staticTextBlock.Inlines.Add(inlineUIContainer);
                    }
                }
            }
            else
            {
                staticTextBlock.Text = message;
            }

            return staticTextBlock;
        }

        /// <summary>
        /// 產生富文本TextBlock,會自動檢查判斷該種樣貌是否存在_(按鈕動作),供特殊文本顯示使用<br />
        /// 使用範例 <br />
        /// this.ResultReviewCountMessage.Inlines.Clear(); <br />
        /// string encodeMessages = "編碼文件．共編碼{0}．成功{0}．錯誤．共{0}頁抽驗了{0}"; <br />
        /// string[] mask = { "{0}", "{0}", "{0}", "{0}", "{0}" }; <br />
        /// string[] buttonText = {"0", "1", "0", "5", "5" }; <br />
        /// this.ResultReviewCountMessage.Inlines.Add(UITool.CreateClickTextBlock(encodeMessages,this.Resources["BD000004"] as Brush, mask, buttonText, action)); <br />
        /// private void actionBtnMethod(int data) <br />
        /// { <br />
        ///     MessageBox.Show(data.ToString()); <br />
        /// } <br />
        /// </summary> 
        /// <param name="message">使用範例：編碼文件．共編碼{0}．成功{0}．錯誤．共{0}頁抽驗了{0}</param>
        /// <param name="foreground">一般字體顏色</param>
        /// <param name="mask">定義REGION範圍：使用範例： {"{0}", "{0}", "{0}", "{0}", "{0}"}</param>
        /// <param name="buttonText">按鈕內容文本：使用範例： {"0", "1", "0", "5", "5"}</param>
        /// <param name="action">繫結按鈕命令</param>
        /// <param name="buttonStyleKey"></param>
        /// <returns></returns>
        public static TextBlock CreateClickTextBlockHyperlink(string message, Brush foreground, string mask, string buttonText, ICommand action, string buttonStyleKey)
        {
            return CreateClickTextBlockHyperlink(message, foreground, new[] { mask }, new[] { buttonText }, new[] { action }, new[] { buttonStyleKey });
        }

        /// <summary>
        /// 產生富文本TextBlock,會自動檢查判斷該種樣貌是否存在_(按鈕動作),供特殊文本顯示使用<br />
        /// 使用範例 <br />
        /// this.ResultReviewCountMessage.Inlines.Clear(); <br />
        /// string encodeMessages = "編碼文件．共編碼{0}．成功{0}．錯誤．共{0}頁抽驗了{0}"; <br />
        /// string[] mask = { "{0}", "{0}", "{0}", "{0}", "{0}" }; <br />
        /// string[] buttonText = {"0", "1", "0", "5", "5" }; <br />
        /// this.ResultReviewCountMessage.Inlines.Add(UITool.CreateClickTextBlock(encodeMessages,this.Resources["BD000004"] as Brush, mask, buttonText, action)); <br />
        /// private void actionBtnMethod(int data) <br />
        /// { <br />
        ///     MessageBox.Show(data.ToString()); <br />
        /// } <br />
        /// </summary> 
        /// <param name="message">使用範例：編碼文件．共編碼{0}．成功{0}．錯誤．共{0}頁抽驗了{0}</param>
        /// <param name="foreground">一般字體顏色</param>
        /// <param name="mask">定義REGION範圍：使用範例： {"{0}", "{0}", "{0}", "{0}", "{0}"}</param>
        /// <param name="buttonText">按鈕內容文本：使用範例： {"0", "1", "0", "5", "5"}</param>
        /// <param name="action">繫結按鈕命令</param>
        /// <param name="buttonStyleKey"></param>
        /// <returns></returns>
        public static TextBlock CreateClickTextBlockHyperlink(string message, Brush foreground, string[] mask, string[] buttonText, ICommand[] action, string[] buttonStyleKey)
        {
            // Splits with the same rules as the array CreateClickTextBlock: at least as many
            // pieces as mask entries, and a style key per mask entry or else the first key. Each
            // clickable part here is a styled Run inside a Hyperlink, and no margin is applied.
            var staticTextBlock = new TextBlock();
            staticTextBlock.TextWrapping = TextWrapping.Wrap;
            staticTextBlock.Foreground = foreground;
            if (mask == null || buttonText == null || action == null || string.IsNullOrEmpty(message))
            {
                staticTextBlock.Text = message;
                return staticTextBlock;
            }

            if (mask.Length == 0 || buttonText.Length == 0 || action.Length == 0)
            {
                staticTextBlock.Text = message;
                return staticTextBlock;
            }

            string[] list = message.Split(mask, StringSplitOptions.None);
            if (list.Length >= mask.Length)
            {
                for (int i = 0; i < list.Length; i++)
                {
                    staticTextBlock.Inlines.Add(list[i]);

                    if (i < buttonText.Length && i < action.Length)
                    {
                        Run mybtn = null;
                        if (buttonStyleKey.Length == mask.Length)
                        {
                            mybtn = CreateReviewRun(buttonStyleKey[i]);
                        }
                        else
                        {
                            mybtn = CreateReviewRun(buttonStyleKey[0]);
                        }

                        mybtn.Text = buttonText[i];
                        // A null TextDecorations removes the hyperlink underline.
                        Hyperlink hl = new Hyperlink(mybtn)
                        {
                            TextDecorations = null
                        };
                        hl.Command = action[i];

                        // Binds the hyperlink's Foreground to the run's Foreground, so the link
                        // shows the color set by the run's style instead of its own.
                        var myBinding = new Binding();
                        myBinding.Path = new PropertyPath(TextElement.ForegroundProperty);
                        myBinding.Source = mybtn;
                        BindingOperations.SetBinding(hl, TextElement.ForegroundProperty, myBinding);

                        staticTextBlock.Inlines.Add(hl);
                    }
                }
            }
            else
            {
                staticTextBlock.Text = message;
            }

            return staticTextBlock;
        }

        /// <summary>
        /// 檢查點擊按鈕
        /// </summary>
        /// <param name="styleName"></param>
        /// <returns></returns>
        public static Button CreateReviewBtn(string styleName)
        {
            // A style key that is not found in the application resources leaves the button's
            // default style. Application.Current must exist, so this needs a running WPF
            // application.
            var myButton = new global::UI.Controls.Controls.IElement.IButtonBase();
            if (Application.Current.TryFindResource(styleName) is Style style)
            {
                myButton.Style = style;
            }

            myButton.ITextDecorationHover = null;
            myButton.VerticalAlignment = VerticalAlignment.Bottom;

            return myButton;
        }

        public static Run CreateReviewRun(string styleName)
        {
            // Uses the same resource lookup as CreateReviewBtn. A missing key leaves an unstyled
            // Run.
            var myButton = new Run();
            if (Application.Current.TryFindResource(styleName) is Style style)
            {
                myButton.Style = style;
            }

            return myButton;
        }

        public static T FindVisualParent<T>(DependencyObject i_dp, DependencyObject tagetParent = null)
            where T : DependencyObject
        {
            // The first step below finds the parent. i_dp itself is never tested against T.
            if (i_dp == null)
            {
                return null;
            }

            DependencyObject dp = null;

            // A FrameworkElement prefers its logical parent and falls back to its visual parent. A
            // FrameworkContentElement with no logical parent ends the search, because
            // VisualTreeHelper.GetParent accepts only Visual or Visual3D. Any other object tries
            // its visual parent, and an exception leaves dp null.
            if (i_dp is FrameworkElement fe)
            {
                if (fe.Parent != null)
                {
                    dp = fe.Parent;
                }
                else
                {
                    dp = VisualTreeHelper.GetParent(i_dp);
                }
            }
            else if (i_dp is FrameworkContentElement fce)
            {
                if (fce.Parent != null)
                {
                    dp = fce.Parent;
                }
                else
                {
                    return null;
                }
            }
            else
            {
                try
                {
                    dp = VisualTreeHelper.GetParent(i_dp);
                }
                catch (Exception)
                {
                }
            }

            while (dp != null)
            {
                if (dp is T dpp)
                {
                    // A T is accepted when no target is given, when it equals the target, or when
                    // its Name equals the target's Name. So with a target, any T with the same
                    // name, such as a second element also named "Root", is returned.
                    if (tagetParent == null || tagetParent.Equals(dp) || (tagetParent as FrameworkElement).Name.Equals((dp as FrameworkElement).Name))
                    {
                        return dpp;
                    }
                }

                // Each step up tries the logical parent of a FrameworkElement, then that of a
                // FrameworkContentElement, then the visual parent. An exception from GetParent
                // ends the walk with null.
                if ((dp as FrameworkElement)?.Parent != null)
                {
                    dp = (dp as FrameworkElement).Parent;
                }
                else if ((dp as FrameworkContentElement)?.Parent != null)
                {
                    dp = (dp as FrameworkContentElement).Parent;
                }
                else
                {
                    try
                    {
                        dp = VisualTreeHelper.GetParent(dp);
                    }
                    catch (Exception)
                    {
                        dp = null;
                    }
                }
            }

            return null;
        }

        public static T FindVisualChild<T>(DependencyObject obj, Expression<Func<T, bool>> expression = null)
            where T : DependencyObject
        {
            // Depth-first pre-order search over visual children. obj itself is not tested, and the
            // first descendant in child order that is a T and passes the optional predicate is
            // returned.
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                var child = VisualTreeHelper.GetChild(obj, i);

                if (child != null && child is T)
                {
                    if (expression == null)
                    {
                        return (T)child;
                    }

                    // The expression is compiled again for every T child visited.
                    var function = expression.Compile();
                    if (function((T)child))
                    {
                        return (T)child;
                    }

                    // A T that fails the predicate is still searched below, so a match inside it
                    // is found before any later sibling.
                    var childItem = FindVisualChild<T>(child, expression);
                    if (childItem != null)
                    {
                        return childItem;
                    }
                }
                else
                {
                    // Children that are not T are searched recursively in the same order.
                    var childOfChild = FindVisualChild<T>(child, expression);
                    if (childOfChild != null)
                    {
                        return childOfChild;
                    }
                }
            }

            return null;
        }

        public static TextBlock CreateTextBlock(string text, int point, Brush foreground)
        {
            // Prefixes the text with its number, for example point 3 gives "3. text". The top
            // margin of 6 separates numbered items.
            var textBlock = new TextBlock()
            {
                Text = $"{point}. " + text,
                Foreground = foreground,
                TextWrapping = TextWrapping.Wrap,
                Margin = new Thickness(0, 6, 0, 0),
                FontSize = 13
            };
            // Item 1 gets zero margin so the list starts flush with its container.
            if (point == 1)
            {
                textBlock.Margin = new Thickness(0, 0, 0, 0);
            }

            return textBlock;
        }

        public static Brush GetBrushFromControl(FrameworkElement fr, Point? p = null)
        {
            if (fr == null)
            {
                // A null element gives a transparent brush instead of null.
                return Brushes.Transparent;
            }
            else
            {
                // A Control without a background gets Transparent assigned. This changes the
                // control itself, not only the brush.
                if (fr is Control && (fr as Control).Background == null)
                {
                    (fr as Control).Background = Brushes.Transparent;
                }

                // Stretch None paints the element at its natural size instead of scaling it to the
                // painted area. The VisualBrush returned here keeps showing fr, so later changes
                // to fr appear through it.
                var b = new VisualBrush(fr) { Stretch = Stretch.None };
                using (DrawingContext c = new DrawingVisual().RenderOpen())
                {
                    if (p == null)
                    {
                        c.DrawRectangle(b, null, new Rect(0, 0, fr.ActualWidth, fr.ActualHeight));
                    }
                    else
                    {
                        var topLeft = p.Value;
                        c.DrawRectangle(b, null, new Rect(topLeft.X, topLeft.Y, fr.ActualWidth - topLeft.X, fr.ActualHeight - topLeft.Y));
                    }

                    c.Close();
                }

                return b;
            }
        }

        /// <summary>
        /// 直接把圆角剪进去
        /// </summary>
        /// <param name="element">需要圆角的元素</param>
        /// <param name="round">圆角大小(正方形边长)</param>
        public static void Clip(FrameworkElement element, double round)
        {
            // Applies a uniform corner radius with no border inset.
            Clip(element, new CornerRadius(round), 0);
        }

        /// <summary>
        /// 直接把圆角剪进去
        /// </summary>
        /// <param name="element">需要圆角的元素</param>
        /// <param name="round">圆角大小(正方形边长)</param>
        public static void Clip(FrameworkElement element, CornerRadius round, double borderThickness = 0)
        {
            FrameworkElement frameworkElement = element;
            // Builds a rounded rectangle, inset by borderThickness on every side, as the element's
            // clip path.
            var g = new PathGeometry();
            var pf = new PathFigure
            {
                StartPoint = new Point(borderThickness, borderThickness + round.TopLeft)
            };
            g.Figures.Add(pf);
            // The clip is assigned before its segments are added. The new geometry is not frozen,
            // so the segments added afterwards still shape the clip.
            frameworkElement.Clip = g;

            var actualWidth = frameworkElement.ActualWidth;
            var actualHeight = frameworkElement.ActualHeight;
            // Before layout, ActualWidth and ActualHeight are 0, so the explicit Width and Height
            // are used; those are NaN unless set. The size is read only once, so later resizing
            // does not update the clip.
            if (actualWidth == 0)
            {
                actualWidth = element.Width;
            }

            if (actualHeight == 0)
            {
                actualHeight = element.Height;
            }

            // Each corner is a Bézier curve whose first control point is its start point and whose
            // second is the box corner, so the curve bends toward the square corner. Trace for
            // 100×50, radius 10, border 0: start (0,10), curve to (10,0), line to (90,0), curve to
            // (100,10), line to (100,40), curve to (90,50), line to (10,50), curve to (0,40).
            pf.Segments.Add(new BezierSegment(new Point(borderThickness, borderThickness + round.TopLeft), new Point(borderThickness, borderThickness), new Point(round.TopLeft + borderThickness, borderThickness), true));
            pf.Segments.Add(new LineSegment { Point = new Point(actualWidth - round.TopRight - borderThickness, borderThickness) });
            pf.Segments.Add(new BezierSegment(new Point(actualWidth - round.TopRight - borderThickness, borderThickness), new Point(actualWidth - borderThickness, borderThickness), new Point(actualWidth - borderThickness, round.TopRight + borderThickness), true));
            pf.Segments.Add(new LineSegment { Point = new Point(actualWidth - borderThickness, actualHeight - round.BottomRight - borderThickness) });
            pf.Segments.Add(new BezierSegment(new Point(actualWidth - borderThickness, actualHeight - round.BottomRight - borderThickness), new Point(actualWidth - borderThickness, actualHeight - borderThickness), new Point(actualWidth - round.BottomRight - borderThickness, actualHeight - borderThickness), true));
            pf.Segments.Add(new LineSegment { Point = new Point(round.BottomLeft + borderThickness, actualHeight - borderThickness) });
            pf.Segments.Add(new BezierSegment(new Point(round.BottomLeft + borderThickness, actualHeight - borderThickness), new Point(borderThickness, actualHeight - borderThickness), new Point(borderThickness, actualHeight - round.BottomLeft - borderThickness), true));
            // The figure is not marked closed, but filling it for the clip joins the last point
            // back to the start point.
            pf.Segments.Add(new LineSegment { Point = new Point(borderThickness, round.BottomRight + borderThickness) });
        }

        public static double GetTextBlockLength(TextBlock tb)
        {
            // Measures tb.Text as one unwrapped line with tb's font settings. MaxWidth and
            // wrapping are ignored, so the result can exceed the rendered width.
            Typeface typeface = new Typeface(
                                             tb.FontFamily,
                                             tb.FontStyle,
                                             tb.FontWeight,
                                             tb.FontStretch);

            FormattedText txt = new FormattedText(
                                                  tb.Text,
                                                  Thread.CurrentThread.CurrentCulture,
                                                  tb.FlowDirection,
                                                  typeface,
                                                  tb.FontSize,
                                                  tb.Foreground);
            return txt.Width;
        }

        public static double GetFormatTextLength(string text, double fontSize, Typeface tf)
        {
            // Uses left-to-right flow and a black brush. The brush does not affect the measured
            // width.
            FormattedText txt = new FormattedText(
                                                  text,
                                                  Thread.CurrentThread.CurrentCulture,
                                                  FlowDirection.LeftToRight,
                                                  tf,
                                                  fontSize,
                                                  Brushes.Black);
            return txt.Width;
        }

        #region Color

        /// <summary>
        /// 将wpf颜色转换为十六进制颜色字符串
        /// </summary>
        /// <param name="color">wpf颜色</param>
        /// <param name="includeAlpha">透明度</param>
        /// <returns>颜色数值字母表示（如 #FF3D3D3D)</returns>
        public static string ToHexString(this System.Windows.Media.Color color, bool includeAlpha = false)
        {
            // Each channel is written as two uppercase hex digits. For example, A=255 and R=G=B=61
            // give "#3D3D3D", or "#FF3D3D3D" with alpha included.
            if (includeAlpha)
            {
                return $"#{color.A:X2}{color.R:X2}{color.G:X2}{color.B:X2}";
            }

            return $"#{color.R:X2}{color.G:X2}{color.B:X2}";
        }
        #endregion
    }
}
