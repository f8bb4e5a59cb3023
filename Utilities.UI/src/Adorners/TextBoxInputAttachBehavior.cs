/*
 * Adds attached properties that restrict and normalise what a text box holds. Setting
 * InputKeyFilter hooks text and key input, so matching characters are rejected and Enter commits;
 * setting TextFilter hooks loss of focus to commit; IncreaseNumber hooks the mouse wheel to step a
 * numeric value. A commit trims the text to its first TextFilter match, clamps whole numbers to
 * MinNumber and MaxNumber, formats the result with StringFormat and pushes it to the binding
 * source. One lazily created instance owns every handler and reads each box's settings from the
 * sender.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Utilities.UI.Adorners
{
    public class TextBoxInputAttachBehavior : DependencyObject
    {
        public static readonly DependencyProperty IncreaseNumberProperty = DependencyProperty.RegisterAttached(
            "IncreaseNumber", typeof(bool), typeof(TextBoxInputAttachBehavior), new UIPropertyMetadata(OnIncreaseNumberChanged));

        /// <summary>
        /// Regex naming characters to reject while typing; a null value unhooks the filter.
        /// </summary>
        public static readonly DependencyProperty InputKeyFilterProperty = DependencyProperty.RegisterAttached(
            "InputKeyFilter", typeof(string), typeof(TextBoxInputAttachBehavior), new UIPropertyMetadata(OnInputFilterChanged));

        /// <summary>
        /// Regex whose first match is kept on commit; a null or whitespace value unhooks the
        /// focus-loss handling.
        /// </summary>
        public static readonly DependencyProperty TextFilterProperty = DependencyProperty.RegisterAttached(
            "TextFilter", typeof(string), typeof(TextBoxInputAttachBehavior), new UIPropertyMetadata(OnTextFilterChanged));

        /// <summary>
        /// Composite format applied to the committed value; the default "{0}" leaves it unchanged.
        /// </summary>
        public static readonly DependencyProperty StringFormatProperty =
            DependencyProperty.RegisterAttached("StringFormat", typeof(string), typeof(TextBoxInputAttachBehavior), new PropertyMetadata("{0}"));

        public static readonly DependencyProperty MinNumberProperty =
            DependencyProperty.RegisterAttached("MinNumber", typeof(double), typeof(TextBoxInputAttachBehavior), new PropertyMetadata(-1d));

        /// <summary>
        /// On commit, -1 means no bound for either MinNumber or MaxNumber.
        /// </summary>
        public static readonly DependencyProperty MaxNumberProperty =
            DependencyProperty.RegisterAttached("MaxNumber", typeof(double), typeof(TextBoxInputAttachBehavior), new PropertyMetadata(-1d));

        /// <summary>
        /// Shared by all text boxes, so handlers must take their settings from the sender, never
        /// from fields.
        /// </summary>
        private static TextBoxInputAttachBehavior _instance;

        private static void OnTextFilterChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue is string s && !string.IsNullOrWhiteSpace(s))
            {
                if (_instance == null)
                    _instance = new TextBoxInputAttachBehavior();

                _instance.RegisterTextFilter(d as TextBoxBase);
            }
            else
            {
                _instance?.UnRegisterTextFilter(d as TextBoxBase);
            }
        }

        private static void OnIncreaseNumberChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue is bool newValue)
            {
                if (_instance == null)
                    _instance = new TextBoxInputAttachBehavior();

                // True subscribes the wheel handler and false removes it.
                _instance.AttachIncrease(d as TextBoxBase, newValue);
            }
        }

        private static void OnInputFilterChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue != null)
            {
                if (_instance == null)
                    _instance = new TextBoxInputAttachBehavior();

                _instance.RegisterFilter(d as TextBoxBase);
            }
            else
            {
                _instance?.UnRegisterFilter(d as TextBoxBase);
            }
        }

        private void RegisterFilter(TextBoxBase boxBase)
        {
            boxBase.PreviewTextInput += BoxBase_PreviewTextInput;
            // Enter-to-commit lives in the key-down handler, so it is active only while
            // InputKeyFilter is set, whether or not TextFilter is.
            boxBase.PreviewKeyDown += BoxBase_PreviewKeyDown;
        }

        private void RegisterTextFilter(TextBoxBase boxBase)
        {
            boxBase.TextChanged += BoxBase_TextChanged;
            boxBase.LostFocus += BoxBase_LostFocus;
        }

        private void BoxBase_LostFocus(object sender, RoutedEventArgs e)
        {
            if (sender is TextBoxBase tb)
                CheckAndCommit(tb);
        }

        private void UnRegisterTextFilter(TextBoxBase boxBase)
        {
            boxBase.TextChanged -= BoxBase_TextChanged;
            boxBase.LostFocus -= BoxBase_LostFocus;
        }

        private void BoxBase_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (e.Changes.Count > 0)
            {
            }
        }

        private void BoxBase_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // The pattern is rebuilt from the box's own property on each input, so changes take
            // effect at once. A match marks the event handled and the text is not inserted; for
            // example, "[^0-9]" lets only digits through.
            var reg = new System.Text.RegularExpressions.Regex((sender as DependencyObject).GetValue(InputKeyFilterProperty).ToString());

            e.Handled = reg.IsMatch(e.Text);
        }

        private void UnRegisterFilter(TextBoxBase boxBase)
        {
            boxBase.PreviewTextInput -= BoxBase_PreviewTextInput;
            boxBase.PreviewKeyDown -= BoxBase_PreviewKeyDown;
            boxBase.TextChanged -= BoxBase_TextChanged;
        }

        private void AttachIncrease(TextBoxBase textBoxBase, bool rel)
        {
            if (rel)
                textBoxBase.PreviewMouseWheel += TextBox_PreviewMouseWheel;
            else
                textBoxBase.PreviewMouseWheel -= TextBox_PreviewMouseWheel;
        }

        private void BoxBase_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (sender is TextBoxBase tb)
            {
                // Deleting the last remaining character sets an empty string directly and swallows
                // the key.
                if (e.Key == Key.Back && tb.GetValue(TextBox.TextProperty)?.ToString().Length == 1)
                {
                    tb.SetValue(TextBox.TextProperty, "");
                    e.Handled = true;
                }

                if (e.Key == Key.Enter)
                {
                    CheckAndCommit(tb);
                }
            }
        }

        /// <summary>
        /// Normalises the text and pushes it to the source. Example with TextFilter "\d+" and
        /// MaxNumber 100: "abc250" matches "250", clamps to 100 and becomes "100"; "abc" has no
        /// match and becomes the format of "0".
        /// </summary>
        private void CheckAndCommit(TextBoxBase tb)
        {
            var input = tb.GetValue(TextBox.TextProperty)?.ToString();
            var inputFormat = tb.GetValue(StringFormatProperty)?.ToString();
            var output = string.Format(inputFormat, "0");
            // Without a TextFilter, for instance when Enter arrives through InputKeyFilter alone,
            // this pattern matches the whole text, so only clamping and formatting apply.
            var reg = new Regex(tb.GetValue(TextFilterProperty)?.ToString() ?? "[\\s\\S]*");
            if (reg.IsMatch(input))
            {
                output = reg.Match(input).Value;
            }
            else
            {
                output = string.Format(inputFormat, "0");
            }

            var max = (double)tb.GetValue(MaxNumberProperty);
            var min = (double)tb.GetValue(MinNumberProperty);

            var number = 0;
            // Only whole numbers are clamped and reformatted; "12.5" fails parsing and is kept
            // exactly as matched, with no bounds applied.
            if (int.TryParse(output, out number))
            {
                if (max != -1)
                    number = (int)Math.Min(max, number);

                if (min != -1)
                    number = (int)Math.Max(min, number);

                output = String.Format(inputFormat, number);
            }

            // Writing only on change avoids a needless text update, while the source is updated
            // either way, so every Enter or focus loss commits.
            if (!output.Equals(input))
                tb.SetValue(TextBox.TextProperty, output);
            tb.GetBindingExpression(TextBox.TextProperty)?.UpdateSource();
        }

        private void TextBox_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (sender is TextBoxBase tb)
            {
                var val = tb.GetValue(TextBox.TextProperty)?.ToString();
                // Empty text is not taken as zero, so the wheel does nothing until there is a
                // number.
                if (string.IsNullOrEmpty(val)) return;

                var number = 0d;
                // Only the left Ctrl key selects the larger step of WheelScrollLines; otherwise
                // the step is 1.
                var isCtrl = Keyboard.IsKeyDown(Key.LeftCtrl);
                if (double.TryParse(val, out number))
                {
                    if (e.Delta > 0)
                    {
                        number += isCtrl ? SystemParameters.WheelScrollLines : 1;
                    }
                    else
                    {
                        number -= isCtrl ? SystemParameters.WheelScrollLines : 1;
                    }

                    // MinNumber is applied as given, so its default -1 acts as a floor here, while
                    // MaxNumber treats -1 as unbounded. Example: "5" with Min 0 and Max 10, and
                    // Ctrl held with 3 wheel lines, goes to 8 on one notch up, then 11 clamps to
                    // 10.
                    var min = Math.Max((double)tb.GetValue(MinNumberProperty), number);
                    var max = (double)tb.GetValue(MaxNumberProperty);
                    number = max == -1 ? min : Math.Min(max, min);
                    // Marking the wheel event handled stops it from also scrolling surrounding
                    // content.
                    e.Handled = true;
                    tb.SetValue(TextBox.TextProperty, number.ToString());
                    tb.GetBindingExpression(TextBox.TextProperty)?.UpdateSource();
                }
            }
        }

        public static string GetInputKeyFilter(DependencyObject obj)
        {
            return (string)obj.GetValue(InputKeyFilterProperty);
        }

        public static void SetInputKeyFilter(DependencyObject obj, string value)
        {
            obj.SetValue(InputKeyFilterProperty, value);
        }

        public static string GetTextFilter(DependencyObject obj)
        {
            return (string)obj.GetValue(TextFilterProperty);
        }

        public static void SetTextFilter(DependencyObject obj, string value)
        {
            obj.SetValue(TextFilterProperty, value);
        }

        public static double GetMaxNumber(DependencyObject obj)
        {
            return (double)obj.GetValue(MaxNumberProperty);
        }

        public static void SetMaxNumber(DependencyObject obj, double value)
        {
            obj.SetValue(MaxNumberProperty, value);
        }

        public static string GetStringFormat(DependencyObject obj)
        {
            return (string)obj.GetValue(StringFormatProperty);
        }

        public static void SetStringFormat(DependencyObject obj, string value)
        {
            obj.SetValue(StringFormatProperty, value);
        }

        public static double GetMinNumber(DependencyObject obj)
        {
            return (double)obj.GetValue(MinNumberProperty);
        }

        public static void SetMinNumber(DependencyObject obj, double value)
        {
            obj.SetValue(MinNumberProperty, value);
        }

        public static bool GetIncreaseNumber(DependencyObject obj)
        {
            return (bool)obj.GetValue(IncreaseNumberProperty);
        }

        public static void SetIncreaseNumber(DependencyObject obj, bool value)
        {
            obj.SetValue(IncreaseNumberProperty, value);
        }
    }
}
