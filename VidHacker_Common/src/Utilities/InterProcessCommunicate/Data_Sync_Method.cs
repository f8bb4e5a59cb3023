/*
 * Data sync method codes; Sync_ProjectList, the only member, is 0.
 */
namespace VidHacker_Common.Utilities.InterProcessCommunicate
{
    public enum Data_Sync_Method
    {
        /// <summary>
        /// 同步项目列表
        /// </summary>
       Sync_ProjectList, 
    }
}
