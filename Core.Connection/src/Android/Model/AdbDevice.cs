/*
 * An Android device model that adds video and audio address-port strings, a version, an info
 * dictionary and an auto-scan flag to MobileDevice, with Type fixed to Android.
 */
using System;
using System.Collections.Generic;
using Core.Connection.Android.Enums;
using Utilities.Extensions;

namespace Core.Connection.Android.Model
{
    public class AdbDevice : MobileDevice
    {
        public override string Brand { get; set; }

        public string VideoIPPort { get; set; }

        public string AudioIPPort { get; set; }

        public string Version { get; set; }

        public Dictionary<string, string> DeviceInfo { get; set; }

        public bool AutoScan { get; set; }

        public override DeviceType Type => DeviceType.Android;
    }
}
