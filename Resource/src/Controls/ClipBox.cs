using System.Windows;
using System.Windows.Media;

namespace Resource.Controls;

/// <summary>
/// Pens and mask brush of the capture frame that ClipBoxVisual draws, frozen once and shared.
/// </summary>
internal static class ClipBox
{
    internal const int PrimaryPenThickness = 2;
    internal static readonly Brush PrimaryBrush = Frozen(new SolidColorBrush(Color.FromRgb(0x30, 0xF3, 0xFF)));
    internal static readonly Brush MaskBrush = Frozen(new SolidColorBrush(Color.FromArgb(160, 0, 0, 0)));
    internal static readonly Pen WhitePen = Frozen(new Pen(Brushes.White, 2));

    internal static Pen CreatePrimaryPen(double scale) => Frozen(new Pen(PrimaryBrush, PrimaryPenThickness * scale));

    private static T Frozen<T>(T value) where T : Freezable
    {
        value.Freeze();
        return value;
    }
}
