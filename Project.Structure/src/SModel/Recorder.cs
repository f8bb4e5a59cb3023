/*
 * Models a recorder entry: a Configuration of device, display and keystroke capture, an id and a
 * type, cursor image locations, and nullable lists of sessions and audioSessions. It implements
 * both the session and the cursor recorder interfaces.
 */
using System.Collections.Generic;

namespace Project.Structure.SModel
{
    public class Configuration
    {
        public string deviceId { get; set; }
        public string displayId { get; set; }
        public bool captureKeyStrokes { get; set; }
    }

    public class RecordersItemBase : ISessionRecordersItem, ICursorRecordersItem
    {
        public Configuration configuration { get; set; }
        public string? id { get; set; }
        public string type { get; set; }
        public string? cursorImagesFolder { get; set; }
        public string? cursorsInfoFile { get; set; }
        public List<SessionsItemBase>? sessions { get; set; }
        public List<SessionsItemBase>? audioSessions { get; set; }
    }
}
