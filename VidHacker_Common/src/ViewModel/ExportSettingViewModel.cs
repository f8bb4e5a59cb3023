/*
 * Holds the export panel's state: the output format (mp4 or gif) and the resolution, frame rate
 * and quality offered and selected for it. Each value is read from and saved to ConfigTool under
 * the ExportBasicSetting root. Each setting has one config key for mp4 and another for gif, so
 * every load and save first picks the key by the current format. The constructor builds all lists
 * and selections by writing backing fields directly, so no change handler runs and nothing is
 * saved during setup. Later, setting a selected property runs its handler to save the value, and
 * changing the format rebuilds the resolution and frame rate lists, reselects each setting from
 * that format's keys and saves the format.
 */
using VidHacker_Common.Model;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using Utilities.Config;
using Utilities.ThreadInvoke;

namespace VidHacker_Common.ViewModel
{
    /// <summary>
    /// View model for the export options: the four Selected properties are the user's choices, and
    /// the collections are what each option offers.
    /// </summary>
    internal class ExportSettingViewModel : ModuleBase
    {
        /// <summary>
        /// Backing fields that InitList assigns directly so that the On...Change handlers are not
        /// passed through SetProperty during construction; all later changes go through the
        /// properties.
        /// </summary>
        private SelectExportFormatModel selectedExportFormatModel;
        private SelectResolutionModel selectedResolutionModel;
        private SelectFPSModel selectedFPSModel;
        private SelectQualityModel selectedQualityModel;

        public ExportSettingViewModel()
        {
            InitList();
        }

        #region Binding Item

        public SelectExportFormatModel SelectedExportFormatModel
        {
            get => selectedExportFormatModel;
            // OnFormatChange replaces the other three selections through their properties, so
            // their handlers are passed along as well.
            set => SetProperty(ref selectedExportFormatModel, value, OnFormatChange);
        }

        public SelectResolutionModel SelectedResolutionModel
        {
            get => selectedResolutionModel;
            set => SetProperty(ref selectedResolutionModel, value, OnResolutionChange);
        }

        public SelectFPSModel SelectedFPSModel
        {
            get => selectedFPSModel;
            set => SetProperty(ref selectedFPSModel, value, OnFPSChange);
        }

        public SelectQualityModel SelectedQualityModel
        {
            get => selectedQualityModel;
            set => SetProperty(ref selectedQualityModel, value, OnQualityChange);
        }
        /// <summary>
        /// Plain list with no change notification, built once in InitList with mp4 first and gif
        /// second.
        /// </summary>
        public List<SelectExportFormatModel> FormatList { set; get; }

        /// <summary>
        /// ObservableCollection so the bound view sees entries inserted and removed in place when
        /// the format changes.
        /// </summary>
        private ObservableCollection<SelectResolutionModel> _resolutionList = new ObservableCollection<SelectResolutionModel>();
        public ObservableCollection<SelectResolutionModel> ResolutionList
        {
            set => SetProperty(ref _resolutionList, value);
            get => _resolutionList;
        }

        private ObservableCollection<SelectFPSModel> _fPSList = new ObservableCollection<SelectFPSModel>();
        public ObservableCollection<SelectFPSModel> FPSList
        {
            set => SetProperty(ref _fPSList, value);
            get => _fPSList;
        }

        private ObservableCollection<SelectQualityModel> _qualityList = new ObservableCollection<SelectQualityModel>();
        public ObservableCollection<SelectQualityModel> QualityList
        {
            set => SetProperty(ref _qualityList, value);
            get => _qualityList;
        }
        #endregion

        /// <summary>
        /// Saves the resolution under Export_Gif_Resolution when the current format is gif, and
        /// under Export_Resolution_P1080 otherwise, including when no format is selected yet. A
        /// null selection saves nothing.
        /// </summary>
        private void OnResolutionChange()
        {
            if (SelectedResolutionModel == null)
            {
                return;
            }
            var resolution = CSecondNodeKey.Export_Resolution_P1080;
            if (selectedExportFormatModel?.ExportFormat == ExportFormat.gif)
            {
                resolution = CSecondNodeKey.Export_Gif_Resolution;
            }
            // The lambda reads SelectedResolutionModel when the task runs, not when it is queued,
            // so it stores whatever is selected then. The enum is saved as its number cast to
            // long.
            FunctionInvoke.InvokeByTaskFactory(() =>
            {
                ConfigTool.Instance.SetValueOfSecondNode(CRootKey.ExportBasicSetting, resolution, (long)SelectedResolutionModel.Resolution);
            });
        }

