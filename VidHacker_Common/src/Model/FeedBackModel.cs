/*
 * Describes one attached file for feedback: its name, path, preview image, size, upload state and
 * two commands. The setters call RaisePropertyChanged so that changes are announced. Setting
 * FileSize also rebuilds FileSizeText, so the raw byte count and its display text stay in step.
 * Callers should set FileSize rather than FileSizeText, since a later FileSize assignment
 * overwrites the text.
 */
using Project.Structure.SModel;
using System.Windows.Input;
using System.Windows.Media;

namespace VidHacker_Common.Model;

public class FeedBackModel : ModelBase
{
    private string fileName;

    private string filePath;

    private ImageSource fileImage;

    private long fileSize;

    private string fileSizeText;

    private bool isUploadSuccess;

    public string FileName
    {
        get
        {
            return this.fileName;
        }
        set
        {
            this.fileName = value;
            this.RaisePropertyChanged("FileName");
        }
    }

    public string FilePath
    {
        get
        {
            return this.filePath;
        }
        // Unlike the other setters, this one calls no change notification.
        set
        {
            this.filePath = value;
        }
    }

    public ImageSource FileImage
    {
        get
        {
            return this.fileImage;
        }
        set
        {
            this.fileImage = value;
            this.RaisePropertyChanged("FileImage");
        }
    }

    public long FileSize
    {
        get
        {
            return this.fileSize;
        }
        set
        {
            this.fileSize = value;
            // The unit starts as bytes and is passed by ref. GetFileSizeString returns the number
            // with two decimals, and the chosen unit selects the suffix in the switch below.
            global::Utilities.UnitConversion.UnitType unit = global::Utilities.UnitConversion.UnitType.B;
            this.FileSizeText = global::Utilities.UnitConversion.UnitTool.GetFileSizeString(value, 2, ref unit);
            switch (unit)
            {
                // The default case covers B itself and any unit not listed, so those values all
                // get the B suffix.
                default:
                    this.FileSizeText += " B";
                    break;
                case global::Utilities.UnitConversion.UnitType.KB:
                    this.FileSizeText += " KB";
                    break;
                case global::Utilities.UnitConversion.UnitType.MB:
                    this.FileSizeText += " MB";
                    break;
                case global::Utilities.UnitConversion.UnitType.GB:
                    this.FileSizeText += " GB";
                    break;
                case global::Utilities.UnitConversion.UnitType.TB:
                    this.FileSizeText += " TB";
                    break;
            }
            // FileSizeText has already raised its own notification through its setter, before this
            // one for FileSize.
            this.RaisePropertyChanged("FileSize");
        }
    }

    public string FileSizeText
    {
        get
        {
            return this.fileSizeText;
        }
        set
        {
            this.fileSizeText = value;
            this.RaisePropertyChanged("FileSizeText");
        }
    }

    public ICommand? CancelCommand { get; set; }

    public ICommand? FindFileCommand { get; set; }

    public bool IsUploadSuccess
    {
        get
        {
            return this.isUploadSuccess;
        }
        set
        {
            this.isUploadSuccess = value;
            this.RaisePropertyChanged("IsUploadSuccess");
        }
    }

    public bool isLog { get; internal set; }
}
