// Stand-in for the parts of the outside account service client (Core.UMS) that read its campaign and
// settings servers. There is no such server here: no invite or retention campaign runs, so there is
// no invite link, and there are no server-side settings to sync.
using Core.UMS.Model;

namespace Core.UMS.Utilities
{
    public class InviteActivityManager
    {
        public static InviteActivityManager Instance { get; } = new InviteActivityManager();
        /// <summary>The invite campaign running now; null: none.</summary>
        public InviteModel InviteModel { get; private set; }
        public RetentionModel RetentionModel { get; private set; }
        /// <summary>The user's invite page, known once RequestInviteCode got a code from a running campaign.</summary>
        public string InviteUrl { get; private set; }

        /// <summary>Asks the campaign server for the running campaigns; none answers here.</summary>
        public void GetInviteConfig(string language) { }

        public bool CheckActivityState(RetentionModel model) => model?.RetentionInfo != null;

        /// <summary>Asks the campaign server for the user's invite code; none answers here.</summary>
        public void RequestInviteCode() { }
    }
}

namespace Core.UMS.MD.Utilities
{
    public class ConfigSyncManager
    {
        public static ConfigSyncManager Instance { get; } = new ConfigSyncManager();

        /// <summary>Pulls the shared settings from the service's server; none answers here.</summary>
        public void MatcoreCommonCfgIndicesSync() { }
    }
}
