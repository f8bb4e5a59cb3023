using VidHacker_Common.Utilities.EventClass;

namespace VidHacker_Common.Utilities.Events
{
    /// <summary>The survey was answered; the title bar hides its survey entry.</summary>
    public class EventQuestionStateChange : Eventbasic { }

    /// <summary>Carries the folder of the preset template to apply.</summary>
    public class ApplyPresetMeaasge : Eventbasic<string> { }
}
