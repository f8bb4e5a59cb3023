using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Utilities.UI.AttachBehavior;

public class CheckBoxBehavior : DependencyObject
{
    /// <summary>
    /// A non-null command replaces the checkbox's own toggle with a call to the command.
    /// </summary>
    public static readonly DependencyProperty CustomCheckLogicProperty =
        DependencyProperty.RegisterAttached("CustomCheckLogic",
           typeof(ICommand),
           typeof(CheckBoxBehavior),
           new PropertyMetadata(null, OnCustomCheckLogicChanged));

    public static void SetCustomCheckLogic(CheckBox element, ICommand value) =>
        element.SetValue(CustomCheckLogicProperty, value);
    public static ICommand GetCustomCheckLogic(CheckBox element) =>
        (ICommand)element.GetValue(CustomCheckLogicProperty);

    private static void OnCustomCheckLogicChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is not CheckBox cb) return;

        // To ensure stability, first cancel the binding of the previous event
        cb.PreviewMouseLeftButtonDown -= HandlePreviewMouseDown;
        cb.PreviewKeyDown -= HandlePreviewKeyDown;

        // Bind events only if the new command is not empty
        if (e.NewValue != null)
        {
            cb.PreviewMouseLeftButtonDown += HandlePreviewMouseDown;
            cb.PreviewKeyDown += HandlePreviewKeyDown;
        }
    }

    /// <summary>
    /// Handling the preview press stops the checkbox from toggling, so IsChecked changes only
    /// through the command.
    /// </summary>
    private static void HandlePreviewMouseDown(object sender, MouseButtonEventArgs e)
    {
        // Core command: Block the default [Check state change] behavior
        e.Handled = true;

        var cb = (CheckBox)sender;
        var command = GetCustomCheckLogic(cb);

        // Validate and execute custom logic
        if (command != null && command.CanExecute(null))
        {
            // The command gets a null parameter and must read state by itself.
            command.Execute(null);
        }
    }

    private static void HandlePreviewKeyDown(object sender, KeyEventArgs e)
    {
        if (e.Key != Key.Space) return;
        e.Handled = true;
        // Auto-repeat while Space is held must not run the command again.
        if (e.IsRepeat) return;

        var command = GetCustomCheckLogic((CheckBox)sender);
        if (command != null && command.CanExecute(null))
        {
            command.Execute(null);
        }
    }
}
