/*
 * Extends ComboBox with a string tip and a split-line flag, both held as dependency properties for
 * a style to read. Default-style lookup is pointed at this type.
 */
using System.Windows;
using System.Windows.Controls;

namespace UI.Controls.Controls.IElement
{
    public class IComboBox : ComboBox
    {
        /// <summary>
        /// Defaults to string.Empty, so the getter returns an empty string, not null, until
        /// something assigns a value.
        /// </summary>
        public static readonly DependencyProperty BottomTipProperty = DependencyProperty.Register(
            "BottomTip",typeof(string),typeof(IComboBox),new PropertyMetadata(string.Empty));

        /// <summary>
        /// Defaults to false through FrameworkPropertyMetadata, which has no extra affects-layout
        /// or inheritance options.
        /// </summary>
        public static readonly DependencyProperty ShowSplitLineProperty = DependencyProperty.Register(
            "ShowSplitLine", typeof(bool), typeof(IComboBox), new FrameworkPropertyMetadata(false));
        static IComboBox()
        {
            // Makes WPF look up a default style keyed by IComboBox instead of ComboBox.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(IComboBox), new FrameworkPropertyMetadata(typeof(IComboBox)));
        }

        public bool ShowSplitLine
        {
            get => (bool)GetValue(ShowSplitLineProperty);
            set => SetValue(ShowSplitLineProperty, value);
        }

        public string BottomTip
        {
            get => (string)GetValue(BottomTipProperty);
            set => SetValue(BottomTipProperty, value);
        }

        /// <summary>
        /// Only forwards to the base, so SelectionChanged is raised exactly as in ComboBox.
        /// </summary>
        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
        }
    }
}
