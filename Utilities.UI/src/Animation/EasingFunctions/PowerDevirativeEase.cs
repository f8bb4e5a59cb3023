using System;
using System.Windows;
using System.Windows.Media.Animation;

namespace Utilities.UI.Animation.EasingFunctions
{
    /// <summary>
    /// <para>中文：表示一种缓变动画的持续线速度持续时间呈幂指数增大或变小变化的方法</para>
    /// <para>English: A method representing an animation whose sustained linear velocity changes as a power exponentially increasing or decreasing duration.</para>
    /// </summary>
    public class PowerDevirativeEase : EasingFunctionBase
    {

        /// <summary>
        /// <para>中文：动画的加速减速类型。默认为2，为0可变为瞬间的弹出动画，大于0，则为先零速再匀速的动画。</para>
        /// <para>English: Type of animation acceleration deceleration.Defaults to 2, 0 can be changed to instant pop-up animation, greater than 0 is first zero speed then uniform speed animation.</para>
        /// </summary>
        public double Power
        {
            get { return ((double)(GetValue(PowerProperty))); }
            set { SetValue(PowerProperty, value); }
        }

        public static readonly DependencyProperty PowerProperty =
            DependencyProperty.Register("Power", typeof(double), typeof(PowerDevirativeEase),
                new PropertyMetadata(2d));


        public PowerDevirativeEase()
        {

        }

        protected override Freezable CreateInstanceCore()
        {
            return new PowerDevirativeEase();
        }

        /// <summary>
        /// Returns t raised to (Power - 1). With the default Power of 2 this is linear, t; Power 3
        /// gives t squared, so at t = 0.5 the output is 0.25. Power below 1 is clamped to 1,
        /// giving t to the power of 0.
        /// </summary>
        protected override double EaseInCore(double normalizedTime)
        {
            // Subtracting 1 from the exponent is what makes Power 2 the linear case.
            const double offset = 1.0;
            double power = Math.Max(offset, Power);
            return Math.Pow(normalizedTime, power - offset);
        }


    }
}
