/*
 * Bindable models for a camera device and for one of its capability choices (a resolution with a
 * frame rate) shown in selection lists. CameraModel keeps CameraName and DisplayStr on one backing
 * field, so writing either one changes both. When the language switches, constant and not-detected
 * entries re-read their localized name. CapbilityModel builds its label from its resolution and
 * frame rate, and carries the CameraCapbility it describes.
 */
using Core.Contracts.JsonContracts;
using Project.Structure.SModel;
using Resource.Utilities;
using System.Collections.Generic;

namespace VidHacker_Recorder.Models
{
    public class CameraModel : ModelBase
    {

        public CameraModel()
        {
            LanguageSwitchTool.Instance.LanguageChangedEvent += Instance_LanguageChangedEvent;
        }

        private void Instance_LanguageChangedEvent()
        {
            // Real devices keep their hardware name; only placeholder entries marked IsConstant or
            // IsNoDetected take their ID and name from LanguageKey.
            if (IsConstant || IsNoDetected)
            {
                ID = ResourceManager.GetResourceValue(LanguageKey);
                CameraName = ResourceManager.GetResourceValue(LanguageKey);
            }
        }

        private string _ID;
        public string ID
        {
            get { return _ID; }
            set { SetProperty(ref _ID, value); }
        }


        private string _camereName;
        public string CameraName
        {
            get { return _camereName; }
            set { SetProperty(ref _camereName, value); }
        }

        public string DisplayStr
        {
            get { return _camereName; }
            set { SetProperty(ref _camereName, value); }
        }
        public List<CameraCapbility> SupportResolution { get; set; }



        private bool isNoDetected;
        public bool IsNoDetected
        {
            get { return isNoDetected; }
            set { SetProperty(ref isNoDetected, value); }
        }
        public bool IsConstant { get; set; }
        public bool IsVirtual { get; set; }
        public string LanguageKey { get; internal set; }
    }


    public class CapbilityModel : ModelBase
    {
        public Size Resolution { get; set; }
        public int frameRate { get; set; }
        public int Index { get; set; }

        public string DisplayStr
        {
            get
            {
                // Computed on each read; for example, 1920 by 1080 at 30 gives "1920*1080,30FPS".
                return $"{Resolution.width}*{Resolution.height},{frameRate}FPS";
            }
        }
        public CameraCapbility Capbility { get; set; }
    }
}