        /// <summary>
        /// Same pattern for frame rate: null is ignored, and the key is Export_Gif_FPS for gif and
        /// Export_FPS_F30 otherwise.
        /// </summary>
        private void OnFPSChange()
        {
            if (SelectedFPSModel == null)
            {
                return;
            }
            var fps = CSecondNodeKey.Export_FPS_F30;
            if (selectedExportFormatModel?.ExportFormat == ExportFormat.gif)
            {
                fps = CSecondNodeKey.Export_Gif_FPS;
            }
            FunctionInvoke.InvokeByTaskFactory(() =>
            {
                ConfigTool.Instance.SetValueOfSecondNode(CRootKey.ExportBasicSetting, fps, (long)SelectedFPSModel.FPS);
            });
        }

        /// <summary>
        /// Same pattern for quality, choosing between Export_Gif_Quality and Export_Quality_Medium.
        /// </summary>
        private void OnQualityChange()
        {
            if (SelectedQualityModel == null)
            {
                return;
            }
            var quality = CSecondNodeKey.Export_Quality_Medium;
            if (selectedExportFormatModel?.ExportFormat == ExportFormat.gif)
            {
                quality = CSecondNodeKey.Export_Gif_Quality;
            }
            FunctionInvoke.InvokeByTaskFactory(() =>
            {
                ConfigTool.Instance.SetValueOfSecondNode(CRootKey.ExportBasicSetting, quality, (long)SelectedQualityModel.Quality);
            });
        }

        /// <summary>
        /// Rebuilds the option lists for the selected format, then restores each setting from that
        /// format's saved value, falling back to a default when no entry matches. Requires
        /// selectedExportFormatModel to be non-null. Selections are set through the properties so
        /// their handlers can save them, and the format save is queued last.
        /// </summary>
        private void OnFormatChange()
        {
            // Enum.GetNames orders names by underlying value, and both loops walk it backwards, so
            // frame rates are listed highest value first.
            var fromArray = System.Enum.GetNames(typeof(EnumFPS));
            // True picks the mp4 fallbacks (F30, P1080) below, and false picks the gif ones (F15,
            // P480).
            var end = true;
            CSecondNodeKey resolution;
            CSecondNodeKey fps;
            CSecondNodeKey quality;
            if (selectedExportFormatModel.ExportFormat == ExportFormat.gif)
            {
                resolution = CSecondNodeKey.Export_Gif_Resolution;
                fps = CSecondNodeKey.Export_Gif_FPS;
                quality = CSecondNodeKey.Export_Gif_Quality;
                end = false;
                // From the mp4 list [Original, 4K, 2K, 1080, 720, 480], 640 goes before the last
                // item and 360 is appended. The removals then leave [1080, 720, 640, 480, 360],
                // the same order InitList builds for gif. The IndexOf checks stop a repeated gif
                // selection from adding duplicates.
                if (ResolutionList.IndexOf(_640Rs) < 0)
                {
                    ResolutionList.Insert(ResolutionList.Count - 1, _640Rs);
                }
                if (ResolutionList.IndexOf(_360Rs) < 0)
                {
                    ResolutionList.Add(_360Rs);
                }
                ResolutionList.Remove(_2KRS);
                ResolutionList.Remove(_4KRs);
                ResolutionList.Remove(_OriginalRs);

                // Keeps only values up to F30, compared by underlying value.
                FPSList.Clear();
                for (var i = fromArray.Length - 1; i >= 0; i--)
                {
                    EnumFPS fps_val = (EnumFPS)System.Enum.Parse(typeof(EnumFPS), fromArray[i].ToString());
                    if (fps_val <= EnumFPS.F30)
                    {
                        FPSList.Add(new SelectFPSModel(fps_val));
                    }
                }
            }
            else
            {
                resolution = CSecondNodeKey.Export_Resolution_P1080;
                fps = CSecondNodeKey.Export_FPS_F30;
                quality = CSecondNodeKey.Export_Quality_Medium;
                end = true;
                // Reverses the gif layout: from [1080, 720, 640, 480, 360] the removals leave
                // [1080, 720, 480]. Each Insert at 0 pushes the previous one down, so inserting
                // 2K, then 4K, then Original yields [Original, 4K, 2K, 1080, 720, 480].
                ResolutionList.Remove(_360Rs);
                ResolutionList.Remove(_640Rs);
                if (ResolutionList.IndexOf(_2KRS) < 0)
                {
                    ResolutionList.Insert(0, _2KRS);
                }
                if (ResolutionList.IndexOf(_4KRs) < 0)
                {
                    ResolutionList.Insert(0, _4KRs);
                }
                if (ResolutionList.IndexOf(_OriginalRs) < 0)
                {
                    ResolutionList.Insert(0, _OriginalRs);
                }

                // mp4 offers every frame rate except F15.
                FPSList.Clear();
                for (var i = fromArray.Length -1; i >= 0 ; i--)
                {
                    EnumFPS fps_val = (EnumFPS)System.Enum.Parse(typeof(EnumFPS), fromArray[i].ToString());
                    if (fps_val != EnumFPS.F15)
                    {
                        FPSList.Add(new SelectFPSModel(fps_val));
                    }
                }
            }

            // Saved values are the enum numbers stored as long, so both sides are compared as int.
            var p_fps = (int)ConfigTool.Instance.GetValueOfNode<long>(CRootKey.ExportBasicSetting, fps);
            // Set through the property so OnFPSChange can save the value under the key for the
            // format now held in selectedExportFormatModel.
            SelectedFPSModel = FPSList.FirstOrDefault(j => (int)j.FPS == p_fps);
            if (SelectedFPSModel == null)
            {
                if (end)
                {
                    SelectedFPSModel = FPSList.FirstOrDefault(j => j.FPS == EnumFPS.F30);
                }
                else
                {
                    SelectedFPSModel = FPSList.FirstOrDefault(j => j.FPS == EnumFPS.F15);
                }
            }

            var p_r = (int)ConfigTool.Instance.GetValueOfNode<long>(CRootKey.ExportBasicSetting, resolution);
            // The saved number is cast to EnumResolution. A value that is not in the rebuilt list
            // gives null and falls through to the default below.
            SelectedResolutionModel = ResolutionList.FirstOrDefault(p => p.Resolution == (EnumResolution)p_r);
            if (SelectedResolutionModel == null)
            {
                if (end)
                {
                    SelectedResolutionModel = ResolutionList.FirstOrDefault(c => c.Resolution == EnumResolution.P1080);
                }
                else
                {
                    SelectedResolutionModel = ResolutionList.FirstOrDefault(c => c.Resolution == EnumResolution.P480);
                }
            }
            
            var p_quality = (int)ConfigTool.Instance.GetValueOfNode<long>(CRootKey.ExportBasicSetting, quality);
            // QualityList is the same for both formats, so only the config key differs.
            SelectedQualityModel = QualityList.FirstOrDefault(j => (int)j.Quality == p_quality);
            if (SelectedQualityModel == null)
            {
                SelectedQualityModel = QualityList.FirstOrDefault(c => c.Quality == EnumQuality.Medium);
            }

            // The format is saved after the three selections have queued their own saves.
            FunctionInvoke.InvokeByTaskFactory(() =>
            {
                ConfigTool.Instance.SetValueOfSecondNode(CRootKey.ExportBasicSetting, CSecondNodeKey.Export_Format, (long)selectedExportFormatModel.ExportFormat);
            });
        }


