/*
 * Carries the inputs of one speech-to-text request: the source audio, output folder, duration,
 * cancellation token and chosen recognition language.
 */
using System.Threading;

namespace Service.AudioToText.Models
{
    public class GanerateSpeechTextParameter
    {
        public string AudioFile { get; set; }
        public string SavePath { get; set; }
        public double Duration { get; set; }
        public CancellationToken Token { get; set; }
        public SpeechLanguageModel Language { get; set; }
    }
}
