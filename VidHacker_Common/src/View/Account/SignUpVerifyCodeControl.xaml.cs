/*
 * Code-behind for a row of one-character code boxes inside Part_CodePanel. On load, each box gets
 * the key, text and focus handlers and has its input method turned off. Focusing a box selects its
 * character, so typing a digit or letter replaces it. Backspace or Delete in an empty box moves
 * back to the previous box. Other keys are blocked.
 */
using UI.Controls.Controls.IElement;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace VidHacker_Common.View.Account
{
    /// <summary>
    /// SignUpVerifyCodeControl.xaml 的交互逻辑
    /// </summary>
    public partial class SignUpVerifyCodeControl
    {
        /// <summary>
        /// Box that last got focus; key handling acts on it rather than on the event sender.
        /// </summary>
        ITextBoxBase focusedTextBox;
        public SignUpVerifyCodeControl()
        {
            InitializeComponent();
            
            Loaded += SignUpVerifyCodeControl_Loaded;
        }

        private void SignUpVerifyCodeControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Input starts in the first box; every child is treated as an ITextBoxBase when
            // handlers are attached.
            Part_CodePanel.Children[0].Focus();

            for(int i=0;i< Part_CodePanel.Children.Count; i++)
            {
                ITextBoxBase editor = Part_CodePanel.Children[i] as ITextBoxBase;
                editor.TextChanged += ITextBoxBase_TextChanged;
                editor.PreviewKeyDown += ITextBoxBase_PreviewKeyDown;
                editor.GotFocus += TextBox_GotFocus;
                editor.SetValue(InputMethod.IsInputMethodEnabledProperty, false);
            }
        }

        /// <summary>
        /// Builds six boxes, each limited to one character, with Tag and grid column both set to
        /// its position 0 to 5 and IsEnabled bound to the data context's IsEnabled.
        /// </summary>
        private void InitCodePanel()
        {
            for(int i=0; i<6;i++)
            {
                ITextBoxBase editor = new ITextBoxBase() {
                    Tag = i,
                    MaxLength = 1
                };
                
                editor.SetValue(Grid.ColumnProperty, i);
                editor.TextChanged += ITextBoxBase_TextChanged;
                editor.PreviewKeyDown += ITextBoxBase_PreviewKeyDown;
                editor.GotFocus += TextBox_GotFocus;
                editor.SetValue(InputMethod.IsInputMethodEnabledProperty, false);
                editor.SetBinding(IsEnabledProperty, new System.Windows.Data.Binding("IsEnabled"));

                Part_CodePanel.Children.Add(editor);
            }
        }

        private void TextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            focusedTextBox = sender as ITextBoxBase;
            // Selecting the single character means the next typed character overwrites it.
            focusedTextBox.Select(0, 1);
        }

        private void ITextBoxBase_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (focusedTextBox == null)
                return;

            // Tab passes through so normal focus navigation still works.
            if (e.Key == Key.Tab)
                return;
            Key key = e.Key;
            // With an IME active, the real key is reported in ImeProcessedKey.
            if (key == Key.ImeProcessed)
                key = e.ImeProcessedKey;

            // Digits and letters clear the box and stay unhandled, so the keystroke itself types
            // the new character; pressing 7 in a box holding 3 leaves 7.
            if ((key >= Key.D0 && key <= Key.D9) || (key >= Key.NumPad0 && key <= Key.NumPad9) || (key >=Key.A && key<=Key.Z ))
            {
                focusedTextBox.Text = "";
                return ;
            }

            switch (key)
            {
                case Key.Delete:
                case Key.Back:
                    {
                        if (String.IsNullOrEmpty(focusedTextBox.Text))
                        {
                            // The position comes from the box's Tag, which must hold an integer;
                            // the box at index 0 has no previous box.
                            int index = int.Parse(focusedTextBox.Tag.ToString());
                            if (index == 0)
                                return;

                            if (String.IsNullOrEmpty(focusedTextBox.Text))
                            {
                                ITextBoxBase target = Part_CodePanel.Children[index - 1] as ITextBoxBase;
                                target.Focus();
                                if (!String.IsNullOrEmpty(target.Text))
                                {
                                    // Selecting the previous box's last character lets the next
                                    // Backspace delete it.
                                    target.Select(target.Text.Length - 1, 1);
                                }
                            }
                        }
                    }
                    break;
                default:
                    // All other keys, such as arrows or punctuation, are swallowed.
                    e.Handled = true;
                    break;

            }  
        }


        private void ITextBoxBase_TextChanged(object sender, TextChangedEventArgs e)
        {

        }

        private void CheckCode(int index)
        {
           
        }
    }
}
