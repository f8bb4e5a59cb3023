/*
 * Works out tracking values at startup. Saved settings give trackSource and urlArgument, and an
 * optional track.txt in the application folder can replace them and also supply an ad id. A
 * changed, non-empty source/argument pair is saved back to settings, but the ad id is not. Empty
 * values then fall back to "Official", utm_source is chosen, and urlArgument is handed to
 * URLManager as its URL source. SubmitDataModel is a plain holder of device and license fields.
 */
using System.Diagnostics;
using System.IO;

using VidHacker_Common.Properties;

using Resource.Utilities;
using System;

namespace VidHacker_Common.Utilities
{
    /// <summary>
    /// goolge Submit manager
    /// </summary>
    public static class GoogleSubmitManager
    {
        public static string urlArgument = "Official";

        public static string trackSource;

        public static string utm_source = "Official";
        /// <summary>
        /// Once AnalysisStartupArguments has filled in the defaults, both values are non-empty, so
        /// this reads true from then on unless the fields are changed.
        /// </summary>
        public static bool IsCustomTrack
        {
            get
            {
                if(!string.IsNullOrEmpty(trackSource)&&!string.IsNullOrEmpty(urlArgument))
                {
                    return true;
                }
                return false;
            }

        }
        /// <summary>
        /// 解析启动参数
        /// </summary>
        public static void AnalysisStartupArguments()
        {
            string tracktemp;
            string urlArgumentTemp;
            var optimize_Ad_id = "";
            try
            {
                trackSource = Settings.Default.TrackSource;
                urlArgument = Settings.Default.TrackUrlSourcce;
                var path = Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "track.txt");

                if (File.Exists(path))
                {
                    using (StreamReader sr = new StreamReader(path))
                    {
                        // Expected layout is three lines in order, e.g. "t:Partner",
                        // "v:SpringSale", "u:ad42", which gives trackSource Partner, urlArgument
                        // SpringSale and utm_source ad42.
                        var line = sr.ReadLine();
                        if (!string.IsNullOrEmpty(line))
                        {
                            line = line.Replace("\r", "").Replace("\n", "");
                            if (line.StartsWith("t:"))
                            {
                                // Replace removes every "t:" in the line, not only the leading
                                // one.
                                tracktemp = line.Replace("t:", "");
                                line = sr.ReadLine();

                                // A missing second line, or one not starting with "v:", ends
                                // parsing and leaves the settings values in place.
                                if (!string.IsNullOrEmpty(line))
                                {
                                    line = line.Replace("\r", "").Replace("\n", "");
                                    if (line.StartsWith("v:"))
                                    {
                                        urlArgumentTemp = line.Replace("v:", "");

                                        // Settings are written only when the file differs from
                                        // what was loaded.
                                        if (tracktemp != trackSource || urlArgumentTemp != urlArgument)
                                        {
                                            trackSource = tracktemp;
                                            urlArgument = urlArgumentTemp;
                                            // An empty value, such as from a bare "t:" line, is
                                            // kept in memory but not saved, and it becomes
                                            // "Official" further down.
                                            if (CheckTrackSource())
                                            {
                                                Settings.Default.TrackSource = trackSource;
                                                Settings.Default.TrackUrlSourcce = urlArgument;
                                                Settings.Default.Save();
                                            }
                                        }
                                        // The ad id is not saved, so it is read on every start.
                                        line = sr.ReadLine();
                                        if (!string.IsNullOrEmpty(line))
                                        {
                                            line = line.Replace("\r", "").Replace("\n", "");
                                            if (line.StartsWith("u:"))
                                            {
                                                optimize_Ad_id = line.Replace("u:", "");
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                Trace.TraceInformation(trackSource + "-----" + urlArgument);
            }
            catch (Exception ex)
            {
                // Fields assigned before the failure keep their values; the defaults below still
                // run.
                Trace.TraceInformation("Read Track Config Failed, Message: " + ex.Message);
            }
            if (string.IsNullOrEmpty(urlArgument)) urlArgument = "Official";
            if (string.IsNullOrEmpty(trackSource)) trackSource = "Official";

            // The ad id takes priority; without one, a MicrosoftStore source sets utm_source to
            // "MicrosoftStore", and otherwise utm_source keeps its current value.
            if (string.IsNullOrEmpty(optimize_Ad_id))
            {
                if (trackSource.Equals("MicrosoftStore"))
                {
                    utm_source = "MicrosoftStore";
                }
            }
            else
            {
                utm_source = optimize_Ad_id;
            }

            URLManager.Instance.URL_Source = urlArgument;

        }

        /// <summary>
        /// Same test as IsCustomTrack, applied to the values just taken from the file.
        /// </summary>
        private static bool CheckTrackSource()
        {
            bool bResult = false;

            if (!string.IsNullOrEmpty(trackSource) && !string.IsNullOrEmpty(urlArgument))
            {
                bResult = true;
            }

            return bResult;
        }
    }

    public class SubmitDataModel
    {
        public string computer_id;
        public string computer_os;
        /// <summary>
        /// "-" is the value until a code is assigned.
        /// </summary>
        public string license_code = "-";
        public string device_id;
        public string device_os;
        public string device_model;
    }
}
