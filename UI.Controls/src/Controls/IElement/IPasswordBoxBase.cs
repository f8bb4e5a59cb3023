/*
 * Builds a templated password input that keeps a PasswordBox and a TextBox, found as the template
 * parts PART_Password and PART_Text, in step with one string property, IPasswordText.
 * OnApplyTemplate finds both parts, copies IPasswordChar and IPasswordText into them and hooks
 * their change and visibility events. An edit in either part is written to IPasswordText and to
 * the other part, and a value set on IPasswordText from outside is pushed into both parts through
 * its change callback. The private flag _isCanSet is cleared during part-originated updates so
 * that this callback leaves the parts alone. Focus is steered to whichever part is visible, and
 * the remaining properties are shared appearance and input-prompt values added through AddOwner.
 */
using System.Windows.Controls;
using System.Windows;
using UI.Controls.Controls.ElementProperty;
using System.Windows.Media;

namespace UI.Controls.Controls.IElement
{
    public class IPasswordBoxBase:Control
    {
        #region 模板属性声明
        /// <summary>
        /// These template parts are assigned in OnApplyTemplate and stay null until a template is
        /// applied. Every member that touches them either checks for null first or is hooked up
        /// only after both parts were found.
        /// </summary>
        private PasswordBox _passwordBox = null;
        private TextBox _textBox = null;
        #endregion

        #region 依赖属性注册
        #region 背景色
        /// <summary>
        /// As in the other controls, AddOwner reuses the DependencyProperty registered on a holder
        /// class. The Focused variants here come from ElementTextBoxProperty, and the rest come
        /// from ElementControlProperty and ElementBorderProperty.
        /// </summary>
        public static readonly DependencyProperty IBackgroundNormalProperty = ElementControlProperty.IBackgroundNormalProperty.AddOwner(typeof(IPasswordBoxBase));
        public System.Windows.Media.Brush IBackgroundNormal
        {
            get
            { return (System.Windows.Media.Brush)GetValue(IBackgroundNormalProperty); }

            set
            { SetValue(IBackgroundNormalProperty, value); }
        }

        public static readonly DependencyProperty IBackgroundHoverProperty = ElementControlProperty.IBackgroundHoverProperty.AddOwner(typeof(IPasswordBoxBase));

        public System.Windows.Media.Brush IBackgroundHover
        {
            get
            { return (System.Windows.Media.Brush)GetValue(IBackgroundHoverProperty); }
            set
            { SetValue(IBackgroundHoverProperty, value); }
        }

        public static readonly DependencyProperty IBackgroundFocusedProperty = ElementTextBoxProperty.IBackgroundFocusedProperty.AddOwner(typeof(IPasswordBoxBase));

        public System.Windows.Media.Brush IBackgroundFocused
        {
            get
            { return (System.Windows.Media.Brush)GetValue(IBackgroundFocusedProperty); }
            set
            { SetValue(IBackgroundFocusedProperty, value); }
        }

        public static readonly DependencyProperty IBackgroundDisabledProperty = ElementControlProperty.IBackgroundDisabledProperty.AddOwner(typeof(IPasswordBoxBase));

        public System.Windows.Media.Brush IBackgroundDisabled
        {
            get
            { return (System.Windows.Media.Brush)GetValue(IBackgroundDisabledProperty); }
            set
            { SetValue(IBackgroundDisabledProperty, value); }
        }
        #endregion

        #region 前景色
        public static readonly DependencyProperty IForegroundNormalProperty = ElementControlProperty.IForegroundNormalProperty.AddOwner(typeof(IPasswordBoxBase));
        public System.Windows.Media.Brush IForegroundNormal
        {
            get
            { return (System.Windows.Media.Brush)GetValue(IForegroundNormalProperty); }

            set
            { SetValue(IForegroundNormalProperty, value); }
        }

        public static readonly DependencyProperty IForegroundHoverProperty = ElementControlProperty.IForegroundHoverProperty.AddOwner(typeof(IPasswordBoxBase));

        public System.Windows.Media.Brush IForegroundHover
        {
            get
            { return (System.Windows.Media.Brush)GetValue(IForegroundHoverProperty); }
            set
            { SetValue(IForegroundHoverProperty, value); }
        }

