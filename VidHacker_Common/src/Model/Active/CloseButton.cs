/*
 * Close button settings read from JSON, with Newtonsoft mapping the lowercase keys onto the
 * matching properties.
 */
using Newtonsoft.Json;

namespace VidHacker_Common.Model.Active
{
    public class CloseButton
    {
        [JsonProperty("type")]
        public int type { get; set; }

        [JsonProperty("normal")]
        public string normal { get; set; }

        [JsonProperty("hover")]
        public string hover { get; set; }

        [JsonProperty("click")]
        public string click { get; set; }

        [JsonProperty("position")]
        public Position position { get; set; }

        /// <summary>
        /// The @ prefix lets the JSON key "event" map to a property despite the C# keyword.
        /// </summary>
        [JsonProperty("event")]
        public string @event { get; set; }
    }
}
