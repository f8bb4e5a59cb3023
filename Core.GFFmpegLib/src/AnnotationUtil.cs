/*
 * Converts annotation option strings into the numeric values of the AnnotationLineCap and
 * AnnotationStyle enums that the render interop types use. Both mappers return a default (Round or
 * PlainText) for null, empty or unrecognised input, so a caller always gets a valid value.
 */
using System.Runtime.InteropServices;
using System.Windows;

namespace Core.GFFmpegLib
{
    public static class LineCapTypesMapper
    {
        public const string Round = "round";
        public const string Square = "square";

        /// <summary>
        /// Returns an int rather than the enum, which fits the int LineCap field of
        /// AnnotationCommand. The input is lower-cased and trimmed first, so " SQUARE " gives 1.
        /// Anything else, including "flat", gives 2 (Round).
        /// </summary>
        public static int ParseToEnum(string? capString)
        {
            if (string.IsNullOrEmpty(capString))
            {
                return (int)AnnotationLineCap.Round;
            }

            var capType = capString.ToLower().Trim();
            return capType switch
            {
                Square => (int)AnnotationLineCap.Square,
                _ => (int)AnnotationLineCap.Round,
            };
        }
    }

    public static class AnnotationStyleMapper
    {
        public static AnnotationStyle GetEnumFromString(string? styleStr)
        {
            if (string.IsNullOrEmpty(styleStr))
            {
                return AnnotationStyle.PlainText;
            }

            // Matching is exact and case-sensitive here, with no lower-casing or trimming as in
            // the cap mapper. So "Arrow" or " arrow" falls through to PlainText.
            return styleStr switch
            {
                "plain_text" => AnnotationStyle.PlainText,
                "background_text" => AnnotationStyle.BackgroundText,
                "speech_bubble" => AnnotationStyle.SpeechBubble,
                "blurred_bg_text" => AnnotationStyle.BlurredBgText,
                "outlined_text" => AnnotationStyle.OutlinedText,
                "number_badge" => AnnotationStyle.NumberBadge,
                "line" => AnnotationStyle.Line,
                "dashed_line" => AnnotationStyle.DashedLine,
                "arrow" => AnnotationStyle.Arrow,
                "rectangle" => AnnotationStyle.Rectangle,
                "highlight_ring" => AnnotationStyle.HighlightRing,
                "circle" => AnnotationStyle.Circle,
                "freehand_draw" => AnnotationStyle.FreehandDraw,
                "thick_arrow" => AnnotationStyle.ThickArrow,
                "pointer_hand" => AnnotationStyle.PointerHand,
                _ => AnnotationStyle.PlainText,
            };
        }
    }
}
