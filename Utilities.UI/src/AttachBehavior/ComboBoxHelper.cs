using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace Utilities.UI.AttachBehavior;

/// <summary>
/// Editable ComboBox
/// </summary>
public static class ComboBoxHelper
{
    /// <summary>
    /// Registered for callers to use; the helper never reads it.
    /// </summary>
    public static readonly DependencyProperty FallbackTextProperty =
    DependencyProperty.RegisterAttached("FallbackText", typeof(string), typeof(ComboBoxHelper),
        new PropertyMetadata(string.Empty));


    /// <summary>
    /// Set on the editable TextBox so its handlers can find their ComboBox.
    /// </summary>
    public static readonly DependencyProperty ParentComboBoxProperty =
        DependencyProperty.RegisterAttached("ParentComboBox", typeof(ComboBox), typeof(ComboBoxHelper),
            new PropertyMetadata(null));

    public static string GetFallbackText(DependencyObject obj)
    {
        return (string)obj.GetValue(FallbackTextProperty);
    }

    public static void SetFallbackText(DependencyObject obj, string value)
    {
        obj.SetValue(FallbackTextProperty, value);
    }

    public static ComboBox GetParentComboBox(DependencyObject obj)
    {
        return (ComboBox)obj.GetValue(ParentComboBoxProperty);
    }

    public static void SetParentComboBox(DependencyObject obj, ComboBox value)
    {
        obj.SetValue(ParentComboBoxProperty, value);
    }
    
    


    public static readonly DependencyProperty AcceptUserValueProperty =
        DependencyProperty.RegisterAttached("AcceptUserValue", typeof(bool), typeof(ComboBoxHelper),
            new PropertyMetadata(false, OnAcceptUserValuePropertyChanged));

    public static bool GetAcceptUserValue(DependencyObject obj)
    {
        return (bool)obj.GetValue(AcceptUserValueProperty);
    }

    public static void SetAcceptUserValue(DependencyObject obj, bool value)
    {
        obj.SetValue(AcceptUserValueProperty, value);
    }

