/*
 * Runs a WPF confirmation dialog. The caller sets the public fields (`bt`, `descrip`,
 * `leftcontent`, `rightcontent`), `CheckIsShow` and the check keys, then calls `DialogOpened`.
 * `DialogOpened` builds the description text block, the checkbox label and the button captions and
 * visibility from those fields. The Yes and No commands set `DialogResult` on the owned
 * `ConfirmView` and close it. Toggling the checkbox writes the opposite boolean to a config node
 * chosen by the root and second keys, and copies the checkbox state into `NoMoreShow` when the
 * checkbox is shown.
 */
using Project.Structure.SEnum;
using Project.Structure.SModel;
using Resource.Utilities;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Utilities.Config;
using Utilities.Extensions;
using Utilities.UI;
using Utilities.UI.UI;
using VidHacker_Common.View;

namespace VidHacker_Common.ViewModel
{
    public class ConfirmViewModel : ModuleBase
    {
        private ConfirmView confirmView;
        /// <summary>
        /// Chooses which buttons `SetButtonContent` shows and which resource captions they get; the
        /// default, YesNo, shows both OK and Cancel.
        /// </summary>
        public DialogWindowButtonType bt = DialogWindowButtonType.YesNo;
        /// <summary>
        /// Read only by `SetDescription`, so it must be set before `DialogOpened` is called.
        /// </summary>
        public string descrip;
        /// <summary>
        /// `leftcontent` and `rightcontent` are used only by the Custom button type, as the Yes and
        /// No captions.
        /// </summary>
        public string leftcontent;
        public string rightcontent;
        Rect _rect;
        /// <summary>
        /// While this is NONE, checking the box writes nothing to config.
        /// </summary>
        private CRootKey _CheckRootKey = CRootKey.NONE;
        public CRootKey CheckRootKey 
        {
            get { return _CheckRootKey; }
            set { _CheckRootKey = value; }
        }

        /// <summary>
        /// Selects a node under `CheckRootKey`; when NONE, the write goes to the root node itself.
        /// </summary>
        private CSecondNodeKey _CheckSecondKey = CSecondNodeKey.NONE;
        public CSecondNodeKey CheckSecondKey
        {
            get { return _CheckSecondKey; }
            set { _CheckSecondKey = value; }
        }

        /// <summary>
        /// Holds the `TextBlock` built by `SetDescription`, so the view shows a styled element
        /// rather than a bare string.
        /// </summary>
        private object contentDescription;
        public object ContentDescription
        {
            get { return contentDescription; }
            set { this.SetProperty(ref contentDescription, value); }
        }

        private Visibility visibilityYes;
        public Visibility VisibilityYes
        {
            get { return visibilityYes; }
            set { this.SetProperty(ref visibilityYes, value); }
        }

        private Visibility visibilityNo;
        public Visibility VisibilityNo
        {
            get { return visibilityNo; }
            set { this.SetProperty(ref visibilityNo, value); }
        }

        private Visibility _visibilityClose;
        public Visibility VisibilityClose
        {
            get { return _visibilityClose; }
            set { this.SetProperty(ref _visibilityClose, value); }
        }

        private ICommand commandYes;
        public ICommand CommandYes
        {
            get { return commandYes; }
            set { this.SetProperty(ref commandYes, value); }
        }

        private ICommand commandNo;
        public ICommand CommandNo
        {
            get { return commandNo; }
            set { this.SetProperty(ref commandNo, value); }
        }

        private string contentYes;
        public string ContentYes
        {
            get { return contentYes; }
            set { this.SetProperty(ref contentYes, value); }
        }

        private string contentNo;
        public string ContentNo
        {
            get { return contentNo; }
            set { this.SetProperty(ref contentNo, value); }
        }

        private string _checkBoxContent;
        public string CheckBoxContent
        {
            get { return _checkBoxContent; }
            set { SetProperty(ref _checkBoxContent, value); }
        }

        /// <summary>
        /// Starts collapsed. When visible, `DialogOpened` loads the checkbox label and checkbox
        /// changes are copied into `NoMoreShow`.
        /// </summary>
        private Visibility checkIsShow = Visibility.Collapsed;
        public Visibility CheckIsShow
        {
            get { return checkIsShow; }
            set { SetProperty(ref checkIsShow, value); }
        }

        private bool _isChecked;

        public bool IsChecked
        {
            get { return _isChecked; }
            set 
            {
                // `OnCheckChange` is passed as the change callback so the config write follows the
                // newly stored value.
                SetProperty(ref _isChecked, value, OnCheckChange);
            }
        }

        /// <summary>
        /// Stores the opposite of the checkbox in config. For example, with root key X and second
        /// key NONE, checking writes false to root node X and unchecking writes true. When the
        /// second key is set, the same values go to that second-level node instead.
        /// </summary>
        void OnCheckChange()
        {
            if (CheckIsShow == Visibility.Visible)
            {
                // When the checkbox is not visible, `NoMoreShow` keeps whatever value the caller
                // gave it.
                NoMoreShow = IsChecked;
            }
            if (IsChecked)
            {
                if (_CheckRootKey != CRootKey.NONE)
                {
                    if (CheckSecondKey != CSecondNodeKey.NONE)
                        ConfigTool.Instance.SetValueOfSecondNode(_CheckRootKey, CheckSecondKey, false);
                    else
                        ConfigTool.Instance.SetValueOfRootNode(_CheckRootKey, false);
                }
            }
            else
            {
                // Unchecking takes the same node path as checking.
                if (_CheckRootKey != CRootKey.NONE)
                {
                    if (CheckSecondKey != CSecondNodeKey.NONE)
                        ConfigTool.Instance.SetValueOfSecondNode(_CheckRootKey, CheckSecondKey, true);
                    else
                        ConfigTool.Instance.SetValueOfRootNode(_CheckRootKey, true);
                }
                else
                {
                    ConfigTool.Instance.SetValueOfRootNode(_CheckRootKey, true);
                }
            }
        }

