using VidHacker_Common.Utilities;

namespace VidHacker_Recorder
{
    /// <summary>Tray menu states of MainWindow.UpdateTaskbarMenu.</summary>
    internal enum TaskbarMode
    {
        TaskbarHomeMenu = 1,
        TaskbarRecordMenu = 3,
        TaskbarPauseMenu = 4,
    }

    /// <summary>Published once when the user has new AI credits; the main window shows its tip.</summary>
    public class UserCreditMessageEvent : Eventbasic<messageModel> { }

    public class messageModel { }
}
