/*
 * Keeps project records in the ZProject table through an injected IAppDbContext and maps them to
 * ProjectModel. Listing hides soft-deleted rows. Inserting looks for an existing row by id, then
 * by case-insensitive path, and updates that row instead of adding a new one. A record can be
 * flagged as deleted, unshared or removed outright. Every database method catches exceptions and
 * logs a trace warning, reporting failure as -1, false or no change. DeleteDataFromDisk clears a
 * directory tree on its own, without touching the database.
 */
using Service.Database;
using Service.Database.Entity;
using Service.ProjectManager.Model;
using SqlSugar;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace Service.ProjectManager {
    public class ProjectManager : IProjectManager {   
        private bool loaded = false;
        private readonly IAppDbContext _dbContext;

        public ProjectManager(IAppDbContext dbContext) {
            _dbContext = dbContext;
        }

        /// <summary>
        /// 从工程数据库中获取工程文件信息
        /// </summary>
        public List<ProjectModel> GetAllProjectRecord() {
            List<ProjectModel> projectModels = new List<ProjectModel>();
            try {
                // ToList runs the query before Select, so the file name fallback runs in memory:
                // an empty stored name with path C:\p\a.proj gives a.proj. Newest creation time
                // comes first.
                projectModels = _dbContext.Db.Queryable<ZProject>().Where(j => j.Z_IsDelete != 1).OrderBy(j => j.Z_CreateData, OrderByType.Desc).ToList().Select(item => new ProjectModel {
                    id = item.id,

                    Filename = string.IsNullOrEmpty(item.Z_Filename)?Path.GetFileName(item.Z_FilePath):item.Z_Filename,
                    FilePath = item.Z_FilePath,
                    ThumbPath = item.Z_ThumbPath,
                    CreateData = item.Z_CreateData,
                    ModifyData = item.Z_ModifyData,
                    ShareUrl = item.ShareUrl,
                    OptionalTrackType = item.Z_OptionalTrackType,
                    IsShared = item.Z_IsShared == 1,
                    IsDelete = item.Z_IsDelete == 1,
                }).ToList();
            } catch (Exception e) {
                // The assignment never completed, so on error callers get the empty list.
                Trace.TraceWarning("Get Projects Error: "+ e.Message);
            }
            return projectModels;
        }

        /// <summary>
        /// id is left at 0 here; updates set it themselves and inserts ignore it.
        /// </summary>
        private ZProject MapToZProject(ProjectModel project) {
            return new ZProject() {
                Z_Filename = project.Filename,
                Z_FilePath = project.FilePath,
                Z_ThumbPath = project.ThumbPath,
                Z_CreateData = project.CreateData,
                Z_ModifyData = project.ModifyData,
                ShareUrl = project.ShareUrl,
                Z_OptionalTrackType = project.OptionalTrackType,
                Z_IsDelete = project.IsDelete ? 1 : 0,
                Z_IsShared = project.IsShared ? 1 : 0,
            };
        }

        /// <summary>
        /// 插入工程文件
        /// </summary>
        public int InsertProject(ProjectModel project) {
            try {
                ZProject projectDB = MapToZProject(project);
                // A project inserted again is always revived, whatever IsDelete the caller passed.
                projectDB.Z_IsDelete = 0;
                bool hasData = _dbContext.Db.Queryable<ZProject>().Any(j => j.id == project.id);
                int matchedId = project.id;
                if(!hasData) {
                    // Paths are compared in lower case, so C:\A.proj matches c:\a.proj; if several
                    // rows match, the first one is used.
                    List<int> matchedIds = _dbContext.Db.Queryable<ZProject>().Where(j => j.Z_FilePath.ToLower().Equals(project.FilePath.ToLower())).ToList().Select(j => j.id).ToList();
                    hasData = matchedIds.Count > 0;
                    if (hasData) {
                        matchedId = matchedIds[0];
                    }
                }

                int ret = 0;
                if (!hasData) {
                    // Leaving id out lets the database assign the new key.
                    ret = _dbContext.Db.Insertable(projectDB).IgnoreColumns(p=>p.id).ExecuteCommand();
                } else {
                    // When the match came from the path, the update is keyed on the id of the row
                    // that matched, not the caller's id.
                    projectDB.id = matchedId;
                    ret = _dbContext.Db.Updateable(projectDB).ExecuteCommand();
                }
                // The affected-row count collapses to 1 or -1, so an update that matches no row
                // also returns -1.
                return ret > 0 ? 1 : -1;
            } catch (Exception e) {
                Trace.TraceWarning("Add Project Error:" + e.ToString());
            }
            return -1;
        }

        public int UpdateProject(ProjectModel project) {
            try {
                ZProject projectDB = MapToZProject(project);
                // Every mapped column is written, so a field left null in the model overwrites the
                // stored value.
                projectDB.id = project.id;
                int ret = _dbContext.Db.Updateable(projectDB).ExecuteCommand();
                return ret > 0 ? 1 : -1;
            } catch (Exception e) {
                Trace.TraceWarning("Update Project Error:" + e.Message);
            }
            return -1;
        }

        public void DeleteProjectRecord(int id) {
            try {
                // Only Z_IsDelete is set; the row stays and GetAllProjectRecord stops returning
                // it.
                _dbContext.Db.Updateable<ZProject>().SetColumns(
                   p => new ZProject() { Z_IsDelete = 1}).Where(p => p.id == id).ExecuteCommand();
            } catch (Exception e) {
                Trace.TraceWarning("Delete ProjectRecord Error:" + e.Message);
            }
        }

        public void DeleteShare(int id) {
            try {
                _dbContext.Db.Updateable<ZProject>().SetColumns(
                   p => new ZProject() { Z_IsShared = 0 }).Where(p => p.id == id).ExecuteCommand();
            } catch (Exception e) {
                Trace.TraceWarning("Delete Share Error:" + e.Message);
            }
        }

        public bool DeleteProjectFile(int id) {
            bool bret = false;
            try {
                // Hard delete by primary key; true means no exception was thrown, even if no row
                // had this id.
                _dbContext.Db.Deleteable<ZProject>().In(id).ExecuteCommand();
                bret = true;
            } catch (Exception e) {
                Trace.TraceWarning("Remove ProjectFile Error:" + e.Message);
            }
            return bret;
        }

        public void InsertNotFoundFile(ProjectModel project) {
            try {
                // Paths are compared as stored, without the lower-casing InsertProject uses.
                bool hasData = _dbContext.Db.Queryable<ZProject>().Any(p => p.Z_FilePath == project.FilePath);
                if (!hasData) {
                    ZProject data = MapToZProject(project);
                    data.Z_IsDelete = 0;
                    _dbContext.Db.Insertable(data).ExecuteCommand();
                }
            } catch (Exception e) {
                Trace.TraceWarning("Insert NotFoundFile Error:" + e.Message);
            }
        }

        public void DeleteDataFromDisk(string target_dir) {
            try {
                string[] files = Directory.GetFiles(target_dir);
                string[] dirs = Directory.GetDirectories(target_dir);
                foreach (string file in files) {
                    try {
                        // The attributes are reset so that read-only files can be deleted; a file
                        // that still fails is logged and skipped.
                        File.SetAttributes(file, FileAttributes.Normal);
                        File.Delete(file);
                    } catch(Exception e) {
                        Trace.TraceError($"Delete:{file} Error:{e}");
                    }
                }
                foreach (string dir in dirs) {
                    // Depth-first recursion empties each subdirectory before its parent is
                    // removed.
                    DeleteDataFromDisk(dir);
                }
                // A non-recursive delete throws if anything is left inside; that error, like a
                // missing directory, is swallowed silently.
                Directory.Delete(target_dir, false);
            } catch {
            }
        }

    }
}
