/*
 * Keeps background music rows in a SqlSugar table and in an in-memory list that GetAllData fills
 * on demand. Each write that succeeds calls GetAllData(true) afterwards, so readers see the
 * table's current rows. A cloud sync deletes only rows with isFromService = 1 and reinserts the
 * new ones in one transaction, so rows with any other isFromService value are kept.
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
  public class BGMDBManager
  {
    private SqlSugarScope Db;

    private List<BGMModel> backgrounds = new List<BGMModel>();

    public BGMDBManager(IProjectDbClient projectDb)
    {
      Db = projectDb.Client;
    }

    /// <summary>
    /// 获取数据库中背景音乐配置数据
    /// </summary>
    /// <param name="isrefresh">是否强制刷新</param>
    /// <returns>返回背景音乐配置数据</returns>
    internal List<BGMModel> GetAllData(bool isrefresh = false)
    {
      // An empty cache counts as stale. While the table has no rows, every call queries the
      // database again; a non-empty list is reused until isrefresh is true.
      if (backgrounds != null && backgrounds.Any() && !isrefresh)
        return backgrounds;

      try
      {
        if (Db == null)
        {
          System.Diagnostics.Trace.TraceError("Database object (Db) is null. Check your DB initialization.");
          return new List<BGMModel>();
        }

        var queryable = Db.Queryable<BGMModel>();
        if (queryable != null)
        {
          backgrounds = queryable.ToList() ?? new List<BGMModel>();
        }
        else
        {
          backgrounds = new List<BGMModel>();
        }
        
      }
      catch (Exception ex)
      {
        // Failures are logged and become an empty cache instead of being thrown, so the next
        // unforced call retries the query.
        System.Diagnostics.Trace.TraceError("GetAllData Database Error: " + ex.Message);
        backgrounds = new List<BGMModel>();
      }

      return backgrounds;
    }

    /// <summary>
    /// 用于向数据库中插入从云端拉取的背景音乐数据
    /// </summary>
    /// <param name="data">拉取的背景音乐数据</param>
    /// <returns>返回插入成功的数量</returns>
    internal int InsertServiceData(BGMDataData data)
    {
      var version = data.version;
      var backgroundModels = new List<BGMModel>();
      // Each group's tracks become rows: groups holding three and two tracks yield five rows, and
      // each row stores its group's langs as JSON. This mapping sits outside the try, so a null
      // list throws to the caller.
      foreach (var materialsItem in data.musics)
      {
        foreach (var bkItem in materialsItem.data)
        {
          var backgroundModel = new BGMModel()
          {
            isFromService = 1,
            type = bkItem.Type,
            version = version,
            uniqueId = bkItem.UniqueId,
            name = bkItem.Name,
            langs = calriVioJsonConvert.SerializeObject(materialsItem.langs, null),
            addDate = bkItem.AddDate,
            description = bkItem.Description,
            downloadUrl = bkItem.DownloadUrl,
            updateDate = bkItem.UpdateDate,
            duration = bkItem.Duration,
            size = bkItem.Size,
          };
          backgroundModels.Add(backgroundModel);
        }
      }

      try
      {
        // Delete and insert share a transaction. If the insert throws, the rollback restores the
        // old cloud rows and 0 is returned, which the caller reads as failure.
        Db.Ado.BeginTran();
        Db.Deleteable<BGMModel>().Where(b => b.isFromService == 1).ExecuteCommand();
        var result = Db.Insertable(backgroundModels).IgnoreColumns(p => p.id).ExecuteCommand();
        Db.Ado.CommitTran();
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
    /// 用于向数据库中更新背景音乐数据
    /// </summary>
    /// <param name="background">要更新的背景音乐</param>
    /// <returns>成功更新的数量</returns>
    internal int UpdateData(BGMModel background)
    {
      // Rows are matched on uniqueId, so every row with that uniqueId receives the model's values.
      var result = Db.Updateable(background).WhereColumns(it => new { it.uniqueId }).ExecuteCommand();
      if (result > 0)
      {
        GetAllData(true);
      }
      return result;
    }

    /// <summary>
    /// 用于向数据库中插入用户自定义的背景音乐
    /// </summary>
    internal BGMModel InsertCustomData(BGMModel background)
    {
      var model = Db.Insertable(background).IgnoreColumns(p => p.id).ExecuteReturnEntity();
      if (model != null)
      {
        GetAllData(true);
      }
      return model;
    }

    /// <summary>
    /// 从数据库删除指定自定义背景音乐
    /// </summary>
    /// <param name="id">要删除的背景音乐id</param>
    /// <returns>删除成功的数量</returns>
    internal int DeleteData(int id)
    {
      // The argument is compared with uniqueId rather than the primary key. When no row matches, 0
      // comes back and the cache is not reloaded.
      var result = Db.Deleteable<BGMModel>().Where(b => b.uniqueId== id).ExecuteCommand();
      if (result > 0) { GetAllData(true); }
      return result;
    }
  }
}
