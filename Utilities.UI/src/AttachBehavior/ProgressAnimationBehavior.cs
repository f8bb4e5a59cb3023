/*
 * Makes a ProgressBar's Value follow the attached AnimatedValue property with a short animation
 * instead of jumping. Each change of AnimatedValue starts a new DoubleAnimation on the bar's
 * Value, which replaces any animation already running. Increases take 300 ms with a quadratic
 * ease-out, while decreases are applied at once.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using JetBrains.Annotations;

namespace Utilities.UI.AttachBehavior;

//Attention!对于单次的数值变更并不适用
//说白了就是一个动画，让进度条的Value的变更带上动画。
[PublicAPI]
public class ProgressAnimationBehavior
{
	#region Properties/Indexers/Events

	public static readonly DependencyProperty AnimatedValueProperty = DependencyProperty
		.RegisterAttached("AnimatedValue", typeof(double),
			typeof(ProgressAnimationBehavior),
			new PropertyMetadata(0d, OnAnimatedValueChanged));

	#endregion //Properties/Indexers/Events

	#region Methods

	public static double GetAnimatedValue(DependencyObject obj)
	{
		return (double)obj.GetValue(AnimatedValueProperty);
	}

	public static void SetAnimatedValue(DependencyObject obj, double value)
	{
		obj.SetValue(AnimatedValueProperty, value);
	}

	private static void OnAnimatedValueChanged(DependencyObject d,
		DependencyPropertyChangedEventArgs e)
	{
		if (d is ProgressBar progressBar)
		{
			// Value reads the current, possibly mid-animation value, and that is what the
			// direction test compares against.
			var oldVal = progressBar.Value;
			var newVal = (double)e.NewValue;
			var duration = 300d;
			// Going backwards, for example from 80 to 10, uses zero duration, so the bar drops at
			// once. Going from 20 to 50 animates over 300 ms.
			if (newVal < oldVal)
			{
				duration = 0d;
			}

			// No From is set, so the animation starts wherever the bar currently is. It holds its
			// end value afterwards, and that value overrides the bar's local Value.
			var animation = new DoubleAnimation
			{
				To = newVal,
				Duration = TimeSpan.FromMilliseconds(duration),
				EasingFunction = new QuadraticEase
				{ EasingMode = EasingMode.EaseOut }
			};
			progressBar.BeginAnimation(RangeBase.ValueProperty, animation);
		}
	}

	#endregion //Methods
}
