/*
 * Passes audio packets raised by PopCenter.Instance to the callback given to StartDeviceCapture,
 * copying each packet's fields into a new FrameAudioModel. Packets that arrive while paused are
 * dropped, not queued.
 */
using Core.MD.Transit;
using Core.MD.Transit.Model;
using Project.Structure.SModel;

namespace Service.VideoCapture
{
    public class DeviceAudioCapture
    {
        Action<FrameAudioModel> CallBack;
        public bool IsPause { get; protected set; }
        public DeviceAudioCapture()
        {
            // The subscription is made at construction, so packets that arrive before
            // StartDeviceCapture reach no callback and are lost.
            PopCenter.Instance.PopAudioEvent += Instance_PopAudioEvent;
        }

        private void Instance_PopAudioEvent(TransitDataBase obj)
        {
            if (IsPause)
                return;
            FrameAudioModel frame = new FrameAudioModel();
            frame.identity = obj.identity;
            frame.pts = obj.pts;
            frame.data = obj.data;
            frame.dataPtr = obj.dataPtr;
            frame.dataPtrlength = obj.dataPtrlength;
            frame.flags = obj.flags;
            frame.isKeyFrams = obj.isKeyFrams;
            CallBack?.Invoke(frame);
        }

        public void StartDeviceCapture(Action<FrameAudioModel> frameCallBack)
        {
            IsPause = false;
            CallBack = frameCallBack;
        }

        public void Pause()
        {
            IsPause = true;
        }
        public void Resume()
        {
            IsPause = false;
        }
        public void Restart()
        {
            IsPause = false;
        }
    }
}
