// Stand-in for the Windows Firewall type library interop (NetFwTypeLib, generated from hnetcfg.dll):
// the COM interfaces FirewallTool calls, declared late-bound (IDispatch) with the members it uses.
using System.Collections;
using System.Runtime.InteropServices;

namespace NetFwTypeLib
{
    public enum NET_FW_ACTION_
    {
        NET_FW_ACTION_BLOCK = 0,
        NET_FW_ACTION_ALLOW = 1,
    }

    public enum NET_FW_RULE_DIRECTION_
    {
        NET_FW_RULE_DIR_IN = 1,
        NET_FW_RULE_DIR_OUT = 2,
    }

    [ComImport, Guid("98325047-C671-4174-8D81-DEFCD3F03186"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface INetFwPolicy2
    {
        [DispId(7)] INetFwRules Rules { get; }
    }

    [ComImport, Guid("9C4C6277-5027-441E-AFAE-CA1F542DA009"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface INetFwRules : IEnumerable
    {
        [DispId(2)] void Add(INetFwRule rule);
        [DispId(3)] void Remove(string name);
        [DispId(-4)] new IEnumerator GetEnumerator();
    }

    [ComImport, Guid("AF230D27-BABA-4E42-ACED-F524F22CFCE2"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface INetFwRule
    {
        [DispId(1)] string Name { get; set; }
        [DispId(3)] string ApplicationName { get; set; }
        [DispId(11)] NET_FW_RULE_DIRECTION_ Direction { get; set; }
        [DispId(14)] bool Enabled { get; set; }
        [DispId(18)] NET_FW_ACTION_ Action { get; set; }
    }
}
