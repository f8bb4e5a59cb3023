/*
 * Cleans file-system and URL path strings and picks them apart. The name cleaners drop characters
 * found in a platform invalid-character list or in a hand-written list, plus a few fixed character
 * codes. CorrectFileName first runs TryCheckDirNameOrFileName, which cleans through
 * GetCurrentCharsName and truncates, before doing its own filtering. Most of the TryGet readers
 * call System.IO.Path first and, when that throws or yields nothing, fall back to manual splitting
 * on '.', '/' or '\', returning an empty string or a placeholder. The class also holds a finder
 * for a free file path that appends "(n)" counters, a random string generator that shares one
 * static Random, and a version-string parser.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace Utilities.CorrectString
{
    public static class CorrectStringTool
    {
        /// <summary>
        /// Keeps the input minus the characters the platform reports as invalid in paths and four
        /// extra character codes, so the result can be empty. On an exception, the characters
        /// collected so far are returned after a trace message.
        /// </summary>
        public static string CorrectURL(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                return "";
            }
            string beginTrim = System.Text.RegularExpressions.Regex.Replace(fileName, "[\"\\0�]\u007F", "");
            StringBuilder sb = new StringBuilder();
            try
            {
                // Path.GetInvalidPathChars depends on the platform, so the same input can be
                // cleaned differently on Windows and on Unix-like systems.
                char[] cs = Path.GetInvalidPathChars();

                for (int i = 0; i < beginTrim.Length; i++)
                {
                    var checkChar = beginTrim[i];
                    // These codes are dropped in addition to the platform list, so they go even
                    // where the platform allows them.
                    if ((int)checkChar == 65533 || (int)checkChar == 127 || (int)checkChar == 124 || (int)checkChar == 5)
                    {
                        continue;
                    }
                    else
                    {
                        bool isRightChar = true;
                        foreach (char invalidChar in cs)
                        {
                            if (invalidChar == checkChar)
                            {
                                isRightChar = false;
                                break;
                            }
                        }
                        if (isRightChar)
                        {
                            sb.Append(beginTrim[i]);
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                Trace.TraceInformation(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message));
            }
            return sb.ToString();
        }

        /// <summary>
        /// 清理文件名
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static string CorrectFileName(string fileName)
        {
            // Cleaning runs in three stages. TryCheckDirNameOrFileName removes reserved characters
            // and caps the length, a regex strips the characters listed in its pattern, and the
            // loop drops anything in Path.GetInvalidFileNameChars. An empty outcome becomes a
            // placeholder, e.g. "???" becomes "unknown name".
            if (string.IsNullOrEmpty(fileName))
            {
                return "";
            }

            // Without a target path the cap is 260, so a name longer than 260 characters comes
            // back cut to 258 before any other cleaning.
            fileName = TryCheckDirNameOrFileName(fileName, true);
            //开始去掉特殊有害字符
            string beginTrim = System.Text.RegularExpressions.Regex.Replace(fileName, "[\\\\\\\\\\\\?\\\\/\\\\*\\\\|<>:\\\\\\\"\\a\\b\\f\\n\\r\\t\\v\\0�]", "");

            StringBuilder sb = new StringBuilder();
            try
            {

                char[] cs = Path.GetInvalidFileNameChars();

                for (int i = 0; i < beginTrim.Length; i++)
                {
                    var checkChar = beginTrim[i];
                    if ((int)checkChar == 65533 || (int)checkChar == 127)
                    {
                        continue;
                    }
                    else
                    {
                        bool isRightChar = true;
                        foreach (char invalidChar in cs)
                        {
                            if (invalidChar == checkChar)
                            {
                                isRightChar = false;
                                break;
                            }
                        }
                        if (isRightChar)
                        {
                            sb.Append(beginTrim[i]);
                        }
                    }
                }
            }
            catch (Exception ex)
            {

                Trace.TraceError(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message));
            }

            string cleanValue = sb.ToString();

            if (!string.IsNullOrEmpty(cleanValue))
            {

                // AUX is a reserved device name in any casing, also before an extension; the same
                // letters inside a longer name stay.
                if (cleanValue.Split('.')[0].Equals("AUX", StringComparison.OrdinalIgnoreCase))
                {
                    // Only the first three characters are cut, so "aux.txt" becomes ".txt", and a
                    // bare "AUX" becomes empty and then falls back to the placeholder below.
                    cleanValue = cleanValue.Substring(3);
                }
            }
            if (string.IsNullOrEmpty(cleanValue))
            {
                cleanValue = "unknown name";
            }
            return cleanValue;

        }

        /// <summary>
        /// 添加目标新的目标路径，检测名称是否可用，不可用进行长度截取
        /// </summary>
        /// <param name="targetPath"></param>
        /// <param name="checkName"></param>
        /// <returns></returns>
        public static string TryCheckDirNameOrFileName(string checkName, bool isFile, string targetPath = "")
        {
            // Empty input yields null here, unlike most helpers in this class, which return an
            // empty string.
            if (string.IsNullOrEmpty(checkName))
            {
                return null;
            }

            // The limit starts at 248 for folders or 260 for files and is reduced by the target
            // path's length; an over-long name is cut to two less than the limit. For example, a
            // 200-character file name with a 100-character target path gets a limit of 160 and is
            // cut to 158.
            int maxLength = 248;
            if (isFile)
            {
                maxLength = 260;
            }
            // Reserved characters are removed before measuring, so the length check applies to the
            // cleaned name.
            checkName = GetCurrentCharsName(checkName, !isFile);

            if (isFile)
            {
                if (!string.IsNullOrEmpty(targetPath))
                {
                    if (maxLength > targetPath.Length)
                    {
                        maxLength -= targetPath.Length;
                    }
                    else
                    {
                        // A target path at least as long as the limit leaves a limit of 10, so
                        // names longer than 10 characters are cut to 8.
                        maxLength = 10;
                    }
                }

                if (checkName.Length > maxLength)
                {
                    return checkName.Substring(0, maxLength - 2);
                }
                else
                {
                    return checkName;
                }
            }
            else
            {
                if (!string.IsNullOrEmpty(targetPath))
                {
                    if (maxLength > targetPath.Length)
                    {
                        maxLength -= targetPath.Length;
                    }
                    else
                    {
                        maxLength = 10;
                    }
                }

                if (checkName.Length > maxLength)
                {
                    return checkName.Substring(0, maxLength - 2);
                }
                else
                {
                    return checkName;
                }
            }
        }

        /// <summary>
        /// Builds a copy of the name without the listed reserved characters, four extra character
        /// codes and a single trailing dot. Only the last character is checked for the dot, so
        /// "name.." becomes "name.".
        /// </summary>
        public static string GetCurrentCharsName(string resourceName, bool isFolder)
        {

            string[] invalidStrs = new string[]
            {
                            "\\",
                            "/",
                            ":",
                            "*",
                            "?",
                            "\"",
                            "<",
                            ">",
                            "|",
            };

            StringBuilder sb = new StringBuilder();

            if (resourceName == ".")
            {
                resourceName = "";
            }

            for (int i = 0; i < resourceName.Length; i++)
            {

                //如果结尾是.则去掉
                if (i == resourceName.Length - 1 && resourceName[i] == '.')
                {
                    continue;
                }
                char checkChar = resourceName[i];
                if ((int)checkChar == 65533 || (int)checkChar == 127 || (int)checkChar == 124 || (int)checkChar == 5)
                {
                    continue;
                }
                else
                {
                    bool isRightChar = true;
                    foreach (string invalidChar in invalidStrs)
                    {
                        // Each character is wrapped in a one-character string so it can be
                        // compared with the string entries of the list.
                        if (invalidChar == new string(new char[] { checkChar }))
                        {
                            isRightChar = false;
                            break;
                        }
                    }
                    if (isRightChar)
                    {
                        sb.Append(checkChar);
                    }
                }

            }
            resourceName = sb.ToString();
            return resourceName;
        }

        private static Random random = new Random();
        /// <summary>
        /// Each of the length characters is drawn independently from chars, so repeats are
        /// possible; a length of 0 gives an empty string.
        /// </summary>
        public static string GetRandomStr(int length, string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789")
            => new string(Enumerable.Repeat(chars, length).Select(p => p[random.Next(p.Length)]).ToArray());

        public static string TryGetFolderName(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return "";
            }
            string name = "";
            try
            {
                name = System.IO.Path.GetFileName(path);
            }
            catch
            {
                name = "";
            }
            // When Path.GetFileName yields nothing, as for a path ending in a separator, the path
            // is split on separators and the last segment is cleaned with CorrectFileName. For
            // example, "C:\data\" gives "data", while a path made only of separators gets the
            // placeholder.
            if (string.IsNullOrEmpty(name))
            {
                path = path.Replace("//", "|").Replace("\\", "|").Replace("/", "|");
                string[] splitPaths = path.Split(new string[] { "|" }, StringSplitOptions.RemoveEmptyEntries);
                if (splitPaths != null && splitPaths.Count() > 0)
                {

                    name = splitPaths.Last();
                    name = CorrectFileName(name);
                }
                else
                {
                    name = "Unkonwn folder name";
                }
            }

            return name;
        }

        public static string TryGetFileNameWithoutExtension(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return "";
            }
            string name = "";
            try
            {
                name = System.IO.Path.GetFileNameWithoutExtension(path);
            }
            catch
            {
                name = "";
            }
            if (string.IsNullOrEmpty(name))
            {
                try
                {
                    // The fallback keeps everything before the last dot of the whole path,
                    // directories included, and is skipped when the dot is the first character.
                    int index = path.LastIndexOf(".");
                    if (index > 0)
                    {
                        name = path.Substring(0, index);
                    }
                }
                catch
                {
                    name = "";
                }
            }

            // Any remaining empty result becomes a placeholder, so only empty input returns an
            // empty string.
            if (string.IsNullOrEmpty(name))
            {
                name = "Unkonwn name";
            }

            return name;
        }

        public static string TryGetFilePathWithoutExtension(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return "";
            }
            string name = "";
            try
            {
                string folderPath = System.IO.Path.GetDirectoryName(path);
                name = System.IO.Path.GetFileNameWithoutExtension(path);
                name = System.IO.Path.Combine(folderPath, name);
            }
            catch
            {
                name = "";
            }
            // When the Path-based combination succeeds, it is replaced by the raw path up to its
            // last dot (if that dot is past the first character), so the caller's own separators
            // are kept; e.g. "C:/d/a.txt" gives "C:/d/a".
            if (!string.IsNullOrEmpty(name))
            {
                try
                {
                    int index = path.LastIndexOf(".");
                    if (index > 0)
                    {
                        name = path.Substring(0, index);
                    }
                }
                catch
                {
                    name = "";
                }
            }

            if (string.IsNullOrEmpty(name))
            {
                name = "Unkonwn name";
            }

            return name;
        }
        /// <summary>
        /// C:\
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static string TryGetRootName(string path)
        {
            if (string.IsNullOrEmpty(path) || path.Length == 0)
            {
                return "";
            }
            string name = "";
            try
            {
                name = System.IO.Path.GetPathRoot(path);

            }
            catch
            {
                name = "";
            }
            // If GetPathRoot throws or finds no root, as for a relative path, the first two
            // characters are used, e.g. "ab/cd" gives "ab"; a path of two or fewer characters then
            // gives an empty string.
            if (string.IsNullOrEmpty(name) && path.Length > 2)
            {
                name = path.Substring(0, 2);
            }

            return name;
        }

        /// <summary>
        /// 检查是否相等根目录名
        /// </summary>
        /// <param name="checkName"></param>
        /// <param name="compareName"></param>
        /// <returns></returns>
        public static bool CheckRootNameIsEqual(string checkName, string compareName)
        {
            if (string.IsNullOrEmpty(checkName) || string.IsNullOrEmpty(compareName))
            {
                return false;
            }

            // The check is a case-insensitive containment test after mapping '/' to '\', not an
            // exact match, so "C:/Data/x" against "c:\" gives true.
            checkName = checkName.Replace("/", "\\").ToLower();
            var cName = compareName.Replace("/", "\\").ToLower();
            if (checkName.Contains(cName))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 返回 .jpg
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static string TryGetExtension(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return "";
            }
            string name = "";
            try
            {
                name = System.IO.Path.GetExtension(path);
            }
            catch (Exception ex)
            {
                name = "";
                Trace.TraceInformation("Exception:" + ex.Message + "\r\n StackTrace:" + ex.StackTrace + "TryGetExtension Path:" + path);
            }
            if (string.IsNullOrEmpty(name))
            {
                //这是什么情况了,path可能是url path
                try
                {
                    // The fallback takes the text from the last dot onward and discards it if it
                    // still holds a separator, so "a.b/c" yields an empty extension instead of
                    // ".b/c".
                    int index = path.LastIndexOf(".");
                    if (index > 0)
                    {
                        name = path.Substring(index, path.Length - index);
                        if (name.Contains("\\") || name.Contains("/"))
                        {
                            name = "";
                        }
                    }
                }
                catch
                {
                    name = "";
                }
            }

            return name;
        }

        /// <summary>
        /// 返回
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static string TryGetFileName(string path)
        {
            // Returns the final segment from Path.GetFileName; an exception is traced together
            // with the path and turns into an empty result.
            if (string.IsNullOrEmpty(path))
            {
                return "";
            }
            string name = "";
            try
            {
                name = System.IO.Path.GetFileName(path);
            }
            catch (Exception ex)
            {
                name = "";
                Trace.TraceInformation("Exception:" + ex.Message + "\r\n StackTrace:" + ex.StackTrace + "TryGetExtension Path:" + path);
            }
            if (string.IsNullOrEmpty(name))
            {
                //这是什么情况了,path可能是url path
                try
                {
                    int index = path.LastIndexOf("/");
                    if (index > 0)
                    {
                        name = path.Substring(index, path.Length - index);
                        if (name.Contains("\\") || name.Contains("/"))
                        {
                            name = "";
                        }
                    }
                }
                catch
                {
                    name = "";
                }
            }

            return name;
        }
        /// <summary>
        /// 判断可用的路径
        /// </summary>
        /// <param name="DestFilePath"></param>
        /// <returns></returns>
        public static string GetAvailablePath(string DestFilePath)
        {
            // Loops until File.Exists reports no file at the combined path, bumping a counter in
            // the name each round. If "a.txt" is taken, the next try is "a(1).txt"; if that is
            // taken too, the number in the trailing parentheses is replaced, giving "a(2).txt". A
            // name that already ends in "(n)" has n replaced starting from 1, so a taken
            // "b(3).txt" leads to "b(1).txt".
            string newdestpath = DestFilePath;
            int s = 0;
            String fpath = Path.GetDirectoryName(DestFilePath);
            String fname = Path.GetFileNameWithoutExtension(DestFilePath);
            String fextension = Path.GetExtension(DestFilePath);
            var checkRegex = new Regex(@"\(\d*\)$");
            while (true)
            {
                newdestpath = Path.Combine(fpath, $"{fname}{fextension}");
                if (!File.Exists(newdestpath))
                    break;

                s++;
                // Match.Index is 0 both when nothing matches and when the whole name is "(n)", so
                // such a name gets a new "(s)" appended instead of replaced.
                if (checkRegex.Match(fname).Index > 0)
                {
                    //存在数字结尾的
                    fname = System.Text.RegularExpressions.Regex.Replace(fname, @"(?<=\()(\d*)(?=\)$)", s.ToString());
                    newdestpath = $"{fname}{fextension}";
                }
                else
                {
                    fname = $"{fname}({s.ToString()})";
                    newdestpath = $"{fname}{fextension}";
                }
            }
            return newdestpath;
        }



        /// <summary>
        /// 提取：Evtarex/E4/W20220112/shijie_teshu_13.jpg
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static string GetAttFileName(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return "";
            }

            string name = "";
            // Every separator style, doubled slashes included, becomes '|', so a single split
            // handles Windows paths, URLs and mixed input, and empty segments are dropped.
            path = path.Replace("\\", "|").Replace("//", "|").Replace("/", "|").Replace("||", "|");

            string[] pathPaths = path.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);

            if (pathPaths != null && pathPaths.Count() > 0)
            {
                //拿三级目录的名称
                StringBuilder sb = new StringBuilder();
                // Only the last three segments are kept, joined with '/', e.g. "D:\x\a\b\c.jpg"
                // gives "a/b/c.jpg", while a bare "c.jpg" stays as it is.
                if (pathPaths.Length >= 3)
                {
                    sb.Append(pathPaths[pathPaths.Length - 3]);
                    sb.Append("/");

                }
                if (pathPaths.Length >= 2)
                {
                    sb.Append(pathPaths[pathPaths.Length - 2]);
                    sb.Append("/");
                }
                sb.Append(pathPaths[pathPaths.Length - 1]);

                return sb.ToString();
            }
            return name;
        }

        public static Version ConverStringToVersion(string version)
        {
            Version value = null;

            string[] verStr = version.Split(new string[] { "." }, StringSplitOptions.RemoveEmptyEntries);
            if (verStr != null && verStr.Count() > 0)
            {
                try
                {
                    int major = Convert.ToInt32(verStr[0]);
                    int minor = 0;
                    if (verStr.Count() > 1)
                    {
                        minor = Convert.ToInt32(verStr[1]);
                    }
                    int build = 0;
                    if (verStr.Count() > 2)
                    {
                        build = Convert.ToInt32(verStr[2]);
                    }
                    value = new Version(major, minor, build);
                }
                catch
                {
                    // Non-numeric, overflowing or negative parts make Convert.ToInt32 or the
                    // Version constructor throw, and the result is then null. Null is also
                    // returned when the string splits into nothing, such as "...".
                    value = null;
                }
            }
            return value;
        }


    }
}
