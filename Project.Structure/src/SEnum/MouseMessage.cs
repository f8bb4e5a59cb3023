/*
 * Mouse message codes with the same values as the Win32 WM_ mouse messages.
 */
namespace Project.Structure.SEnum
{
    public enum MouseMessage
    {
        LeftButtonDown = 0x0201,
        LeftButtonUp = 0x0202,
        RightButtonDown = 0x0204,
        RightButtonUp = 0x0205,
        MouseMove = 0x0200,
        MouseWheel = 0x020A
    }
}
