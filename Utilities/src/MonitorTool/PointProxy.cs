/*
 * Holds a point that changes only through Set, which writes both coordinates before raising
 * PointChanged, so handlers never see one new and one old value.
 */
using System.Diagnostics;

namespace Utilities.MonitorTool
{
    public delegate void PointChangedEventHandler(double x, double y);

    [DebuggerDisplay("({X}, {Y})")]
    public class PointProxy
    {
        public event PointChangedEventHandler PointChanged;

        public double X { get; private set; }

        public double Y { get; private set; }

        public void Set(double x, double y)
        {
            this.X = x;
            this.Y = y;
            this.OnPointChanged();
        }

        protected virtual void OnPointChanged()
        {
            // The local copy keeps a concurrent unsubscribe from nulling the delegate between
            // check and call.
            PointChangedEventHandler pointChanged = this.PointChanged;
            if (pointChanged != null)
            {
                pointChanged(this.X, this.Y);
            }
        }
    }
}
