/*
 * Audio sources to record: None 0, Micphone 1, System 2, Micphone_And_System 4.
 */
using Project.Structure.SModel;
using Project.Structure.Properties;
using System.Collections.Concurrent;


namespace Project.Structure.SEnum
{
    public enum AudioEnum
    {
        None, //无
        Micphone, //麦克风
        System, //系统
        Micphone_And_System = 4 //麦克风和系统
    }
}
