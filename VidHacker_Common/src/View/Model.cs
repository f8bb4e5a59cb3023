/*
 * Data shapes for a tracing payload: a root with client and user ids and a list of events, each
 * with a name and a set of string parameters. The lower-case property names are exactly the keys a
 * serializer emits by default.
 */
using System.Collections.Generic;

namespace VidHacker_Common.View
{

    /// <summary>
    /// The @ prefix is required because params is a C# keyword; the type and property are named
    /// params.
    /// </summary>
    public class @params
    {
        public string engagement_time_msec { get; set; }
        public string el { get; set; }
        public string el2 { get; set; }
        public string pv { get; set; }
        public string gos { get; set; }
        public string did { get; set; }
        public string ps { get; set; }
        public string tv { get; set; }
        public string uid { get; set; }
        public string plan { get; set; }
        public string vid { get; set; }
    }


    public class EventsItem
    {
        public string name { get; set; }
        public @params @params { get; set; }
    }



    public class Root
    {
        public string client_id { get; set; }
        public string user_id { get; set; }
        public List<EventsItem> events { get; set; }
    }
}
