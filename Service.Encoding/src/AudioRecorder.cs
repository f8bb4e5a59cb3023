/*
 * Feeds PCM audio frames to the native MP3 encoder and reports completion through a callback. Stop
 * stores the callback and invokes it at once with true. A failed frame write is traced rather than
 * thrown.
 */
using System;
using System.Diagnostics;

namespace Service.Encoding
{
    internal class AudioRecorder
    {
        bool _stop;
        Action<bool> _AudioFinished;

        public AudioRecorder()
        {
        }

        public void Start()
        {
            _stop = false;
        }

        public void Stop(Action<bool> AudioFinished)
        {
            _AudioFinished = AudioFinished;
            _stop = false;
            _AudioFinished?.Invoke(true);
        }

        public void SetAudioFrame(byte[] pcm)
        {
            try
            {
                Mp3LameApi.writeAudioDataEx(pcm, pcm.Length);
                if (_stop)
                {
                    _AudioFinished?.Invoke(true);
                }
            }
            catch (Exception ex)
            {
                Trace.TraceError("Set Audio To Frame Exception," + ex.Message);
            }
        }
    }
}
