/*
 * Declares the operations callers use to list, insert, update, delete and unshare project records,
 * and to remove a project's folder from disk.
 */
using System.Collections.Generic;
using Service.ProjectManager.Model;

namespace Service.ProjectManager {
    public interface IProjectManager {
        /// <summary>
        /// 从工程数据库中获取工程文件信息
        /// </summary>
        List<ProjectModel> GetAllProjectRecord();
        /// <summary>
        /// 插入工程文件
        /// </summary>
        int InsertProject(ProjectModel projectModel);
        /// <summary>
        /// 修改工程文件
        /// </summary>
        int UpdateProject(ProjectModel projectModel);

        /// <summary>
        /// Soft delete: the implementation only flags the record, while DeleteProjectFile removes
        /// the row.
        /// </summary>
        void DeleteProjectRecord(int id);

        bool DeleteProjectFile(int id);
        void DeleteShare(int id);
        void InsertNotFoundFile(ProjectModel projectModel);
        void DeleteDataFromDisk(string projectPath);

    }
}