        /// <summary>
        /// Resolution entries that are added and removed as the format changes, except _480PRS,
        /// which both layouts keep. The same instances are reinserted, so IndexOf and Remove can
        /// find them. 1080 and 720 stay in both layouts and need no field.
        /// </summary>
        SelectResolutionModel _480PRS;
        SelectResolutionModel _2KRS;
        SelectResolutionModel _4KRs;
        SelectResolutionModel _360Rs;
        SelectResolutionModel _640Rs;
        SelectResolutionModel _OriginalRs;
        /// <summary>
        /// Called once from the constructor. Reads the saved format, fills FormatList,
        /// ResolutionList, FPSList and QualityList for it, and picks each selection from its saved
        /// value or a default. It assigns backing fields, so no handler runs and nothing is
        /// written.
        /// </summary>
        private void InitList()
        {
            FormatList = new List<SelectExportFormatModel>();
            FormatList.Add(new SelectExportFormatModel(ExportFormat.mp4));
            FormatList.Add(new SelectExportFormatModel(ExportFormat.gif));

            // Any saved value other than mp4 takes the gif branch below for keys and lists.
            var exportFormat = (int)ConfigTool.Instance.GetValueOfNode<long>(CRootKey.ExportBasicSetting, CSecondNodeKey.Export_Format);

            _360Rs = new SelectResolutionModel(EnumResolution.P360);
            _480PRS = new SelectResolutionModel(EnumResolution.P480);
            _640Rs = new SelectResolutionModel(EnumResolution.p640);
            _2KRS = new SelectResolutionModel(EnumResolution.P2K);
            _4KRs = new SelectResolutionModel(EnumResolution.P4K);
            _OriginalRs = new SelectResolutionModel(EnumResolution.PO);
            ResolutionList.Add(new SelectResolutionModel(EnumResolution.P1080));
            ResolutionList.Add(new SelectResolutionModel(EnumResolution.P720));
            ResolutionList.Add(_480PRS);
            CSecondNodeKey resolution, fps, quality;
            // The three Insert(0) calls, in the order 2K, 4K, Original, give [Original, 4K, 2K,
            // 1080, 720, 480].
            if (exportFormat == (int)ExportFormat.mp4)
            {
                resolution = CSecondNodeKey.Export_Resolution_P1080;
                fps = CSecondNodeKey.Export_FPS_F30;
                quality = CSecondNodeKey.Export_Quality_Medium;
                ResolutionList.Insert(0, _2KRS);
                ResolutionList.Insert(0, _4KRs);
                ResolutionList.Insert(0, _OriginalRs);
            }
            else
            {
                resolution = CSecondNodeKey.Export_Gif_Resolution;
                fps = CSecondNodeKey.Export_Gif_FPS;
                quality = CSecondNodeKey.Export_Gif_Quality;
                // 640 goes before 480, the last item, and 360 is appended, giving [1080, 720, 640,
                // 480, 360].
                ResolutionList.Insert(ResolutionList.Count - 1, _640Rs);
                ResolutionList.Add(_360Rs);
            }

            var p_r = (int)ConfigTool.Instance.GetValueOfNode<long>(CRootKey.ExportBasicSetting, resolution);
            selectedResolutionModel = ResolutionList.FirstOrDefault(p => p.Resolution == (EnumResolution)p_r);

            // With an empty list the fallback is skipped and the selection stays null.
            if (selectedResolutionModel == null && ResolutionList.Any())
            {
                if (exportFormat == (int)ExportFormat.mp4)
                {
                    selectedResolutionModel = ResolutionList.FirstOrDefault(c => c.Resolution == EnumResolution.P1080);
                }
                else
                {
                    selectedResolutionModel = ResolutionList.FirstOrDefault(c => c.Resolution == EnumResolution.P480);
                }
            }

            var fpsArray = System.Enum.GetNames(typeof(EnumFPS));
            // Same filter as OnFormatChange: mp4 drops F15, and gif keeps values up to F30,
            // highest value first.
            for (var i = fpsArray.Length - 1; i >= 0; i--)
            {
                EnumFPS fps_val = (EnumFPS)System.Enum.Parse(typeof(EnumFPS), fpsArray[i].ToString());
                if (exportFormat == (int)ExportFormat.mp4)
                {
                    if (fps_val != EnumFPS.F15)
                    {
                        FPSList.Add(new SelectFPSModel(fps_val));
                    }
                }
                else
                {
                    if (fps_val <= EnumFPS.F30)
                    {
                        FPSList.Add(new SelectFPSModel(fps_val));
                    }
                }
            }

            var qualityArray = System.Enum.GetNames(typeof(EnumQuality));
            // Quality is listed in ascending underlying-value order, unlike frame rates, and is
            // the same for both formats.
            for (var i = 0; i < qualityArray.Length; i++)
            {
                EnumQuality quality_val = (EnumQuality)System.Enum.Parse(typeof(EnumQuality), qualityArray[i].ToString());
                QualityList.Add(new SelectQualityModel(quality_val));
            }

            var p_fps = (int)ConfigTool.Instance.GetValueOfNode<long>(CRootKey.ExportBasicSetting, fps);
            selectedFPSModel = FPSList.FirstOrDefault(j => (int)j.FPS == p_fps);
            if (selectedFPSModel == null && FPSList.Any())
            {
                if (exportFormat == (int)ExportFormat.mp4)
                {
                    selectedFPSModel = FPSList.FirstOrDefault(c => c.FPS == EnumFPS.F30);
                }
                else
                {
                    selectedFPSModel = FPSList.FirstOrDefault(c => c.FPS == EnumFPS.F15);
                }
            }

            var p_quality = (int)ConfigTool.Instance.GetValueOfNode<long>(CRootKey.ExportBasicSetting, quality);
            selectedQualityModel = QualityList.FirstOrDefault(j => (int)j.Quality == p_quality);
            if (selectedQualityModel == null && QualityList.Any())
            {
                selectedQualityModel = QualityList.FirstOrDefault(c => c.Quality == EnumQuality.Medium);
            }

            //format
            selectedExportFormatModel = FormatList.FirstOrDefault(j => (int)j.ExportFormat == exportFormat);
            // If the saved format matches neither entry, FormatList[0], the mp4 entry, is
            // selected.
            if (selectedExportFormatModel == null && FormatList.Any())
            {
                selectedExportFormatModel = FormatList[0];
            }
        }
    }
}
