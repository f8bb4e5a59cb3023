/*
 * Reports through IWinRTExposedTypeDetails that the exposed object offers one COM interface to
 * WinRT callers, INotifyPropertyChanged, given by its IID and vtable pointer. Each call builds a
 * new one-element array.
 */
namespace WinRT.VidHacker_CommonVtableClasses
{
    file sealed class VidHacker_Common_Properties_SettingsWinRTTypeDetails : global::WinRT.IWinRTExposedTypeDetails
    {
        public global::System.Runtime.InteropServices.ComWrappers.ComInterfaceEntry[] GetExposedInterfaces()
        {
            return new global::System.Runtime.InteropServices.ComWrappers.ComInterfaceEntry[1]
            {
                new global::System.Runtime.InteropServices.ComWrappers.ComInterfaceEntry
                {
                    IID = global::ABI.System.ComponentModel.INotifyPropertyChangedMethods.IID,
                    Vtable = global::ABI.System.ComponentModel.INotifyPropertyChangedMethods.AbiToProjectionVftablePtr
                },
            };
        }

    }
}
