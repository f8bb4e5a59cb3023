/*
 * String constants naming subtitle styles; Default equals the "default" value that
 * PageStyle.CreateDefaultData writes into selectedStyleOption.
 */
namespace VidHacker_Common.Model
{
    public class SubtitleStyleNames
    {
        public const string Default = "default";
        public const string Shadow = "shadow";
        public const string Combined = "combined";
        public const string HighlightForeground = "highlightForeground";
        public const string HighlightBackground = "highlightBackground";

    }
}
