/*
 * Models per-event animation state and the 3D transform math for a tilted view. AnimationInfo
 * holds values computed for one event, including a TransformMatrix of rotation, translation and
 * field of view. TransformMatrix.CreateAtPoint turns a point into a target tilt. SpringTransform
 * and SpringPoint move current values toward such targets, giving each axis to its own
 * SpringValue. Callers keep one spring object, call Step once per frame with the elapsed time and
 * a SpringAnimation, and then read CurrentTransform or Point.
 */
using System;
using System.Windows;
using System.Runtime.Serialization;
using Core.GFFmpegLib;
using Newtonsoft.Json;

namespace Project.Structure.SModel
{
    public class AnimationInfo
    {
        public double SpringPositionX { get; set; }
        public double SpringPositionY { get; set; }
        public float MoveVelocity { get; set; }
        public float MoveBlurRadians { get; set; }
        public float ScreenZoomBlur { get; set; }
        public Point ScreenAnchorPoint { get; set; }
        public float TranslateVelocity { get; set; }
        public float TranslateBlurRadians { get; set; }
        public double cursorAccelerationX { get; set; }
        public int CursorIdx { get; set; }

        public EffectRef[] ActiveComments { get; set; }
        public EffectRef[] ActiveAnnotations { get; set; }

        public double idleduration { get; set; }
        /// <summary>
        /// The scale factors start at 1.0 and the index fields at -1, so a fresh instance differs
        /// from an all-zero one.
        /// </summary>
        public double ScreenScale { get; set; } = 1.0;
        public double WebcamScale { get; set; } = 1.0;
        public double CursorClickScale { get; set; } = 1.0;
        public int subtitle_index { get; set; } = -1;
        public int shortcut_index { get; set; } = -1;
        public double shortcut_backopacity { get; set; } = 1;
        public double shortcut_zoomRatio { get; set; } = 1;

        /// <summary>
        /// Identity builds a new instance on every read, so each AnimationInfo gets its own matrix
        /// and changing one leaves the others alone.
        /// </summary>
        public TransformMatrix Transform3DInfo { get; set; } = TransformMatrix.Identity;
        public double videoTransformDegree { get; set; }
        public double videoConstantDegree { get; set; }
        public Point smoothedFocus { get; set; }
    }

    public struct EffectRef
    {
        public ScreenEffectType Type;
        public Guid ID { get; set; }
        public int GlobalIndex;
    }

    /// <summary>
    /// Under DataContract only the DataMember properties are serialized, using the lowercase names
    /// given; computed members such as IsIdentity are left out.
    /// </summary>
    [DataContractAttribute]
    public class TransformMatrix
    {
        [DataMember(Name = "rotateX")]
        public double RotateX { get; set; }
        [DataMember(Name = "rotateY")]
        public double RotateY { get; set; }
        [DataMember(Name = "rotateZ")]
        public double RotateZ { get; set; }
        [DataMember(Name = "translateX")]
        public double TranslateX { get; set; }
        [DataMember(Name = "translateY")]
        public double TranslateY { get; set; }
        [DataMember(Name = "translateZ")]
        public double TranslateZ { get; set; }
        [DataMember(Name = "fov")]
        public double Fov { get; set; } = 30;

        public TransformMatrix(
            double rotateX = 0,
            double rotateY = 0,
            double rotateZ = 0,
            double translateX = 0,
            double translateY = 0,
            double translateZ = 0,
            double fov = 35)
        {
            RotateX = rotateX;
            RotateY = rotateY;
            RotateZ = rotateZ;
            TranslateX = translateX;
            TranslateY = translateY;
            TranslateZ = translateZ;
            Fov = fov;
        }

        /// <summary>
        /// Copies all seven components into a new instance, so the copy can change without touching
        /// the source.
        /// </summary>
        public TransformMatrix CloneNew()
            => new TransformMatrix(
                RotateX, RotateY, RotateZ,
                TranslateX, TranslateY, TranslateZ, Fov);

        public override string ToString()
        {
            return $"rotation(x: {RotateX:F2}, y: {RotateY:F2}, z: {RotateZ:F2}), " +
                   $"translate(x: {TranslateX:F2}, y: {TranslateY:F2}, z: {TranslateZ:F2}), " +
                   $"fov: {Fov:F2}";
        }

        /// <summary>
        /// Compares each rotation and translation against 0.0001 and ignores Fov, so a matrix that
        /// differs only in field of view still counts as identity.
        /// </summary>
        public bool IsIdentity
            => Math.Abs(RotateX) < 0.0001f &&
               Math.Abs(RotateY) < 0.0001f &&
               Math.Abs(RotateZ) < 0.0001f &&
               Math.Abs(TranslateX) < 0.0001f &&
               Math.Abs(TranslateY) < 0.0001f &&
               Math.Abs(TranslateZ) < 0.0001f;

        /// <summary>
        /// The parameterless constructor already sets every component to 0 and Fov to 35; the
        /// initializer repeats some zeros and leaves TranslateZ and Fov at those constructor
        /// values.
        /// </summary>
        public static TransformMatrix Identity
            => new TransformMatrix()
            {
                RotateX = 0,
                RotateY = 0,
                RotateZ = 0,
                TranslateX = 0,
                TranslateY = 0
            };

