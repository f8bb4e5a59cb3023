/*
 * Wraps one hot key for a settings list. The constructor maps the HotKeyEnum to a resource key for
 * Title and loads a default binding from HKConfig. The HotKey setter derives the display string
 * and the IsHotKeyOccupied, IsHasHotKey and IsReset flags from the model it is given. Title is
 * looked up in resources on every read, so a language change only has to raise it again.
 * NoticeString rebuilds HotKeyString from HotKey after the text has been overwritten elsewhere.
 */
using Service.HotKeyRegister;
using Service.HotKeyRegister.Enums;
using Service.HotKeyRegister.Model;
using Project.Structure.SModel;
using System.Windows.Input;

namespace VidHacker_Common.ViewModel
{
    public class HotKeyItem : ModelBase
    {
        #region private
        /// <summary>
        /// The binding a reset restores. The constructor fills it from HKConfig; it stays null when
        /// neither default table contains the enum value.
        /// </summary>
        HKModel defaultHotKey;
        HKModel hotKey;
        /// <summary>
        /// Holds the resource key, not the displayed text; Title translates it on each read.
        /// </summary>
        string titleKey;
        string hotKeyString;
        bool isReset;
        private bool isHasHotKey;
        private bool isHotKeyOccupied;
        #endregion

        #region ForXaml
        public HotKeyEnum HotKeyType
        {
            get; private set;
        }

        public HKModel DefaultHotKey
        {
            get
            {
                return defaultHotKey;

            }
            set { defaultHotKey = value; }
        }

        public HKModel HotKey
        {
            get
            {
                return hotKey;
            }
            set
            {
                // The flags are computed from the incoming value before the field is stored, so
                // bindings see them together with the new string. A null value counts as neither
                // occupied nor having a hot key. IsHasHotKey needs IsAvailable true and IsOccupied
                // false, so an available but occupied key gives IsHotKeyOccupied true and
                // IsHasHotKey false.
                SetProperty(ref isHotKeyOccupied, value?.IsOccupied ?? false, "IsHotKeyOccupied");
                SetProperty(ref isHasHotKey, value?.IsAvailable == true && value?.IsOccupied == false, "IsHasHotKey");

                // A null value yields an empty string here, unlike NoticeString, which passes null
                // through.
                string temp = "";
                if (value != null)
                {
                    temp = value.ShowString();
                }
                SetProperty(ref hotKeyString, temp, "HotKeyString");

                hotKey = value;
                // Reset is offered when there is no binding or the binding is empty; assigning any
                // non-empty model clears it.
                if (hotKey == null || (hotKey != null && hotKey.IsEmpty))
                {
                    IsReset = true;
                }
                else
                {
                    IsReset = false;
                }
            }
        }

        public string Title
        {
            get
            {
                // The text is looked up each time, so raising Title after a language switch is
                // enough to show it in the new language.
                return Resource.Utilities.ResourceManager.GetResourceValue(titleKey);
            }
            set
            {
                titleKey = value;
                RaiseProperty("Title");
            }
        }

        public bool IsEnabled
        {
            get; private set;
        }

        public string HotKeyString
        {
            get
            {
                return hotKeyString;

            }
            set { SetProperty(ref hotKeyString, value); }
        }

        public bool IsReset
        {
            get
            {
                return isReset;
            }
            set { SetProperty(ref isReset, value); }
        }

        /// <summary>
        /// This property is read-only and changes only through the HotKey setter, which raises its
        /// notification by name.
        /// </summary>
        public bool IsHasHotKey
        {
            get
            {
                return isHasHotKey;
            }
        }

        /// <summary>
        /// 快捷键和另一个其他进程中已注册的快捷键冲突
        /// </summary>
        public bool IsHotKeyOccupied
        {
            get
            {
                return isHotKeyOccupied;
            }
        }

        public ICommand CommandHotItemClick
        {
            get;
            set;
        }

        public ICommand CommandDelete
        {
            get;
            set;
        }

        public ICommand CommandReset
        {
            get;
            set;
        }
        #endregion

