/*
 * Event argument types that carry before-and-after values. DPI is passed as a pair of Points and
 * resolution as a pair of Sizes. Each value is set once in the constructor and is read-only to
 * subscribers through private setters.
 */
using System;
using System.Windows;

namespace UI.Controls.Controls
{
    public class DpiChangedEventArgs : EventArgs
    {
        public DpiChangedEventArgs(Point newDpi, Point oldDpi)
        {
            NewDpi = newDpi;
            OldDpi = oldDpi;
        }

        public Point NewDpi { get; private set; }
        public Point OldDpi { get; private set; }
    }

    public class ResolutionChangedEventArgs : EventArgs
    {
        public ResolutionChangedEventArgs(Size newResolution, Size oldResolution)
        {
            NewResolution = newResolution;
            OldResolution = oldResolution;
        }

        public Size NewResolution { get; private set; }
        public Size OldResolution { get; private set; }
    }
}
