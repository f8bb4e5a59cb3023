/*
 * Provides a ToolTip subclass that positions itself through a custom placement callback instead of
 * WPF's built-in placement modes. The placement, padding and corner radius values come from shared
 * identifiers in ElementPopupProperty and ElementBorderProperty, taken with AddOwner.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using UI.Controls.Controls.ElementProperty;
using UI.Controls.Enum;

namespace UI.Controls.Controls.IElement
{
    /// <summary>
    /// 提示控件
    /// </summary>
    public class IToolTip : ToolTip
    {
        #region Control Property
        public static readonly DependencyProperty IPopupPlacementProperty;
        public static readonly DependencyProperty IContentPaddingProperty;
        public static readonly DependencyProperty IBorderCornerRadiusProperty;
        #endregion

        #region Public Property

        public PlacementEnum IPopupPlacement
        {
            get { return (PlacementEnum)GetValue(IPopupPlacementProperty); }
            set { SetValue(IPopupPlacementProperty, value); }
        }
        public Thickness IContentPadding
        {
            get { return (Thickness)GetValue(IContentPaddingProperty); }
            set { SetValue(IContentPaddingProperty, value); }
        }
        public CornerRadius IBorderCornerRadius
        {
            get { return (CornerRadius)GetValue(IBorderCornerRadiusProperty); }
            set { SetValue(IBorderCornerRadiusProperty, value); }
        }
        #endregion

        static IToolTip()
        {
            IPopupPlacementProperty = ElementPopupProperty.IPopupPlacementProperty.AddOwner(typeof(IToolTip));
            IContentPaddingProperty = ElementPopupProperty.IContentPaddingProperty.AddOwner(typeof(IToolTip));
            IBorderCornerRadiusProperty = ElementBorderProperty.IBorderCornerRadiusProperty.AddOwner(typeof(IToolTip));
        }

        public IToolTip()
        {
            // Custom placement must be set for WPF to call CustomPopupPlacementCallback. Any other
            // PlacementMode ignores the callback.
            this.Placement = PlacementMode.Custom;
            this.CustomPopupPlacementCallback += CallBackPlacement;
        }

        /// <summary>
        /// Returns a single candidate position that PlacementTool.GetPopupPoint computes from the
        /// popup and target sizes, IPopupPlacement, IContentPadding and FlowDirection. It also
        /// writes the current IPopupPlacement to the console on each call.
        /// </summary>
        private System.Windows.Controls.Primitives.CustomPopupPlacement[] CallBackPlacement(Size popupSize, Size targetSize, Point offset)
        {
            Console.WriteLine($"{IPopupPlacement}");
            CustomPopupPlacement[] p = new CustomPopupPlacement[1];
            Point d = PlacementTool.GetPopupPoint(popupSize,targetSize,IPopupPlacement,IContentPadding, FlowDirection);
            p[0] = new CustomPopupPlacement(d, PopupPrimaryAxis.None);
            return p;
        }
    }
}
