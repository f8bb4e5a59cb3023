using System.Collections.Generic;
using Service.Database.Entity;

namespace Service.Background
{
    /// <summary>
    /// isUpdate tells subscribers whether the sync step changed local data.
    /// </summary>
    public delegate void SynchComplelteEvent(bool isUpdate);

    public interface IBackgroundService
    {
        /// <summary>
        /// 同步逻辑执行完毕事件
        /// </summary>
        event SynchComplelteEvent SynchComplelte;

        /// <summary>
        /// 获取BK数据
        /// </summary>
        /// <returns></returns>
        List<BackgroundModel> GetBKData(bool isrefresh = false);

        /// <summary>
        /// 获取BK数据
        /// </summary>
        /// <returns>0 获取远端素材失败， 1 获取远端素材成功</returns>
        int SynchronousBKData();

        /// <summary>
        /// 更新数据
        /// </summary>
        /// <param name="backgroundModel"></param>
        /// <returns></returns>
        int UpdateBKData(BackgroundModel backgroundModel);

        /// <summary>
        /// Returns the stored model, so callers should use the returned instance rather than the
        /// one passed in.
        /// </summary>
        BackgroundModel InserCustom(BackgroundModel backgroundModel);

        List<BackgroundModel> GetCustomBKData();

        int DeleteBKData(int id);
    }
}
