using System;
using System.IO;
using System.Security.Cryptography;
using System.Threading;
using Utilities.EncryptAndDecrypt;
using Utilities.Config;
using Utilities.FFmpeg;
using Utilities.ThreadInvoke;
using Xunit;

namespace Tests
{
    public class UtilitiesTests : IDisposable
    {
        private readonly string dir = Directory.CreateTempSubdirectory("utilities-").FullName;

        public void Dispose() => Directory.Delete(dir, true);

        [Fact]
        public void ConfigValuesComeBackFromTheFileWithTheirTypes()
        {
            var config = ConfigTool.Instance;
            config.SetValueOfSecondNode(CRootKey.BaseSetting, CSecondNodeKey.IsOpenZoom, 2);
            config.SetValueOfSecondNode(CRootKey.BaseSetting, CSecondNodeKey.EnableInputZoom, true);
            config.SetValueOfSecondNode(CRootKey.BaseSetting, CSecondNodeKey.DefaultWidth, 1166.4);
            config.SetValueOfSecondNode(CRootKey.BaseSetting, CSecondNodeKey.Culture, "fr-FR");

            config.Refresh();
            // Integers come back from the file as long, as the readers take them.
            Assert.Equal(2L, config.GetValueOfNode<long>(CRootKey.BaseSetting, CSecondNodeKey.IsOpenZoom));
            Assert.Equal(0, config.GetValueOfNode<int>(CRootKey.BaseSetting, CSecondNodeKey.IsOpenZoom));
            Assert.True(config.GetValueOfNode<bool>(CRootKey.BaseSetting, CSecondNodeKey.EnableInputZoom));
            Assert.Equal(1166.4, config.GetValueOfNode<double>(CRootKey.BaseSetting, CSecondNodeKey.DefaultWidth));
            Assert.Equal("fr-FR", config.GetValueOfNode<string>(CRootKey.BaseSetting, CSecondNodeKey.Culture));
        }

        [Fact]
        public void AQueuedActionThatThrowsStillLetsTheNextOneRun()
        {
            // The device lists queue their loads on one handle, as DeviceControlViewModel does.
            var gate = new AutoResetEvent(true);
            var first = new ManualResetEventSlim();
            FunctionInvoke.InvokeByWaitHandleThread(() => { first.Set(); throw new InvalidOperationException(); }, gate);
            first.Wait();
            var ran = new ManualResetEventSlim();
            FunctionInvoke.InvokeByWaitHandleThread(ran.Set, gate);
            Assert.True(ran.Wait(5000));
        }

        [Fact]
        public void AesStringsAndFilesRoundTripAndAWrongKeyFails()
        {
            var secret = AESManage.AESEncrypt("637812345678901234", false);
            Assert.NotEqual("637812345678901234", secret);
            Assert.Equal("637812345678901234", AESManage.AESDecrypt(secret, false));
            Assert.Equal("", AESManage.AESDecrypt("", false));

            var plain = Path.Combine(dir, "plain.exe");
            File.WriteAllBytes(plain, new byte[] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16, 17 });
            SecureAesFileCryptor.EncryptFile(plain, plain + ".enc", "filter-password");
            SecureAesFileCryptor.DecryptFile(plain + ".enc", plain + ".dec", "filter-password");
            Assert.Equal(File.ReadAllBytes(plain), File.ReadAllBytes(plain + ".dec"));
            // A wrong key fails the padding check, or (rarely) passes it with other bytes.
            var wrong = Record.Exception(() => SecureAesFileCryptor.DecryptFile(plain + ".enc", plain + ".bad", "wrong-password"));
            Assert.True(wrong is CryptographicException || !File.ReadAllBytes(plain + ".bad").AsSpan().SequenceEqual(File.ReadAllBytes(plain)));
        }

        [Fact]
        public void GifArgumentsFollowQualityAndScaleSide()
        {
            var high = new BuildGifParams("in.mp4", "palette.png", "out.gif", GifQuality.High, 15, 480, true);
            Assert.Equal(new[] { "-i", "in.mp4", "-vf", "fps=15,scale=480:-1,palettegen=stats_mode=full:max_colors=256", "-y", "palette.png" }, high.GetTempArgs());
            Assert.Equal("[0:v]fps=15,scale=480:-1[v];[v][1:v]paletteuse=dither=floyd_steinberg:diff_mode=rectangle", high.GetGifArgs()[5]);

            var fast = new BuildGifParams("in.mp4", "palette.png", "out.gif", GifQuality.Fast, 10, 360, false);
            Assert.Equal("fps=10,scale=-1:360,palettegen=stats_mode=diff:max_colors=256", fast.GetTempArgs()[3]);
            Assert.Equal(new[] { "-i", "in.mp4", "-i", "palette.png", "-filter_complex", "[0:v]fps=10,scale=-1:360[v];[v][1:v]paletteuse=dither=none", "-y", "out.gif" }, fast.GetGifArgs());
        }
    }
}
