/*
 * Gives a ProgressBar a rounded clip geometry that follows its size. Setting ClipPerfect to true
 * subscribes a shared handler to SizeChanged, which stores a rounded rectangle in the ClipRect
 * attached property, and setting it to false removes the subscription. The geometry is only stored
 * here; applying it is left to whatever reads ClipRect.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Utilities.UI.Adorners;

public class ProgressBarAttachBehavior : DependencyObject
{
    #region ClipPerfect

    public static readonly DependencyProperty ClipPerfectProperty = DependencyProperty.RegisterAttached(
        "ClipPerfect", typeof(bool), typeof(ProgressBarAttachBehavior), new UIPropertyMetadata(OnClipPerfectChanged));

    /// <summary>
    /// One lazily created instance serves every ProgressBar and keeps no per-bar state, since the
    /// handler works from the sender.
    /// </summary>
    private static ProgressBarAttachBehavior _instance;

    private static void OnClipPerfectChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (e.NewValue is bool value && value)
        {
            if (_instance == null)
                _instance = new ProgressBarAttachBehavior();

            // The target must be a ProgressBar. Nothing is computed on registration, so the
            // geometry appears at the first size change after it.
            _instance.RegisterProgressBarIndicator(d as ProgressBar);
        }
        else
        {
            _instance?.UnRegisterProgressBarIndicator(d as ProgressBar);
        }
    }

    private void RegisterProgressBarIndicator(ProgressBar progressBar)
    {
        progressBar.SizeChanged += ProgressBar_SizeChanged;
    }

    private void ProgressBar_SizeChanged(object sender, SizeChangedEventArgs e)
    {
        var progressBar = sender as ProgressBar;

        // A bar with zero width or height gets no geometry, which avoids a degenerate rectangle.
        if (progressBar.ActualHeight > 0 && progressBar.ActualWidth > 0)
        {
            // The radius is half the shorter side, giving pill-shaped ends: a 200×20 bar gets
            // radius 10, and a 20×20 bar becomes a circle.
            var radius = Math.Min(progressBar.ActualHeight / 2, progressBar.ActualWidth / 2);
            progressBar.SetValue(ClipRectProperty, new System.Windows.Media.RectangleGeometry(
                new Rect(0, 0, progressBar.ActualWidth, progressBar.ActualHeight), radius, radius));
        }
    }

    private void ProgressBar_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
    {
    }

    private void UnRegisterProgressBarIndicator(ProgressBar progressBar)
    {
        progressBar.SizeChanged -= ProgressBar_SizeChanged;
    }

    public static bool GetClipPerfect(DependencyObject d)
    {
        return (bool)d.GetValue(ClipPerfectProperty);
    }

    public static void SetClipPerfect(DependencyObject d, object value)
    {
        d.SetValue(ClipPerfectProperty, value);
    }

    #endregion

    #region ClipRect

    /// <summary>
    /// Written only by the size handler; it stays at its default until the first non-zero sizing.
    /// </summary>
    public static readonly DependencyProperty ClipRectProperty =
        DependencyProperty.RegisterAttached("ClipRect", typeof(System.Windows.Media.Geometry), typeof(ProgressBarAttachBehavior),
            new UIPropertyMetadata
            {
            });

    public static System.Windows.Media.Geometry GetClipRect(DependencyObject d)
    {
        return (System.Windows.Media.Geometry)d.GetValue(ClipRectProperty);
    }

    public static void SetClipRect(DependencyObject d, object value)
    {
        d.SetValue(ClipRectProperty, value);
    }

    #endregion
}
