using System;
using System.Windows;

namespace Module.AnyQuestionnaire.Resources
{
    /// <summary>
    /// Puts the survey's own texts into the application resources: Lang/ch.xaml for "ch",
    /// Lang/en.xaml for every other language.
    /// </summary>
    public class LanguageSwitchManager
    {
        public static LanguageSwitchManager Instance { get; } = new LanguageSwitchManager();

        private ResourceDictionary _current;

        public void SwitchLang(string lang)
        {
            var dictionaries = Application.Current.Resources.MergedDictionaries;
            dictionaries.Remove(_current);
            _current = new ResourceDictionary { Source = new Uri($"/Module.AnyQuestionnaire;component/src/Resources/Lang/{(lang == "ch" ? "ch" : "en")}.xaml", UriKind.Relative) };
            dictionaries.Add(_current);
        }
    }
}
