namespace Utilities.UI.Properties
{


    // 這個類別會透過 Settings 類別自動產生
    // 藉由 Visual Studio 的功能。如您要編輯
    // 這個檔案，請透過專案屬性 (在方案總管中
    // 按兩下 'Settings') 來進行變更

    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "17.3.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase
    {
        private static Settings defaultInstance = (Settings)global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings());

        public static Settings Default { get { return defaultInstance; } }
    }
}
