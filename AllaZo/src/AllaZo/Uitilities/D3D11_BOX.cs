/*
 * A six-field box with signed left, top, right and bottom edges and unsigned front and back
 * bounds.
 */
using System;

namespace AllaZo.Uitilities
{
    public struct D3D11_BOX
    {
        public int left;
        public int top;
        public UInt32 front;
        public int right;
        public int bottom;
        public UInt32 back;
    }

}
