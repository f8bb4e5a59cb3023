/*
 * Holds command-line format strings for a silent msiexec package install and for adding or
 * deleting a netsh HTTP URL reservation.
 */
using System.Windows;
using Utilities.AppTool;

namespace Utilities.CMD
{
    public class CMDParameters
    {
        public const string MSIEXEC_Install_Background = "msiexec /qn /package \"{0}\"";

        public const string MSIEXEC_Add_Urlacl = "netsh http add urlacl url={0} user={1}";
        public const string MSIEXEC_Delete_Urlacl = "netsh http delete urlacl url={0}";
    }
}
