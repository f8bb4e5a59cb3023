/*
 * Reports which characters of a string a font has no glyph for. One of two constructors loads the
 * font into a single read-only GlyphTypeface, either from a font file or as the first usable
 * typeface of an installed family. Both checking methods then look each code point up in that
 * face's character-to-glyph map, and IsStringFullySupported is built on GetUnsupportedCharacters,
 * so the two always agree for the same text.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Windows.Media;

namespace Utilities.FontTool
{
    /// <summary>
    /// 字体字符检测工具类
    /// </summary>
    public class FontCharChecker
    {
        private readonly GlyphTypeface _glyphTypeface;

        // 构造函数1：加载字库文件（支持.ttf.otf等格式）
        public FontCharChecker(string fontFilePath)
        {
            // The path must also be absolute: with UriKind.Absolute the Uri constructor below
            // rejects a relative path, even one that File.Exists found.
            if (!File.Exists(fontFilePath))
                throw new FileNotFoundException("字体文件不存在", fontFilePath);

            // 使用文件URI加载GlyphTypeface
            _glyphTypeface = new GlyphTypeface(new Uri(fontFilePath, UriKind.Absolute));
        }

        // 构造函数2：加载已安装系统字体（如Arial）
        public FontCharChecker(string fontFamilyName, bool isInstalledFont)
        {
            if (!isInstalledFont)
                throw new ArgumentException("请使用另一个构造函数加载字体文件");

            // 获取字体家族，并尝试获取GlyphTypeface
            var fontFamily = new FontFamily(fontFamilyName);
            GlyphTypeface glyph = null;

            // 取第一个可用样式的GlyphTypeface
            foreach (var typeface in fontFamily.GetTypefaces())
            {
                // TryGetGlyphTypeface writes its out argument on every call, so after the loop
                // glyph holds the first success, or null when no typeface succeeded or the family
                // listed none.
                if (typeface.TryGetGlyphTypeface(out glyph))
                    break;
            }

            if (glyph == null)
                throw new Exception($"找不到已安装的字体: {fontFamilyName}");

            _glyphTypeface = glyph;
        }

        /// <summary>
        /// 获取文本中字体不包含的字符
        /// </summary>
        /// <param name="text">待检测文本</param>
        /// <returns>不支持的字符列表</returns>
        public List<char> GetUnsupportedCharacters(string text)
        {
            var unsupportedChars = new List<char>();
            var cmap = _glyphTypeface.CharacterToGlyphMap;

            // Every occurrence is checked and reported, so a missing character that appears three
            // times is listed three times, in text order.
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                // A surrogate pair is checked as one code point; both halves are reported only
                // when the font lacks the full character.
                if (char.IsSurrogatePair(text, i))
                {
                    if (!cmap.ContainsKey(char.ConvertToUtf32(text, i)))
                    {
                        unsupportedChars.Add(c);
                        unsupportedChars.Add(text[i + 1]);
                    }
                    i++;
                    continue;
                }
                // A lone surrogate that is not part of a valid pair also reaches this branch and
                // is looked up by its own UTF-16 value.
                int utf32 = c; // 基本多语言平面（BMP）字符转Unicode码点
                if (!cmap.ContainsKey(utf32))
                {
                    unsupportedChars.Add(c);
                }
            }
            return unsupportedChars;
        }

        /// <summary>
        /// 检查文本是否完全支持
        /// </summary>
        /// <param name="text">待检测文本</param>
        /// <returns>true：全部支持；false：包含缺失字符</returns>
        public bool IsStringFullySupported(string text)
        {
            return GetUnsupportedCharacters(text).Count == 0;
        }
    }
}
