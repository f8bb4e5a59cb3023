using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Core.Json;
using Service.HotKeyRegister;
using Service.HotKeyRegister.Enums;
using Service.HotKeyRegister.Model;
using Utilities.AppTool;
using Utilities.Win32;
using VidHacker_Common.Model;
using VidHacker_Common.Utilities.EventClass;

namespace VidHacker_Common.Utilities.InterProcessCommunicate
{
    /// <summary>Another process changed the project list; the history list reloads.</summary>
    public class ProjectListSyncEvent : Eventbasic { }

    public class SyncDatas
    {
        public Data_Sync_Method Method { get; set; }
    }

    /// <summary>
    /// Posts or sends messages to the windows listed in the process sync file (the main process
    /// is listed as "Main", editors under their project).
    /// </summary>
    internal static class IPCPost
    {
        [DllImport("user32.dll")]
        private static extern bool PostMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll")]
        private static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, ref CopyData lParam);

        /// <summary>WM_COPYDATA's COPYDATASTRUCT with a raw data pointer.</summary>
        internal struct CopyData { public IntPtr dwData; public int cbData; public IntPtr lpData; }

        private static IEnumerable<IntPtr> Targets(bool toMain)
        {
            string file = ApplicationTool.GetProjectSyncFile();
            var list = File.Exists(file) ? calriVioJsonConvert.DeserializeObject<ProjectList>(File.ReadAllText(file)) : null;
            int self = Environment.ProcessId;
            return (list?.processModels ?? new List<ProcessModel>())
                .Where(p => p.processID != self && p.MainHwnd != 0 && (p.projectname == "Main") == toMain).Select(p => (IntPtr)p.MainHwnd);
        }

        public static void Post(bool toMain, int msg, long wParam, long lParam)
        {
            foreach (var hwnd in Targets(toMain))
                PostMessage(hwnd, msg, (IntPtr)wParam, (IntPtr)lParam);
        }

