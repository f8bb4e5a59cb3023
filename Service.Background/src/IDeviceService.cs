using System.Collections.Generic;
using Service.Database.Entity;

namespace Service.Background
{
    /// <summary>
    /// Has no sync-complete event, unlike the background and music services, so callers cannot
    /// subscribe to device sync completion.
    /// </summary>
    public interface IDeviceService
    {
        /// <summary>
        /// 获取Device数据
        /// </summary>
        /// <returns></returns>
        List<DeviceModel> GetDeviceData(bool isrefresh = false);

        /// <summary>
        /// 获取Device数据
        /// </summary>
        /// <returns>0 获取远端素材失败， 1 获取远端素材成功</returns>
        int SynchronousDeviceData();

        /// <summary>
        /// 更新数据
        /// </summary>
        /// <param name="deviceModel"></param>
        /// <returns></returns>
        int UpdateDeviceData(DeviceModel deviceModel);
    }
}
