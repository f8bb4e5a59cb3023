/*
 * Defines a popup control and the converter that draws its outline as a rounded rectangle with a
 * small pointer on its top or bottom edge. The control exposes which edge carries the pointer and
 * how far the pointer sits from centre. It raises CloseClick when its close button is clicked.
 * PopupGeometryConverter turns width, height, edge choice and optional offset into a frozen
 * StreamGeometry. It returns Geometry.Empty when its inputs are missing or too small.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace VidHacker_Common.View.GuideView;

public partial class ReferralPopupView : UserControl
{
    // 这个属性必须存在，因为 XAML 里用了 IsArrowBottom="{Binding IsArrowBottom}"
    public static readonly DependencyProperty IsArrowBottomProperty =
        DependencyProperty.Register("IsArrowBottom", typeof(bool), typeof(ReferralPopupView), new PropertyMetadata(false));

    /// <summary>
    /// False (the default) puts the pointer on the top edge; true puts it on the bottom.
    /// </summary>
    public bool IsArrowBottom
    {
        get => (bool)GetValue(IsArrowBottomProperty);
        set => SetValue(IsArrowBottomProperty, value);
    }

    /// <summary>
    /// Horizontal shift of the pointer from the centre in pixels, default 0; negative moves left.
    /// </summary>
    public static readonly DependencyProperty ArrowOffsetProperty =
        DependencyProperty.Register("ArrowOffset", typeof(double), typeof(ReferralPopupView), new PropertyMetadata(0.0));

    public double ArrowOffset
    {
        get => (double)GetValue(ArrowOffsetProperty);
        set => SetValue(ArrowOffsetProperty, value);
    }

    public ReferralPopupView()
    {
        

        InitializeComponent();
    }

    // 声明关闭事件 "CloseClick"
    public event RoutedEventHandler CloseClick;
    /// <summary>
    /// Raises CloseClick with this control as sender and the button's original routed args, leaving
    /// the parent to decide how to close.
    /// </summary>
    private void IButtonBase_Click(object sender, RoutedEventArgs e)
    {
        // 触发事件，通知父容器
        CloseClick?.Invoke(this, e);
    }
}

/// <summary>
/// Multi-binding converter expecting width, height and the bottom flag in slots 0 to 2, and an
/// optional pointer offset in slot 3. It is one-way only.
/// </summary>
public class PopupGeometryConverter : IMultiValueConverter
{
    public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        // Any missing or mistyped required value, such as a height arriving as an int, yields an
        // empty geometry instead of an exception.
        if (values.Length < 3 || !(values[0] is double w) || !(values[1] is double h) || !(values[2] is bool isBottom))
            return Geometry.Empty;

        // 不用计算对齐方式偏移量; 这里的偏移量是默认居中的，只传实际对齐后的小三角偏移量
        double arrowOffset = 0;

        // A missing or non-double fourth value leaves the pointer centred.
        if (values.Length > 3 && values[3] is double ao)
        {
            arrowOffset = ao;
        }

        // Checked before the height adjustment, so a zero or negative size never produces a path.
        if (w <= 0 || h <= 0) return Geometry.Empty;

        // --- 尺寸参数 ---
        double arrowHeightTotal = -6; // 负值：可绘制高度增加 6px
        // Subtracting a negative value makes h six pixels taller, e.g. 100 becomes 106. The
        // pointer's tip then lands at the extended bottom.
        h -= arrowHeightTotal;

        // Corner radius, pointer base width, pointer height, tip flat width and tip arc radius;
        // all the X and Y coordinates below derive from these five values.
        double r = 10;        // 圆角
        double arrowWidth = 24; // 小三角底宽
        double arrowTipOffset = 6; // 小三角高
        double tipFlatWidth = 6; // 小三角尖端宽度
        double tipArcRadius = 6; // 小三角尖端圆弧半径

        // 基础尺寸保护
        if (w < arrowWidth + r * 2) return Geometry.Empty;

        var geometry = new StreamGeometry();

        using (StreamGeometryContext ctx = geometry.Open())
        {
            // 动态计算 X 坐标
            // 屏幕中心理论位置 = 控件实际宽度 / 2
            double centerX = (w / 2) + arrowOffset;
            // Clamping keeps the pointer base clear of both rounded corners. For w=200 the centre
            // must stay within 22..178, so an offset of -90 (centre 10) is pulled back to 22. The
            // earlier w < 44 check guarantees this range is never inverted.
            double safeArrowCenterX = r + (arrowWidth / 2); // 左侧安全线: 10 + 12 = 22
            double maxArrowCenterX = w - r - (arrowWidth / 2); // 右侧安全线
            if (centerX < safeArrowCenterX) centerX = safeArrowCenterX;
            if (centerX > maxArrowCenterX) centerX = maxArrowCenterX;

            // With centre 100: base corners at 88 and 112, flat tip edges at 97 and 103.
            double tipX_1 = centerX - (arrowWidth / 2);
            double tipX_2 = centerX + (arrowWidth / 2);
            double tipX_Left = centerX - (tipFlatWidth / 2);
            double tipX_Right = centerX + (tipFlatWidth / 2);

            // In the bottom case the body fills 0..h-6 and the pointer hangs below it to h. In the
            // top case the pointer occupies 0..6 and the body fills 6..h.
            if (isBottom)
            {
                double arrowBaseY = h - arrowTipOffset; // 箭头底部的 Y 坐标

                // Figure is filled and closed, drawn clockwise from just right of the top-left
                // corner. Each quarter arc uses radius r to round a corner.
                ctx.BeginFigure(new Point(r, 0), true, true);
                ctx.LineTo(new Point(w - r, 0), true, false);
                ctx.ArcTo(new Point(w, r), new Size(r, r), 0, false, SweepDirection.Clockwise, true, false);
                ctx.LineTo(new Point(w, arrowBaseY - r), true, false);
                ctx.ArcTo(new Point(w - r, arrowBaseY), new Size(r, r), 0, false, SweepDirection.Clockwise, true, false);

                ctx.LineTo(new Point(tipX_2, arrowBaseY), true, false);
                ctx.LineTo(new Point(tipX_Right, h), true, false);
                // Clockwise small arc joins the two tip points, 6 pixels apart at radius 6,
                // rounding the pointer's tip instead of leaving a sharp point.
                ctx.ArcTo(new Point(tipX_Left, h), new Size(tipArcRadius, tipArcRadius), 0, false, SweepDirection.Clockwise, true, false);
                ctx.LineTo(new Point(tipX_1, arrowBaseY), true, false);

                ctx.LineTo(new Point(r, arrowBaseY), true, false);
                ctx.ArcTo(new Point(0, arrowBaseY - r), new Size(r, r), 0, false, SweepDirection.Clockwise, true, false);

                ctx.LineTo(new Point(0, r), true, false);
                ctx.ArcTo(new Point(r, 0), new Size(r, r), 0, false, SweepDirection.Clockwise, true, false);
            }
            else // 箭头在上方 (Top)
            {
                // Body top starts at Y=6, leaving the band above it for the pointer.
                double arrowBaseY = arrowTipOffset; // 箭头底部 (Y=6)

                // 从 Top-Left 开始 (Y=6)
                ctx.BeginFigure(new Point(r, arrowBaseY), true, true);

                // 【边 1】绘制箭头
                ctx.LineTo(new Point(tipX_1, arrowBaseY), true, false); // 箭头左侧底
                ctx.LineTo(new Point(tipX_Left, 0), true, false); // 箭头尖左侧 (Y=0)
                // Same rounded tip as the bottom case, drawn left to right at Y=0.
                ctx.ArcTo(new Point(tipX_Right, 0), new Size(tipArcRadius, tipArcRadius), 0, false, SweepDirection.Clockwise, true, false);
                ctx.LineTo(new Point(tipX_2, arrowBaseY), true, false); // 箭头右侧底
                // 【边 2】绘制到 Top-Right
                ctx.LineTo(new Point(w - r, arrowBaseY), true, false);
                ctx.ArcTo(new Point(w, arrowBaseY + r), new Size(r, r), 0, false, SweepDirection.Clockwise, true, false);

                ctx.LineTo(new Point(w, h - r), true, false);
                ctx.ArcTo(new Point(w - r, h), new Size(r, r), 0, false, SweepDirection.Clockwise, true, false);

                ctx.LineTo(new Point(r, h), true, false);
                ctx.ArcTo(new Point(0, h - r), new Size(r, r), 0, false, SweepDirection.Clockwise, true, false);

                ctx.LineTo(new Point(0, arrowBaseY + r), true, false); // 回到 Top-Left
                ctx.ArcTo(new Point(r, arrowBaseY), new Size(r, r), 0, false, SweepDirection.Clockwise, true, false);
            }
        }
        // Freezing makes the geometry read-only so WPF can share and render it without change
        // tracking.
        geometry.Freeze();
        return geometry;
    }

    /// <summary>
    /// Geometry cannot be turned back into sizes; reverse binding throws.
    /// </summary>
    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
