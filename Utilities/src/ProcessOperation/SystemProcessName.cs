/*
 * Holds two string constants that name Windows system programs by file name.
 */
namespace Utilities.ProcessOperation
{
    /// <summary>
    /// windows系统进程名称常量类  
    /// </summary>
    public class SystemProcessName
    {
        public const string Explorer = "explorer.exe";
        public const string Services = "services.msc";
    }
}
