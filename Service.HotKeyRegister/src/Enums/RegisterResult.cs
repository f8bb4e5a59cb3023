namespace Service.HotKeyRegister.Enums
{
    public enum RegisterResult
    {
        Success = 0,
        /// <summary>
        /// 1409 is the Win32 ERROR_HOTKEY_ALREADY_REGISTERED code.
        /// </summary>
        Occupied = 1409
    }
}
