namespace Service.HotKeyRegister.Enums
{
    /// <summary>
    /// Order matters: HKService treats values from FS_CallRecordScreen up to but not including
    /// FS_Split as global shortcuts, so a new global entry must go below 10.
    /// </summary>
    public enum HotKeyEnum : uint
    {
        FS_CallRecordScreen = 0,
        FS_CallRecordCustom = 1,
        FS_CallRecordWindow = 2,
        FS_RecordingPauseResume = 3,
        FS_RecordingStop = 4,
        FS_NewRecord = 5,
        FS_CallRecordDevice = 6,

        FS_Split = 10,
        FS_Crop = 11,
        FS_AddZoom = 12,
        FS_NewRecording = 13,

        SAVE = 14,
        SAVEAS = 15,

        FS_TimelineStart=16,
        FS_TimelineEnd=17,
        FS_TimelineZoomIn=18,
        FS_TimelineZoomOut=19,
        FS_CopyStyle = 20,
        FS_PasteStyle = 21,

        FS_OpenHistory = 22,


        FS_Undo = 23,
        FS_Redo = 24,

        // Names the newer callers (012, 026) use for the same actions; the values above stay, as
        // hotKey.plist stores them.
        HomeFull = FS_CallRecordScreen, FullScreenKey = FS_CallRecordScreen,
        HomeCustom = FS_CallRecordCustom, CustomRecord = FS_CallRecordCustom,
        HomeWindow = FS_CallRecordWindow, WindowRecord = FS_CallRecordWindow,
        RecordingPause = FS_RecordingPauseResume, PauseAndContinueRecord = FS_RecordingPauseResume, start_pause = FS_RecordingPauseResume,
        RecordingStop = FS_RecordingStop, StopRecord = FS_RecordingStop, stop = FS_RecordingStop,
        HomeOpen = FS_NewRecord, EditNewRecord = FS_NewRecord,
        HomeDevice = FS_CallRecordDevice, DetectDevice = FS_CallRecordDevice,
        SplitRecord = FS_Split, Crop = FS_Crop, ZoomRecord = FS_AddZoom,
        ExtractSave = SAVE, ExtractSaveAs = SAVEAS,
        FitFrame = FS_TimelineStart, GoLast = FS_TimelineEnd,
        TimeLineZoomIn = FS_TimelineZoomIn, TimeLineZoomOut = FS_TimelineZoomOut,
        Copy = FS_CopyStyle, Paste = FS_PasteStyle,
        HistoryOpen = FS_OpenHistory, OpenHistoryRecord = FS_OpenHistory,
        Undo = FS_Undo, Redo = FS_Redo,


    }
}
