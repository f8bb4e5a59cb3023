/*
 * Groups a log path with callbacks for window handle, state messages, size changes and rotation
 * angle.
 */
using Core.MD.Render.API.iOS;
using System;

namespace Service.Mirroring.Model
{
    public class IOSMirrorModel
    {

        public string LogPath;
        public Func<ulong, IntPtr> GetWindowHwnd;
        public Action<STATE_CODE> Message;
        public Action<int, int> SizeChange;
        public Func<int> GetAngle;

    }
}
