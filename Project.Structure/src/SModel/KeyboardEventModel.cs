/*
 * Maps one recorded keyboard event from JSON, using the camelCase names in the JsonProperty
 * attributes. CaretX and CaretY are nullable, so they can be absent. OrignalIdx has no attribute,
 * so Newtonsoft.Json reads and writes it under its own property name.
 */
using System;
using Newtonsoft.Json;

namespace Project.Structure.SModel
{
    public class KeyboardEventModel
    {
        [JsonProperty("activeModifiers")]
        public string[] ActiveModifiers { get; set; }

        [JsonProperty("character")]
        public string Character { get; set; }

        [JsonProperty("isARepeat")]
        public bool IsARepeat { get; set; }

        [JsonProperty("processTimeMs")]
        public double ProcessTimeMs { get; set; }

        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("unixTimeMs")]
        public double UnixTimeMs { get; set; }

        [JsonProperty("caretX")]
        public double? CaretX { get; set; }

        [JsonProperty("caretY")]
        public double? CaretY { get; set; }

        public int OrignalIdx { get; set; }      
    }
}
