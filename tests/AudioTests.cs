using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Core.UMS;
using Core.UMS.Model;
using NamePipe.Core.IPC;
using Service.AudioToText;
using Service.AudioToText.Models;
using Service.MultiMediaRecord;
using Service.MultiMediaRecord.API;
using Xunit;

namespace Tests
{
    /// <summary>Speech to subtitles and sound clean-up (007) through the account stand-in; the microphone (036) through the helper stand-in.</summary>
    public class AudioTests : IDisposable
    {
        private readonly string dir = Directory.CreateTempSubdirectory("audio-").FullName;

        public void Dispose() => Directory.Delete(dir, true);

        [Fact]
        public async Task JobsAreRefusedWithoutCreditsAndGiveResultsWithThem()
        {
            var audio = Path.Combine(dir, "voice.wav");
            var cleaned = Path.Combine(dir, "clean.wav");
            File.WriteAllBytes(audio, new byte[5000]);
            Assert.True(UMSCenter.Instance.UMSRegister("audio@example.com", "pw", "pw", "Audio", true));
            var speech = new SpeechService();
            var parameter = new GanerateSpeechTextParameter { AudioFile = audio, SavePath = dir, Duration = 90, Language = new SpeechLanguageModel("en", "Audio_Language_English") };

            Assert.Equal(SpeechAPIResult.AiPointNot, await speech.GanerateSpeechText(parameter));
            Assert.Equal(4100, await new SoundService().ProcessSound(audio, cleaned, 90, CancellationToken.None));
            Assert.False(File.Exists(Path.Combine(dir, "audio_recognition.json")));

            UMSCenter.SetAccountPlan("audio@example.com", UserType.Paid, 0, 10);
            Assert.Equal(SpeechAPIResult.Success, await speech.GanerateSpeechText(parameter));
            var reloaded = new SpeechService();
            reloaded.Init(dir);
            Assert.True(reloaded.CheckState());
            Assert.Equal("english", reloaded.GetLanguageStr());
            Assert.Equal(0, await new SoundService().ProcessSound(audio, cleaned, 90, CancellationToken.None));
            Assert.Equal(File.ReadAllBytes(audio), File.ReadAllBytes(cleaned));
            // 90 s costs two credits per job.
            Assert.Equal(6, UMSCenter.PointsInfo.remain);
        }

        // The helper stand-in lists the microphones of the made-up tree in DEVICESCANNER_ROOT.
        [Fact]
        public async Task TheMicrophoneOpensFromTheHelpersListAndClosesOnce()
        {
            Directory.CreateDirectory(Path.Combine(dir, "proc/asound"));
            File.WriteAllText(Path.Combine(dir, "proc/asound/pcm"), "00-00: ALC Analog : ALC Analog : playback 1 : capture 1\n");
            Environment.SetEnvironmentVariable("DEVICESCANNER_ROOT", dir);
            Environment.SetEnvironmentVariable(RecordShellClient.PathVariable, Path.Combine(AppContext.BaseDirectory, "RecordShell.dll"));
            using var client = new RecordShellClient();
            Assert.True(client.Start(timeoutMs: 10000));
            Environment.SetEnvironmentVariable("DEVICESCANNER_ROOT", null);
            AudioCaptureDaemon.Instance.SetRecordShellClient(client);
            try
            {
                var media = new MultiMediaRecord();
                media.RefreshDevice(DeviceEnum.Microphone);
                Assert.Equal("hw:0,0", Assert.Single(media.Micphones).ID);

                Assert.False(await media.OpenMicrophone("hw:1,0"));
                Assert.True(await media.OpenMicrophone("hw:0,0"));
                Assert.True(await media.CloseMicrophone());
                Assert.False(await media.CloseMicrophone());
            }
            finally
            {
                AudioCaptureDaemon.Instance.SetRecordShellClient(null);
            }
        }
    }
}