        public static readonly DependencyProperty IForegroundFocusedProperty = ElementTextBoxProperty.IForegroundFocusedProperty.AddOwner(typeof(IPasswordBoxBase));

        public System.Windows.Media.Brush IForegroundFocused
        {
            get
            { return (System.Windows.Media.Brush)GetValue(IForegroundFocusedProperty); }
            set
            { SetValue(IForegroundFocusedProperty, value); }
        }

        public static readonly DependencyProperty IForegroundDisabledProperty = ElementControlProperty.IForegroundDisabledProperty.AddOwner(typeof(IPasswordBoxBase));

        public System.Windows.Media.Brush IForegroundDisabled
        {
            get
            { return (System.Windows.Media.Brush)GetValue(IForegroundDisabledProperty); }
            set
            { SetValue(IForegroundDisabledProperty, value); }
        }
        #endregion

        #region 边框色
        public static readonly DependencyProperty IBorderBrushNormalProperty = ElementBorderProperty.IBorderBrushNormalProperty.AddOwner(typeof(IPasswordBoxBase));
        public System.Windows.Media.Brush IBorderBrushNormal
        {
            get
            { return (System.Windows.Media.Brush)GetValue(IBorderBrushNormalProperty); }

            set
            { SetValue(IBorderBrushNormalProperty, value); }
        }

        public static readonly DependencyProperty IBorderBrushHoverProperty = ElementBorderProperty.IBorderBrushHoverProperty.AddOwner(typeof(IPasswordBoxBase));

        public System.Windows.Media.Brush IBorderBrushHover
        {
            get
            { return (System.Windows.Media.Brush)GetValue(IBorderBrushHoverProperty); }
            set
            { SetValue(IBorderBrushHoverProperty, value); }
        }

        public static readonly DependencyProperty IBorderBrushFocusedProperty = ElementTextBoxProperty.IBorderBrushFocusedProperty.AddOwner(typeof(IPasswordBoxBase));

        public System.Windows.Media.Brush IBorderBrushFocused
        {
            get
            { return (System.Windows.Media.Brush)GetValue(IBorderBrushFocusedProperty); }
            set
            { SetValue(IBorderBrushFocusedProperty, value); }
        }

        public static readonly DependencyProperty IBorderBrushDisabledProperty = ElementBorderProperty.IBorderBrushDisabledProperty.AddOwner(typeof(IPasswordBoxBase));

        public System.Windows.Media.Brush IBorderBrushDisabled
        {
            get
            { return (System.Windows.Media.Brush)GetValue(IBorderBrushDisabledProperty); }
            set
            { SetValue(IBorderBrushDisabledProperty, value); }
        }
        #endregion

        #region 边框厚度
        public static readonly DependencyProperty IBorderThicknessNormalProperty = ElementBorderProperty.IBorderThicknessNormalProperty.AddOwner(typeof(IPasswordBoxBase));
        public System.Windows.Thickness IBorderThicknessNormal
        {
            get
            { return (System.Windows.Thickness)GetValue(IBorderThicknessNormalProperty); }

            set
            { SetValue(IBorderThicknessNormalProperty, value); }
        }

        public static readonly DependencyProperty IBorderThicknessHoverProperty = ElementBorderProperty.IBorderThicknessHoverProperty.AddOwner(typeof(IPasswordBoxBase));

        public System.Windows.Thickness IBorderThicknessHover
        {
            get
            { return (System.Windows.Thickness)GetValue(IBorderThicknessHoverProperty); }
            set
            { SetValue(IBorderThicknessHoverProperty, value); }
        }

        public static readonly DependencyProperty IBorderThicknessFocusedProperty = ElementTextBoxProperty.IBorderThicknessFocusedProperty.AddOwner(typeof(IPasswordBoxBase));

        public System.Windows.Thickness IBorderThicknessFocused
        {
            get
            { return (System.Windows.Thickness)GetValue(IBorderThicknessFocusedProperty); }
            set
            { SetValue(IBorderThicknessFocusedProperty, value); }
        }

        public static readonly DependencyProperty IBorderThicknessDisabledProperty = ElementBorderProperty.IBorderThicknessDisabledProperty.AddOwner(typeof(IPasswordBoxBase));