        /// <summary>
        /// Sends WM_COPYDATA tagged with msg in dwData, carrying an IPC_Msg_Struct header and the
        /// payload struct after it. SendMessage waits for the receiver, so its return value (the
        /// answer of the last window reached) is there when this returns.
        /// </summary>
        public static long Send(bool toMain, int msg, uint type, object payload)
        {
            int head = Marshal.SizeOf<IPC_Msg_Struct>();
            var cds = new CopyData { dwData = (IntPtr)msg, cbData = head + (payload == null ? 0 : Marshal.SizeOf(payload)) };
            cds.lpData = Marshal.AllocHGlobal(cds.cbData);
            try
            {
                Marshal.StructureToPtr(new IPC_Msg_Struct { MsgType = type }, cds.lpData, false);
                if (payload != null)
                    Marshal.StructureToPtr(payload, cds.lpData + head, false);
                long answer = 0;
                foreach (var hwnd in Targets(toMain))
                    answer = SendMessage(hwnd, Win32API.WM_COPYDATA, IntPtr.Zero, ref cds).ToInt64();
                return answer;
            }
            finally
            {
                Marshal.FreeHGlobal(cds.lpData);
            }
        }
    }

    /// <summary>
    /// Tells the other processes that shared data changed; a received project-list change is
    /// published as ProjectListSyncEvent.
    /// </summary>
    public class DataSyncIPCManager : IDataSyncIPCManager
    {
        private readonly int _msg = User32.RegisterWindowMessage("allazo_datasync");

        public void SyncData(SyncDatas syncData)
        {
            IPCPost.Post(true, _msg, (long)syncData.Method, Environment.ProcessId);
            IPCPost.Post(false, _msg, (long)syncData.Method, Environment.ProcessId);
        }

        public bool HandleMessage(int ownerId, int msg, nint lData, nint wData)
        {
            if (msg != _msg)
                return false;
            if ((Data_Sync_Method)(long)wData == Data_Sync_Method.Sync_ProjectList)
                EventTool.GetEvent<ProjectListSyncEvent>().Publish();
            return true;
        }
    }

    /// <summary>
    /// Hotkey settings across processes: an editor asks the main process (whose hidden message
    /// window owns the registered hotkeys) to change them; the main process tells the editors
    /// to reload. Each request is a WM_COPYDATA tagged with the "toallazo" message, holding an
    /// IPC_Msg_Struct and the IPC_Sub_* struct of its type; the receiver's answer is the return value.
    /// </summary>
    public class HotkeyIPCManager
    {
        private enum MsgType { ControlState, SetHotKey, Unregist, Edit, Changed }

        public static HotkeyIPCManager Instance { get; } = new HotkeyIPCManager();

        public event Action<HotKeyEnum, HKModel> EventHotKeyChanged;

        private int _msg;

        private int Msg => _msg != 0 ? _msg : _msg = User32.RegisterWindowMessage("toallazo");

        public void InitReceive() => _ = Msg;

        private long Send(MsgType type, object payload) => IPCPost.Send(type != MsgType.Changed, Msg, (uint)type, payload);

        public void SetHotkeyControlState(bool enabled, bool handled) => Send(MsgType.ControlState, new IPC_Sub_EnableHotkey_Struct { enabled = enabled ? 1 : 0, handled = handled ? 1 : 0 });

        /// <summary>Returns after the main process answered; a conflict sets model.IsOccupied.</summary>
        public void SetHotKey(HotKeyEnum type, HKModel model) => model.IsOccupied = Send(MsgType.SetHotKey, new IPC_Sub_SetHotKey_Struct { type = (uint)type, KeyModifiers = (int)model.KeyModify, Key = (int)model.Key }) != 0;

        public void UnregistHotKey(HotKeyEnum type) => Send(MsgType.Unregist, new IPC_Sub_Unregist_Struct { type = (uint)type });

        public void BeginSettingHotKey() => Send(MsgType.Edit, new IPC_Sub_Edit_Struct { isBegin = 1 });

        public void EndSettingHotKey(bool isSaveChange) => Send(MsgType.Edit, new IPC_Sub_Edit_Struct { saveChange = isSaveChange ? 1 : 0 });

        public void BroadcastChangeToAllEditors() => Send(MsgType.Changed, null);

        /// <summary>True when a WM_COPYDATA message carries a hotkey request.</summary>
        public bool IsHotkeyMessage(int msg, IntPtr lParam) => msg == Win32API.WM_COPYDATA && Marshal.PtrToStructure<IPCPost.CopyData>(lParam).dwData == (IntPtr)Msg;

        /// <summary>Handles a request and returns the answer for the sender (1 when a hotkey is occupied).</summary>
        public IntPtr ProcMessage(IntPtr wParam, IntPtr lParam)
        {
            var data = Marshal.PtrToStructure<IPCPost.CopyData>(lParam).lpData;
            var payload = data + Marshal.SizeOf<IPC_Msg_Struct>();
            switch ((MsgType)Marshal.PtrToStructure<IPC_Msg_Struct>(data).MsgType)
            {
                case MsgType.ControlState:
                    var state = Marshal.PtrToStructure<IPC_Sub_EnableHotkey_Struct>(payload);
                    HKService.IsHotKeyEnabled = state.enabled != 0;
                    HKService.IsHotKeyHandled = state.handled != 0;
                    break;
                case MsgType.SetHotKey:
                    var set = Marshal.PtrToStructure<IPC_Sub_SetHotKey_Struct>(payload);
                    // IsOccupied goes back as the return value: WM_COPYDATA copies one way only.
                    return (IntPtr)HKService.Instance.SetHotKey((HotKeyEnum)set.type, set.Key, set.KeyModifiers);
                case MsgType.Unregist:
                    HKService.Instance.UnregistHotKey((HotKeyEnum)Marshal.PtrToStructure<IPC_Sub_Unregist_Struct>(payload).type);
                    break;
                case MsgType.Edit:
                    var edit = Marshal.PtrToStructure<IPC_Sub_Edit_Struct>(payload);
                    if (edit.isBegin != 0)
                        HKService.Instance.BeginSettingHotKey();
                    else
                        HKService.Instance.EndSettingHotKey(edit.saveChange != 0);
                    break;
                case MsgType.Changed:
                    HKService.Instance.Refresh();
                    foreach (var t in Enum.GetValues(typeof(HotKeyEnum)).Cast<HotKeyEnum>().Distinct())
                        EventHotKeyChanged?.Invoke(t, HKService.Instance.GetHotKey(t));
                    break;
            }
            return IntPtr.Zero;
        }
    }
}
