/*
 * Bindable model for one audio source choice whose display text can carry a placeholder filled
 * with the number of checked per-application entries. DisplayStr formats its stored text with
 * AudioSuffix, and the AudioSuffix getter always computes its value from AppModels through
 * GetSuffix. Checking an AppAudioModel does not notify this model, so callers invoke RefreshSuffix
 * to make bindings re-read DisplayStr. Each instance subscribes to the global language switch
 * event, so constant, not-detected and app entries reload their ID and display text from
 * resources.
 */
using Project.Structure.SEnum;
using Project.Structure.SModel;
using Resource.Utilities;
using System.Collections.ObjectModel;
using System.Linq;
using Utilities.Extensions;

namespace VidHacker_Recorder.Models
{
    public class AudioModeModel : ModelBase
    {
        private bool _isEnabled = true;
        public bool IsEnabled
        {
            get { return _isEnabled; }
            set { SetProperty(ref _isEnabled, value); }
        }
        public AudioEnum AudioMode { get; set; }

        private string _displayStr;
        public string DisplayStr
        {
            get
            {
                // When AppModels is set, the suffix is a count string even when it is "0", so
                // formatting always applies; when AppModels is null the suffix is empty and the
                // raw text is returned. For example, stored "{0} apps" with 2 of 3 apps checked is
                // passed to Format with "2".
                if (!AudioSuffix.IsNullOrEmpty())
                {
                    return _displayStr.Format(AudioSuffix);
                }
                return _displayStr;
            }
            set
            {
                SetProperty(ref _displayStr, value);
            }
        }
        private string _toolTipStr;
        public string ToolTipStr
        {
            get
            {
                return _toolTipStr;
            }
            set
            {
                SetProperty(ref _toolTipStr, value);
            }
        }

        private string _DescripTip;
        public string DescripTip
        {
            get
            {
                return _DescripTip;
            }
            set
            {
                SetProperty(ref _DescripTip, value);
            }
        }
        public AudioModeModel()
        {
            LanguageSwitchTool.Instance.LanguageChangedEvent += Instance_LanguageChangedEvent;
        }

        private void Instance_LanguageChangedEvent()
        {
            // Only entries whose text comes from LanguageKey are re-translated, and ID gets the
            // same resource string as DisplayStr, so these entries' IDs change with the language.
            if (IsConstant || IsNoDetected || IsApp)
            {
                ID = ResourceManager.GetResourceValue(LanguageKey);
                DisplayStr = ResourceManager.GetResourceValue(LanguageKey);
            }
        }

        private string _id;
        public string ID
        {
            get { return _id; }
            set { SetProperty(ref _id, value); }
        }
        public bool ManaulSelected { get; set; }
        public bool IsConstant { get; set; }
        public bool IsNoDetected { get; set; }
        public bool IsDefault { get; set; }
        public string LanguageKey { get; internal set; }

        private bool _loading;
        public bool Loading
        {
            get { return _loading; }
            set { SetProperty(ref _loading, value); }
        }

        private ObservableCollection<AppAudioModel> _appModels;

        public ObservableCollection<AppAudioModel> AppModels
        {
            get { return _appModels; }
            set { SetProperty(ref _appModels, value); }
        }

        private string _audioSuffix;
        public string AudioSuffix // 用于占位符的值{0}
        {
            get
            {
                // Reading ignores the stored _audioSuffix and recounts from AppModels on every
                // access.
                return GetSuffix();
            }
            set { SetProperty(ref _audioSuffix, value); }
        }
        public bool IsApp
        {
            get; internal set;
        }

        internal string GetSuffix()
        {
            if (_appModels == null)
            {
                return "";
            }

            // Only entries whose IsChecked equals true are counted; an empty collection gives "0".
            var count = _appModels.Count(p => p.IsChecked == true);
            return count.ToString();
        }
        /// <summary>
        /// 用于刷新多个应用时的SourceName
        /// </summary>
        internal void RefreshSuffix()
        {
            // Raised by hand because DisplayStr depends on the IsChecked values inside AppModels,
            // whose changes do not reach this model's own notifications.
            RaisePropertyChanged(nameof(DisplayStr));
        }
    }
    /// <summary>
    /// One application that is a candidate audio source, identified by its process id, with a
    /// bindable display name.
    /// </summary>
    public class AppAudioModel : ModelBase
    {
        string name;
        public string DisplayName { get => name; set => SetProperty(ref name, value); }
        public uint Pid { get; internal set; }
    }


}