        /// <summary>
        /// Picks a field of view and five coefficients by effect, with medium and any other value
        /// sharing one branch, then derives the three rotations and leaves translation at zero.
        /// </summary>
        public static TransformMatrix CreateAtPoint(Point point, AutoEffectEnum effect)
        {
            double a, b, c, k, d;
            double fov;
            switch (effect)
            {
                case AutoEffectEnum.weak:
                    fov = 30;
                    a = -18;
                    b = -12;
                    c = 20;
                    k = -20;
                    d = 0;
                    break;
                case AutoEffectEnum.strong:
                    fov = 35;
                    a = -20;
                    b = -35;
                    c = 25;
                    k = -25;
                    d = -6;
                    break;
                case AutoEffectEnum.medium:
                default:
                    fov = 30;
                    a = -25;
                    b = -30;
                    c = 20;
                    k = -20;
                    d = -4;
                    break;
            }

            // rotateX runs linearly from b at Y = 0 to a at Y = 1, and rotateY runs from c at X =
            // 0 to k at X = 1; coordinates outside 0..1 extrapolate. Medium at (0.5, 0.5): rotateX
            // = -30 + 0.5 * 5 = -27.5, rotateY = 20 + 0.5 * -40 = 0.
            double cur_rotateX = b + point.Y * (a - b);
            double cur_rotateY = c + point.X * (k - c);

            // x maps X from 0..1 to -1..1, so rotateZ is zero on the vertical centre line and at Y
            // = 0, and it is always zero for weak, where d = 0. Strong at (1, 1): x = 1, y = 1, so
            // rotateZ = -6.
            double x = (point.X - 0.5) * 2;
            double y = (point.Y);
            double cur_rotateZ = x * y * d;

            return new TransformMatrix(cur_rotateX, cur_rotateY, cur_rotateZ, 0, 0, 0, fov);
        }
    };

    public class SpringTransform
    {
        public SpringValue RotateX { get; private set; }
        public SpringValue RotateY { get; private set; }
        public SpringValue RotateZ { get; private set; }
        public SpringValue TranslateX { get; private set; }
        public SpringValue TranslateY { get; private set; }
        public SpringValue TranslateZ { get; private set; }
        public SpringValue Fov { get; private set; }

        /// <summary>
        /// A null transform starts every spring at zero with a field of view of 35; every velocity
        /// starts at zero.
        /// </summary>
        public SpringTransform(TransformMatrix transform = null)
        {
            if (transform == null)
            {
                transform = new TransformMatrix(fov: 35);
            }

            RotateX = new SpringValue(transform.RotateX);
            RotateY = new SpringValue(transform.RotateY);
            RotateZ = new SpringValue(transform.RotateZ);
            TranslateX = new SpringValue(transform.TranslateX);
            TranslateY = new SpringValue(transform.TranslateY);
            TranslateZ = new SpringValue(transform.TranslateZ);
            Fov = new SpringValue(transform.Fov);
        }

        /// <summary>
        /// Builds a new matrix from the springs' current values on each read.
        /// </summary>
        public TransformMatrix CurrentTransform =>
            new TransformMatrix(
                RotateX.Value, RotateY.Value, RotateZ.Value,
                TranslateX.Value, TranslateY.Value, TranslateZ.Value, Fov.Value);

        /// <summary>
        /// Steps all seven components independently toward target, using the same deltaTime and
        /// spring parameters for each; target must not be null.
        /// </summary>
        public void Step(TransformMatrix target, double deltaTime, SpringAnimation animation)

        {
            double tension = animation.Tension;
            double friction = animation.Friction;
            double mass = animation.Mass;

            RotateX.Step(target.RotateX, deltaTime, tension, friction, mass);
            RotateY.Step(target.RotateY, deltaTime, tension, friction, mass);
            RotateZ.Step(target.RotateZ, deltaTime, tension, friction, mass);

            TranslateX.Step(target.TranslateX, deltaTime, tension, friction, mass);
            TranslateY.Step(target.TranslateY, deltaTime, tension, friction, mass);
            TranslateZ.Step(target.TranslateZ, deltaTime, tension, friction, mass);
            Fov.Step(target.Fov, deltaTime, tension, friction, mass);
        }
    }

    public class SpringValue
    {
        public double Value { get; set; }
        public double Velocity { get; set; }

        public SpringValue(double initialValue)
        {
            Value = initialValue;
            Velocity = 0.0;
        }

        /// <summary>
        /// One semi-implicit Euler step of a damped spring: Velocity is updated first and the new
        /// Velocity moves Value. A mass of zero or below is treated as 1. Example: Value 0, target
        /// 10, tension 100, friction 10, mass 1 and deltaTime 0.01 give acceleration 1000, Velocity
        /// 10 and Value 0.1.
        /// </summary>
        public void Step(double target, double deltaTime, double tension, double friction, double mass)
        {
            double tensionForce = (target - Value) * tension;
            double frictionForce = -Velocity * friction;
            double acceleration = (tensionForce + frictionForce) / (mass > 0 ? mass : 1.0);

            Velocity += acceleration * deltaTime;
            Value += Velocity * deltaTime;
        }
    }

    /// <summary>
    /// Springs a 2D point by running one SpringValue per axis with the same SpringAnimation
    /// parameters.
    /// </summary>
    public class SpringPoint
    {
        private SpringValue X;
        private SpringValue Y;

        public SpringPoint(Point value)
        {
            X = new SpringValue(value.X);
            Y = new SpringValue(value.Y);
        }

        public void Step(Point target, double deltaTime, SpringAnimation animation)
        {
            X.Step(target.X, deltaTime, animation.Tension, animation.Friction, animation.Mass);
            Y.Step(target.Y, deltaTime, animation.Tension, animation.Friction, animation.Mass);
        }

        /// <summary>
        /// Returns a new Point from the current values; the springs themselves stay private.
        /// </summary>
        public Point Point => new Point(X.Value, Y.Value);
    }
}
