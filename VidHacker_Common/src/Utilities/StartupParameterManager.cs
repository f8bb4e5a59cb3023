using System;

namespace VidHacker_Common.Utilities
{
    /// <summary>
    /// Reads the arguments the main process starts an editor with (e.g. "-up Plan").
    /// </summary>
    public static class StartupParameterManager
    {
        /// <summary>
        /// The key names the value and its switch ("Uplan:up" reads the word after "-up");
        /// "" when the switch is absent.
        /// </summary>
        public static string GetCustomStartupArgs(string key)
        {
            string option = "-" + key.Substring(key.LastIndexOf(':') + 1);
            var args = Environment.GetCommandLineArgs();
            int i = Array.IndexOf(args, option);
            return i >= 0 && i + 1 < args.Length ? args[i + 1] : "";
        }
    }
}
