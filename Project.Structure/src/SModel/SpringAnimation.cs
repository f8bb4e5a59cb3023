/*
 * Holds the spring tension, friction and mass that the spring types' Step methods use.
 */
using Core.GFFmpegLib;
using Newtonsoft.Json;
using System.Windows;

namespace Project.Structure.SModel
{
    public class SpringAnimation
    {
        public double Tension { get; set; }
        public double Friction { get; set; }
        public double Mass { get; set; }

        /// <summary>
        /// When Friction / Mass is above 100, returns a copy with Mass = Friction * 0.01, which
        /// makes the ratio exactly 100; otherwise returns this same instance.
        /// </summary>
        public SpringAnimation Regulared()
        {
            if (Friction / Mass > 100)
                return new SpringAnimation() { Tension = Tension, Friction = Friction, Mass = Friction * 0.01 };
            return this;
        }
    }
}
