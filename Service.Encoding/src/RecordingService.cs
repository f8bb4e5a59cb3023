/*
 * Keeps one process-wide, audio-only MP3 recording. A lazily created singleton opens the native
 * recording, counts working tracks and closes the native file once that count reaches zero.
 * StartRecordingAudio does nothing while a recording is running. StopRecording marks the service
 * stopped and closes through AudioRecorder's callback, which the shown AudioRecorder invokes at
 * once.
 */
using System.Text;
using System.Threading;

namespace Service.Encoding
{
    public class RecordingService
    {
        private static readonly object syncLock = new object();
        /// <summary>
        /// Being volatile, together with the double null check in Instence, lets the first caller
        /// under the lock create the only instance.
        /// </summary>
        private static volatile RecordingService _instance = null;
        private bool stop = true;
        AudioRecorder audioRecorder;
        bool AudioOnly = true;
        /// <summary>
        /// Counts the tracks still to finish before the native recording is closed;
        /// StartRecordingAudio sets it to 1.
        /// </summary>
        int trackWorkingCount = 2;

        private RecordingService()
        {
            audioRecorder = new AudioRecorder();
        }

        public static RecordingService Instence()
        {
            if (_instance == null)
            {
                lock (syncLock)
                {
                    if (_instance == null) _instance = new RecordingService();
                }
            }
            return _instance;
        }

        public bool Stop { get => stop; set => stop = value; }

        public bool StartRecordingAudio(string path, string artwork, string gpName)
        {
            if (!stop)
            {
                return true;
            }
            trackWorkingCount = 1;
            AudioOnly = true;
            stop = false;
            // The native start signals success with 1; any other result sets stop back to true.
            if (Mp3LameApi.startRecordEx(System.Text.Encoding.UTF8.GetBytes(path + "\0"), System.Text.Encoding.UTF8.GetBytes(artwork + "\0"), System.Text.Encoding.UTF8.GetBytes(gpName + "\0")) != 1)
            {
                stop = true;
                return false;
            }
            audioRecorder.Start();
            return true;
        }

        public void StopRecording()
        {
            stop = true;
            audioRecorder.Stop((t) =>
            {
                StopAudio();
            });
        }

        private void StopAudio()
        {
            // With the count of 1 set at start, the first stop brings it to zero and closes the
            // native file.
            Interlocked.Decrement(ref trackWorkingCount);
            if (trackWorkingCount == 0)
            {
                Mp3LameApi.stopRecordEx();
            }
        }
    }
}
