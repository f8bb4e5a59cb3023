/*
 * Adds a ripple to templated controls when EnableRippleEffect is on. Entering the control with the
 * mouse draws a growing circle in the RippleColor brush inside a Canvas named PART_RippleLayer,
 * which the control's template must provide. The circle is centered on the point where the pointer
 * entered and is clipped to the control's shape. An animation scales it up from zero and leaves it
 * at full size until the mouse leaves, when the layer is cleared. Controls without that template
 * part get no ripple.
 */
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using JetBrains.Annotations;

namespace Utilities.UI.AttachBehavior;

[PublicAPI]
public static class RippleEffect
{
	#region Properties/Indexers/Events

	public static readonly DependencyProperty EnableRippleEffectProperty =
		DependencyProperty.RegisterAttached("EnableRippleEffect", typeof(bool),
			typeof(RippleEffect),
			new PropertyMetadata(false, OnEnableRippleEffectChanged));

	/// <summary>
	/// Defaults to a light blue stock brush, and any Brush can be set per element.
	/// </summary>
	public static readonly DependencyProperty RippleColorProperty =
		DependencyProperty.RegisterAttached("RippleColor", typeof(Brush),
			typeof(RippleEffect), new PropertyMetadata(Brushes.LightBlue));

	#endregion //Properties/Indexers/Events

	#region Methods

	public static void SetEnableRippleEffect(UIElement element, bool value)
	{
		element.SetValue(EnableRippleEffectProperty, value);
	}

	public static bool GetEnableRippleEffect(UIElement element)
	{
		return (bool)element.GetValue(EnableRippleEffectProperty);
	}

	public static void SetRippleColor(UIElement element, Brush value)
	{
		element.SetValue(RippleColorProperty, value);
	}

	public static Brush GetRippleColor(UIElement element)
	{
		return (Brush)element.GetValue(RippleColorProperty);
	}

	private static void OnEnableRippleEffectChanged(DependencyObject d,
		DependencyPropertyChangedEventArgs e)
	{
		if (d is FrameworkElement element)
		{
			// The change callback only runs when the value really changes, so setting true again
			// does not add MouseEnter a second time.
			if ((bool)e.NewValue)
			{
				element.MouseEnter += Element_MouseEnter;
			}
			else
			{
				element.MouseEnter -= Element_MouseEnter;
			}
		}
	}

	private static void Element_MouseEnter(object sender, MouseEventArgs e)
	{
		// Only Control has a Template, so other FrameworkElements with the property set are
		// ignored here.
		if (sender is Control target)
		{
			var geome = CreateClipGeometry(target);
			if (target.Template.FindName("PART_RippleLayer", target) is not Canvas
				rippleLayer)
			{
				return;
			}

			// The Leave handler is removed before it is attached, so each control holds one.
			target.MouseLeave -= Element_MouseLeave;
			target.MouseLeave += Element_MouseLeave;
			// The clip is rebuilt on each entry from the control's current size, so it follows
			// resizes.
			rippleLayer.Clip = geome;
			// Clears any ripple left from an earlier entry, so the layer holds at most one circle.
			rippleLayer.Children.Clear();
			var pos = e.GetPosition(target);

			var rippleColor = GetRippleColor(target);
			// Create a ripple effect by drawing a circle
			Ellipse ellipse = new()
			{
				Width = 0,
				Height = 0,
				Fill = rippleColor,
				Opacity = 0.5,
				RenderTransformOrigin = new Point(0.5, 0.5)
			};

			// Roughly the square root of two times the layer width, so on a square layer a circle
			// starting at one corner reaches the opposite corner. For a width of 100, max is 141.4
			// and the ellipse is a 282.8 square centered on the pointer.
			var max = rippleLayer.RenderSize.Width * 1.414;
			Canvas.SetLeft(ellipse, pos.X - max);
			Canvas.SetTop(ellipse, pos.Y - max);
			ellipse.Width = max * 2;
			ellipse.Height = max * 2;
			rippleLayer.Children.Add(ellipse);

			// Starts at scale zero and grows around the ellipse center set by
			// RenderTransformOrigin, so the ripple spreads out from the pointer.
			ScaleTransform transform = new(0, 0);

			ellipse.RenderTransform = transform;
			// Create a scale animation for the ripple effect
			DoubleAnimation animation = new(0, 1, TimeSpan.FromSeconds(1)) //持续时间
			{
				FillBehavior = FillBehavior.HoldEnd,
				EasingFunction = new PowerEase
				{ EasingMode = EasingMode.EaseOut, Power = 4 }
			};

			// Start the animation
			transform.BeginAnimation(ScaleTransform.ScaleXProperty, animation);
			// One animation instance drives both axes, so they stay equal. With a power-4 ease-out
			// most of the growth happens early, and HoldEnd keeps the full-size circle until
			// MouseLeave clears it.
			transform.BeginAnimation(ScaleTransform.ScaleYProperty, animation);
		}
	}

	/// <summary>
	/// Only clears the layer. The handler stays attached and is replaced, not duplicated, on the
	/// next entry.
	/// </summary>
	private static void Element_MouseLeave(object sender, MouseEventArgs e)
	{
		if (sender is Control target
			&& target.Template.FindName("PART_RippleLayer", target) is Canvas rippleLayer)
		{
			rippleLayer.Children.Clear();
		}
	}

	/// <summary>
	/// Uses the same rule as the adorner's clip: a rounded rectangle from the top-left radius of an
	/// IBorderCornerRadius property if the type has one, else the element's Clip, else its bounds.
	/// </summary>
	private static Geometry CreateClipGeometry(UIElement element)
	{
		var bounds = new Rect(element.RenderSize);
		var borderCorner = GetDependencyProperty(element, "IBorderCornerRadius");
		if (borderCorner != null)
		{
			var cornerRadius = (CornerRadius)element.GetValue(borderCorner);
			return new RectangleGeometry(bounds, cornerRadius.TopLeft,
				cornerRadius.TopLeft);
		}

		if (element.Clip != null)
		{
			return element.Clip;
		}

		return new RectangleGeometry(bounds);
	}

	private static DependencyProperty GetDependencyProperty(UIElement element,
		string name)
	{
		var type = element.GetType();
		var fi = type.GetField(name + "Property",
			BindingFlags.Static | BindingFlags.Public | BindingFlags.FlattenHierarchy);
		return fi?.GetValue(null) as DependencyProperty;
	}

	#endregion //Methods
}