        public System.Windows.Thickness IBorderThicknessDisabled
        {
            get
            { return (System.Windows.Thickness)GetValue(IBorderThicknessDisabledProperty); }
            set
            { SetValue(IBorderThicknessDisabledProperty, value); }
        }
        #endregion

        #region 边框圆角
        public static readonly DependencyProperty IBorderCornerRadiusProperty = ElementBorderProperty.IBorderCornerRadiusProperty.AddOwner(typeof(IPasswordBoxBase));

        public System.Windows.CornerRadius IBorderCornerRadius
        {
            get
            { return (System.Windows.CornerRadius)GetValue(IBorderCornerRadiusProperty); }
            set
            { SetValue(IBorderCornerRadiusProperty, value); }
        }
        #endregion


        #region 输入提示
        /// <summary>
        /// The input-prompt values are shared with the text-box holder and only stored here. No
        /// code in this class reads them, so whether and how a prompt appears depends on the
        /// template.
        /// </summary>
        public static readonly DependencyProperty IInputPromptTextProperty = ElementTextBoxProperty.IInputPromptTextProperty.AddOwner(typeof(IPasswordBoxBase));

        public string IInputPromptText
        {
            get
            { return (string)GetValue(IInputPromptTextProperty); }
            set
            { SetValue(IInputPromptTextProperty, value); }
        }

        public static readonly DependencyProperty IInputPromptMarginProperty = ElementTextBoxProperty.IInputPromptMarginProperty.AddOwner(typeof(IPasswordBoxBase));

        public System.Windows.Thickness IInputPromptMargin
        {
            get
            { return (System.Windows.Thickness)GetValue(IInputPromptMarginProperty); }
            set
            { SetValue(IInputPromptMarginProperty, value); }
        }

        public static readonly DependencyProperty IInputPromptForegroundProperty = ElementTextBoxProperty.IInputPromptForegroundProperty.AddOwner(typeof(IPasswordBoxBase));

        public System.Windows.Media.Brush IInputPromptForeground
        {
            get
            { return (System.Windows.Media.Brush)GetValue(IInputPromptForegroundProperty); }
            set
            { SetValue(IInputPromptForegroundProperty, value); }
        }

        public static readonly DependencyProperty IInputPromptForegroundFocusedProperty = ElementTextBoxProperty.IInputPromptForegroundFocusedProperty.AddOwner(typeof(IPasswordBoxBase));

        public System.Windows.Media.Brush IInputPromptForegroundFocused
        {
            get
            { return (System.Windows.Media.Brush)GetValue(IInputPromptForegroundFocusedProperty); }
            set
            { SetValue(IInputPromptForegroundFocusedProperty, value); }
        }

        public static readonly DependencyProperty IInputPromptFontSizeProperty = ElementTextBoxProperty.IInputPromptFontSizeProperty.AddOwner(typeof(IPasswordBoxBase));

        public double IInputPromptFontSize
        {
            get
            { return (double)GetValue(IInputPromptFontSizeProperty); }
            set
            { SetValue(IInputPromptFontSizeProperty, value); }
        }

        public static readonly DependencyProperty IInputPromptHorizontalAlignmentProperty = ElementTextBoxProperty.IInputPromptHorizontalAlignmentProperty.AddOwner(typeof(IPasswordBoxBase));

        public System.Windows.HorizontalAlignment IInputPromptHorizontalAlignment
        {
            get
            { return (System.Windows.HorizontalAlignment)GetValue(IInputPromptHorizontalAlignmentProperty); }
            set
            { SetValue(IInputPromptHorizontalAlignmentProperty, value); }
        }

        public static readonly DependencyProperty IInputPromptVerticalAlignmentProperty = ElementTextBoxProperty.IInputPromptVerticalAlignmentProperty.AddOwner(typeof(IPasswordBoxBase));

        public System.Windows.VerticalAlignment IInputPromptVerticalAlignment
        {
            get
            { return (System.Windows.VerticalAlignment)GetValue(IInputPromptVerticalAlignmentProperty); }
            set
            { SetValue(IInputPromptVerticalAlignmentProperty, value); }
        }

        /// <summary>
        /// ICaretBrushProperty is declared just before the ISelectionBrush wrapper, and
        /// ISelectionBrushProperty just before the ICaretBrush wrapper. Each wrapper still reads
        /// and writes its own matching field.
        /// </summary>
        public static readonly DependencyProperty ICaretBrushProperty = ElementTextBoxProperty.ICaretBrushProperty.AddOwner(typeof(IPasswordBoxBase));

