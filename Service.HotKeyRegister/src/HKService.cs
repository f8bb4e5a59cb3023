using Service.HotKeyRegister.Enums;
using Service.HotKeyRegister.Hook;
using Service.HotKeyRegister.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;

namespace Service.HotKeyRegister
{
    /// <summary>
    /// Process-wide singleton that captures shortcut keys through a low-level keyboard hook,
    /// registers global shortcuts through HKRegister and persists them through HKConfig.
    /// </summary>
    public class HKService
    {
        public event Action<HKModel> EventKeyChanged;
        public event Action<HotKeyEnum, HKModel> EventHotKeyChanged;
        public event Action<HotKeyEnum> EventHotKeyTriggered;
        public event Action EventHotKeyEmptyChanged;

        private bool isBeginSetting = false;
        private HKConfig config;
        private KeyBoardHook hook;
        private HKRegister _hkRegister;
        private Dictionary<HotKeyEnum, HKModel> hotKeys;
        private static HKService _instance;

        /// <summary>
        /// Static, so it applies to every instance; when false, registered shortcuts still reach
        /// OnHotKeyTriggered but EventHotKeyTriggered is not raised.
        /// </summary>
        public static bool IsHotKeyEnabled { get; set; } = true;
        /// <summary>
        /// Read by the keyboard hook: while true, every key except left and right Ctrl and Shift is
        /// swallowed after the KeyDown and KeyUp events fire.
        /// </summary>
        public static bool IsHotKeyHandled { get; set; } = false;

        private static object _lockInit = new object();

        /// <summary>
        /// Tracks Alt between hook callbacks, because the Alt state reported by the WPF keyboard
        /// can lag behind the hook; reset in EndHook and EndSettingHotKey.
        /// </summary>
        private bool _isAltDown = false;

        private bool IsInitSub = false;

        private HKService()
        {
        }
        public static HKService Instance
        {
            get
            {
                // Double-checked lock so concurrent first callers still get a single instance.
                if (_instance == null)
                {
                    lock (_lockInit)
                    {
                        if (_instance == null)
                        {
                            _instance = new HKService();
                        }
                    }
                }
                return _instance;
            }
        }

        public void NotifyChange()
        {
            EventHotKeyEmptyChanged?.Invoke();
        }

        /// <summary>
        /// Must run before SetHotKey, UnregistHotKey, CheckHotKey or EndSettingHotKey, since those
        /// use _hkRegister, which only this method creates.
        /// </summary>
        public void InitMain(Window window)
        {
            _hkRegister = new HKRegister(window);
            _hkRegister.EventHotKeyTriggered += OnHotKeyTriggered;

            window.Closed += Window_Closed;

            hook = new KeyBoardHook();
            hook.KeyDown += Hook_KeyDown;
            hook.KeyUp += Hook_KeyUp;

            config = HKConfig.Instance;
            hotKeys = new Dictionary<HotKeyEnum, HKModel>();
        }

        /// <summary>
        /// Alternative to InitMain without a window: no HKRegister is created, so only key capture
        /// and config reads work after this call.
        /// </summary>
        public void InitSub()
        {
            if (IsInitSub)
            {
                return;
            }
            IsInitSub = true;
            config = HKConfig.Instance;

            hook = new KeyBoardHook();
            hook.KeyDown -= Hook_KeyDown;
            hook.KeyDown += Hook_KeyDown;
            hook.KeyUp -= Hook_KeyUp;
            hook.KeyUp += Hook_KeyUp;

            hotKeys = new Dictionary<HotKeyEnum, HKModel>();
        }

        private void OnHotKeyTriggered(HotKeyEnum hotKeyEnum)
        {
            if (!IsHotKeyEnabled)
            {
                return;
            }

            EventHotKeyTriggered?.Invoke(hotKeyEnum);
        }

        /// <summary>
        /// Raises EventKeyChanged only for keys pressed with a modifier, or for a bare PrintScreen;
        /// other bare keys are ignored.
        /// </summary>
        private void Hook_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            KeyModifiers modify = KeyModifiers.None;

