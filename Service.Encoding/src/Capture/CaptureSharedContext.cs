/*
 * Holds the changeable state of a capture session, which the capture service shares across its
 * calls: paths, record type, pause timing, the cancel choice, a completion flag and status.
 */
using Core.Contracts.JsonContracts;
using Project.Structure;
using SEnum = Project.Structure.SEnum;
using Project.Structure.SModel;
using System.Collections.Generic;

namespace Service.Encoding.Capture
{
    public enum MetaEnum
    {
        display = 0,
        MicAudio = 1,
        SpkAudio = 2,
        webcam = 4,
    }

    public class CaptureSharedContext
    {
        public InitialJson InitialJson { get; set; }
        public Project.Structure.SEnum.RecordType RecordType { get; set; }
        public MetaEnum MetaType { get; set; }
        public string Version { get; set; }
        public string RecordingPath { get; set; }
        public string TargetDirPath { get; set; }
        public string TargetGPName { get; set; }
        public bool EnableM3u8 { get; set; } = true;
        public int SegmentTime { get; set; } = 5;
        /// <summary>
        /// Null or true makes the stop handler delete the output folder; only false keeps it.
        /// </summary>
        public bool? Cancel { get; set; }
        public bool IsPause { get; set; }
        /// <summary>
        /// PauseOffset totals the paused milliseconds, and PaustTick holds the masked tick count
        /// taken when the last pause began.
        /// </summary>
        public int PauseOffset { get; set; }
        public int PaustTick { get; set; }
        public int RecorderSequence { get; set; }
        /// <summary>
        /// Starts true so a stop wait ends at once when no session is running; it is cleared once
        /// setup succeeds.
        /// </summary>
        public bool Completed { get; set; } = true;
        public bool IsAndroidStartPushing { get; set; }
        public RecordingContext StatusJson { get; set; } = new RecordingContext();
        public SessionsItemBase RecordSession { get; set; }
        public List<TSIOContext> Tsjsons { get; set; }
        public List<TSIOContext> Tsjsons_temp { get; set; }
        public int TrackCount { get; set; }
        public int StatusLockCount { get; set; }
        public bool IsScreen => RecordType != SEnum.RecordType.Android && RecordType != SEnum.RecordType.Touch;
        public string ScrcpyArgs { get; set; }
    }
}