        #region Construction
        public HotKeyItem(HotKeyEnum hotKeyEnum)
        {
            // The singleton's event keeps a reference to this item for as long as the subscription
            // lasts.
            Resource.Utilities.LanguageSwitchTool.Instance.LanguageChangedEvent += Instance_LanguageChangedEvent;
            HotKeyType = hotKeyEnum;

            string key = "";

            // Maps the enum value to a resource key; a value not listed leaves the key empty, and
            // Title is then built from an empty key.
            switch (hotKeyEnum)
            {
                //全屏录制
                case HotKeyEnum.FullScreenKey:
                    key = "Key_Full_Screen";
                    break;
                //自定义录制
                case HotKeyEnum.CustomRecord:
                    key = "Key_Custom";
                    break;
                //窗口录制
                case HotKeyEnum.WindowRecord:
                    key = "Key_Window";
                    break;
                //检测设备
                case HotKeyEnum.DetectDevice:
                    key = "Key_Device";
                    break;
                //停止录制
                case HotKeyEnum.StopRecord:
                    key = "Key_StopRecording";
                    break;
                //暂停/继续录制
                case HotKeyEnum.PauseAndContinueRecord:
                    key = "Key_Pause_Continue_Recording";
                    break;
                //开始新录制
                case HotKeyEnum.EditNewRecord:
                    key = "Key_Edit_New_Recording";
                    break;
                //切割
                case HotKeyEnum.SplitRecord:
                    key = "Key_Edit_Split";
                    break;
                //裁剪
                case HotKeyEnum.Crop:
                    key = "Key_Edit_Crop";
                    break;
                //添加缩放
                case HotKeyEnum.ZoomRecord:
                    key = "Key_Edit_Add_Zoom";
                    break;
                //保存录制
                case HotKeyEnum.ExtractSave:
                    // The two save commands get fixed display text here; a later HotKey assignment
                    // replaces it with the model's ShowString.
                    HotKeyString = "Ctrl+S";
                    key = "Edit_Extract_Save_File";
                    break;
                //另存为
                case HotKeyEnum.ExtractSaveAs:
                    HotKeyString = "Shift+Ctrl+S";
                    key = "Edit_Extract_SaveAs_File";
                    break;
                //适应
                case HotKeyEnum.FitFrame:
                    key = "Setting_Shortcut_Go_First";
                    break;
                //末尾
                case HotKeyEnum.GoLast:
                    key = "Setting_Shortcut_Go_Last";
                    break;
                //时间轴放大
                case HotKeyEnum.TimeLineZoomIn:
                    key = "Setting_Shortcut_TimeLine_ZoomIn";
                    break;
                //时间轴缩小
                case HotKeyEnum.TimeLineZoomOut:
                    key = "Setting_Shortcut_TimeLine_ZoomOut";
                    break;
                //复制
                case HotKeyEnum.Copy:
                    key = "Setting_Shortcut_Copy";
                    break;
                //粘贴
                case HotKeyEnum.Paste:
                    key = "Setting_Shortcut_Paste";
                    break;
                //打开最近
                case HotKeyEnum.OpenHistoryRecord:
                    key = "Setting_Shortcut_OpenHistory";
                    break;
                //撤销
                case HotKeyEnum.Undo:
                    key = "Setting_Shortcut_Undo";
                    break;
                //重做
                case HotKeyEnum.Redo:
                    key = "Setting_Shortcut_Redo";
                    break;
                default:
                    break;
            }

            //注册快捷键默认值
            if (HKConfig.Instance.defaultHotKeys.ContainsKey(hotKeyEnum))
            {
                defaultHotKey = HKConfig.Instance.defaultHotKeys[hotKeyEnum];
            }

            // This table is checked second, so when both tables contain the value, the shortcut
            // default replaces the hot key default.
            if (HKConfig.Instance.defaultShortcutKeys.ContainsKey(hotKeyEnum))
            {
                defaultHotKey = HKConfig.Instance.defaultShortcutKeys[hotKeyEnum];
            }

            // Title is set last; its setter stores the untranslated key and raises the
            // notification.
            Title = key;
            IsEnabled = true;
        }

        private void Instance_LanguageChangedEvent()
        {
            RaiseProperty("Title");
        }
        #endregion

        #region Method
        internal void NoticeString()
        {
            // Restores the text after a capture has cleared it; a null HotKey sets HotKeyString to
            // null rather than to an empty string.
            HotKeyString = HotKey?.ShowString();
        }
        #endregion
    }
}
