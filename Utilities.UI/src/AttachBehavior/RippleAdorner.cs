/*
 * Draws one expanding, fading circle over an element as an adorner, clipped to the element's
 * outline, and removes itself when done. The constructor stores the center point and brush, builds
 * the clip once from the element's current size, and starts two one-second animations. Radius
 * grows from zero to the element's diagonal, and Opacity falls from 0.8 to 0.3. Radius affects
 * rendering, so each animation tick redraws the circle in OnRender.
 */
using System.Reflection;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace Utilities.UI.AttachBehavior;

public class RippleAdorner : Adorner
{
	private Point _center;

	private double _radius;

	private Brush _brush;

	/// <summary>
	/// Computed once in the constructor, so a later resize of the element does not change it.
	/// </summary>
	private readonly Geometry _clipGeometry;
	private double _opacity = 0.5;

	public RippleAdorner(UIElement adornedElement, Point center, Brush brush) : base(
		adornedElement)
	{
		_center = center;
		_brush = brush;
		// Lets mouse input pass through to the adorned element underneath.
		IsHitTestVisible = false;
		_clipGeometry = CreateClipGeometry(adornedElement);
		StartAnimation();
	}

	/// <summary>
	/// Prefers a rounded rectangle when the element's type exposes an IBorderCornerRadius
	/// dependency property, using the top-left radius for every corner. Otherwise it reuses the
	/// element's own Clip, and if there is none it falls back to the plain bounds.
	/// </summary>
	private Geometry CreateClipGeometry(UIElement element)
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

	private DependencyProperty GetDependencyProperty(UIElement element, string name)
	{
		var type = element.GetType();
		// Looks for a public static field named with the Property suffix, including fields
		// declared on base types.
		var fi = type.GetField(name + "Property",
			BindingFlags.Static | BindingFlags.Public | BindingFlags.FlattenHierarchy);
		return fi?.GetValue(null) as DependencyProperty;
	}

	private void StartAnimation()
	{
		// The diagonal, for example 500 for a 300 by 400 element, lets a circle centered anywhere
		// inside reach the farthest corner.
		var maxRadius = Math.Sqrt(AdornedElement.RenderSize.Width
			* AdornedElement.RenderSize.Width
			+ AdornedElement.RenderSize.Height
			* AdornedElement.RenderSize.Height);
		//外圈扩大到控件大小
		var outAnimation = new DoubleAnimation(0, maxRadius, TimeSpan.FromSeconds(1))
		{
			FillBehavior = FillBehavior.Stop
		};

		// With FillBehavior.Stop the radius would snap back to zero on completion, so at that
		// moment the adorner removes itself from its AdornerLayer.
		outAnimation.Completed +=
			(s, e) => { (VisualTreeHelper.GetParent(this) as AdornerLayer)?.Remove(this); };

		var fade = new DoubleAnimation(0.8, 0.3, TimeSpan.FromSeconds(1));
		var animationClock = outAnimation.CreateClock();
		ApplyAnimationClock(RadiusProperty, animationClock);
		var fadeClock = fade.CreateClock();
		ApplyAnimationClock(OpacityProperty, fadeClock);
	}

	public double Radius
	{
		get => (double)GetValue(RadiusProperty);
		set => SetValue(RadiusProperty, value);
	}

	protected override void OnRender(DrawingContext dc)
	{
		if (_clipGeometry != null)
		{
			dc.PushClip(_clipGeometry);
		}

		// The brush is cloned because the one passed in may be frozen, such as a stock brush, and
		// setting Opacity on a frozen brush throws.
		var brush = _brush.Clone();
		brush.Opacity = Opacity;
		dc.DrawEllipse(brush, null, _center, Radius, Radius);
		if (_clipGeometry != null)
		{
			dc.Pop();
		}
	}

	public static readonly DependencyProperty RadiusProperty = DependencyProperty
		.Register(nameof(Radius), typeof(double), typeof(RippleAdorner),
			new FrameworkPropertyMetadata(0d,
				FrameworkPropertyMetadataOptions.AffectsRender));
}
