/*
 * Defines ShowSeparator, a boolean attached property that defaults to false. It is registered with
 * Inherits, so a value set on an element flows down to its descendants in the element tree, which
 * can read it through GetShowSeparator.
 */
using System.Windows;

namespace Utilities.UI.AttachBehavior;

public static class ComboBoxItemAttached
{
    public static readonly DependencyProperty ShowSeparatorProperty =
        DependencyProperty.RegisterAttached("ShowSeparator",
            typeof(bool),
            typeof(ComboBoxItemAttached),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.Inherits));

    public static bool GetShowSeparator(DependencyObject obj)
    {
        return (bool)obj.GetValue(ShowSeparatorProperty);
    }

    public static void SetShowSeparator(DependencyObject obj, bool value)
    {
        obj.SetValue(ShowSeparatorProperty, value);
    }
}
