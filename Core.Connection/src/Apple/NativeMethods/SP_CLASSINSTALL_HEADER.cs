/*
 * Header at the start of SetupAPI class-install parameters; cbSize holds the header size and
 * InstallFunction holds the DI_FUNCTION code.
 */
namespace Core.Connection.Apple.NativeMethods
{
    public struct SP_CLASSINSTALL_HEADER
    {
        /// DWORD->unsigned int
        public int cbSize;

        /// DI_FUNCTION->Anonymous_25f19d2c_f9d0_475f_870f_9f1c5e9f1b54
        public int InstallFunction;
    }
}