    private static void OnAcceptUserValuePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is not ComboBox cb) return;

        // Unify the cleaning entrance: all subsequent reconstruction starts from the thorough "disconnection"
        cb.Loaded -= Cb_Loaded;
        cb.Unloaded -= Cb_Unloaded;

        // On false every hook is removed at once, even for a ComboBox that is still loaded.
        if ((bool)e.NewValue)
        {
            cb.Loaded += Cb_Loaded;
            cb.Unloaded += Cb_Unloaded;

            // Key: If the control is already loaded (for example, called after Page Init),
            // Loaded will never be triggered again, it is necessary to manually call the initialization
            if (cb.IsLoaded)
            {
                UpdateHookStatus(cb, true);
            }
        }
        else
        {
            UpdateHookStatus(cb, false);
        }
    }

    #region Event Consolidation


    private static void Cb_Loaded(object sender, RoutedEventArgs e)
    {
        if (sender is ComboBox cb && GetAcceptUserValue(cb))
        {
            UpdateHookStatus(cb, true);
        }
    }

    private static void Cb_Unloaded(object sender, RoutedEventArgs e)
    {
        if (sender is ComboBox cb)
        {
            // Automatically release all globals when leaving the visual tree
            UpdateHookStatus(cb, false);
        }
    }

    #endregion

    #region Core Specification: Single Point of Cleaning

    /// <summary>
    /// The only channel for ComboBox event management
    /// </summary>
    /// <param name="cb"></param>
    /// <param name="isHookNeeded"></param>
    private static void UpdateHookStatus(ComboBox cb, bool isHookNeeded)
    {
        // Must start with cleaning, which can prevent event memory leaks caused by multiple calls when the Page Init is loaded
        // Remove layer
        var dpd = DependencyPropertyDescriptor.FromProperty(ComboBox.IsEditableProperty, typeof(ComboBox));
        // Every hook is removed first, so repeated Loaded or IsEditable calls never attach the
        // same handler twice.
        dpd?.RemoveValueChanged(cb, OnIsEditableChanged);

        if (Application.Current?.MainWindow != null)
            Mouse.RemovePreviewMouseDownHandler(Application.Current.MainWindow, OnGlobalMouseDown);

        if (cb.Template?.FindName("PART_Popup", cb) is Popup p)
            p.Closed -= Popup_Closed;

        if (cb.Template?.FindName("PART_EditableTextBox", cb) is TextBox oldTb)
        {
            oldTb.KeyUp -= EditPart_KeyUp;
            oldTb.LostFocus -= EditPart_LostFocus;
            // Clear the reference to avoid operating on the object being recycled in the virtual tree
            SetParentComboBox(oldTb, null);
        }
        
        if (!isHookNeeded) return;
        // To prevent the UI status from failing after cleaning, if forced, the search input needs to be turned off
        cb.IsTextSearchEnabled = false;

        // Register layer
        if (Application.Current?.MainWindow != null)
            Mouse.AddPreviewMouseDownHandler(Application.Current.MainWindow, OnGlobalMouseDown);

        if (cb.Template?.FindName("PART_Popup", cb) is Popup newP)
            newP.Closed += Popup_Closed;

        if (cb.Template?.FindName("PART_EditableTextBox", cb) is TextBox tb)
        {
            // Bind Parent Object
            SetParentComboBox(tb, cb);
            tb.KeyUp += EditPart_KeyUp;
            tb.LostFocus += EditPart_LostFocus;
        }
        else if(dpd!=null)
        {
            // If there is no PART_EditableTextBox yet, wait for IsEditable to change
            // 如果还没有 PART_EditableTextBox，则等待 IsEditable 改变
            dpd.AddValueChanged(cb, OnIsEditableChanged);
        }
    }

    private static void OnIsEditableChanged(object sender, EventArgs e)
    {
        if (sender is ComboBox cb && GetAcceptUserValue(cb))
        {
            // Once IsEditable changes, hook up again so the TextBox events get attached
            UpdateHookStatus(cb, true);
        }
    }

    #endregion

    #region Input Details and Submission Actions

    /// <summary>
    /// The text is committed on Enter only; other keys are ignored.
    /// </summary>
    private static void EditPart_KeyUp(object sender, KeyEventArgs e)
    {
        // Exclude all control keys and navigation keys directly
        if (IsControlOrNavigationKey(e)) return;

        // Only when the Enter key is pressed
        if (e.Key == Key.Enter)
        {
            if (sender is TextBox tb)
            {
                // If the IME is in use and is not really final, just end it
                if (InputMethod.GetIsInputMethodEnabled(tb) && e.Key == Key.ImeProcessed)
                {
                    return;
                }

                CommitInput(tb);
            }
        }
    }

    /// <summary>
    /// Both Enter and focus loss lead here, so pressing Enter and then leaving runs the command
    /// twice.
    /// </summary>
    private static void CommitInput(TextBox tb)
    {
        var cb = GetParentComboBox(tb);
        if (cb == null) return;
        var command = GetUserInputFinishAction(cb);
        if (command != null)
        {
            // Snapshot the caret, the selection and the text
            var caret = tb.CaretIndex;
            var selectionStart = tb.SelectionStart;
            var selectionLength = tb.SelectionLength;
            // Read now, because the command runs later and the text box may have changed by then.
            var textToExecute = tb.Text;

            // Execute the command asynchronously at input priority
            tb.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (command.CanExecute(textToExecute))
                {
                    command.Execute(textToExecute);

                    // Restores the caret and selection after the command runs, in case it replaced
                    // the text.
                    if (tb.IsFocused) // Restore the caret and selection only while the TextBox still has focus
                    {
                        tb.CaretIndex = caret;
                        tb.SelectionStart = selectionStart;
                        tb.SelectionLength = selectionLength;
                    }
                }
            }), DispatcherPriority.Input);
        }
    }

    #endregion

    #region Focus and System Level Monitoring

    private static void EditPart_LostFocus(object sender, RoutedEventArgs e)
    {
        if (sender is TextBox tb)
        {
            CommitInput(tb);
        }
    }

    /// <summary>
    /// Clicking outside a focused, hooked ComboBox drops its focus, which then commits the text
    /// through LostFocus.
    /// </summary>
    private static void OnGlobalMouseDown(object sender, MouseButtonEventArgs e)
    {
        var keyboardFocusedElement = Keyboard.FocusedElement;
        if (keyboardFocusedElement is not DependencyObject currentFocus) return;

        // Find if there is a ComboBox attached to this keyboard focus upwards in the visual tree
        var cb = FindVisualParent<ComboBox>(currentFocus);
        if (cb == null || !GetAcceptUserValue(cb)) return;
        // Determine if the click is inside the ComboBox
        var clickedSource = e.OriginalSource as DependencyObject;

        var isClickInComboBox = false;
        // The walk goes through visual parents only, so a click inside the separate popup tree is
        // checked next.
        for (var current = clickedSource; current != null; current = VisualTreeHelper.GetParent(current))
        {
            if (current != cb) continue;
            isClickInComboBox = true;
            break;
        }

        // Determine whether the click is in the drop-down area
        var isClickInPopup = false;
        if (!isClickInComboBox)
        {
            // Find Popup in the template via name (Key: Solve the problem of template recycling)
            var popup = cb.Template?.FindName("PART_Popup", cb) as Popup;
            // The popup content sits in its own visual tree, so it is checked apart from the
            // ComboBox.
            if (popup is { IsOpen: true, Child: not null })
            {
                for (var current = clickedSource; current != null; current = VisualTreeHelper.GetParent(current))
                {
                    if (current != popup.Child) continue;
                    isClickInPopup = true;
                    break;
                }
            }
        }

        // Perform focus removal: On the ComboBox itself and the focus is on an element in the ComboBox, but the click is outside the ComboBox and the Popup is not hit
        if (!isClickInComboBox && !isClickInPopup && cb.IsKeyboardFocusWithin)
        {
            ClearAndMoveFocus(cb);
        }
    }

    private static void Popup_Closed(object sender, EventArgs e)
    {
        if (sender is Popup popup)
        {
            // Finds nothing when the popup has no visual parent, and then focus is left as it is.
            var cb = FindVisualParent<ComboBox>(popup);
            // If the ComboBox still has focus when the drop-down menu is closed, force it to go away
            if (cb is { IsKeyboardFocusWithin: true }) ClearAndMoveFocus(cb);
        }
    }

    private static void ClearAndMoveFocus(ComboBox cb)
    {
        // Clear keyboard focus
        Keyboard.ClearFocus();

        // Reset the logical focus of the window, otherwise it will still remember the last focus when returning.
        var window = Window.GetWindow(cb);
        if (window != null)
        {
            // Points logical focus at the window itself, so reactivating the window does not
            // return focus to the ComboBox.
            FocusManager.SetFocusedElement(window, window);
        }
    }

    /// <summary>
    /// Checks whether the key is a modifier, navigation, function or other control key
    /// </summary>
    private static bool IsControlOrNavigationKey(KeyEventArgs e)
    {
        // Obtain substantial keys
        var actualKey = (e.Key == Key.System) ? e.SystemKey : e.Key;

        // 1. Unconditional exclusion: pure modifier keys
        if (actualKey is
                Key.LeftCtrl or Key.RightCtrl or
                Key.LeftShift or Key.RightShift or
                Key.LeftAlt or Key.RightAlt or
                Key.LWin or Key.RWin)
        {
            return true;
        }

        // 2. Verify whether the modifier keys (Ctrl, Alt) are held down
        var mods = Keyboard.Modifiers;
        // Key chords with Ctrl or Alt held down count as commands, not text entry.
        if ((mods & ModifierKeys.Control) == ModifierKeys.Control ||
            (mods & ModifierKeys.Alt) == ModifierKeys.Alt)
        {
            return true;
        }

        // 3. Navigation keys
        if (actualKey is
                Key.Left or Key.Right or
                Key.Up or Key.Down or
                Key.Home or Key.End or
                Key.PageUp or Key.PageDown)
        {
            return true;
        }

        // 4. Function keys F1-F12
        if (actualKey is >= Key.F1 and <= Key.F12) return true;

        // 5. Other control keys
        switch (actualKey)
        {
            case Key.Tab:
            case Key.Pause:
            case Key.CapsLock:
            case Key.Escape:
            case Key.PrintScreen:
            case Key.Insert:
            case Key.NumLock:
            case Key.Scroll:
                return true;
        }

        // All other keys count as input
        return false;
    }

    /// <summary>
    /// Finds the nearest visual ancestor of the given type
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="child"></param>
    /// <returns></returns>
    private static T FindVisualParent<T>(DependencyObject child) where T : DependencyObject
    {
        var parent = VisualTreeHelper.GetParent(child);
        if (parent == null) return null;
        // Returns null when no ancestor of type T exists.
        return parent as T ?? FindVisualParent<T>(parent);
    }

    #endregion

    #region User Commit Committed Command

    public static readonly DependencyProperty UserInputFinishActionProperty =
        DependencyProperty.RegisterAttached("UserInputFinishAction", typeof(ICommand), typeof(ComboBoxHelper));

    // Optimized property accessors
    public static ICommand GetUserInputFinishAction(DependencyObject obj) =>
        (ICommand)obj.GetValue(UserInputFinishActionProperty);

    public static void SetUserInputFinishAction(DependencyObject obj, ICommand value) =>
        obj.SetValue(UserInputFinishActionProperty, value);

    #endregion
}
