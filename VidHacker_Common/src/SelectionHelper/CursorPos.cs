using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using System.Security;

namespace VidHacker_Common.SelectionHelper
{
    /// <summary>
    /// This is a class that wrapps around the user32.dll GetCursorPos method 
    /// as we are building in C#, we use an out parameter - to return x and y co-ordinates to the caller.
    /// </summary>
    public class CursorPos
    {
        /// <summary>
        /// GetCursorPos reports screen coordinates in physical pixels and returns false on failure,
        /// in which case pt should not be relied on.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "GetCursorPos", CharSet = CharSet.Auto)]
        public static extern bool GetCursorPos(out POINT pt);

        public CursorPos()
        {
        }

        /// <summary>
        /// This struct holds the x and y co-ordinates returned by GetCursorPos (user32.dll).
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct POINT
        {
            public int X;
            public int Y;

            /// <summary>
            /// Sequential layout with two ints matches the native POINT the call writes into, so
            /// the field order X then Y must not change.
            /// </summary>
            public POINT(int x, int y)
            {
                X = x;
                Y = y;
            }

        }
    }
}
