/*
 * DetailShortCut describes one shortcut keystroke with its modifiers, key, display symbol, time
 * span, flags and its own AnimationInfo, created fresh for each instance. TypingInterval is a
 * start and end time in milliseconds, stored without checking their order.
 */
namespace Project.Structure.SModel;

public class DetailShortCut
{
    public string[] modifyKeys { get; set; }
    public string key { get; set; }

    public string Symbol { get; set; }

    public double beginTime { get; set; }
    public double endTime { get; set; }
    public bool isMatch { get; set; }

    public bool isSingelKey { get; set; }

    public bool IsRepeat { get; set; }

    public bool isHide { get; set; }

    public AnimationInfo i { get; set; } = new AnimationInfo();
}

public class TypingInterval
{
    public double StartTimeMs { get; set; }
    public double EndTimeMs { get; set; }

    public TypingInterval(double startTimeMs, double endTimeMs)
    {
        StartTimeMs = startTimeMs;
        EndTimeMs = endTimeMs;
    }
}