        public System.Windows.Media.Brush ISelectionBrush
        {
            get
            { return (System.Windows.Media.Brush)GetValue(ISelectionBrushProperty); }
            set
            { SetValue(ISelectionBrushProperty, value); }
        }

        public static readonly DependencyProperty ISelectionBrushProperty = ElementTextBoxProperty.ISelectionBrushProperty.AddOwner(typeof(IPasswordBoxBase));

        public System.Windows.Media.Brush ICaretBrush
        {
            get
            { return (System.Windows.Media.Brush)GetValue(ICaretBrushProperty); }
            set
            { SetValue(ICaretBrushProperty, value); }
        }
        #endregion


        /// <summary>
        /// Passing metadata to AddOwner gives this type its own default of '*' and attaches
        /// PasswordCharChanged, so a later change of IPasswordChar reaches an existing PasswordBox.
        /// Before the template exists, OnApplyTemplate copies the current value instead.
        /// </summary>
        public static readonly DependencyProperty IPasswordCharProperty = ElementPasswordBoxProperty.IPasswordCharProperty.AddOwner(typeof(IPasswordBoxBase), new PropertyMetadata('*', PasswordCharChanged));

        public char IPasswordChar
        {
            get
            { return (char)GetValue(IPasswordCharProperty); }

            set
            { SetValue(IPasswordCharProperty, value); }
        }

        public static readonly DependencyProperty IIsShowPasswordProperty = ElementPasswordBoxProperty.IIsShowPasswordProperty.AddOwner(typeof(IPasswordBoxBase));

        public bool IIsShowPassword
        {
            get
            { return (bool)GetValue(IIsShowPasswordProperty); }

            set
            { SetValue(IIsShowPasswordProperty, value); }
        }

        /// <summary>
        /// The default is an empty string. PasswordChanged runs on every change of IPasswordText,
        /// whether the change comes from outside or from the part handlers, and the _isCanSet flag
        /// tells the two cases apart.
        /// </summary>
        public static readonly DependencyProperty IPasswordTextProperty = ElementPasswordBoxProperty.IPasswordTextProperty.AddOwner(typeof(IPasswordBoxBase), new PropertyMetadata("", PasswordChanged));

        public string IPasswordText
        {
            get
            { return (string)GetValue(IPasswordTextProperty); }

            set
            { SetValue(IPasswordTextProperty, value); }
        }


        #endregion