            // The key code is checked too, because while the modifier itself is being pressed the
            // WPF modifier state may not include it yet.
            if (IsModifyKeyDown(ModifierKeys.Control) || e.KeyCode == System.Windows.Forms.Keys.LControlKey || e.KeyCode == System.Windows.Forms.Keys.RControlKey)
            {
                modify |= KeyModifiers.Ctrl;
            }
            if (IsModifyKeyDown(ModifierKeys.Alt) || e.KeyCode == System.Windows.Forms.Keys.LMenu || e.KeyCode == System.Windows.Forms.Keys.RMenu)
            {
                _isAltDown = true;
                modify |= KeyModifiers.Alt;
            }
            if (IsModifyKeyDown(ModifierKeys.Shift) || e.KeyCode == System.Windows.Forms.Keys.LShiftKey || e.KeyCode == System.Windows.Forms.Keys.RShiftKey)
            {
                modify |= KeyModifiers.Shift;
            }
            // Keeps Alt in the combination once an Alt press has been seen, even when the WPF
            // state no longer reports it.
            if (_isAltDown)
            {
                modify |= KeyModifiers.Alt;
            }
            if (modify != KeyModifiers.None || e.KeyCode == System.Windows.Forms.Keys.PrintScreen)
            {
                var hotKey = HKModel.New(modify, e.KeyCode);

                EventKeyChanged?.Invoke(hotKey);
            }
        }

        private bool IsModifyKeyDown(ModifierKeys keys)
        {
            return (Keyboard.PrimaryDevice.Modifiers & keys) == keys;
        }

        /// <summary>
        /// On release, reports the modifiers that are still held with no trigger key; since
        /// IsAvailable needs a trigger key or PrintScreen, this path leads to HKModel.Empty, which
        /// clears the displayed combination.
        /// </summary>
        private void Hook_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            ModifierKeys releaseKey = ModifierKeys.None;

            if (e.KeyCode == System.Windows.Forms.Keys.LControlKey || e.KeyCode == System.Windows.Forms.Keys.RControlKey)
            {
                releaseKey |= ModifierKeys.Control;
            }
            if (IsModifyKeyDown(ModifierKeys.Alt) || e.KeyCode == System.Windows.Forms.Keys.LMenu || e.KeyCode == System.Windows.Forms.Keys.RMenu)
            {
                _isAltDown = false;
                releaseKey |= ModifierKeys.Alt;
            }
            if (e.KeyCode == System.Windows.Forms.Keys.LShiftKey || e.KeyCode == System.Windows.Forms.Keys.RShiftKey)
            {
                releaseKey |= ModifierKeys.Shift;
            }

            KeyModifiers modify = KeyModifiers.None;

            // Removes the modifier being released, because the WPF state can still show it as held
            // during its own key-up.
            if (IsModifyKeyDown(ModifierKeys.Control) && releaseKey != ModifierKeys.Control)
            {
                modify |= KeyModifiers.Ctrl;
            }
            if (IsModifyKeyDown(ModifierKeys.Alt) && releaseKey != ModifierKeys.Alt)
            {
                modify |= KeyModifiers.Alt;
            }
            if (IsModifyKeyDown(ModifierKeys.Shift) && releaseKey != ModifierKeys.Shift)
            {
                modify |= KeyModifiers.Shift;
            }
            if (_isAltDown)
            {
                modify |= KeyModifiers.Alt;
            }
            var key = System.Windows.Forms.Keys.None;

