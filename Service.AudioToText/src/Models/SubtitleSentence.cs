/*
 * Describes one subtitle sentence with its time range, text and optional per-word entries. Each
 * word's Location and Length give the character span of that word inside the sentence's context
 * text.
 */
namespace Service.AudioToText.Models
{
    public class SubtitleSentence
    {
        public int index { get; set; }

        public TimeSpan startTime { get; set; }

        public TimeSpan endTime { get; set; }

        public string context { get; set; }

        public List<SubtitleSentenceWordInfo> WordInfo { get; set; }
    }

    public class SubtitleSentenceWordInfo
    {
        public TimeSpan startTime { get; set; }

        public TimeSpan endTime { get; set; }

        public string context { get; set; }

        public int Location { get; set; }

        public int Length { get; set; }
    }
}
