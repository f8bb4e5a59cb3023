/*
 * SetupAPI property-change parameters, starting with the class-install header that names the
 * function.
 */
namespace Core.Connection.Apple.NativeMethods
{
    public struct SP_PROPCHANGE_PARAMS
    { 
        public SP_CLASSINSTALL_HEADER ClassInstallHeader;

        public int StateChange;

        public int Scope;

        public int HwProfile;
    }
}
