/*
 * Switches the WPF application's skin by swapping merged resource dictionaries loaded from theme
 * assemblies. On the first SetTheme call, the skin list is built from the loaded assembly that
 * exports a type whose name contains "Theme.Editor.Default", then from each file in the Theme
 * folder. Each assembly's exported Config type supplies the key, display name, XAML resource,
 * index and preview image through static fields. SetTheme removes dictionaries whose source
 * contains "Theme.", merges the chosen skin's dictionary and records its type in CurrentSkin.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using Utilities.Config;
using Utilities.UI.Photo;
using System.Windows.Media.Imaging;
using Utilities.AppTool;
using System.Diagnostics;
using System.Reflection;

namespace Resource.Utilities
{
    /// <summary>
    /// tool for switching Theme
    /// </summary>
    public class ThemeSwitchTool
    {
        private static ThemeSwitchTool _themeSwitchTool;

        /// <summary>
        /// Locked so that concurrent first accesses still create a single instance.
        /// </summary>
        private static object _lockInit = new object();
        /// <summary>
        /// Keeps its default value until SetTheme finds a matching skin.
        /// </summary>
        public SkinType CurrentSkin;

        readonly string _skinFolderName = "Theme";

        public static ThemeSwitchTool Instance
        {
            get
            {
                lock (_lockInit)
                {
                    if (_themeSwitchTool == null)
                    {
                        _themeSwitchTool = new ThemeSwitchTool();
                    }
                    return _themeSwitchTool;
                }
            }
        }

        public List<SkinModel> skinList = new List<SkinModel>();

        private ThemeSwitchTool()
        {
        }

        /// <summary>
        /// Skins are discovered on the first call; a type with no skin changes nothing.
        /// </summary>
        public void SetTheme(SkinType skinType = SkinType.White)
        {
            if (this.skinList.Count == 0) this.GetSkinList();
            // The first skin with that type wins. Because unknown keys map to White, several skins
            // can share White, and then only the earliest loaded one is picked.
            var currentSkin = this.skinList.FirstOrDefault(p => p.SkinType == skinType);

            if (currentSkin != null)
            {
                // The previous skin is removed before the new one is added, so only one skin's
                // dictionary stays merged.
                this.RemoveCurrentSkin();
                Application.Current.Resources.MergedDictionaries.Add(currentSkin.LResource);

                CurrentSkin = currentSkin.SkinType;
            }
        }

        /// <summary>
        /// delete the current skin resource
        /// </summary>
        private void RemoveCurrentSkin()
        {
            Collection<ResourceDictionary> resources = Application.Current.Resources.MergedDictionaries;
            // ToList copies the matches first, since removing from MergedDictionaries while
            // enumerating it would throw; dictionaries without a Source are kept.
            var skins = resources?.Where(p => p.Source?.OriginalString.Contains(@"Theme.") == true)?.ToList();
            if (skins != null)
            {
                for (int i = 0; i < skins.Count(); i++)
                {
                    Application.Current.Resources.MergedDictionaries.Remove(skins[i]);
                }
            }
        }

        /// <summary>
        /// 获取主题列表
        /// </summary>
        private void GetSkinList()
        {
            try
            {
                // The default skin is read first, so it heads the list and a copy of its assembly
                // in the folder is skipped below.
                this.LoadDefaultLanguage();

                var path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, _skinFolderName);
                if (Directory.Exists(path))
                {
                    var files = Directory.GetFiles(path);

                    if (files != null)
                    {
                        foreach (var file in files)
                        {
                            // Files whose name equals an already loaded skin's file name are not
                            // loaded again.
                            if (this.skinList.FirstOrDefault(p => Path.GetFileName(p.AssmeblyPath) == Path.GetFileName(file)) == null)
                            {
                                this.ReadLanguage(file);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.TraceError("Get skin list failed: " + ex.ToString());
            }
        }

        /// <summary>
        /// 加载默认语言
        /// </summary>
        private void LoadDefaultLanguage()
        {
            // Dynamic assemblies (which throw on ExportedTypes) are skipped.
            var assembly = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(p => !p.IsDynamic && p.ExportedTypes.FirstOrDefault(q => q.FullName.Contains("Theme.Editor.Default")) != null);

            if (assembly != null)
            {
                this.ReadAssemably(assembly, assembly.Location);
            }
        }

        /// <summary>
        /// 读取语言
        /// </summary>
        private void ReadLanguage(string path)
        {
            try
            {
                // LoadFile ties the file to the process while it runs, unlike the byte loading
                // used for language packs. Non-assembly files throw here and are ignored.
                var assembly = Assembly.LoadFile(path);
                this.ReadAssemably(assembly, path);
            }
            catch (Exception) { }
        }

        /// <summary>
        /// 读取assembly
        /// </summary>
        /// <param name="assembly"></param>
        /// <param name="path"></param>
        private void ReadAssemably(Assembly assembly, string path)
        {
            if (assembly.ExportedTypes != null)
            {
                if (assembly.ExportedTypes.Count() > 0)
                {
                    foreach (var exportType in assembly.ExportedTypes)
                    {
                        // Only the first exported Config type is read; missing fields leave their
                        // properties null or zero.
                        if (exportType.Name == "Config")
                        {
                            var skinModel = new SkinModel();
                            var fieldInfos = assembly.GetType(exportType.FullName).GetFields();
                            foreach (var fieldInfo in fieldInfos)
                            {
                                switch (fieldInfo.Name.ToLower())
                                {
                                    case "skinkey":
                                        skinModel.LKey = fieldInfo.GetValue(null)?.ToString();
                                        //为每个资源文件加入对应的skintype                              
                                        skinModel.SkinType = MatchSkinType(skinModel.LKey);

                                        break;
                                    // The display name comes from a field called LanguageName, the
                                    // same field name that language packs use.
                                    case "languagename":
                                        skinModel.LName = fieldInfo.GetValue(null)?.ToString();
                                        break;
                                    case "skinresourcename":
                                        // Builds a pack URI from the module file name without its
                                        // extension, e.g. module "Skin.Dark.dll" with value
                                        // "Dark.xaml" gives "/Skin.Dark;component/Dark.xaml".
                                        string resourcePath = string.Format(@"/{0};component/{1}", (Path.GetFileNameWithoutExtension(assembly.ManifestModule.ScopeName)), fieldInfo.GetValue(null)?.ToString());
                                        this.ReadSkinResource(skinModel, resourcePath);
                                        break;
                                    case "skinindex":
                                        // If the text does not parse, TryParse sets LIndex to 0.
                                        int.TryParse(fieldInfo.GetValue(null)?.ToString(), out skinModel.LIndex);
                                        break;
                                    case "skinimagename":
                                        // The image resource name is the Config type's namespace
                                        // plus the image name: namespace "Skins.Dark" and
                                        // "preview.png" give "Skins.Dark.preview.png". Language
                                        // packs use the assembly name instead.
                                        skinModel.LImageName = fieldInfo.GetValue(null)?.ToString();
                                        //读取需要替换的图片  
                                        this.ReadLanguageImage(skinModel, assembly.GetManifestResourceStream(fieldInfo.DeclaringType.Namespace + "." + skinModel.LImageName));
                                        break;
                                }
                            }

                            skinModel.AssmeblyPath = path;
                            this.skinList.Add(skinModel);

                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Exact, case-sensitive match; any other key, including null, falls back to White.
        /// </summary>
        private SkinType MatchSkinType(string lKey)
        {
            var type = SkinType.White;

            switch (lKey)
            {
                case @"White":
                    type = SkinType.White;
                    break;
                case @"WhiteWin11":
                    type = SkinType.WhiteWin11;
                    break;
            }
            return type;
        }


        private void ReadLanguageImage(SkinModel languageModel, Stream stream)
        {
            if (stream == null)
            {
                return;
            }

            // The buffer is sized from the stream length, and the loop repeats because Read may
            // return fewer bytes than requested.
            byte[] data = new byte[stream.Length];
            int offset = 0;
            do
            {
                offset += stream.Read(data, offset, data.Length - offset);
            }
            while (offset < data.Length);

            languageModel.LImageSource = ImageHelper.GetBitMapSource(data);
        }

        private void ReadSkinResource(SkinModel skinModel, string xamlPath)
        {
            var uri = new Uri(xamlPath, UriKind.Relative);
            skinModel.LResource = new ResourceDictionary();
            // Setting Source loads the XAML at once. A failure while reading the default skin
            // reaches the catch in GetSkinList.
            skinModel.LResource.Source = uri;
        }
    }

    /// <summary>
    /// 皮肤模型
    /// </summary>
    public class SkinModel
    {
        public string LName { get; set; }

        public string LKey { get; set; }

        internal int LIndex;

        public SkinType SkinType { get; set; }

        public ResourceDictionary LResource { get; set; }

        public string AssmeblyPath { get; set; }//如果是dll语言包，则可以获取所在的路径

        public string LImageName { get; internal set; }

        public BitmapSource LImageSource { get; internal set; }
    }
}
