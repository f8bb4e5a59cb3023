/*
 * Lets the user type a six-digit code into six single-character boxes and keeps the AuthCode
 * dependency property in step with them. KeyDown saves the box's text in oldText before the key
 * takes effect and handles Backspace and the arrow keys. TextChanged then checks the new text
 * against a single-digit pattern, putting oldText back when it fails and moving focus on when it
 * passes. After each change GetAuthCode rebuilds the code from the boxes in order, and
 * SetBorderColor picks the border brush by whether the box is empty.
 */
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using UI.Controls.Controls.IElement;

namespace Resource.Controls
{
    /// <summary>
    /// Interaction logic for AuthCodeControl.xaml
    /// </summary>
    public partial class AuthCodeControl : UserControl
    {

        /// <summary>
        /// Holds the digits collected so far and is empty by default; GetAuthCode overwrites it
        /// after every text change, so a value set from outside lasts only until the next edit.
        /// </summary>
        public static readonly DependencyProperty AuthCodeProperty =
            DependencyProperty.Register("AuthCode", typeof(string), typeof(AuthCodeControl), new PropertyMetadata(""));

        public string AuthCode
        {
            get { return (string)(GetValue(AuthCodeProperty)); }
            set { SetValue(AuthCodeProperty, value); }
        }

        public AuthCodeControl()
        {
            InitializeComponent();
            // The first box is focused once the control has loaded, so typing can start without a
            // click.
            Loaded += AuthCodeControl_Loaded;
        }

        private void AuthCodeControl_Loaded(object sender, RoutedEventArgs e)
        {
            TextFirst1.Focus();
        }

        private void TextBox_KeyDown(object sender, KeyEventArgs e)
        {
            var textbox = sender as ITextBoxBase;
            // Saved on every key press, before the typed character reaches the box, so TextChanged
            // can restore this text if the new character is rejected.
            oldText = textbox.Text;
            if (e.Key == Key.Back)
            {

                // Backspace in an empty box steps back to the previous box, except in a box tagged
                // "0". In a filled box it clears the digit, which raises TextChanged and refreshes
                // AuthCode.
                if (string.IsNullOrEmpty(oldText))
                {
                    if (textbox.Tag == null || textbox.Tag.ToString() != "0")
                    {
                        textbox.MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous));
                    }
                }
                else
                {
                    textbox.Text = "";

                }

            }
            else if (e.Key == Key.Right)
            {
                // The arrow keys move between boxes in tab order, whatever the box holds.
                textbox.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            }
            else if (e.Key == Key.Left)
            {
                textbox.MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous));
            }
            SetBorderColor(textbox);
        }



        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {


            var textbox = sender as ITextBoxBase;
            string text = textbox.Text;

            // An emptied box stops here: AuthCode is rebuilt, but focus and the border brush are
            // left as they are.
            if (string.IsNullOrEmpty(text))
            {
                GetAuthCode();
                return;
            }
            // Exactly one ASCII digit is accepted. Typing into a box that already holds "3" gives
            // two characters, which fails, so "3" is put back.
            var reg = new Regex(@"^[0-9]{1}$");
            if (!reg.IsMatch(text))
            {
                // Restoring the old text raises TextChanged again, and that nested pass handles
                // either an empty box or the old digit.
                textbox.Text = oldText;
            }
            else
            {
                // A valid digit moves focus to the next box, except in a box tagged "1", which
                // keeps focus.
                if (textbox.Tag == null || textbox.Tag.ToString() != "1")
                {
                    textbox.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                }
            }
            GetAuthCode();
            SetBorderColor(textbox);

        }

        /// <summary>
        /// Reads boxes one to six and appends digits only until the first empty box is met. Boxes
        /// holding 1, 2, empty and 4 give AuthCode "12" and return false. The prefix is always
        /// written to AuthCode, and true comes back only when all six boxes are filled.
        /// </summary>
        private bool GetAuthCode()
        {
            StringBuilder sb = new StringBuilder();
            bool isCompleted = false;
            if (!string.IsNullOrEmpty(TextFirst1.Text))
            {
                isCompleted = true;
                sb.Append(TextFirst1.Text);
            }
            else
                isCompleted = false;

            if (isCompleted && !string.IsNullOrEmpty(TextFirst2.Text))
                sb.Append(TextFirst2.Text);
            else
                isCompleted = false;

            if (isCompleted && !string.IsNullOrEmpty(TextFirst3.Text))
                sb.Append(TextFirst3.Text);
            else
                isCompleted = false;

            if (isCompleted && !string.IsNullOrEmpty(TextFirst4.Text))
                sb.Append(TextFirst4.Text);
            else
                isCompleted = false;

            if (isCompleted && !string.IsNullOrEmpty(TextFirst5.Text))
                sb.Append(TextFirst5.Text);
            else
                isCompleted = false;

            if (isCompleted && !string.IsNullOrEmpty(TextFirst6.Text))
                sb.Append(TextFirst6.Text);
            else
                isCompleted = false;


            SetValue(AuthCodeProperty, sb.ToString());

            return isCompleted;
        }

        private void SetBorderColor(ITextBoxBase textbox)
        {
            // Empty boxes get the normal brush and filled boxes the hover brush.
            if (textbox.Text == "")
                textbox.BorderBrush = textbox.IBorderBrushNormal;
            else
                textbox.BorderBrush = textbox.IBorderBrushHover;
        }
        /// <summary>
        /// Shared by all six boxes: it holds the text of whichever box last received a key press.
        /// </summary>
        private string oldText = "";

        private void CommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Marks the query handled without setting CanExecute, which stays false, so the bound
            // command is disabled on these boxes.
            e.Handled = true;
        }
    }
}
