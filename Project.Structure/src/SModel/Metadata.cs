/*
 * Describes a recording as a list of recorders, each identified by a type string, plus sessions
 * and settings, and picks out sessions by the interface a caller asks for. IsDevice and
 * GetSession<T> both scan recorders with FirstOrDefault, so recorders must be set before either is
 * called, and only the first recorder of a given type is ever consulted.
 */
using Project.Structure.SEnum;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Project.Structure.SModel
{
    public class metadata
    {
        public string logFilename { get; set; }
        public string projectType { get; set; }
        public string uniqueID { get; set; }
        public string autoZoomStyle { get; set; }
        public bool typingToZoom { get; set; }
        public bool isFullScreen { get; set; }
        public string polyrecorderVersion { get; set; }
        public List<RecordersItemBase> recorders { get; set; }
        public List<SessionsItemBase> sessions { get; set; }
        /// <summary>
        /// Defaults to "Win" unless another value is assigned.
        /// </summary>
        public string platform { get; set; } = "Win";

        /// <summary>
        /// True when at least one recorder has type "externalDevice"; the match is exact and
        /// case-sensitive.
        /// </summary>
        public bool IsDevice()
        {
            var isDevice = recorders.FirstOrDefault(p => p.type == "externalDevice");

            if (isDevice != null)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Picks a branch by exact type equality, so T must be one of the six interfaces itself;
        /// any other type, even a derived one, returns default(T). The first session of the
        /// matching recorder is returned, which throws if that list is empty, and the cast throws
        /// if the session doesn't implement T.
        /// </summary>
        public T GetSession<T>()
        {
            Type attribute = typeof(T);
            T result = default(T);
            switch (attribute)
            {
                // Display and device are checked in turn, so when both exist the external device's
                // session replaces the display one.
                case var case1 when case1.Equals(typeof(IDisplaySession)):
                    var display = recorders.FirstOrDefault(p => p.type == "legacyDisplay" 
                    || p.type == "display");

                    if (display != null)
                    {
                        result = (T)(object)(display.sessions[0]);
                    }
                    var device = recorders.FirstOrDefault(p => p.type == "externalDevice");
                    if (device != null)
                    {
                        result = (T)(object)(device.sessions[0]);
                    }
                    break;
                case var case1 when case1.Equals(typeof(IWebcamSession)):
                    var webcam = recorders.FirstOrDefault(p => p.type == "webcam");
                    if (webcam != null)
                    {
                        result = (T)(object)(webcam.sessions[0]);
                    }
                    break;
                case var case1 when case1.Equals(typeof(IInputSession)):
                    var input = recorders.FirstOrDefault(p => p.type == "input");
                    if (input != null)
                    {
                        result = (T)(object)(input.sessions[0]);
                    }
                    break;
                case var case1 when case1.Equals(typeof(IMicrophoneSession)):
                    var microphone = recorders.FirstOrDefault(p => p.type == "microphone");
                    if (microphone != null)
                    {
                        result = (T)(object)(microphone.sessions[0]);
                    }
                    break;
                case var case1 when case1.Equals(typeof(ISystemAudioSession)):
                    var system = recorders.FirstOrDefault(p => p.type == "systemAudio");
                    if (system != null)
                    {
                        result = (T)(object)(system.sessions[0]);
                    }
                    break;
                // Unlike the other branches, this reads audioSessions rather than sessions.
                case var case1 when case1.Equals(typeof(IDeviceAudioSession)):
                    var externalDevice = recorders.FirstOrDefault(p => p.type == "externalDevice");
                    if (externalDevice != null)
                    {
                        result = (T)(object)(externalDevice.audioSessions[0]);
                    }
                    break;
            }
            // default(T), which is null for an interface T, when no recorder matched.
            return result;
        }
    }
}
