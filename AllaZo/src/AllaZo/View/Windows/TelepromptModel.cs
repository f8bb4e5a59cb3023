/*
 * Settings holder for a text, its speed, font size, a foreground number and a transparency that
 * defaults to 92.
 */
using Project.Structure;
using System.Windows;

namespace AllaZo.View.Windows
{
    public class TelepromptModel
    {
        public string Content { get; set; }

        public double Speed { get; set; }

        public double FontSize { get; set; }
        public int Foreground { get; set; }
        public double Transparency { get; set; } = 92;
    }
}
