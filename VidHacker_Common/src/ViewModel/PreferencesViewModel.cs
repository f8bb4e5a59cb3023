/*
 * Drives the shortcut settings view. It builds HotKeyItem lists for recording hot keys and editor
 * shortcuts, captures a new key combination for the item the user selects, and saves it. Whether
 * this process is the main one decides every call path: the main process calls HKService directly,
 * and any other process goes through HotkeyIPCManager. InitHotKey suspends normal hot key handling
 * and subscribes to capture and change events, and DialogClosed undoes this, so the two must be
 * paired. Clicking an item starts a keyboard hook, the captured key arrives through
 * EventKeyChanged, and EndSetting stops capture and clears the selection.
 */
using Service.HotKeyRegister;
using Service.HotKeyRegister.Enums;
using Service.HotKeyRegister.Model;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using VidHacker_Common.Utilities;
using VidHacker_Common.Utilities.InterProcessCommunicate;
using VidHacker_Common.View;
using Project.Structure.SEnum;
using Project.Structure.SModel;

namespace VidHacker_Common.ViewModel
{
    public class PreferencesViewModel : BindableBase
    {
        #region Private
        private ShortCutView _control;
        /// <summary>
        /// Set while the conflict dialog is showing, so key events that arrive during ShowDialogEX
        /// do not open a second one.
        /// </summary>
        bool isOpenConflict = false;
        #endregion

        public bool IsMainProcess { get; internal set; }

        /// <summary>
        /// The item whose key is being captured; while it is null, captured keys are ignored.
        /// </summary>
        public HotKeyItem ModifyingItem { get; set; }

        public List<HotKeyItem> HotKeyItems { get; set; }

        public List<HotKeyItem> HotKeyItemsEdit{ get; set; }

        public PreferencesViewModel(ShortCutView shortCutView)
        {
            _control = shortCutView;
            // Decided by comparing the process name with a resource string; the result then
            // selects HKService or HotkeyIPCManager for every later call.
            IsMainProcess = Process.GetCurrentProcess().ProcessName == Resource.Utilities.ResourceManager.GetResourceValue("Software_Name_Main");
            InitHotKey();
        }

        public void InitHotKey()
        {
            // Subscribes on each call, and DialogClosed removes this handler, so each InitHotKey
            // call needs one matching DialogClosed call.
            HKService.Instance.EventKeyChanged += Instance_EventKeyChanged;
            HKService.Instance.Refresh();

            if (IsMainProcess)
            {
                // Turns off normal hot key actions while the settings are open; DialogClosed sets
                // both flags back.
                HKService.IsHotKeyEnabled = false;
                HKService.IsHotKeyHandled = true;
                HKService.Instance.EventHotKeyChanged += Instance_EventHotKeyChanged;
            }
            else
            {
                HotkeyIPCManager.Instance.SetHotkeyControlState(false, true);
                HotkeyIPCManager.Instance.EventHotKeyChanged += Instance_EventHotKeyChanged;
            }
            CreateItems();
        }

        private void Instance_EventHotKeyChanged(Service.HotKeyRegister.Enums.HotKeyEnum arg1, HKModel arg2)
        {
            // Updates the matching item when a binding changes from outside this view; recording
            // items are searched before editor shortcuts.
            var hotKeyItem = HotKeyItems.FirstOrDefault(p => p?.HotKeyType == arg1);

            if (hotKeyItem != null)
            {
                hotKeyItem.HotKey = arg2;
            }
            else
            {
                hotKeyItem = HotKeyItemsEdit.FirstOrDefault(p => p?.HotKeyType == arg1);
                if (hotKeyItem != null)
                {
                    hotKeyItem.HotKey = arg2;
                }
            }
        }

