/*
 * Describes a recorder's generated sessions, keeping ordinary sessions and audio sessions in two
 * separate lists.
 */
using System.Collections.Generic;

namespace Project.Structure.SModel
{
    /// <summary>
    /// 每个应该会话生成的录制器配置
    /// </summary>
    public interface ISessionRecordersItem : IRecordersItemBase
    {

        public List<SessionsItemBase> sessions { get; set; }
        public List<SessionsItemBase> audioSessions { get; set; }
    }
}
