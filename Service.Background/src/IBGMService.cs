using System.Collections.Generic;
using Service.Database.Entity;

namespace Service.Background
{
    /// <summary>
    /// Music-track counterpart of IBackgroundService, sharing its SynchComplelteEvent delegate.
    /// </summary>
    public interface IBGMService
    {
        /// <summary>
        /// 同步逻辑执行完毕事件
        /// </summary>
        event SynchComplelteEvent SynchComplelte;

        /// <summary>
        /// 获取BK数据
        /// </summary>
        /// <returns></returns>
        List<BGMModel> GetBKData(bool isrefresh = false);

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
        int UpdateBKData(BGMModel backgroundModel);

        BGMModel InserCustom(BGMModel backgroundModel);

        List<BGMModel> GetCustomBKData();

        /// <summary>
        /// Takes the row id of the entry to remove.
        /// </summary>
        int DeleteBKData(int id);
    }
}
