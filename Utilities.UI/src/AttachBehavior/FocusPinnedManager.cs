using System.Collections.Generic;
using System.Windows;

namespace Utilities.UI.AttachBehavior;

/// <summary>
/// Focus is fixed or not behavior
/// </summary>
public class FocusPinnedManager{
    
    // focus is fixed
    // 焦点是否被固定的依赖属性
    public static readonly DependencyProperty ForcePinnedFocusProperty =
        DependencyProperty.RegisterAttached("ForcePinnedFocus",
            typeof(bool),
            typeof(FocusPinnedManager),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.Inherits));

    // Dependency property settings and acquisition tools
    // 依赖属性的设置与获取工具（小工具，没有也行，此处仅方便设置、获取该依赖属性）
    public static bool GetForcePinnedFocus(DependencyObject obj)
    {
        // The property inherits, so setting it on a container pins focus for every descendant.
        return (bool)obj.GetValue(ForcePinnedFocusProperty);
    }

    public static void SetForcePinnedFocus(DependencyObject obj, bool value)
    {
        obj.SetValue(ForcePinnedFocusProperty, value);
    }


    // The entire component whitelist that needs to maintain focus
    // 配置一个用来选定的白名单，我们暂时放行内部的可输入面板组件
    static readonly List<string> KeepFocusNames = new List<string>()
    {
        "PART_EditableTextBox".ToLower(),
    };

    // Determine whether you can switch focus
    // 核心的判断是否可以切换焦点
    public static bool CanMoveFocus(DependencyObject dp)
    {
        // If it is not our dependent object, just block switching focus, in fact, it will not enter this
        // 如果不是我们依赖的对象，那就仅仅阻止切换焦点的情况，实际上不会进入到这
        if (dp == null) return false;

        // If the focus is pinned, block switching focus
        if (GetForcePinnedFocus(dp))
        {
            return false;
        }

        // If its name is in the whitelist, do not move the focus away
        if (dp is FrameworkElement fe && !string.IsNullOrEmpty(fe.Name))
        {
            // Names compare without case, so the editable part of a combo box keeps focus whatever
            // its casing.
            if (KeepFocusNames.Contains(fe.Name?.ToLower()))
            {
                return false;
            }
        }

        return true;
    }
    
}
