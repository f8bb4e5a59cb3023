/*
 * A selectable mouse-click effect entry for a UI list, holding its image source, frame timing,
 * sizing, title and icon keys. IconPreviewKey depends on selection, so OnSelectionChanged raises
 * its change notice before the base handling runs. RefreshLanguage raises a Title change without
 * altering _title, so bindings read the title again.
 */
using System.Collections.Generic;
using System.Windows.Media.Imaging;

namespace Project.Structure.SModel
{
    public class MouseEffectModel : ModelBase
    {
        public int idx;
        private readonly string[] effectstyles = new string[] { "none", "regular", "ripple", "ring", "diffusion", "spotlight", "sparkle", "fireworks", "christmas" };
        /// <summary>
        /// idx picks one of the nine style names; a value below 0 or above 8 throws
        /// IndexOutOfRangeException.
        /// </summary>
        public string getV2Style() => effectstyles[idx];
        public EffectEnum EffectType { get; set; } = EffectEnum.Image;

        public BitmapSource image_preview { get; set; }
        public string ImagePath { get; set; }
        public int FrameCount { get; set; }
        public double TimeInterval { get; set; }
        public float SourceHeight { get; set; } = 400;
        public double SizeScale { get; set; } = 0.125;

        public string _title = "";
        public string Title
        {
            get => _title;
            set => SetProperty(ref _title, value);
        }

        public double Scale { get; set; }

        public int AnimationType { get; set; } = -1;

        public string IconKey { get; set; }

        public string IconPreviewNormalKey { get; set; }

        public string IconPreviewCheckKey { get; set; }

        public string IconPreviewKey
        {
            get => GetKey();
        }

        /// <summary>
        /// An unselected item always uses the normal key; a selected item uses the check key when
        /// one is set and otherwise falls back to the normal key.
        /// </summary>
        private string GetKey()
        {
            if (!IsSelected) return IconPreviewNormalKey;
            if (IconPreviewCheckKey != null) return IconPreviewCheckKey;
            return IconPreviewNormalKey;
        }

        public bool IsPlaceHolder { get; set; }

        public double HolderWidth { get; set; }

        public string titleKey { get; set; }

        public List<long> ResourceIDs { get; set; }

        public ViewModelBase ModifyModel { get; set; }

        protected override void OnSelectionChanged()
        {
            RaisePropertyChanged("IconPreviewKey");
            base.OnSelectionChanged();
        }

        public void RefreshLanguage()
        {
            RaisePropertyChanged("Title");
        }
    }
}
