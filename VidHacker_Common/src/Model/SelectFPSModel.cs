/*
 * Title is the enum's underlying integer, obtained through GetHashCode, plus FPS; a value of 30
 * gives 30FPS.
 */
using Project.Structure.SModel;

namespace VidHacker_Common.Model;

public class SelectFPSModel : ModelBase
{
    public string Title { get; set; }

    public EnumFPS FPS { get; set; }

    public SelectFPSModel(EnumFPS fps)
    {
        FPS = fps;
        Title = fps.GetHashCode() + "FPS";
    }
}
