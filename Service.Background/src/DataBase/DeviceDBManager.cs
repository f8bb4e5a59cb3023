/*
 * Mirrors device rows from a SqlSugar table in a lazily loaded list, and rewrites the whole table
 * when cloud data arrives. The sync mapping copies each downloaded entry field by field, then
 * deletes every row and bulk-inserts the new ones inside one transaction. Each successful write
 * reloads the list through GetAllData(true).
 */
using Utilities.Config;
using SqlSugar;
using Service.Background.Entity;
using Service.Database;
using Service.Database.Entity;
namespace Service.Background.DataBase
{
  public class DeviceDBManager
  {
    private SqlSugarScope Db;

    private List<DeviceModel> devices = new List<DeviceModel>();

    public DeviceDBManager(IProjectDbClient projectDb)
    {
      Db = projectDb.Client;
    }

    internal List<DeviceModel> GetAllData(bool isrefresh = false)
    {
      if (devices.Any() && !isrefresh)
        return devices;
      // This read has no null check or try, so database errors reach the caller.
      devices = Db.Queryable<DeviceModel>().ToList();

      return devices;
    }

    internal int InsertServiceData(PData data)
    {
      // A null pictures list makes Select throw here, before the transaction and outside the try.
      var deviceModels = data.pictures.Select(m => new DeviceModel()
      {
        phone_model = m.phone_model,
        type = m.type,
        name = m.name,
        model_width = m.model_width,
        model_height = m.model_height,
        original_width = m.original_width,
        original_height = m.original_height,
        screen_width = m.screen_width,
        screen_height = m.screen_height,
        screen_roundness = m.screen_roundness,
        color = m.color,
        color_value = m.color_value,
        download_url = m.download_url,
        md5 = m.md5,
        description = m.description,
      }).ToList();

      try
      {
        Db.Ado.BeginTran();
        // Every row is removed, including rows added through InsertCustomData, so a sync drops
        // them.
        Db.Deleteable<DeviceModel>().Where(it => true).ExecuteCommand();
        var result = Db.Insertable(deviceModels).IgnoreColumns(p => p.id).ExecuteCommand();
        Db.Ado.CommitTran();
        GetAllData(true);
        return result;
      }
      catch (Exception e)
      {
        Db.Ado.RollbackTran();
        System.Diagnostics.Trace.TraceError("Insert Device Data Error: " + e);
        return 0;
      }
    }

    internal int UpdateData(DeviceModel device)
    {
      // Matching here is on id, the primary key, while the background managers match on uniqueId.
      var result = Db.Updateable(device).WhereColumns(it => new { it.id }).ExecuteCommand();
      if (result > 0)
      {
        GetAllData(true);
      }
      return result;
    }

    internal DeviceModel InsertCustomData(DeviceModel device)
    {
      var model = Db.Insertable(device).IgnoreColumns(p => p.id).ExecuteReturnEntity();
      if (model != null)
      {
        GetAllData(true);
      }
      return model;
    }

    internal int DeleteData(int id)
    {
      // In(id) targets the primary key. A result of 0 means no row had that key, and the cache is
      // not reloaded.
      var result = Db.Deleteable<DeviceModel>().In(id).ExecuteCommand();
      if (result > 0)
        GetAllData(true);
      return result;
    }
  }
}