        private string _titleStr;

        public string TitleStr
        {
            get { return _titleStr; }
            set { SetProperty(ref _titleStr, value); }
        }

        private ImageSource _tipImage=null;

        public ImageSource TipImage
        {
            get { return _tipImage; }
            set { SetProperty(ref _tipImage, value); }
        }

        /// <summary>
        /// Plain auto-property with no change notification; the caller reads it after the dialog
        /// closes.
        /// </summary>
        public bool NoMoreShow { get; set; }

        private WindowStartupLocation _windowStartupLocation = WindowStartupLocation.CenterScreen;

        public WindowStartupLocation WindowStartupLocation
        {
            get { return _windowStartupLocation=WindowStartupLocation.CenterScreen; }

            set { SetProperty(ref _windowStartupLocation, value); }
        }

        /// <summary>
        /// Keeps the window so the commands can set its `DialogResult` and close it.
        /// </summary>
        public ConfirmViewModel(ConfirmView confirmView)
        {
            this.confirmView = confirmView;
            this.CommandYes = new RelayCommand(OnYes);
            this.CommandNo = new RelayCommand(OnNo);
        }

        private void OnNo()
        {
            // `DialogResult` becomes the value `ShowDialog` returns to whoever opened the dialog.
            this.confirmView.DialogResult = false;
            this.confirmView.Close();
        }

        private void OnYes()
        {
            this.confirmView.DialogResult = true;
            this.confirmView.Close();
        }

        /// <summary>
        /// Must run after the caller has set the public fields. It fills the description first,
        /// then the checkbox label, then the buttons.
        /// </summary>
        public void DialogOpened()
        {
            SetDescription();
            if (CheckIsShow == Visibility.Visible)
            {
                // The label is loaded only when the checkbox will be shown.
                CheckBoxContent = this.GetResourceStringValue("Alert_NoMore_Tip");
            }
            SetButtonContent();
        }

        void SetDescription()
        {
            // Builds a centered text block from `descrip` with size 14, weight 400, the E6
            // foreground brush and the font family resource, then publishes it as
            // `ContentDescription`.
            if (!descrip.IsNullOrEmpty())
            {
                System.Windows.Controls.TextBlock textBlock=UITool.CreateTextBlock(descrip, this.GetResourceBrushValue("Brush_Foreground_E6"), true);
                textBlock.TextAlignment = TextAlignment.Center;
                textBlock.FontSize = 14.0;
                textBlock.FontWeight = System.Windows.FontWeight.FromOpenTypeWeight(400);
                textBlock.FontFamily = ResourceManager.GetResourceObject("PoppinsFontFamily") as System.Windows.Media.FontFamily;

                if (string.IsNullOrEmpty(descrip))
                {
                    textBlock.Visibility = Visibility.Collapsed;
                }else
                ContentDescription = textBlock;
            }
        }

        void SetButtonContent()
        {
            // Both buttons are collapsed first so single-button types hide the other one; a value
            // no case matches leaves both hidden.
            VisibilityYes = Visibility.Collapsed;
            VisibilityNo = Visibility.Collapsed;
            // The Custom-prefixed types use Yes/No captions where the plain types use OK/Cancel;
            // for example, CustomYesNo shows both buttons captioned Yes and No.
            switch (this.bt)
            {
                case DialogWindowButtonType.YesOnly:
                    VisibilityYes = Visibility.Visible;
                    ContentYes = this.GetResourceStringValue("Button_OK");
                    break;
                case DialogWindowButtonType.NoOnly:
                    VisibilityNo = Visibility.Visible;
                    ContentNo = this.GetResourceStringValue("Record_Cancel");
                    break;
                case DialogWindowButtonType.YesNo:
                    VisibilityYes = Visibility.Visible;
                    ContentYes = this.GetResourceStringValue("Button_OK");
                    VisibilityNo = Visibility.Visible;
                    ContentNo = this.GetResourceStringValue("Record_Cancel");
                    break;
                case DialogWindowButtonType.CustomYesOnly:
                    VisibilityYes = Visibility.Visible;
                    ContentYes = this.GetResourceStringValue("Button_Yes");
                    break;
                case DialogWindowButtonType.CustomNoOnly:
                    VisibilityNo = Visibility.Visible;
                    ContentNo = this.GetResourceStringValue("Button_No");
                    break;
                case DialogWindowButtonType.CustomYesNo:
                    VisibilityYes = Visibility.Visible;
                    ContentYes = this.GetResourceStringValue("Button_Yes");
                    VisibilityNo = Visibility.Visible;
                    ContentNo = this.GetResourceStringValue("Button_No");
                    break;
                // Each button is shown only when its caption is non-empty. For example,
                // leftcontent "Save" with rightcontent "" shows a single Yes button captioned
                // Save.
                case DialogWindowButtonType.Custom:
                    ContentYes = leftcontent;
                    ContentNo = rightcontent;
                    VisibilityYes = leftcontent.IsNullOrEmpty() ? Visibility.Collapsed : Visibility.Visible;
                    VisibilityNo = rightcontent.IsNullOrEmpty() ? Visibility.Collapsed : Visibility.Visible;
                    break;
                default:
                    break;
            }
        }
    }

}
