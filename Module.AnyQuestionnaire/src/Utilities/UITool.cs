using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Resource.Utilities;

namespace Module.AnyQuestionnaire.Utilities
{
    public static class UITool
    {
        public static string GetResourceString(string key)
        {
            return ResourceManager.GetResourceValue(key);
        }

        public static Brush GetResourceBrush(string key)
        {
            return ResourceManager.GetBrushValue(key);
        }

        /// <summary>
        /// The current UI language's short name to the service's name ("ch" gives "zh"); any other
        /// name is returned as given.
        /// </summary>
        public static string ConvertLanguage(string lang)
        {
            var tool = LanguageSwitchTool.Instance;
            return lang == tool.LanguageSortHandName ? tool.LanguageFullNameOfService : lang;
        }

        /// <summary>
        /// Each mask becomes a button holding the matching text; with no commands they do nothing.
        /// </summary>
        public static TextBlock CreateClickTextBlock(string message, Brush foreground, string[] mask, string[] buttonText, ICommand[] action, string[] buttonStyleKey)
        {
            return global::Utilities.UI.UI.UITool.CreateClickTextBlock(message, foreground, mask, buttonText, action ?? new ICommand[buttonText.Length], buttonStyleKey);
        }

        public static Button CreateReviewBtn(string styleName)
        {
            return global::Utilities.UI.UI.UITool.CreateReviewBtn(styleName);
        }
    }
}
