/*
 * Synchronizes the device catalogue with the cloud by the same version rule as the background
 * services. It downloads when no local version is stored, when the remote yyyyMMdd version is
 * newer, or when the local table is empty. RequestDevice replaces every device row and records the
 * version only on a positive insert count.
 */
using System.Data.Common;
using Service.Background.DataBase;
using Service.Background.Entity;
using Service.Database.Entity;
using Utilities.Config;

namespace Service.Background.HttpService
{
  public class DeviceService : IDeviceService
  {
    public DeviceDBManager DeviceDB { get; }

    public event SynchComplelteEvent? SynchComplelte;

    public DeviceService(DeviceDBManager deviceDB)
    {
      DeviceDB = deviceDB;
    }


    public int SynchronousDeviceData()
    {
      int result = 0;
      try
      {
        var version = ConfigTool.Instance.GetValueOfNode<string>(CRootKey.GlobalData, CSecondNodeKey.Device_Version);
        if (!string.IsNullOrEmpty(version))
        {
          var updateData = HttpDevice.DeviceUpdate();
          DateTime localVersion = DateTime.ParseExact(version, "yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture);

          if (updateData != null)
          {
            DateTime remoteVersion = DateTime.ParseExact(updateData.data.version, "yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture);
            if (remoteVersion > localVersion)
            {
              result = RequestDevice();
            }
            else if (!GetDeviceData().Any())
            {
              result = RequestDevice();
            }
          }
          else if (!GetDeviceData().Any())
          {
            result = RequestDevice();
          }

        }
        else
        {
          result = RequestDevice();
        }
      }
      catch (Exception e)
      {
        System.Diagnostics.Trace.TraceInformation("SynchronousDeviceData Failed:" + e.Message);
      }
      // The event fires even after a caught exception, with false in that case.
      SynchComplelte?.Invoke(result > 0);
      return result;
    }

    private int RequestDevice()
    {
      int result = 0;
      var deviceData = HttpDevice.RequestDeviceData();
      if (deviceData != null && deviceData.data != null)
      {
        result = DeviceDB.InsertServiceData(deviceData.data);
        if (result > 0)
        {
          ConfigTool.Instance.SetValueOfSecondNode(CRootKey.GlobalData, CSecondNodeKey.Device_Version, deviceData.data.version, true);
        }
      }

      return result;
    }

    public int UpdateDeviceData(DeviceModel deviceModel)
    {
      return DeviceDB.UpdateData(deviceModel);
    }

    /// <summary>
    /// Cached rows are served unless isrefresh is true or the cache is empty.
    /// </summary>
    public List<DeviceModel> GetDeviceData(bool isrefresh = false)
    {
      return DeviceDB.GetAllData(isrefresh);
    }

    /// <summary>
    /// isUpdate receives result &gt; 0 from SynchronousDeviceData.
    /// </summary>
    public delegate void SynchComplelteEvent(bool isUpdate);
  }
}
