/*
 * Holds a project's settings as a tree of plain property classes. AllazoProjectModel is the root:
 * it keeps scalar settings with built-in defaults, the timeline track lists, and nested setting
 * objects. Most nested objects are created by initializers, but the track lists and several
 * rectangles and points start null. Every track type inherits begin, end, duration and type from
 * Track and adds its own fields. SpotLightTracksItem accepts its rectangle in two JSON shapes and
 * turns both into a cropRect on first read. AnnotationTypes sorts annotation type strings into
 * word, shape, line and legacy groups.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace VidHacker_Common.Model
{
    /// <summary>
    /// Root of the settings tree. Each initializer is the value a new instance starts with, so a
    /// deserializer that constructs the object first keeps these values for any key the data omits.
    /// </summary>
    public class AllazoProjectModel
    {
        public string operateSystem { get; set; } = "win";

        public string backgroundCustomImageName { get; set; }


        public string projectname { get; set; }


        public string trackVersion { get; set; }

        public bool trackZoomed { get; set; }

        /// <summary>
        /// The float literals here and below (1f, 2.0f, 0.5f) are exactly representable, so
        /// widening them to double gives exactly 1.0, 2.0 and 0.5.
        /// </summary>
        public double trackZoom { get; set; } = 1f;


        public cropRect cropRect { get; set; }

        public int cropRatioIndex { get; set; } = 1;

        /// <summary>
        /// The five track lists have no initializer and stay null until assigned or deserialized,
        /// so readers must check for null before iterating.
        /// </summary>
        public List<SpotLightTracksItem> spotLightTracks { get; set; }
        public List<MosaicTracksItem> mosaicTracks { get; set; }
        public List<ZoomTracksItem> zoomTracks { get; set; }
        public List<PlayTracksItem> playTracks { get; set; }
        public List<LayoutTracksItem> layoutTracks { get; set; }

        public int cursorStyle { get; set; }
        public int cursorEffect { get; set; } = 1;
        public double cursorSize { get; set; } = 2.0f;
        /// <summary>
        /// Unlike cropRect and cameraCustomLayout, this and the other nested settings objects are
        /// created here, so a new instance can be read through them without a null check.
        /// </summary>
        public CursorClickSound cursorClickSound { get; set; } = new CursorClickSound();

        public bool cameraDisplayed { get; set; } = true;

        public bool cameraLayoutFlip { get; set; }
        public bool cameraLayoutSmall { get; set; } = true;
        public bool cameraMirrored { get; set; }

        /// <summary>
        /// Starts null; only set once a custom layout is assigned.
        /// </summary>
        public CameraCustomLayout cameraCustomLayout { get; set; }
        public double cameraSize { get; set; } = 0.35;
        public double cameraRound { get; set; } = 0.5f;

        public int cameraDecorateIndex { get; set; }

        public int cameraFrameId { get; set; }

        public string cameraFrameCustomColor { get; set; }

        public int cameraFilterIndex { get; set; }

        public bool cameraZoomOpen { get; set; } = true;

        public MotionSetting motion { get; set; } = new MotionSetting();

        public double cameraZoom { get; set; } = 0.8;



        /// <summary>
        /// Starts null, like watermarkCustomCenter below; only the index fields next to it carry a
        /// usable default of 0.
        /// </summary>
        public backgroundCustomRatio backgroundCustomRatio { get; set; }

        public int backgroundSocialSizeIndex { get; set; }
        public int backgroundRatioIndex { get; set; }
        public int backgroundRecommendSizeIndex { get; set; }

        public double backgroundPadding { get; set; } = 0.05;
        public double backgroundInset { get; set; }
        public double backgroundRound { get; set; } = 0.04;
        public double backgroundShadow { get; set; } = 48.0;
        public string backgroundInsetColor { get; set; } = "#59FFFFFF";

        public int backgroundIndex { get; set; }
        public int backgroundId { get; set; } = 31;
        public string backgroundCustomColor { get; set; }

        public CursorBackground cursorBackground { get; set; } = new CursorBackground();

        public SubtitlesSetting subtitlesSetting { get; set; } = new SubtitlesSetting();
        public ShortCutSetting shortcut { get; set; } = new ShortCutSetting();
        /// <summary>
        /// These id fields start at -1, outside the range of any list index, while the older index
        /// fields such as cursorStyle and cameraFilterIndex start at 0.
        /// </summary>
        public int cursorStyleId { get; set; } = -1;
        public int cursorStyleNewId { get; set; } = -1;
        public int cursorEffectId { get; set; } = -1;
        public int cameraFilterId { get; set; } = -1;
        public int cameraDecorateId { get; set; } = -1;
        public bool useCustomwaterMark { get; set; } = true;
        public double waterMarkSize { get; set; } = 0.1;
        public double waterMarkTransparent { get; set; } = 1f;
        public CPoint watermarkCustomCenter { get; set; }
        public int waterMarkLocationIndex { get; set; } = 1;
        /// <summary>
        /// Starts as the literal text of its own name, not null or empty. Its PascalCase name also
        /// gives it a differently cased JSON key from its neighbours under default naming.
        /// </summary>
        public string WaterMarkCustomImageName { get; set; } = "WaterMarkCustomImageName";
        public int cameraLayoutIndex { get; set; } = -1;

        public bool enableFixedScaleArea { get; set; } = true;

        public audio audio { get; set; } = new audio();
    }

    /// <summary>
    /// Shortcut overlay settings; position starts at -1 rather than a list index.
    /// </summary>
    public class ShortCutSetting
    {
        public bool isEnable { get; set; } = true;

        public double backgroundOpacity { get; set; } = 0.8;

        public int style { get; set; } = 0;
        public double fontSize { get; set; } = 24;
        public string textColor { get; set; }

        public string backgroundColor { get; set; }
        public int position { get; set; } = -1;

        /// <summary>
        /// Maps a shortcut key string to a flag. It starts as an empty dictionary, so a new
        /// instance never holds null here.
        /// </summary>
        public Dictionary<string, bool> hiddenShortcuts { get; set; } = new Dictionary<string, bool>();
        public bool isSingleKeyEnable { get; set; }
    }

    /// <summary>
    /// Both springs override the AnimationParams defaults of 0.5. The mouse spring uses stiffness
    /// 470 and damping 70, and the screen spring uses 170 and 50, with the same mass of 3.
    /// </summary>
    public class MotionSetting
    {
        public MotionBlur motionBlur { get; set; } = new MotionBlur();

        public bool enableMouseMovementSpring { get; set; } = true;

        public int mouseAnimationStyle { get; set; } = 2;

        public AnimationParams mouseMovementSpring { get; set; } = new AnimationParams()
        {
            stiffness = 470.0,
            damping = 70.0,
            mass = 3.0
        };

        public int screenAnimationStyle { get; set; } = 1;

        public AnimationParams screenMovementSpring { get; set; } = new AnimationParams()
        {
            stiffness = 170.0,
            damping = 50.0,
            mass = 3.0
        };
    }
    /// <summary>
    /// speed has no initializer, so a new item starts at 0.
    /// </summary>
    public class PlayTracksItem : Track
    {
        public float speed { get; set; }
    }
    public class LayoutTracksItem : Track
    {
        public string position { get; set; } = "full";
        public double cameraSize { get; set; } = 0.35;
        public double cameraRadius { get; set; } = 0.5;
        public bool isFliped { get; set; }

        public bool transition { get; set; } = true;

        /// <summary>
        /// Nullable, so a layout track may carry no custom layout at all.
        /// </summary>
        public CameraCustomLayout? customLayout { get; set; }
    }
    public class ZoomTracksItem : Track
    {
        public double zoomScale { get; set; }

        public bool zoomOpen { get; set; }

        public SSize? zoomManualPoint { get; set; }
        /// <summary>
        /// Stores only x and y. width and height are aliases of the same two fields and carry
        /// JsonIgnore, so only x and y appear in JSON.
        /// </summary>
        public class SSize
        {
            [Newtonsoft.Json.JsonProperty("x")]
            public double x { get; set; }
            [Newtonsoft.Json.JsonProperty("y")]
            public double y { get; set; }

            [Newtonsoft.Json.JsonIgnore]
            public double width
            {
                get { return x; }
                set { x = value; }
            }

            [Newtonsoft.Json.JsonIgnore]
            public double height
            {
                get { return y; }
                set { y = value; }
            }

            [Newtonsoft.Json.JsonConstructor]
            public SSize(double x = 0, double y = 0, double width = 0, double height = 0)
            {
                this.x = width != 0 ? width : x;
                this.y = height != 0 ? height : y;
            }
        }
    }
    /// <summary>
    /// The rectangle is kept as a raw object under the JSON key spotLightRect, so either stored
    /// shape can be read back.
    /// </summary>
    public class SpotLightTracksItem : Track
    {
        // Public properties
        public double spotLightRadius { get; set; }
        public double maskAlpha { get; set; }
        public double blurRadius { get; set; }

        // Internal storage for polymorphism
        [Newtonsoft.Json.JsonProperty("spotLightRect")]
        private object? SpotLightRectData { get; set; }

        // Cached value
        private cropRect? _cachedRect;

        // Accessor with polymorphism handling
        [Newtonsoft.Json.JsonIgnore] // Exclude the original property from serialization
        public cropRect? spotLightRect
        {
            // The result is cached on first read. After that, changes to the raw data made other
            // than through the setter are not seen.
            get
            {
                // Return cached value if available
                if (_cachedRect != null)
                    return _cachedRect;

                // Parse the stored value
                if (SpotLightRectData is Newtonsoft.Json.Linq.JObject jObject)
                {
                    // The object form is parsed once and cached, so later reads return the
                    // same instance.
                    _cachedRect = jObject.ToObject<cropRect>();
                }
                else if (SpotLightRectData is Newtonsoft.Json.Linq.JArray jArray)
                {
                    // Array form is two corner points. [[10,20],[110,70]] gives x=10, y=20,
                    // width=100, height=50. The array needs at least two pairs of two numbers, or
                    // indexing throws.
                    var rectValues = jArray.ToObject<List<List<double>>>();
                    _cachedRect = new cropRect
                    {
                        x = rectValues[0][0],
                        y = rectValues[0][1],
                        width = rectValues[1][0] - rectValues[0][0],
                        height = rectValues[1][1] - rectValues[0][1],
                    };
                }
                else
                {
                    // Any other raw value, including null, yields an all-zero rectangle, which is
                    // also cached.
                    _cachedRect = new cropRect();
                }

                return _cachedRect;
            }
            // A non-null value becomes the cache and the raw data, so serializing writes it back
            // in object form, not array form.
            set
            {
                if (value != null)
                {
                    _cachedRect = value; // Cache the set value
                }
                SpotLightRectData = value; // Update internal storage
            }
        }
    }
    /// <summary>
    /// rect has no initializer and starts null.
    /// </summary>
    public class MosaicTracksItem : Track
    {
        public cropRect rect { get; set; }
        public double radius { get; set; }
        public double blurRadius { get; set; }
    }
    public class ShortCutTrackItem : Track
    {
        public bool isHide { get; set; }
    }

    /// <summary>
    /// Shared timing fields for every track type. duration is stored on its own and is not computed
    /// from begin and end here.
    /// </summary>
    public class Track
    {
        public double begin { get; set; }
        public double end { get; set; }
        public double duration { get; set; }
        public int type { get; set; }
    }

    public class cropRect
    {
        public double x { get; set; }
        public double y { get; set; }
        public double width { get; set; }
        public double height { get; set; }
    }

    /// <summary>
    /// items starts as an empty list; isGenerated starts false.
    /// </summary>
    public class SubtitlesSetting
    {
        public bool isEnable { get; set; } = true;
        public pageStyle pageStyle { get; set; } = new pageStyle();
        public List<Item> items { get; set; } = new List<Item>();

        public int selectedModel { get; set; } = 1;

        public bool isGenerated { get; set; } = false;

        public int selectedLanguage { get; set; } = 0;
    }

    public class pageStyle
    {
        public int aligment { get; set; }
        public double bottomPadding { get; set; } = 5;
        public double upPadding { get; set; } = 5;
        public double fontSize { get; set; } = 18;
    }
    /// <summary>
    /// With DataContract, only members marked DataMember are serialized. This holds for
    /// DataContractSerializer and for Newtonsoft.Json, which honours the attribute.
    /// </summary>
    [DataContract]
    public class Item
    {
        [DataMember]
        public double start { get; set; }
        [DataMember]
        public double end { get; set; }
        [DataMember]
        public String text { get; set; }
        /// <summary>
        /// support and KeyframeIndexs lack DataMember, so they are left out of serialized output.
        /// </summary>
        public bool support { get; set; }
        /// <summary>
        /// Both values are computed on each read as the stored value times 1000; a start of 1.5
        /// gives 1500.
        /// </summary>
        public double startMs => start * 1000;
        public double endMs => end * 1000;
        public List<int> KeyframeIndexs { get; set; } = new List<int>();
    }
    public class CursorBackground
    {
        public int preferColorId { get; set; } = 1;
        public double alpha { get; set; } = 0.5;
        /// <summary>
        /// color starts as an empty string rather than null.
        /// </summary>
        public string color { get; set; } = string.Empty;
        public double size { get; set; } = 0.16;
    }

    public class CursorClickSound
    {
        public bool isEnable { get; set; } = false;
        public double volume { get; set; } = 1.0;
        public int soundID { get; set; } = 1;
    }

    /// <summary>
    /// These 0.5 defaults apply only to instances created directly; MotionSetting replaces all
    /// three for both of its springs.
    /// </summary>
    public class AnimationParams
    {
        public double stiffness { get; set; } = 0.5;
        public double damping { get; set; } = 0.5;
        public double mass { get; set; } = 0.5;
    }

    public class MotionBlur
    {
        public bool isEnable { get; set; } = true;
        public double screenMoveBlur { get; set; } = 0.5;
        public double screenZoomBlur { get; set; } = 0.5;
        public double cursorMoveBlur { get; set; } = 0.5;
    }

    /// <summary>
    /// The System-suffixed pair mirrors the unsuffixed volume and mute pair as a separate setting;
    /// both volumes start at 1.
    /// </summary>
    public class audio
    {
        public double volumeEnhancer { get; set; } = 1;
        public bool isDenoise { get; set; }
        public bool isMuted { get; set; }

        public double volumeEnhancerSystem { get; set; } = 1;
        public bool isMutedSystem { get; set; }
    }

    public static class AnnotationTypes
    {
        public const string PlainText = "plain_text";
        public const string BackgroundText = "background_text";
        public const string SpeechBubble = "speech_bubble";
        public const string BlurredBgText = "blurred_bg_text";
        public const string OutlinedText = "outlined_text";
        public const string NumberBadge = "number_badge";
        public const string Line = "line";
        public const string DashedLine = "dashed_line";
        public const string Arrow = "arrow";
        public const string Rectangle = "rectangle";
        public const string HighlightRing = "highlight_ring";
        public const string Circle = "circle";
        public const string FreehandDraw = "freehand_draw";
        public const string ThickArrow = "thick_arrow";
        public const string PointerHand = "pointer_hand";
        public const string Spotlight = "spotlight";
        public const string Mosaic = "mosaic";
        public const string Multiple = "multiple";
        public const string Callout = "callout";
        public const string Cutout = "cutout";

        /// <summary>
        /// Line and DashedLine sit in both listShape and listLine, so IsLine being true implies
        /// IsShape is true. Mosaic and Cutout are in no list, so all four checks return false for
        /// them.
        /// </summary>
        private static List<string> ListOld = new List<string>() { Spotlight, Multiple, Callout };
        private static List<string> listWord = new List<string>() { PlainText, BackgroundText, SpeechBubble, BlurredBgText, OutlinedText, NumberBadge };
        private static List<string> listShape = new List<string>() { Line, DashedLine, Arrow, Rectangle, HighlightRing, Circle, FreehandDraw, ThickArrow, PointerHand };
        private static List<string> listLine = new List<string>() { Line, DashedLine };

        /// <summary>
        /// Matching is case-sensitive: "Plain_Text" gives false, and a null argument gives false
        /// because no listed string equals null. IsOld, IsShape and IsLine follow the same pattern.
        /// </summary>
        public static bool IsWord(string annotationType)
        {
            return System.Linq.Enumerable.Any(listWord, type => type.Equals(annotationType));
        }

        public static bool IsOld(string annotationType)
        {
            return System.Linq.Enumerable.Any(ListOld, type => type.Equals(annotationType));
        }

        public static bool IsShape(string annotationType)
        {
            return System.Linq.Enumerable.Any(listShape, type => type.Equals(annotationType));
        }

        public static bool IsLine(string annotationType)
        {
            return System.Linq.Enumerable.Any(listLine, type => type.Equals(annotationType));
        }
    }
}
