/*
 * Holds one audio packet. Length uses the managed data array when it is set and falls back to
 * dataPtrlength for unmanaged data.
 */
using System;

namespace Project.Structure.SModel
{
    public class FrameAudioModel
    {
        public string identity;
        public int Length => (data != null) ? data.Length : dataPtrlength;
        public ulong pts;
        public byte[] data;

        public IntPtr dataPtr;

        public int dataPtrlength;
        public byte flags;
        public bool isKeyFrams;
    }
}
