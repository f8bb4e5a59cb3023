/*
 * Represents one recorded mouse event as read from serialized data, plus values added during
 * processing. The event kind comes from the type string, and the zoom position comes from either
 * the caret or the attached AnimationInfo. SetPostLength records the offset to another event.
 * Tuning flags for each axis accumulate through SetTuningType and can be read back only through
 * GetTuningType.
 */
using Core.GFFmpegLib;
using Newtonsoft.Json;
using System;
using System.Runtime.Serialization;
using System.Windows;

namespace Project.Structure.SModel
{
    /// <summary>
    /// Only members marked DataMember are serialized; derived and processing members are left out.
    /// </summary>
    [DataContractAttribute]
    public class MouseEventModel
    {
        public bool isClick
        {
            // These are exact, case-sensitive string matches; any other type, including null,
            // gives false.
            get { return type == "mouseDown" || type == "mouseUp"; }
        }
        public bool IsMouseDown
        {
            get { return type == "mouseDown"; }
        }

        public bool IsMouseUp
        {
            get { return type == "mouseUp"; }
        }
                
        public bool isDragMove
        {
            get { return type == "mouseDragged"; }
        }
                
        [DataMember]
        public double unixTimeMs { get; set; }
        [DataMember]
        public string? cursorId { get; set; }
        [DataMember]
        public double x { get; set; }
        [DataMember]
        public double y { get; set; }
        [DataMember]
        public string button { get; set; }
        [DataMember]
        public string type { get; set; }
        [DataMember]
        public double processTimeMs { get; set; }
        [DataMember]
        public double? caretX { get; set; }
        [DataMember]
        public double? caretY { get; set; }

        public bool usesCaretForZoom
        {
            get => caretX != null && caretY != null;
        }

        /// <summary>
        /// The caret is used only when both caretX and caretY are present; otherwise the spring
        /// position of animationInfo is returned, which throws if animationInfo has been set to
        /// null.
        /// </summary>
        public Point effectiveZoomPosition
        {
            get
            {
                if (!usesCaretForZoom)
                    return new Point(animationInfo.SpringPositionX, animationInfo.SpringPositionY);
                else
                    return new Point(caretX.Value, caretY.Value);
            }
        }
        public double postLengthX { get; set; }
        public double Scale { get; set; }
        public double postLengthY { get; set; }

        /// <summary>
        /// Euclidean length of the offset; for example, postLengthX 3 and postLengthY 4 give 5.
        /// </summary>
        public double postLength
        {
            get => Math.Sqrt(Math.Pow(postLengthX, 2) + Math.Pow(postLengthY, 2));
        }

        public AnimationInfo animationInfo { get; set; } = new AnimationInfo();

        /// <summary>
        /// The getters are private, so outside code reads these only through GetTuningType.
        /// </summary>
        public TuningEnum XTuningType { private get; set; }
        public TuningEnum YTuningType { private get; set; }

        public int Idx { get; set; }
        public int PreDownIdx { get; set; }

        public int OrignalIdx { get; set; }

        public Point FollowPosition { get; set; }

        public TuningEnum GetTuningType(bool isX)
        {
            if (isX)
                return XTuningType;
            return YTuningType;
        }

        /// <summary>
        /// Stores the offset eve minus this on each axis.
        /// </summary>
        public void SetPostLength(MouseEventModel eve)
        {
            postLengthX = eve.x - this.x;
            postLengthY = eve.y - this.y;
        }

        /// <summary>
        /// ORs type into the axis's existing flags, so flags only accumulate; this method never
        /// clears one.
        /// </summary>
        public void SetTuningType(TuningEnum type, bool isX)
        {
            if (isX)
                XTuningType |= type;
            else
                YTuningType |= type;
        }
    }
}