        private void Instance_EventKeyChanged(HKModel obj)
        {
            // Keys captured while no item is selected are dropped.
            if (ModifyingItem == null)
            {
                return;
            }

            // The key is shown even when it is not available. Only an available key is saved and
            // ends capture; otherwise the item stays selected and capture continues.
            ModifyingItem.HotKey = obj;

            if (obj.IsAvailable)
            {
                if (IsMainProcess)
                {
                    HKService.Instance.SetHotKey(ModifyingItem.HotKeyType, obj);
                }
                else
                {
                    HotkeyIPCManager.Instance.SetHotKey(ModifyingItem.HotKeyType, obj);
                }

                // An occupied key has already been saved at this point; the conflict tip is shown
                // afterwards.
                if (obj.IsOccupied && !isOpenConflict)
                {
                    isOpenConflict = true;

                    ConfirmView shortcutConflictView = new ConfirmView() { Owner = Window.GetWindow(_control), WindowStartupLocation = WindowStartupLocation.CenterOwner };
                    ConfirmViewModel confirmViewModel = new ConfirmViewModel(shortcutConflictView);
                    confirmViewModel.descrip = Resource.Utilities.ResourceManager.GetResourceValue("Preference_Shortcut_Conflict_Tip");
                    confirmViewModel.TipImage = Resource.Utilities.ResourceManager.GetResourceImageValue("fs_general_tipspage_remindDrawingImage");
                    confirmViewModel.bt = DialogWindowButtonType.OK;
                    shortcutConflictView.DataContext = confirmViewModel;

                    ShowDialogHelper.ShowDialogEX(shortcutConflictView);

                    isOpenConflict = false;
                }

                // The setting state is ended only when the hook actually stops, with false passed
                // here, whereas DialogClosed passes true.
                if (HKService.Instance.EndHook())
                {
                    if (IsMainProcess)
                    {
                        HKService.Instance.EndSettingHotKey(false);
                    }
                    else
                    {
                        HotkeyIPCManager.Instance.EndSettingHotKey(false);
                    }
                }
                ModifyingItem.IsChecked = false;
            }
        }

        /// <summary>
        /// 对话框关闭
        /// </summary>
        public void DialogClosed()
        {
            HKService.Instance.EventKeyChanged -= Instance_EventKeyChanged;
            // Stops any capture that is still running when the view closes.
            HKService.Instance.EndHook();

            if (IsMainProcess)
            {
                HKService.IsHotKeyEnabled = true;
                HKService.IsHotKeyHandled = false;
                HKService.Instance.EventHotKeyChanged -= Instance_EventHotKeyChanged;
                HKService.Instance.EndSettingHotKey(true);
            }
            else
            {
                HotkeyIPCManager.Instance.SetHotkeyControlState(true, false);
                HotkeyIPCManager.Instance.EventHotKeyChanged -= Instance_EventHotKeyChanged;
                HotkeyIPCManager.Instance.EndSettingHotKey(true);
            }
        }

        private void CreateItems()
        {
            HotKeyItems = new List<HotKeyItem>();
            HotKeyItemsEdit = new List<HotKeyItem>();
            // Distinct removes the repeated values that GetValues returns when enum names share a
            // value; the Parse of each name below yields the same value again.
            var arr = Enum.GetValues(typeof(HotKeyEnum)).Cast<HotKeyEnum>().Distinct();
            foreach (var item in arr)
            {
                HotKeyEnum t = (HotKeyEnum)Enum.Parse(typeof(HotKeyEnum), item.ToString());
                switch (t)
                {
                    // Each of these is inserted at the front, so whichever comes later in enum
                    // order ends up first.
                    case HotKeyEnum.StopRecord:
                    case HotKeyEnum.EditNewRecord:
                        HotKeyItems.Insert(0, CreateRecordItem(t));
                        break;
                    case HotKeyEnum.DetectDevice:
                        // Inserted before the last item already in the list. The list must hold at
                        // least one item at this point, or Insert receives index -1 and throws.
                        HotKeyItems.Insert(HotKeyItems.Count - 1, CreateRecordItem(t));
                        break;

                    //快捷键设置
                    case HotKeyEnum.SplitRecord:
                    case HotKeyEnum.Crop:
                    case HotKeyEnum.ZoomRecord:
                    case HotKeyEnum.ExtractSave:
                    case HotKeyEnum.ExtractSaveAs:
                    case HotKeyEnum.FitFrame:
                    case HotKeyEnum.GoLast:
                    case HotKeyEnum.TimeLineZoomIn:
                    case HotKeyEnum.TimeLineZoomOut:
                    case HotKeyEnum.Copy:
                    case HotKeyEnum.Paste:
                    case HotKeyEnum.OpenHistoryRecord:
                    case HotKeyEnum.Undo:
                    case HotKeyEnum.Redo:
                        HotKeyItemsEdit.Add(CreateShortcutItem(t));
                        break;
                    default:
                        // Remaining values below SplitRecord are appended as recording items; any
                        // others are left out of both lists.
                        if (t < HotKeyEnum.SplitRecord)
                        {
                            HotKeyItems.Add(CreateRecordItem(t));
                        }
                        break;
                }
            }
        }

