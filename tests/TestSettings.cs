using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using Utilities.AppTool;
using Utilities.Plist;

// The tests set process-wide environment variables (helper path, device tree) and start helper
// processes with time limits, so the classes run one after another.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Points the home, config, data and temp folders at one temp folder for the whole run, before
    /// any test or singleton (ConfigTool, the account stand-in) reads them, so nothing is written
    /// outside it.
    /// </summary>
    internal static class TestFolders
    {
        public static readonly string Root = Directory.CreateTempSubdirectory("recorder-tests-").FullName;

        [ModuleInitializer]
        internal static void PointAtRoot()
        {
            foreach (var name in new[] { "HOME", "XDG_CONFIG_HOME", "XDG_DATA_HOME", "XDG_CACHE_HOME", "TMPDIR" })
                Environment.SetEnvironmentVariable(name, Root);
            // ConfigTool's defaults read WPF's SystemParameters, which fail here; a config file
            // written first is loaded instead.
            PlistReadWrite.writeBinary(new Dictionary<string, object> { ["appConfig"] = new Dictionary<string, object>() },
                Path.Combine(ApplicationTool.GetAppConfigSaveFolderPath(), "config"));
            AppDomain.CurrentDomain.ProcessExit += (s, e) => { try { Directory.Delete(Root, true); } catch (Exception) { } };
        }
    }
}
