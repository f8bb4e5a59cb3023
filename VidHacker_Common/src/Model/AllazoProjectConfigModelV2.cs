/*
 * Defines the second project configuration format, which groups settings into sections for
 * background, cursor, motion, camera, audio, shortcuts, subtitles and watermark, plus track lists.
 * DataContract and DataMember names fix each serialized key. ProjectConfigV2 also holds static
 * lookup tables. BackgroundConfig searches two of them to turn its ratio string into an index, and
 * formats that string as width:height text. CRect converts to and from WPF's Rect.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows;
using Service.Background.Entity;

namespace VidHacker_Common.Model
{
    /// <summary>
    /// Sections are created by initializers, but backgroundAudio and every track list start null.
    /// trackZoom has no initializer, so it starts at 0.
    /// </summary>
    [DataContract]
    public class ProjectConfigV2
    {
        [DataMember(Name = "version")]
        public string version { get; set; } = "2.0";
        [DataMember(Name = "projectname")]
        public string projectname { get; set; } 
        [DataMember(Name = "background")]
        public BackgroundConfig background { get; set; } = new BackgroundConfig();
        [DataMember(Name = "cursor")]
        public CursorConfig cursor { get; set; } = new CursorConfig();
        [DataMember(Name = "motion")]
        public MotionConfig motion { get; set; } = new MotionConfig();
        [DataMember(Name = "camera")]
        public CameraConfig camera { get; set; } = new CameraConfig();
        [DataMember(Name = "audio")] 
        public AudioConfig audio { get; set; } = new AudioConfig();
        [DataMember(Name = "backgroundAudio")]
        public BackgroundAudioConfig backgroundAudio { get; set; } 
        [DataMember(Name = "shortcut")]
        public ShortcutConfig shortcut { get; set; } = new ShortcutConfig();
        [DataMember(Name = "subtitles")] 
        public SubtitlesConfig subtitles { get; set; } = new SubtitlesConfig();
        [DataMember(Name = "waterMark")]
        public WaterMarkConfig waterMark { get; set; } = new WaterMarkConfig();
        [DataMember(Name = "playTracks")]
        public List<PlayTrack> playTracks { get; set; }
        [DataMember(Name = "zoomTracks")]
        public List<ZoomTrack> zoomTracks { get; set; }
        [DataMember(Name = "spotLightTracks")]
        public List<SpotLightTrack> spotLightTracks { get; set; }
        [DataMember(Name = "layoutTracks")]
        public List<LayoutTrack> layoutTracks { get; set; }
        [DataMember(Name = "mosaicTracks")]
        public List<MosaicTrack> mosaicTracks { get; set; }
        [DataMember(Name = "typingTracks")]
        public List<TypingTrackItem> typingTracks { get; set; }
        [DataMember(Name = "trackZoom")]
        public double trackZoom { get; set; }
        [DataMember(Name = "trackVersion")]
        public string trackVersion { get; set; }

        [DataMember(Name = "annotationTracks")]
        public List<AnnotationTrackItem> annotationTracks { get; set; }
        
        [DataMember(Name = "operateSystem")] 
        public string operateSystem { get; set; } = "win";

        /// <summary>
        /// Ratio names follow the pattern name_W_H, apart from auto and custom. Their array
        /// positions are what GetRecommanedIndex and GetSocialIndex return, so reordering an array
        /// shifts those indices.
        /// </summary>
        public static readonly string[] recommandedRatios = new string[] { "auto", "ratio_16_9", "ratio_1_1", "ratio_4_3", "ratio_9_16" };
        public static readonly string[] socialRatios = new string[] { "custom", "youTube_16_9", "youTube_9_16", "tikTok_9_16", "twitter_16_9",
                "twitter_1_1", "linkedin_16_9", "linkedin_4_3", "linkedin_1_1", "facebook_16_9", "facebook_4_5", "facebook_1_1", "instagram_16_9",
                "instagram_9_16", "instagram_1_1" };
        public static readonly string[] filters = new string[] { "none", "natural", "cold", "warm", "movie", "art", "blackWhite" };

        /// <summary>
        /// Each row holds color stops: one for a solid color and two to five for a gradient. Row 0
        /// holds a single empty string.
        /// </summary>
        public static readonly string[][] BorderColors = new string[][] {
            new string[]{ "" },//None
            new string[]{ "#F0E05C" },//Default-Yellow
            new string[]{ "#CED78D" },//Default-Green
            new string[]{ "#81CEEB" },//Default-Blue
            new string[]{ "#ACB9FF" },//Default-Lightpurple
            new string[]{ "#5E54B5" },//Default-Purple
            new string[]{ "#F7CDE1", "#97F7F5" },//Gradient-Pinkgreen
            new string[]{ "#FCF792", "#5CFDC3" },//Gradient-Yellowgreen
            new string[]{ "#77E7FD", "#58FFC1" },//Gradient-Bluegreen
            new string[]{ "#17EAD9", "#6078EA" },//Gradient-Greenviolet
            new string[]{ "#FFF710", "#27DADA", "#DF73FF" },//Gradient-Yellowgreenpurple
            new string[]{ "#879AF2", "#D3208B", "#FDA000" },//Gradient-Violetrededorange
            new string[]{ "#FFAD7E", "#FF7ECC", "#A134F8", "#74F7FF", "#1657FF" },//Gradient-Orangepurpleblue
        };

        private readonly string[] Cursoreffectstyles = new string[] { "none", "regular", "ripple", "ring", "diffusion", "spotlight", "sparkle", "fireworks", "christmas" };
    }

    /// <summary>
    /// Holds two default sets. The property initializers use the Normal set, and the Full set is
    /// all zeros.
    /// </summary>
    [DataContract]
    public class BackgroundConfig
    {
        public static readonly double DefaultPadding_Normal = 0.05;
        public static readonly double DefaultRound_Normal = 0.04;
        public static readonly double DefaultShadowOpacity_Normal = 48.0;
        public static readonly double DefaultInset_Normal = 0.0;
        public static readonly double DefaultPadding_Full = 0.00;
        public static readonly double DefaultRound_Full = 0.0;
        public static readonly double DefaultShadowOpacity_Full = 0;
        public static readonly double DefaultInset_Full = 0;
        [DataMember(Name = "aspectFill")]
        public bool aspectFill { get; set; } = false;
        [DataMember(Name = "ratio")]
        public string ratio { get; set; } = "auto";
        [DataMember(Name = "isZoomFixed")]
        public bool isZoomFixed { get; set; } = false;
        [DataMember(Name = "customRatio")]
        public backgroundCustomRatio? customRatio { get; set; }
        [DataMember(Name = "padding")]
        public double padding { get; set; } = DefaultPadding_Normal;
        [DataMember(Name = "inset")]
        public double inset { get; set; } = DefaultInset_Normal;
        [DataMember(Name = "round")]
        public double round { get; set; } = DefaultRound_Normal;
        [DataMember(Name = "shadowOpacity")]
        public double shadowOpacity { get; set; } = DefaultShadowOpacity_Normal;
        [DataMember(Name = "insetColorString")]
        public string insetColorString { get; set; } = "#59FFFFFF";
        /// <summary>
        /// crop and content are created here, while customRatio and deviceOverlay start null.
        /// </summary>
        [DataMember(Name = "crop")]
        public BackgroundCrop? crop { get; set; } = new BackgroundCrop();
        [DataMember(Name = "content")]
        public BackgroundContent content { get; set; } = new BackgroundContent();
        [DataMember(Name = "deviceOverlay")]
        public DeviceOverlay deviceOverlay { get; set; }

        /// <summary>
        /// Builds display text from ratio: custom gives custom(W:H) from customRatio, auto stays
        /// auto, and every other name gives its two numeric parts joined by a colon.
        /// </summary>
        public string GetRatioGA()
        {
            var ratioGA = "";
            if ("custom".Equals(this.ratio))
            {
                var _width = this.customRatio.width;
                var _height = this.customRatio.height;
                // For width 1920 and height 1080 this gives custom(1920:1080). The doubles use
                // default formatting, so the decimal separator follows the current culture.
                ratioGA += "custom" + "(" + _width + ":" + _height + ")";
            }
            else if ("auto".Equals(this.ratio))
            {
                ratioGA += "auto";
            }
            else
            {
                // "ratio_16_9" splits into ratio, 16 and 9 and gives 16:9; "youTube_9_16" gives
                // 9:16. A name with fewer than two underscores makes indexing throw.
                var parts = this.ratio.Split('_').ToList();
                ratioGA += parts[1] + ":" + parts[2];
            }
            return ratioGA;
        }
        /// <summary>
        /// Position of ratio in recommandedRatios, for example auto gives 0 and ratio_9_16 gives 4.
        /// Any other value, including social names, gives -1. The comparison is case-sensitive.
        /// </summary>
        public int GetRecommanedIndex()
        {
            if (ProjectConfigV2.recommandedRatios.Contains(ratio))
                return Array.IndexOf(ProjectConfigV2.recommandedRatios, ratio);
            return -1;
        }
        /// <summary>
        /// Same lookup in socialRatios: custom gives 0 and instagram_1_1 gives 14. Recommended
        /// names give -1.
        /// </summary>
        public int GetSocialIndex()
        {
            if (ProjectConfigV2.socialRatios.Contains(ratio))
                return Array.IndexOf(ProjectConfigV2.socialRatios, ratio);
            return -1;
        }
    }

    /// <summary>
    /// model is created here, while imageName starts null.
    /// </summary>
    [DataContract]
    public class DeviceOverlay
    {
        [DataMember(Name = "isEnable")]
        public bool isEnable { get; set; } = false;
        [DataMember(Name = "model")]
        public DeviceJsonData model { get; set; } = new DeviceJsonData();
        [DataMember(Name = "imageName")]
        public string? imageName { get; set; }
    }

    [DataContract]
    public class BackgroundCrop
    {
        [DataMember(Name = "rect")]
        public CRect? rect { get; set; }
        [DataMember(Name = "ratio")]
        public string ratio { get; set; } = "auto";
    }

    [DataContract]
    public class backgroundCustomRatio
    {
        [DataMember(Name = "width")]
        public double width { get; set; }
        [DataMember(Name = "height")]
        public double height { get; set; }
    }

    [DataContract]
    public class BackgroundContent
    {
        /// <summary>
        /// Nullable, so a missing id can be told apart from an id of 0.
        /// </summary>
        [DataMember(Name = "id")]
        public int? id { get; set; }
        [DataMember(Name = "colorString")]
        public string colorString { get; set; }
    }

    [DataContract]
    public class CPoint
    {
        [DataMember(Name = "x")]
        public double x { get; set; }
        [DataMember(Name = "y")]
        public double y { get; set; }
    }

    [DataContract]
    public class CRect
    {
        [DataMember(Name = "x")]
        public double x { get; set; }
        [DataMember(Name = "y")]
        public double y { get; set; }
        [DataMember(Name = "width")]
        public double width { get; set; }
        [DataMember(Name = "height")]
        public double height { get; set; }

        /// <summary>
        /// WPF's Rect constructor throws ArgumentException if width or height is negative.
        /// </summary>
        public Rect ToRect()
        {
            return new Rect(x, y, width, height);
        }

        public CRect()
        {

        }

        /// <summary>
        /// Copies the four values as they are. For Rect.Empty this means infinite values, since its
        /// X and Y are positive infinity and its Width and Height are negative infinity.
        /// </summary>
        public CRect(Rect rect)
        {
            this.x = rect.X;
            this.y = rect.Y;
            this.width = rect.Width;
            this.height = rect.Height;
        }

        /// <summary>
        /// Returns a new instance with the same four values, so changing the copy leaves this one
        /// unchanged.
        /// </summary>
        public CRect Clone()
        {
            return new CRect()
            {
                x = this.x,
                y = this.y,
                width = this.width,
                height = this.height
            };
        }
    }
}
