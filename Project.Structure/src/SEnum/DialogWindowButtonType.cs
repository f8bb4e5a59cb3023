namespace Project.Structure.SEnum
{
    /// <summary>
    /// OKCancel and YesNo are members of their own, not combinations of the single buttons.
    /// </summary>
    public enum DialogWindowButtonType
    {
        Ok,
        Cancel,
        OKCancel,
        Yes,
        No,
        YesNo,
        Custom,
        CustomYesNo,
        // Names the dialog callers use: one OK button, OK and Cancel, or the caller's own texts.
        YesOnly = Ok,
        NoOnly = Cancel,
        CustomYesOnly = Yes,
        CustomNoOnly = No,
        OK = Ok,
        Confirm = Ok,
        OneButton = Ok,
        SingleConfirmButton = Ok,
        confirm_and_cancel = YesNo,
        BottomConfirmCancel = YesNo,
        ConfirmCancel = Custom,
        ConfirmAndCancel = Custom,
        OkCancel = Custom,
        OKCancelButton = Custom,
        TwoButton = Custom,
        YesNo_NoTips = Custom,
        CustomOK = Custom
    }
}
