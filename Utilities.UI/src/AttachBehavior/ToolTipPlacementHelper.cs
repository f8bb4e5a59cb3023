/*
 * Places a FrameworkElement's tooltip centered above the element by switching the tooltip to
 * custom placement with a callback that computes the offset. The switch happens in a Loaded
 * handler, so it applies only when the element's ToolTip is an actual ToolTip object.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Utilities.UI.AttachBehavior
{

    public static class ToolTipPlacementHelper
    {

        /// <summary>
        /// 是否允许使用元素居中，顶部放置工具提示。
        /// </summary>
        public static readonly DependencyProperty EnableCenteredTopPlacementProperty =
            DependencyProperty.RegisterAttached(
                "EnableCenteredTopPlacement",
                typeof(bool),
                typeof(ToolTipPlacementHelper),
                new PropertyMetadata(false, OnEnableCenteredTopPlacementChanged));

        public static void SetEnableCenteredTopPlacement(DependencyObject element, bool value)
        {
            element.SetValue(EnableCenteredTopPlacementProperty, value);
        }

        public static bool GetEnableCenteredTopPlacement(DependencyObject element)
        {
            return (bool)element.GetValue(EnableCenteredTopPlacementProperty);
        }

        private static void OnEnableCenteredTopPlacementChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is FrameworkElement fe)
            {
                // Only a change to true adds the Loaded handler. Setting false attaches nothing
                // and does not remove an earlier handler.
                if (e.NewValue is bool enable && enable)
                {
                    // 在loaded中初始化属性，否则第一次加载工具提示时，无法获取基本数据
                    fe.Loaded += (sender, args) =>
                    {
                        // A tooltip given as a string or other content is not a ToolTip instance,
                        // so it keeps its normal placement.
                        if (ToolTipService.GetToolTip(fe) is ToolTip toolTip)
                        {
                            toolTip.Placement = PlacementMode.Custom;
                            toolTip.CustomPopupPlacementCallback = CustomPlacementCallback;
                        }
                    };
                }
            }
        }

        private static CustomPopupPlacement[] CustomPlacementCallback(Size popupSize, Size targetSize, Point offset)
        {
            // Centers horizontally: a target 100 wide and a popup 60 wide give (100 - 60) / 2 =
            // 20.
            double horizontalOffset = (targetSize.Width - popupSize.Width) / 2;
            // A negative popup height lifts the popup so its bottom edge sits at the target's top
            // edge.
            double verticalOffset = -popupSize.Height;

            return new[]
            {
                new CustomPopupPlacement(
                    new Point(horizontalOffset, verticalOffset),
                    PopupPrimaryAxis.Horizontal)
            };
        }
    }
}
