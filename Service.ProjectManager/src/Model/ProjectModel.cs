/*
 * Holds one project record as callers see it; ProjectManager maps it to and from the database row,
 * turning the two flags into 0/1 integers.
 */
namespace Service.ProjectManager.Model {
    public class ProjectModel {
        public int id { get; set; }
        public string Filename { get; set; }
        public string ThumbPath { get; set; }
        public long CreateData { get; set; }
        public long ModifyData { get; set; }
        public string FilePath { get; set; }
        public bool IsShared { get; set; }
        public string ShareUrl { get; set; }
        public bool IsDelete { get; set; }
        public string OptionalTrackType { get; set; } = "shortcutKey";
    }

}
