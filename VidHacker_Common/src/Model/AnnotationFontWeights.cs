/*
 * String names of annotation font weights; Default sits alongside Bold, Medium, Regular and
 * SemiBold.
 */
namespace VidHacker_Common.Model
{
    public static class AnnotationFontWeights
    {
        public const string Default = "Default";
        public const string Bold = "Bold";
        public const string Medium = "Medium";
        public const string Regular = "Regular";
        public const string SemiBold = "SemiBold";
    }
}
