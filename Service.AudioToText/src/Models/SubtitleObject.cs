/*
 * Holds the ordered list of subtitle sentences built from one recognition result.
 */
namespace Service.AudioToText.Models
{
    public class SubtitleObject
    {
        public List<SubtitleSentence> Senteces { get; set; }
    }
}
