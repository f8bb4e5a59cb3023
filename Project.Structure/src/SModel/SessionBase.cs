/*
 * Describes recording sessions. SSize holds width and height, and Bounds adds an x, y origin.
 * SessionsItemBase gathers the fields of display, webcam, input and audio sessions into one class
 * that implements all six session interfaces. Times come as process-time and unix millisecond
 * pairs, and the output and event file names are nullable.
 */
using System;

namespace Project.Structure.SModel
{
    public class Bounds : SSize
    {
        public double x { get; set; }

        public double y { get; set; }
    }

    public class SSize
    {
        public double height { get; set; }
        public double width { get; set; }
    }

    public class SessionsItemBase : IDisplaySession, IWebcamSession, IInputSession, IMicrophoneSession, ISystemAudioSession, IDeviceAudioSession
    {
        public double durationMs { get; set; }
        public double processTimeEndMs { get; set; }
        public double processTimeStartMs { get; set; }
        public double unixEndMs { get; set; }
        public double unixStartMs { get; set; }
        public string? outputFilename { get; set; }

        public string? keyStrokesFilename { get; set; }
        public string? mouseClicksFilename { get; set; }
        public string? mouseMovesFilename { get; set; }
        public double deviceFrameRate { get; set; }
        public SSize? videoSize { get; set; }
        public double displayRefreshRate { get; set; }
        public Bounds? bounds { get; set; }

        /// <summary>
        /// Marked Obsolete, so any use produces a compiler warning; it still defaults to 1.0.
        /// </summary>
        [Obsolete]
        public double recordingScale { get; set; } = 1.0;
        public int loseInputDuration { get; set; }
        public string? manufactor { get; set; }

        public string changesFilename { get; set; }

        public string videoOrientation { get; set; }
    }
}
