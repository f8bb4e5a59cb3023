using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Xunit;

namespace Tests
{
    /// <summary>Each language pack holds every key of the default pack (023) with its placeholders.</summary>
    public class LanguagePackTests
    {
        private static ILookup<string, string> Strings(string folder)
        {
            var root = new DirectoryInfo(AppContext.BaseDirectory);
            while (!File.Exists(Path.Combine(root.FullName, "Recorder.slnx"))) root = root.Parent;
            XNamespace x = "http://schemas.microsoft.com/winfx/2006/xaml";
            return XDocument.Load(Path.Combine(root.FullName, folder, "src", "Language.xaml")).Root
                .Elements().Where(e => e.Attribute(x + "Key") != null).ToLookup(e => (string)e.Attribute(x + "Key"), e => e.Value);
        }

        private static string Placeholders(string text) => string.Join(",", Regex.Matches(text, @"\{\d+\}").Select(m => m.Value).OrderBy(p => p));

        [Fact]
        public void EachPackHoldsEveryDefaultKeyWithItsPlaceholders()
        {
            var english = Strings("Language.Default");
            foreach (var pack in new[] { "Language.pt", "Language.fr", "Language.jp", "Language.tc", "Language.ch" })
            {
                var strings = Strings(pack);
                foreach (var key in english)
                {
                    var values = strings[key.Key].ToList();
                    Assert.True(values.Count == 1 && Placeholders(key.Single()) == Placeholders(values[0]), $"{pack} {key.Key}");
                }
            }
        }

        /// <summary>The account details window formats "used/total" into these three.</summary>
        [Fact]
        public void TheAccountFiguresHaveTheirPlaceholder()
        {
            var english = Strings("Language.Default");
            foreach (var key in new[] { "Benefits_Device", "Benefits_Space", "Benefits_Score" })
                Assert.Equal("{0}", Placeholders(english[key].Single()));
        }
    }
}
