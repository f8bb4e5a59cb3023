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
    /// Posts a registered message to the windows listed in the process sync file (the main process
    /// is listed as "Main", editors under their project).
    /// </summary>
    internal static class IPCPost
    {
        [DllImport("user32.dll")]
        private static extern bool PostMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

        public static void Post(bool toMain, int msg, long wParam, long lParam)
        {
            string file = ApplicationTool.GetProjectSyncFile();
            var list = File.Exists(file) ? calriVioJsonConvert.DeserializeObject<ProjectList>(File.ReadAllText(file)) : null;
            int self = Environment.ProcessId;
            foreach (var p in list?.processModels ?? new List<ProcessModel>())
            {
                if (p.processID != self && p.MainHwnd != 0 && (p.projectname == "Main") == toMain)
                    PostMessage((IntPtr)p.MainHwnd, msg, (IntPtr)wParam, (IntPtr)lParam);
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
    /// to reload. wParam carries the message type, lParam its packed fields.
    /// </summary>
    public class HotkeyIPCManager
    {
        private enum MsgType { ControlState, SetHotKey, Unregist, BeginSetting, EndSetting, Changed }

        public static HotkeyIPCManager Instance { get; } = new HotkeyIPCManager();

        public event Action<HotKeyEnum, HKModel> EventHotKeyChanged;

        private int _msg;

        private int Msg => _msg != 0 ? _msg : _msg = User32.RegisterWindowMessage("toallazo");

        public void InitReceive() => _ = Msg;

        private void Send(MsgType type, long data) => IPCPost.Post(type != MsgType.Changed, Msg, (long)type, data);

        public void SetHotkeyControlState(bool enabled, bool handled) => Send(MsgType.ControlState, (enabled ? 1 : 0) | (handled ? 2 : 0));

        public void SetHotKey(HotKeyEnum type, HKModel model) => Send(MsgType.SetHotKey, (long)type | (long)model.KeyModify << 8 | (long)model.Key << 16);

        public void UnregistHotKey(HotKeyEnum type) => Send(MsgType.Unregist, (long)type);

        public void BeginSettingHotKey() => Send(MsgType.BeginSetting, 0);

        public void EndSettingHotKey(bool isSaveChange) => Send(MsgType.EndSetting, isSaveChange ? 1 : 0);

        public void BroadcastChangeToAllEditors() => Send(MsgType.Changed, 0);

        public void ProcMessage(IntPtr wParam, IntPtr lParam)
        {
            long data = lParam.ToInt64();
            var hotKey = (HotKeyEnum)(data & 0xFF);
            switch ((MsgType)wParam.ToInt64())
            {
                case MsgType.ControlState:
                    HKService.IsHotKeyEnabled = (data & 1) != 0;
                    HKService.IsHotKeyHandled = (data & 2) != 0;
                    break;
                case MsgType.SetHotKey:
                    HKService.Instance.SetHotKey(hotKey, (int)(data >> 16), (int)(data >> 8 & 0xFF));
                    break;
                case MsgType.Unregist:
                    HKService.Instance.UnregistHotKey(hotKey);
                    break;
                case MsgType.BeginSetting:
                    HKService.Instance.BeginSettingHotKey();
                    break;
                case MsgType.EndSetting:
                    HKService.Instance.EndSettingHotKey(data != 0);
                    break;
                case MsgType.Changed:
                    HKService.Instance.Refresh();
                    foreach (var t in Enum.GetValues(typeof(HotKeyEnum)).Cast<HotKeyEnum>().Distinct())
                        EventHotKeyChanged?.Invoke(t, HKService.Instance.GetHotKey(t));
                    break;
            }
        }
    }
}