        /// <summary>
        /// Overriding DefaultStyleKey makes WPF look up the default style keyed by this type. That
        /// style's template must name both parts, or the syncing and focus logic below stays
        /// inactive.
        /// </summary>
        static IPasswordBoxBase()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(IPasswordBoxBase),new FrameworkPropertyMetadata(typeof(IPasswordBoxBase)));
        }

        /// <summary>
        /// This runs each time a template is applied. If either part is missing, only
        /// base.OnApplyTemplate runs; the GotFocus handler is still attached, but it returns at
        /// once because the part fields are null.
        /// </summary>
        public override void OnApplyTemplate()
        {
            this._passwordBox = this.Template.FindName("PART_Password", this) as PasswordBox;
            this._textBox = this.Template.FindName("PART_Text", this) as TextBox;
            // GotFocus is a bubbling routed event, so this handler also runs when focus arrives at
            // either part, not only at the control itself.
            this.GotFocus += IPasswordBoxBase_GotFocus;
            if(_textBox!=null && _passwordBox != null)
            {
                // Each change handler is attached before its part is seeded, and the seeding does
                // not loop. For example, with IPasswordText "abc", setting Password to "abc"
                // raises PasswordChanged, and the handler finds "abc" equal to IPasswordText and
                // returns.
                this._passwordBox.PasswordChanged += PasswordBox_PasswordChanged;
                // PasswordCharChanged cannot reach the box before it exists, so the current
                // IPasswordChar is copied here.
                this._passwordBox.PasswordChar = IPasswordChar;
                this._passwordBox.Password = IPasswordText;
                this._passwordBox.IsVisibleChanged += _passwordBox_IsVisibleChanged;
                this._textBox.TextChanged += CustomPasswordBox_TextChanged;
                this._textBox.IsVisibleChanged += _textBox_IsVisibleChanged;
                _textBox.Text = IPasswordText;
            }
            else
            {
                base.OnApplyTemplate();
            }
        }

        /// <summary>
        /// This compares the Visibility property, not IsVisible. Only a part whose own Visibility
        /// becomes Hidden hands focus over, so a part that becomes Collapsed, or that is hidden
        /// through an ancestor, does not move focus. When the text box turns Hidden, focus goes to
        /// the password box.
        /// </summary>
        private void _textBox_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (_passwordBox == null || this._textBox==null) { return; }
            if (_textBox.Visibility == Visibility.Hidden)
            {
                _passwordBox?.Focus();
            }
        }

        /// <summary>
        /// This mirrors the handler above: when the password box's own Visibility becomes Hidden,
        /// focus goes to the text box.
        /// </summary>
        private void _passwordBox_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (_passwordBox == null || this._textBox == null) { return; }
            if (_passwordBox.Visibility == Visibility.Hidden)
            {
                _textBox.Focus();
            }
        }

        /// <summary>
        /// This forwards focus to a part. The text box gets focus when the password box is Hidden
        /// or Collapsed; otherwise the password box gets it. The handler returns early while either
        /// part is missing.
        /// </summary>
        private void IPasswordBoxBase_GotFocus(object sender, RoutedEventArgs e)
        {
            if (_passwordBox == null || this._textBox == null) { return; }
            if (this._passwordBox.Visibility != Visibility.Visible)
            {
                this._textBox.Focus();
                return;
            }
            this._passwordBox.Focus();
        }

        /// <summary>
        /// Trace: IPasswordText is "a" and the user types so the text becomes "ab". The two differ,
        /// so the flag is cleared and IPasswordText becomes "ab"; PasswordChanged sees the cleared
        /// flag and returns. Setting Password to "ab" then raises PasswordBox_PasswordChanged,
        /// which finds "ab" equal to IPasswordText and returns. Finally the flag is set again.
        /// </summary>
        private void CustomPasswordBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            string text = ((TextBox)sender).Text;
            if (text == this.IPasswordText)
                return;
            this._isCanSet = false;            
            this.IPasswordText = text;
            _passwordBox.Password = ((TextBox)sender).Text;
            this._isCanSet = true;
        }

        /// <summary>
        /// This is the mirror of the text handler. The equality check stops the echo when the text
        /// box update raises TextChanged, and the cleared flag keeps PasswordChanged from writing
        /// back into the parts.
        /// </summary>
        private void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            string text = ((PasswordBox)sender).Password;
            if (text == this.IPasswordText)
                return;
            this._isCanSet = false;           
            this.IPasswordText = text;
            _textBox.Text = text;
            this._isCanSet = true;
        }

        /// <summary>
        /// The property is typed char, so NewValue is normally a boxed char. Its ToString is one
        /// character long, and index 0 is that character; a null value falls back to '*'. Nothing
        /// happens before the template supplies a PasswordBox.
        /// </summary>
        private static void PasswordCharChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            IPasswordBoxBase p = (IPasswordBoxBase)d;
            if (p?._passwordBox!=null)
                p._passwordBox.PasswordChar = e.NewValue == null ? '*' : e.NewValue.ToString().ToCharArray()[0];
          
        }

        /// <summary>
        /// When the change comes from outside, the flag is still true and the new value is written
        /// to both parts. Their change handlers then see text equal to IPasswordText and return.
        /// For example, when code sets IPasswordText to "xy", Password and Text both become "xy",
        /// and neither handler writes back.
        /// </summary>
        private static void PasswordChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            IPasswordBoxBase p = (IPasswordBoxBase)d;
            if (!p._isCanSet)
                return;
            if (p._passwordBox != null)
                p._passwordBox.Password = e.NewValue?.ToString();
            if (p._textBox != null)
            {
                p._textBox.Text = e.NewValue?.ToString();
            }
        }

        /// <summary>
        /// This flag is true except while a part handler copies its text into IPasswordText. While
        /// it is false, PasswordChanged skips the parts, because the source part already holds the
        /// text and the handler updates the other part itself.
        /// </summary>
        private bool _isCanSet = true;   
    }
}
