/*
 * Pairs a countdown choice with its localized title, looking up the title from a stored resource
 * key and re-signalling it when the language changes.
 */
using Project.Structure.SModel;
using Resource.Utilities;
using System;

namespace VidHacker_Common.Model
{
    public class CountdownModel : ModelBase
    {
        private string titleKey = "";
        public String Title
        {
            get { return ResourceManager.GetResourceValue(titleKey); }
            set
            {
                titleKey = value;
                RaiseProperty("Title");
            }
        }

        public EnumCountdown Countdown { get; set; }

        /// <summary>
        /// Subscribes to language changes, then builds the key from the enum's name, so each value
        /// has a key of the form Setting_Record_Countdown_ followed by its name.
        /// </summary>
        public CountdownModel(EnumCountdown quality)
        {
            LanguageSwitchTool.Instance.LanguageChangedEvent += Instance_LanguageChangedEvent;
            this.Countdown = quality;
            this.Title = $"Setting_Record_Countdown_{quality}";
        }

        private void Instance_LanguageChangedEvent()
        {
            RaiseProperty("Title");
        }
    }
}