        private HotKeyItem CreateHotKeyItem(HotKeyEnum t)
        {
            HotKeyItem hotKeyItem = new HotKeyItem(t);
            hotKeyItem.CommandHotItemClick = new RelayCommand<object>(OnHotItemClick);
            hotKeyItem.CommandDelete = new RelayCommand<object>(OnDelete);
            hotKeyItem.CommandReset = new RelayCommand<object>(OnReset);
            return hotKeyItem;
        }

        private HotKeyItem CreateRecordItem(HotKeyEnum t)
        {
            HotKeyItem hotKeyItem = CreateHotKeyItem(t);
            // Assigned even when null, so a missing binding shows an empty string and sets IsReset
            // to true.
            hotKeyItem.HotKey = HKService.Instance.GetHotKey(t);
            return hotKeyItem;
        }

        private HotKeyItem CreateShortcutItem(HotKeyEnum t)
        {
            HotKeyItem hotKeyItem = CreateHotKeyItem(t);
            var shortcutKey = HKService.Instance.GetShortcutKey(t);
            // A null shortcut keeps the item's constructor state, so the fixed text of the save
            // commands stays shown and IsReset stays false.
            if (shortcutKey != null)
            {
                hotKeyItem.HotKey = shortcutKey;
            }
            return hotKeyItem;
        }

        private void OnReset(object obj)
        {
            HotKeyItem item = obj as HotKeyItem;

            // Without a default, the reset does nothing.
            if (item != null && item.DefaultHotKey != null)
            {
                item.HotKey = item.DefaultHotKey;
                item.IsChecked = true;

                // Replays the normal flow: select the item and start the hook, pass the default
                // through the captured-key handler so it is saved, then end the setting.
                OnHotItemClick(item);
                Instance_EventKeyChanged(item.HotKey);
                EndSetting();

                // Forced after the flow, so IsReset ends false even when the default is empty and
                // the setter had set it to true.
                item.IsChecked = false;
                item.IsReset = false;
            }
        }

        private void OnDelete(object obj)
        {
            // A direct cast, so obj must be a HotKeyItem.
            HotKeyItem item = (HotKeyItem)obj;

            if (IsMainProcess)
            {
                HKService.Instance.UnregistHotKey(item.HotKeyType);
            }

            else
            {
                HotkeyIPCManager.Instance.UnregistHotKey(item.HotKeyType);
            }
            // Clearing HotKey empties the text and sets IsReset; the item then enters capture so a
            // new key can be entered at once.
            item.HotKey = null;

            OnHotItemClick(item);
            item.IsChecked = true;
            item.IsReset = true;
        }

        private void OnHotItemClick(object obj)
        {
            HotKeyItem item = (HotKeyItem)obj;

            // IsChecked is compared with null, so it is nullable; only false is turned into true,
            // and null is left as it is.
            if (item.IsChecked != null)
            {
                if (item.IsChecked == false)
                {
                    item.IsChecked = true;
                }
            }

            // The previous item's text was cleared when its capture began, so it is restored
            // before the selection switches.
            if (ModifyingItem != null && ModifyingItem.HotKeyType != item.HotKeyType)
            {
                ModifyingItem.NoticeString();
            }
            ModifyingItem = item;

            // The text is cleared and setting begins only when the hook starts.
            if (HKService.Instance.StartHook())
            {
                item.HotKeyString = null;
                if (IsMainProcess)
                {

                    HKService.Instance.BeginSettingHotKey();
                }
                else
                {
                    HotkeyIPCManager.Instance.BeginSettingHotKey();
                }
            }
        }

        internal void EndSetting()
        {
            // Restores the selected item's text, then unchecks every item in both lists.
            if (ModifyingItem != null)
            {
                ModifyingItem.NoticeString();
            }
            ModifyingItem = null;
            HotKeyItems.ForEach(p =>
            {
                if (p != null)
                {
                    p.IsChecked = false;
                }
            });

            HotKeyItemsEdit.ForEach(p =>
            {
                if (p != null)
                {
                    p.IsChecked = false;
                }
            });

            if (HKService.Instance.EndHook())
            {
                if (IsMainProcess)
                {

                    // Only the main process broadcasts the change to editors; other processes end
                    // the setting with true instead.
                    HKService.Instance.EndSettingHotKey(false);
                    HotkeyIPCManager.Instance.BroadcastChangeToAllEditors();
                }
                else
                {
                    HotkeyIPCManager.Instance.EndSettingHotKey(true);
                }
            }
        }
    }
}
