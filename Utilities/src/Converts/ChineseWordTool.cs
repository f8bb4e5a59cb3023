/*
 * Converts Chinese text between simplified and traditional characters through ToolGood.Words'
 * WordsHelper. When the library call throws, both methods return the input unchanged and write a
 * trace warning.
 */
using System;
using System.Diagnostics;
using ToolGood.Words;
namespace Utilities.Converts
{
    /// <summary>
    /// 简体中文
    /// </summary>
    public static class ChineseWordTool
    {
        /// <summary>
        /// 转繁体
        /// </summary>
        /// <param name="inputStr"></param>
        /// <returns></returns>
        public static string GetTraditionalChinese(string inputStr)
        {
            string convertStr = "";
            try
            {
                convertStr = WordsHelper.ToTraditionalChinese(inputStr);
            }
            catch (Exception ex)
            {
                // Falling back to the untouched input means a failed conversion gives back the
                // original text instead of an empty result.
                convertStr = inputStr;
                Trace.TraceWarning(ex.Message);
            }
            return convertStr;
        }

        /// <summary>
        /// 转简体
        /// </summary>
        /// <param name="inputStr"></param>
        /// <returns></returns>
        public static string GetSimplifiedChinese(string inputStr)
        {
            string convertStr = "";
            try
            {
                convertStr = WordsHelper.ToSimplifiedChinese(inputStr);
            }
            catch (Exception ex)
            {
                convertStr = inputStr;
                Trace.TraceWarning(ex.Message);
            }
            return convertStr;
        }
    }
}