            var model = HKModel.New(modify, key);
            if (model.IsAvailable)
            {
                EventKeyChanged?.Invoke(model);
                return;
            }
            EventKeyChanged?.Invoke(HKModel.Empty);
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            //关闭窗口 注销全局快捷键
            hook.Stop();
            // Every configured shortcut is unregistered, not just those registered in this
            // session.
            foreach (var kvp in config.GetAllHotKeys())
            {
                _hkRegister.Unregist(kvp.Key);
            }
        }

        //开始设置快捷键
        public void BeginSettingHotKey()
        {
            hotKeys.Clear();
            isBeginSetting = true;
        }

        //开始钩子
        public bool StartHook()
        {
            return hook.Start();
        }

        //解除钩子
        public bool EndHook()
        {
            _isAltDown = false;
            return hook.Stop();
        }

        //获取快捷键
        public HKModel GetHotKey(HotKeyEnum hotKeyEnum)
        {
            return config.GetHotKey(hotKeyEnum);
        }

        public HKModel GetShortcutKey(HotKeyEnum shortcutEnum)
        {
            return config.GetShortcutKey(shortcutEnum);
        }

        //设置快捷键
        public void SetHotKey(HotKeyEnum hotKeyEnum, HKModel model)
        {
            if (!isBeginSetting)
            {
                return;
            }

            //存在相同快捷键
            var isHasSameHotKeys = config.GetAllHotKeys().Any(c => c.Key != hotKeyEnum && c.Value.ToString() == model.ToString());

            bool IsSuccess = false;
            if (isHasSameHotKeys)
            {
                model.IsOccupied = true;
            }
            else if (hotKeyEnum >= HotKeyEnum.FS_CallRecordScreen && hotKeyEnum < HotKeyEnum.FS_Split)
            {
                //全局快捷键存在占用
                if (_hkRegister.Regist(hotKeyEnum, model) == Service.HotKeyRegister.Enums.RegisterResult.Occupied)
                {
                    model.IsOccupied = true;
                }
                else
                {
                    IsSuccess = true;
                }
            }
            else if (_hkRegister.Regist(hotKeyEnum, model) == Service.HotKeyRegister.Enums.RegisterResult.Occupied)
            {
                model.IsOccupied = true;
            }
            else
            {
                //编辑窗快捷键 检测未占用后注销
                _hkRegister.Unregist(hotKeyEnum);
                IsSuccess = true;
            }

            // An occupied model is neither saved nor announced; the caller sees IsOccupied set on
            // the model it passed in.
            if (IsSuccess)
            {
                config.SetHotKey(hotKeyEnum, model);
                config.SaveConfig();
                EventHotKeyChanged?.Invoke(hotKeyEnum, model);
            }
        }

        public void UnregistHotKey(HotKeyEnum hotKeyEnum)
        {
            // For global shortcuts the config only changes if the system unregistration reports
            // success.
            if (hotKeyEnum >= HotKeyEnum.FS_CallRecordScreen && hotKeyEnum < HotKeyEnum.FS_Split)
            {
                if (_hkRegister.Unregist(hotKeyEnum))
                {
                    config.RemoveHotKey(hotKeyEnum);
                    config.SaveConfig();
                    EventHotKeyChanged?.Invoke(hotKeyEnum, null);
                }
            }
            else
            {
                config.RemoveHotKey(hotKeyEnum);
                config.SaveConfig();
                EventHotKeyChanged?.Invoke(hotKeyEnum, null);
            }
        }

        //保存快捷键设置
        public void EndSettingHotKey(bool isSaveChange)
        {
            _isAltDown = false;
            var changeHotKeys = new Dictionary<HotKeyEnum, HKModel>();

            isBeginSetting = false;
            if (isSaveChange)
            {
                foreach (var kvp in hotKeys)
                {
                    //全局快捷键 注销之前快捷键
                    _hkRegister.Unregist(kvp.Key);

                    if (_hkRegister.Regist(kvp.Key, kvp.Value) == Service.HotKeyRegister.Enums.RegisterResult.Occupied)
                    {
                        kvp.Value.IsOccupied = true;
                        changeHotKeys.Add(kvp.Key, kvp.Value);
                    }
                    else
                    {
                        config.SetHotKey(kvp.Key, kvp.Value);
                    }
                    EventHotKeyChanged?.Invoke(kvp.Key, kvp.Value);
                }

                // Saves when at least one entry registered without a conflict.
                if (changeHotKeys.Count != hotKeys.Count)
                {
                    config.SaveConfig();
                }
            }
        }
        /// <summary>
        /// Registers every global shortcut that has a trigger key; a conflicting one is cleared in
        /// the config and returned with IsOccupied set, and the config is always saved.
        /// </summary>
        public Dictionary<HotKeyEnum, HKModel> CheckHotKey()
        {
            var changeHotKeys = new Dictionary<HotKeyEnum, HKModel>();
            foreach (var key in config.GetAllHotKeys())
            {
                if (key.Value.Key != System.Windows.Forms.Keys.None)
                {
                    if (key.Key >= HotKeyEnum.FS_CallRecordScreen && key.Key < HotKeyEnum.FS_Split)
                    {
                        if (_hkRegister.Regist(key.Key, key.Value) == Service.HotKeyRegister.Enums.RegisterResult.Occupied)
                        {
                            key.Value.IsOccupied = true;
                            config.SetHotKey(key.Key, HKModel.Empty);
                            changeHotKeys.Add(key.Key, key.Value);
                        }
                    }
                }
            }
            config.SaveConfig();
            return changeHotKeys;
        }

        /// <summary>
        /// Integer entry point for IPC callers: the ints are cast straight to the Keys and
        /// KeyModifiers enums; returns 1 if the combination is occupied, else 0.
        /// </summary>
        public int SetHotKey(HotKeyEnum type, int key, int keyModifiers)
        {
            Console.WriteLine($"IPC---SetHotKey-: Key:{(System.Windows.Forms.Keys)key},Modify:{(KeyModifiers)keyModifiers}");
            var model = HKModel.New((KeyModifiers)keyModifiers, (System.Windows.Forms.Keys)key);

            SetHotKey(type, model);

            return model.IsOccupied ? 1 : 0;
        }

        public void Refresh()
        {
            config.Refresh();
            // Without InitMain there is no register, so the occupancy check is skipped.
            if (_hkRegister != null)
            {
                CheckHotKey();
            }
        }
    }
}
