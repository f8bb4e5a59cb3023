/*
 * Stores background image rows in a SqlSugar table and mirrors them in a list that GetAllData
 * fills lazily. Each writer refreshes that list through GetAllData(true) once its change succeeds.
 * Syncing from the cloud clears the rows flagged isFromService = 1 and bulk-inserts the new ones
 * in a single transaction, so rows with other flag values are untouched.
 */
using Utilities;
using Utilities.Config;
using SqlSugar;
using Service.Background.Entity;
using Service.Database;
using Service.Database.Entity;
using Core.Json;
namespace Service.Background.DataBase
{
  public class BackgroundDBManager
  {
    /// <summary>
    /// Assigned once from the injected client. GetAllData is the only method that checks it for
    /// null; the other methods use it directly.
    /// </summary>
    private SqlSugarScope Db;

    private List<BackgroundModel> backgrounds = new List<BackgroundModel>();

    public BackgroundDBManager(IProjectDbClient projectDb)
    {
      Db = projectDb.Client;
    }

    /// <summary>
    /// 获取数据库中背景图配置数据
    /// </summary>
    /// <param name="isrefresh">是否强制刷新</param>
    /// <returns>返回背景图配置数据</returns>
    internal List<BackgroundModel> GetAllData(bool isrefresh = false)
    {
      // A cached empty list never short-circuits: with zero rows stored, each call goes back to
      // the table.
      if (backgrounds != null && backgrounds.Any() && !isrefresh)
        return backgrounds;

      try
      {
        if (Db == null)
        {
          System.Diagnostics.Trace.TraceError("Database object (Db) is null. Check your DB initialization.");
          return new List<BackgroundModel>();
        }

        var queryable = Db.Queryable<BackgroundModel>();
        if (queryable != null)
        {
          backgrounds = queryable.ToList() ?? new List<BackgroundModel>();
        }
        else
        {
          backgrounds = new List<BackgroundModel>();
        }
        
      }
      catch (Exception ex)
      {
        // Only the message is logged and the cache becomes empty, so callers cannot tell a failed
        // query from an empty table.
        System.Diagnostics.Trace.TraceError("GetAllData Database Error: " + ex.Message);
        backgrounds = new List<BackgroundModel>();
      }

      return backgrounds;
    }

    /// <summary>
    /// 用于向数据库中插入从云端拉取的背景图数据
    /// </summary>
    /// <param name="data">拉取的背景图数据</param>
    /// <returns>返回插入成功的数量</returns>
    internal int InsertServiceData(Data data)
    {
      var version = data.version;
      var backgroundModels = new List<BackgroundModel>();
      foreach (var materialsItem in data.materials)
      {
        foreach (var bkItem in materialsItem.data)
        {
          // One row is built per image. The group's langs dictionary is serialized to JSON and
          // repeated on every row of that group, and the integer width is widened to double.
          var backgroundModel = new BackgroundModel()
          {
            isFromService = 1,
            fileMD5 = bkItem.md5,
            type = bkItem.type,
            version = version,
            uniqueId = bkItem.uniqueId,
            name = bkItem.name,
            langs = calriVioJsonConvert.SerializeObject(materialsItem.langs, null),
            addDate = bkItem.addDate,
            description = bkItem.description,
            thumbnailDownloadUrl = bkItem.thumbnailDownloadUrl,
            downloadUrl = bkItem.downloadurl,
            updateDate = bkItem.updateDate,
            width = (double)bkItem.width,
            length = bkItem.length,
            size = bkItem.size,
          };
          backgroundModels.Add(backgroundModel);
        }
      }

      try
      {
        Db.Ado.BeginTran();
        Db.Deleteable<BackgroundModel>().Where(b => b.isFromService == 1).ExecuteCommand();
        // id is ignored so the database assigns the keys. The returned count is what
        // BackgroundService checks before it saves the new version.
        var result = Db.Insertable(backgroundModels).IgnoreColumns(p => p.id).ExecuteCommand();
        Db.Ado.CommitTran();
        // The cache is reloaded only on the success path; after a rollback it keeps whatever it
        // held before.
        GetAllData(true);
        return result;
      }
      catch (Exception e)
      {
        Db.Ado.RollbackTran();
        System.Diagnostics.Trace.TraceError("Insert Background Data Error: " + e);
        return 0;
      }


      
    }

    /// <summary>
    /// 用于向数据库中更新背景背景图数据
    /// </summary>
    /// <param name="background">要更新的背景图</param>
    /// <returns>成功更新的数量</returns>
    internal int UpdateData(BackgroundModel background)
    {
      var result = Db.Updateable(background).WhereColumns(it => new { it.uniqueId }).ExecuteCommand();
      if (result > 0)
      {
        GetAllData(true);
      }
      return result;
    }

    /// <summary>
    /// 用于向数据库中插入用户自定义的背景图
    /// </summary>
    internal BackgroundModel InsertCustomData(BackgroundModel background)
    {
      // The returned entity carries the database-assigned id. A null result skips the cache
      // refresh.
      var model = Db.Insertable(background).IgnoreColumns(p => p.id).ExecuteReturnEntity();
      if (model != null)
      {
        GetAllData(true);
      }
      return model;
    }

    /// <summary>
    /// 从数据库删除指定自定义背景图
    /// </summary>
    /// <param name="id">要删除的背景图id</param>
    /// <returns>删除成功的数量</returns>
    internal int DeleteData(int id)
    {
      // Deletion matches uniqueId, so the id passed in must be a uniqueId value, not the table's
      // primary key.
      var result = Db.Deleteable<BackgroundModel>().Where(b => b.uniqueId== id).ExecuteCommand();
      if (result > 0) { GetAllData(true); }
      return result;
    }
  }
}
