using System.Windows;
using System.Windows.Media.Effects;

namespace Service.GFFMediaPlayer
{
    /// <summary>
    /// HDR to SDR tone mapping for the player image, its values in shader registers c0 to c3. The
    /// compiled pixel shader is not in the repo, so none is set and the image is not tone-mapped.
    /// </summary>
    public class Hdr2sdrEffect : ShaderEffect
    {
        public static readonly DependencyProperty ToneP1Property = Register(nameof(ToneP1), typeof(float), 0f, 0);
        public static readonly DependencyProperty ToneP2Property = Register(nameof(ToneP2), typeof(float), 0f, 1);
        public static readonly DependencyProperty ContrastProperty = Register(nameof(Contrast), typeof(double), 0.5, 2);
        public static readonly DependencyProperty BrightnessProperty = Register(nameof(Brightness), typeof(double), 0.5, 3);

        private static DependencyProperty Register(string name, Type type, object value, int register) =>
            DependencyProperty.Register(name, type, typeof(Hdr2sdrEffect), new UIPropertyMetadata(value, PixelShaderConstantCallback(register)));

        public float ToneP1 { get => (float)GetValue(ToneP1Property); set => SetValue(ToneP1Property, value); }
        public float ToneP2 { get => (float)GetValue(ToneP2Property); set => SetValue(ToneP2Property, value); }
        public double Contrast { get => (double)GetValue(ContrastProperty); set => SetValue(ContrastProperty, value); }
        public double Brightness { get => (double)GetValue(BrightnessProperty); set => SetValue(BrightnessProperty, value); }
    }
}
