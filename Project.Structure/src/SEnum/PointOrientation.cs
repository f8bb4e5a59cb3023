/*
 * Bit flags, so Left|Top gives 3 for that corner; Center is 0.
 */
using System;

namespace Project.Structure.SEnum
{
    [Flags]
    public enum PointOrientation
    {
        Center = 0,
        Left = 0x01,
        Top = 0x02,
        Right = 0x04,
        Bottom = 0x08,
        Round = 0x10
    }
}
