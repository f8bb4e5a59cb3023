/*
 * Adds attached properties to text boxes and other elements for three purposes: hover styling
 * values, suppressing the context menu, and running a command when Enter is pressed. The hover
 * properties only store values and inherit down the element tree, and this class's code never acts
 * on them. SuppressContextMenu and ModifiersReturn have change callbacks that attach or detach
 * event handlers. Each callback first removes its handler and then adds it again only when the new
 * value is true, so repeated sets never stack duplicates. The Enter handler reads
 * DefaultReturnCommand, DefaultReturnCommandParameter and ReturnModifierKey at key time, so these
 * can change at any point without re-registering.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace Utilities.UI.AttachBehavior
{
    public static class TextBoxAttached
    {
        #region MouseHover

        /// <summary>
        /// 鼠标悬浮背景边框状态颜色
        /// </summary>
        public static readonly DependencyProperty MouseHoverBackgroundBorderBrushProperty
            = DependencyProperty.RegisterAttached("MouseHoverBackgroundBorderBrush", typeof(Brush), typeof(TextBoxAttached), new FrameworkPropertyMetadata(Brushes.Transparent, FrameworkPropertyMetadataOptions.Inherits));

        /// <summary>
        /// 获取鼠标悬浮背景边框状态颜色
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static Brush GetMouseHoverBackgroundBorderBrush(DependencyObject obj)
        {
            // The hover brush properties default to Brushes.Transparent and are registered with
            // Inherits, so setting one on a container gives every descendant the same value unless
            // a descendant sets its own.
            return (Brush)obj.GetValue(MouseHoverBackgroundBorderBrushProperty);
        }

        /// <summary>
        /// 设置鼠标悬浮背景边框状态颜色
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="value"></param>
        public static void SetMouseHoverBackgroundBorderBrush(DependencyObject obj, Brush value)
        {
            obj.SetValue(MouseHoverBackgroundBorderBrushProperty, value);
        }

        /// <summary>
        /// 鼠标悬浮背景边框状态透明度
        /// </summary>
        public static readonly DependencyProperty MouseHoverBackgroundBorderOpacityProperty
            = DependencyProperty.RegisterAttached("MouseHoverBackgroundBorderOpacity", typeof(double), typeof(TextBoxAttached), new FrameworkPropertyMetadata(0d, FrameworkPropertyMetadataOptions.Inherits));

        /// <summary>
        /// 获取鼠标悬浮背景边框状态颜色透明度
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static double GetMouseHoverBackgroundBorderOpacity(DependencyObject obj)
        {
            // Defaults to 0. This class passes the value through as stored, with no clamping to an
            // opacity range.
            return (double)obj.GetValue(MouseHoverBackgroundBorderOpacityProperty);
        }

        /// <summary>
        /// 设置鼠标悬浮背景边框状态颜色透明度
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="value"></param>
        public static void SetMouseHoverBackgroundBorderOpacity(DependencyObject obj, double value)
        {
            obj.SetValue(MouseHoverBackgroundBorderOpacityProperty, value);
        }

        /// <summary>
        /// 鼠标悬浮背景边框状态厚度
        /// </summary>
        public static readonly DependencyProperty MouseHoverBackgroundBorderThicknessProperty
            = DependencyProperty.RegisterAttached("MouseHoverBackgroundBorderThickness", typeof(Thickness), typeof(TextBoxAttached), new FrameworkPropertyMetadata(new Thickness(0), FrameworkPropertyMetadataOptions.Inherits));

        /// <summary>
        /// 获取鼠标悬浮背景边框状态厚度
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static Thickness GetMouseHoverBackgroundBorderThickness(DependencyObject obj)
        {
            // Defaults to a uniform zero Thickness. Like the other hover values it inherits down
            // the tree.
            return (Thickness)obj.GetValue(MouseHoverBackgroundBorderThicknessProperty);
        }

        /// <summary>
        /// 设置鼠标悬浮背景边框状态厚度
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="value"></param>
        public static void SetMouseHoverBackgroundBorderThickness(DependencyObject obj, Thickness value)
        {
            obj.SetValue(MouseHoverBackgroundBorderThicknessProperty, value);
        }

        /// <summary>
        /// 是否允许背景鼠标悬浮状态
        /// </summary>
        public static readonly DependencyProperty EnableMouseHoverThemeProperty
            = DependencyProperty.RegisterAttached("EnableMouseHoverTheme", typeof(bool), typeof(TextBoxAttached), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.Inherits));

        /// <summary>
        /// 获取是否允许背景鼠标悬浮状态
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static bool GetEnableMouseHoverTheme(DependencyObject obj)
        {
            // A plain inherited flag, defaulting to false. Nothing in this class switches behavior
            // on it, so its effect depends on whatever consumes it.
            return (bool)obj.GetValue(EnableMouseHoverThemeProperty);
        }

        /// <summary>
        /// 设置是否允许背景鼠标悬浮状态
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="value"></param>
        public static void SetEnableMouseHoverTheme(DependencyObject obj, bool value)
        {
            obj.SetValue(EnableMouseHoverThemeProperty, value);
        }

        /// <summary>
        /// 设置鼠标悬浮颜色
        /// </summary>
        public static readonly DependencyProperty MouseHoverBackgroundProperty
            = DependencyProperty.RegisterAttached("MouseHoverBackground", typeof(Brush), typeof(TextBoxAttached), new FrameworkPropertyMetadata(Brushes.Transparent, FrameworkPropertyMetadataOptions.Journal));

        /// <summary>
        /// 获取鼠标悬浮颜色
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static Brush GetMouseHoverBackground(DependencyObject obj)
        {
            // Unlike the other hover properties, this one is registered with Journal rather than
            // Inherits, so a value set on a parent does not flow to child elements.
            return (Brush)obj.GetValue(MouseHoverBackgroundProperty);
        }

        /// <summary>
        /// 设置鼠标悬浮颜色
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="value"></param>
        public static void SetMouseHoverBackground(DependencyObject obj, Brush value)
        {
            obj.SetValue(MouseHoverBackgroundProperty, value);
        }

        /// <summary>
        /// 鼠标悬浮背景角半径
        /// </summary>
        public static readonly DependencyProperty MouseHoverBackgroundCornerRadiusProperty
            = DependencyProperty.RegisterAttached("MouseHoverBackgroundCornerRadius", typeof(CornerRadius), typeof(TextBoxAttached), new FrameworkPropertyMetadata(new CornerRadius(0), FrameworkPropertyMetadataOptions.Inherits));

        /// <summary>
        /// 获取鼠标悬浮背景角半径
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static CornerRadius GetMouseHoverBackgroundCornerRadius(DependencyObject obj)
        {
            // Defaults to CornerRadius(0), square corners, and is inherited.
            return (CornerRadius)obj.GetValue(MouseHoverBackgroundCornerRadiusProperty);
        }

        /// <summary>
        /// 设置鼠标悬浮背景角半径
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="value"></param>
        public static void SetMouseHoverBackgroundCornerRadius(DependencyObject obj, CornerRadius value)
        {
            obj.SetValue(MouseHoverBackgroundCornerRadiusProperty, value);
        }

        /// <summary>
        /// 鼠标悬浮背景透明度
        /// </summary>
        public static readonly DependencyProperty MouseHoverBackgroundOpacityProperty
            = DependencyProperty.RegisterAttached("MouseHoverBackgroundOpacity", typeof(double), typeof(TextBoxAttached), new FrameworkPropertyMetadata(0d, FrameworkPropertyMetadataOptions.Inherits));

        /// <summary>
        /// 获取鼠标悬浮背景透明度
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static double GetMouseHoverBackgroundOpacity(DependencyObject obj)
        {
            // Defaults to 0 and is inherited, in the same way as the border opacity.
            return (double)obj.GetValue(MouseHoverBackgroundOpacityProperty);
        }

        /// <summary>
        /// 设置鼠标悬浮背景透明度
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="value"></param>
        public static void SetMouseHoverBackgroundOpacity(DependencyObject obj, double value)
        {
            obj.SetValue(MouseHoverBackgroundOpacityProperty, value);
        }

        /// <summary>
        /// 鼠标悬浮字体颜色
        /// </summary>
        public static readonly DependencyProperty MouseHoverForegroundProperty
            = DependencyProperty.RegisterAttached("MouseHoverForeground", typeof(Brush), typeof(TextBoxAttached), new FrameworkPropertyMetadata(Brushes.Transparent, FrameworkPropertyMetadataOptions.Inherits));

        /// <summary>
        /// 获取鼠标悬浮字体颜色
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static Brush GetMouseHoverForeground(DependencyObject obj)
        {
            // Defaults to Brushes.Transparent and is inherited to descendants.
            return (Brush)obj.GetValue(MouseHoverForegroundProperty);
        }

        /// <summary>
        /// 设置鼠标悬浮字体颜色
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="value"></param>
        public static void SetMouseHoverForeground(DependencyObject obj, Brush value)
        {
            obj.SetValue(MouseHoverForegroundProperty, value);
        }

        /// <summary>
        /// 抑制输入框上下文菜单
        /// </summary>
        public static readonly DependencyProperty SuppressContextMenuProperty
            = DependencyProperty.RegisterAttached("SuppressContextMenu", typeof(bool),
            typeof(TextBoxAttached), new(false, OnSuppressContextMenuChanged));

        /// <summary>
        /// 抑制输入框上下文菜单
        /// </summary>
        public static bool GetSuppressContextMenu(DependencyObject obj)
        {
            // Works on any FrameworkElement, not only text boxes, through the change callback
            // below.
            return (bool)obj.GetValue(SuppressContextMenuProperty);
        }

        /// <summary>
        /// 抑制输入框上下文菜单
        /// </summary>
        public static void SetSuppressContextMenu(DependencyObject obj, bool value)
        {
            obj.SetValue(SuppressContextMenuProperty, value);
        }

        /// <summary>
        /// Elements that are not a FrameworkElement are ignored.
        /// </summary>
        private static void OnSuppressContextMenuChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is FrameworkElement element)
            {
                // The handler is always removed first. Setting true twice leaves one subscription,
                // and setting false leaves none.
                element.ContextMenuOpening -= Element_ContextMenuOpening;

                if ((bool)e.NewValue)
                {
                    // Clearing ContextMenu drops any menu the element had. Setting the property
                    // back to false only removes the handler and assigns no menu.
                    element.ContextMenu = null;
                    element.ContextMenuOpening += Element_ContextMenuOpening;
                }
            }
        }

        private static void Element_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            // Marking the opening event handled stops the menu from being shown, including a
            // default one the element would supply.
            e.Handled = true;
        }
        #endregion

        #region Return_PreviewKeyDown

        /// <summary>
        /// 按下回车键事件的默认命令参数属性
        /// </summary>
        public static readonly DependencyProperty DefaultReturnCommandParameterProperty
            = DependencyProperty.RegisterAttached("DefaultReturnCommandParameter", typeof(object), typeof(TextBoxAttached), new PropertyMetadata(null));

        /// <summary>
        /// 获取按下回车键事件的默认命令参数属性
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static object GetDefaultReturnCommandParameter(DependencyObject obj)
        {
            // Read when Enter triggers the command and passed to both CanExecute and Execute. Null
            // is allowed.
            return obj.GetValue(DefaultReturnCommandParameterProperty);
        }

        /// <summary>
        /// 设置按下回车键事件的默认命令参数属性
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="value"></param>
        public static void SetDefaultReturnCommandParameter(DependencyObject obj, object value)
        {
            obj.SetValue(DefaultReturnCommandParameterProperty, value);
        }

        /// <summary>
        /// 按下回车键事件的默认命令属性
        /// </summary>
        public static readonly DependencyProperty DefaultReturnCommandProperty
            = DependencyProperty.RegisterAttached("DefaultReturnCommand", typeof(ICommand), typeof(TextBoxAttached), new FrameworkPropertyMetadata(null));

        /// <summary>
        /// 获取按下回车键事件的默认命令属性
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static ICommand GetDefaultReturnCommand(DependencyObject obj)
        {
            // The command is only looked up on Enter, and a null command simply means nothing
            // runs.
            return (ICommand)obj.GetValue(DefaultReturnCommandProperty);
        }

        /// <summary>
        /// 设置按下回车键事件的默认命令属性
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="value"></param>
        public static void SetDefaultReturnCommand(DependencyObject obj, ICommand value)
        {
            obj.SetValue(DefaultReturnCommandProperty, value);
        }

        /// <summary>
        /// 允许换行响应键
        /// </summary>
        public static readonly DependencyProperty ReturnModifierKeyProperty
            = DependencyProperty.RegisterAttached("ReturnModifierKey", typeof(ModifierKeys), typeof(TextBoxAttached), new FrameworkPropertyMetadata(ModifierKeys.None));

        /// <summary>
        /// 获取允许换行响应键
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static ModifierKeys GetReturnModifierKey(DependencyObject obj)
        {
            // Defaults to None. In the Enter handler an exact match of the held modifiers with
            // this value means a normal newline, and any other combination runs the command.
            return (ModifierKeys)obj.GetValue(ReturnModifierKeyProperty);
        }

        /// <summary>
        /// 设置允许换行响应键
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="value"></param>
        public static void SetReturnModifierKey(DependencyObject obj, ModifierKeys value)
        {
            obj.SetValue(ReturnModifierKeyProperty, value);
        }

        /// <summary>
        /// 允许换行响应键
        /// </summary>
        public static readonly DependencyProperty ModifiersReturnProperty
            = DependencyProperty.RegisterAttached("ModifiersReturn", typeof(bool), typeof(TextBoxAttached), new FrameworkPropertyMetadata(false, OnApplyNewLineActionsPropertyChangedCallBack));

        /// <summary>
        /// 获取允许换行响应键
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static bool GetModifiersReturn(DependencyObject obj)
        {
            // Acts as the on/off switch: only its change callback subscribes the key handler, and
            // the handler checks it again on each key press.
            return (bool)obj.GetValue(ModifiersReturnProperty);
        }

        /// <summary>
        /// 设置允许换行响应键
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="value"></param>
        public static void SetModifiersReturn(DependencyObject obj, bool value)
        {
            obj.SetValue(ModifiersReturnProperty, value);
        }

        /// <summary>
        /// Only TextBoxBase targets get the handler. On other elements the value is stored but has
        /// no effect.
        /// </summary>
        private static void OnApplyNewLineActionsPropertyChangedCallBack(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is TextBoxBase tbb)
            {
                // Detaching before a conditional re-attach means any number of true sets leaves
                // exactly one PreviewKeyDown subscription.
                tbb.PreviewKeyDown -= Tbb_PreviewKeyDown;

                if ((bool)e.NewValue)
                {
                    tbb.PreviewKeyDown += Tbb_PreviewKeyDown;
                }
            }
        }

        /// <summary>
        /// Runs in the preview phase, before the text box inserts a line break, so marking the
        /// event handled here keeps the Enter key out of the text.
        /// </summary>
        private static void Tbb_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (sender is TextBoxBase textBox)
            {
                // Text boxes that do not accept Return are skipped entirely, so Enter there keeps
                // its default behavior and never runs the command.
                if (!textBox.AcceptsReturn)
                {
                    return;
                }

                // 检查按下的键是否是 Enter 键,及是否启用了换行响应
                if (e.Key == Key.Enter && GetModifiersReturn(textBox))
                {
                    // Example with ReturnModifierKey set to Shift: Shift+Enter returns here and
                    // inserts a newline, while plain Enter or Ctrl+Shift+Enter runs the command.
                    // With the default None, plain Enter inserts a newline and any modified Enter
                    // runs the command.
                    var modifiers = GetReturnModifierKey(textBox);
                    // The comparison is exact equality of the whole modifier set, not a test for
                    // whether a flag is held.
                    if (Keyboard.Modifiers == modifiers)
                    {
                        return;
                    }

                    // 手动触发绑定更新
                    var multiBindingExpression = BindingOperations.GetMultiBindingExpression(textBox, DefaultReturnCommandParameterProperty);
                    // When the parameter is set through a MultiBinding, this refreshes it from its
                    // sources so the value read next is current. For a plain value or a single
                    // Binding this returns null and nothing happens.
                    multiBindingExpression?.UpdateTarget();

                    // Command and parameter are read fresh on every key press, so binding changes
                    // take effect immediately.
                    var command = GetDefaultReturnCommand(textBox);
                    var parameter = GetDefaultReturnCommandParameter(textBox);
                    // 执行默认命令
                    if (command != null && command.CanExecute(parameter))
                    {
                        // CanExecute is checked first, so a disabled command is skipped.
                        command.Execute(parameter);
                    }

                    // 阻止事件继续传播，防止换行
                    e.Handled = true;
                }
            }
        }
        #endregion
    }
}
