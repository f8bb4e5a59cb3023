/*
 * Decides when to download the background music catalogue again and passes other operations
 * through to BGMDBManager. SynchronousBKData compares the yyyyMMdd version in config with the
 * remote one and calls RequestBackground. RequestBackground downloads, replaces the cloud rows,
 * and stores the new version only when rows were inserted. The SynchComplelte event is raised at
 * the end of every sync attempt.
 */
using System.Data.Common;
using Service.Background.DataBase;
using Service.Background.Entity;
using Service.Database.Entity;
using Utilities.Config;

namespace Service.Background.HttpService
{
    /// <summary>
    /// Syncs the background music catalogue with the cloud; its freshness check uses the music
    /// version endpoint.
    /// </summary>
    public class BGMService:IBGMService
    {
        public BGMDBManager BGMDB { get; }



        public event SynchComplelteEvent? SynchComplelte;

        public BGMService(BGMDBManager bgmDB)
        {
            BGMDB = bgmDB;
        }

        /// <summary>
        /// 与服务器进行同步数据
        /// </summary>
        /// <returns>返回改变数据的数量</returns>
        public int SynchronousBKData()
        {
            int result = 0;
            try
            {

                // A missing or empty stored version means nothing has been synced yet, so the
                // download runs unconditionally.
                string version = ConfigTool.Instance.GetValueOfNode<string>(CRootKey.GlobalData, CSecondNodeKey.BGM_Version);
                if(!string.IsNullOrEmpty(version))
                {
                    // The remote version compared here comes from the music version call.
                    BGMData updateData = HttpBK.BGMUpdate();
                    // ParseExact throws on any other format, which lands in the catch below with
                    // result still 0.
                    DateTime localVersion = DateTime.ParseExact(version, "yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture);
    
                    // Without update info, the catalogue is fetched only when the local table is
                    // empty, so existing rows are kept as they are.
                    if(updateData!=null)
                    {
                        DateTime remoteVersion = DateTime.ParseExact(updateData.data.version, "yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture);
                        // A remote version one day after the local one triggers a download. An
                        // identical version downloads only if the table is empty.
                        if(remoteVersion >localVersion)
                        {        
                            result = RequestBackground();
                        }
                        else if (!GetBKData().Any())
                        {
                            result = RequestBackground();
                        }
                    }
                    else if (!GetBKData().Any())
                    {
                        result = RequestBackground();
                    }

                }
                else
                {           
                    result = RequestBackground();
                }              
            }
            catch(Exception e)
            {
                System.Diagnostics.Trace.TraceInformation("SynchronousBKData Failed:"+e.Message);
            }
            // Raised on every path, exceptions included. The flag is true only when rows were
            // inserted.
            SynchComplelte?.Invoke(result > 0);
            return result;
        }

        private int RequestBackground()
        {
            int result = 0;
            var bkdata = HttpBK.RequestBGMData();
            if (bkdata != null && bkdata.data!=null)
            {
                result = BGMDB.InsertServiceData(bkdata.data);
                if(result > 0)
                {
                    // The version is written only after a positive insert count, so a failed
                    // insert leaves the old version and the next sync tries again.
                    ConfigTool.Instance.SetValueOfSecondNode(CRootKey.GlobalData, CSecondNodeKey.BGM_Version, bkdata.data.version, true);
                }
            }

            return result;
        }

        /// <summary>
        /// 更新背景音乐数据
        /// </summary>
        /// <param name="bgmModel">背景音乐更新数据模型</param>
        /// <returns>成功更新的数量</returns>
        public int UpdateBKData(BGMModel bgmModel)
        {
            return BGMDB.UpdateData(bgmModel);
        }

        /// <summary>
        /// 添加用户自定义的背景音乐
        /// </summary>
        /// <param name="bgmModel">需要添加的用户自定义的背景音乐数据模型</param>
        /// <returns>插入后的背景音乐数据模型</returns>
        public BGMModel InserCustom(BGMModel bgmModel)
        {
            return BGMDB.InsertCustomData(bgmModel);
        }

        ///<inheritdoc/>
        public List<BGMModel> GetBKData(bool isrefresh = false)
        {
            return BGMDB.GetAllData(isrefresh);
        }

    

        /// <summary>
        /// 获取用户自定义的背景音乐
        /// </summary>
        /// <returns>用户自定义的背景音乐数组</returns>
        public List<BGMModel> GetCustomBKData()
        {
            // Forces a database reload on each call before filtering on the type string.
            return GetBKData(true).Where(m=>m.type == "custom").ToList();
        }

        /// <summary>
        /// 删除用户自定义的背景音乐
        /// </summary>
        /// <param name="id">要删除的背景音乐id</param>
        /// <returns>删除成功的数量</returns>
        public int DeleteBKData(int id)
        {
            return BGMDB.DeleteData(id);
        }


    }
}
