using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using Utilities.EncryptAndDecrypt;
using Utilities.Extensions;
using Utilities.FFmpeg;
using Utilities.FileOperation;
using Utilities.Plist;
using Utilities.ZIP;
using Xunit;

namespace Tests
{
    public class UtilitiesTests : IDisposable
    {
        private readonly string dir = Directory.CreateTempSubdirectory("utilities-").FullName;

        public void Dispose() => Directory.Delete(dir, true);

        [Fact]
        public void ConfigPlistRoundTripGivesLongsAndNestedNodes()
        {
            var path = Path.Combine(dir, "config");
            var settings = new Dictionary<string, object> { ["FPS"] = 30, ["Culture"] = "fr-FR", ["IsAutoZoom"] = true, ["DefaultWidth"] = 1166.4 };
            PlistReadWrite.writeBinary(new Dictionary<string, object> { ["Version"] = 3, ["Settings"] = settings, ["Recent"] = new List<object> { "a", 2L } }, path);

            var root = PlistReadWrite.readPlist(path) as Dictionary<string, object>;
            var back = root.GetValue<object, Dictionary<string, object>>("Settings");
            Assert.Equal(3L, root.GetValue<object, long>("Version"));
            Assert.Equal(30L, back.GetValue<object, long>("FPS"));
            Assert.Equal(0, back.GetValue<object, int>("FPS"));
            Assert.Equal("fr-FR", back.GetValue<object, string>("Culture"));
            Assert.True(back.GetValue<object, bool>("IsAutoZoom"));
            Assert.Equal(1166.4, back.GetValue<object, double>("DefaultWidth"));
            Assert.Equal(new List<object> { "a", 2L }, root["Recent"]);

            File.WriteAllText(path, "not a plist");
            Assert.Null(PlistReadWrite.readPlist(path));
            Assert.Null(PlistReadWrite.readPlist(Path.Combine(dir, "missing")));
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
        public void ZipPacksAFolderAndUnpacksIt()
        {
            var logs = Path.Combine(dir, "logs");
            Directory.CreateDirectory(Path.Combine(logs, "ErrorLog"));
            File.WriteAllText(Path.Combine(logs, "a.log"), "first");
            File.WriteAllText(Path.Combine(logs, "ErrorLog", "b.log"), "second");
            var zip = Path.Combine(dir, "logfile.zip");

            Assert.True(ZipClass.MakeZipFile(ZipClass.GetFiles(logs), zip, 6, null, null));
            var target = Path.Combine(dir, "out");
            Assert.Equal(0, ZipClass.UnMakeZipFolder(zip, "", target, ""));
            Assert.Equal("first", File.ReadAllText(Path.Combine(target, "a.log")));
            Assert.Equal("second", File.ReadAllText(Path.Combine(target, "ErrorLog", "b.log")));
            Assert.Equal(-1, ZipClass.UnMakeZipFolder(Path.Combine(logs, "a.log"), target));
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

        [Fact]
        public void FileToolCopiesDeletesAndChecksMd5()
        {
            var source = Path.Combine(dir, "filter.exe");
            File.WriteAllText(source, "abc");
            var copy = Path.Combine(dir, "sub", "copy.exe");

            Assert.Equal(0, FileTool.CopyFile(source, copy));
            Assert.Equal(-1, FileTool.CopyFile(Path.Combine(dir, "none"), copy));
            Assert.Equal("900150983cd24fb0d6963f7d28e17f72", FileTool.GetFileMD5(copy));
            Assert.True(FileTool.MatchFileMD5(copy, "900150983CD24FB0D6963F7D28E17F72"));
            Assert.False(FileTool.MatchFileMD5(copy, "00000000000000000000000000000000"));
            Assert.Equal(FileTool.GetFileMD5(copy), FileTool.GetStringMD5("abc"));
            Assert.Equal(Path.Combine(dir, "filter(1).exe"), FileTool.GetAvailableFilePath(source));

            Assert.True(FileTool.DeleteFile(copy));
            Assert.False(File.Exists(copy));
            Assert.True(FileTool.DeleteFile(copy));
            Assert.True(DirectoryTool.DeleteFolder(Path.Combine(dir, "sub")));
        }
    }
}
