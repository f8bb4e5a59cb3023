/*
 * Keeps the background image catalogue in step with the cloud and forwards reads and edits to
 * BackgroundDBManager. A sync reads the locally recorded yyyyMMdd version and asks for the remote
 * one. It downloads the full catalogue when the remote version is newer, when nothing is recorded,
 * or when the local table is empty. The download path saves the remote version to config only
 * after rows were inserted, and SynchComplelte reports whether that happened.
 */
using System.Data.Common;
using Service.Background.DataBase;
using Service.Background.Entity;
using Service.Database.Entity;
using Utilities.Config;

namespace Service.Background.HttpService
{
    public class BackgroundService:IBackgroundService
    {
        public BackgroundDBManager BackgroundDB { get; }



        public event SynchComplelteEvent? SynchComplelte;

        public BackgroundService(BackgroundDBManager backgroundDB)
        {
            BackgroundDB = backgroundDB;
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

                // An empty value skips the version comparison and goes straight to a full
                // download.
                string version = ConfigTool.Instance.GetValueOfNode<string>(CRootKey.GlobalData, CSecondNodeKey.Backgrounds_Version);
                if(!string.IsNullOrEmpty(version))
                {
                    // Fetched before the local version is parsed. A malformed local value still
                    // throws afterwards, which ends the sync with 0.
                    BackgroundData updateData = HttpBK.BackgroundUpdate();
                    DateTime localVersion = DateTime.ParseExact(version, "yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture);
    
                    if(updateData!=null)
                    {
                        // A null data block throws here and is caught like any other failure.
                        DateTime remoteVersion = DateTime.ParseExact(updateData.data.version, "yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture);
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
                // Only the message is traced and the exception is not rethrown, so callers see
                // just a 0 result.
                System.Diagnostics.Trace.TraceInformation("SynchronousBKData Failed:"+e.Message);
            }
            SynchComplelte?.Invoke(result > 0);
            return result;
        }

        private int RequestBackground()
        {
            int result = 0;
            var bkdata = HttpBK.RequestBackgroundData();
            if (bkdata != null && bkdata.data!=null)
            {
                // InsertServiceData returns 0 on rollback. That keeps the stored version
                // unchanged, so the next sync downloads again.
                result = BackgroundDB.InsertServiceData(bkdata.data);
                if(result > 0)
                {
                    ConfigTool.Instance.SetValueOfSecondNode(CRootKey.GlobalData, CSecondNodeKey.Backgrounds_Version, bkdata.data.version, true);
                }
            }

            return result;
        }

        /// <summary>
        /// 更新背景图数据
        /// </summary>
        /// <param name="backgroundModel">背景图更新数据模型</param>
        /// <returns>成功更新的数量</returns>
        public int UpdateBKData(BackgroundModel backgroundModel)
        {
            return BackgroundDB.UpdateData(backgroundModel);
        }

        /// <summary>
        /// 添加用户自定义的背景图
        /// </summary>
        /// <param name="backgroundModel">需要添加的用户自定义的背景图数据模型</param>
        /// <returns>插入后的背景图数据模型</returns>
        public BackgroundModel InserCustom(BackgroundModel backgroundModel)
        {
            return BackgroundDB.InsertCustomData(backgroundModel);
        }

        ///<inheritdoc/>
        public List<BackgroundModel> GetBKData(bool isrefresh = false)
        {
            return BackgroundDB.GetAllData(isrefresh);
        }

    

        /// <summary>
        /// 获取用户自定义的背景图
        /// </summary>
        /// <returns>用户自定义的背景图数组</returns>
        public List<BackgroundModel> GetCustomBKData()
        {
            // Reads through GetBKData(true), so every call queries the database before keeping the
            // rows whose type is "custom".
            return GetBKData(true).Where(m=>m.type == "custom").ToList();
        }

        /// <summary>
        /// 删除用户自定义的背景
        /// </summary>
        /// <param name="id">要删除的背景id</param>
        /// <returns>删除成功的数量</returns>
        public int DeleteBKData(int id)
        {
            // BackgroundDBManager matches this id against uniqueId.
            return BackgroundDB.DeleteData(id);
        }


    }
}
