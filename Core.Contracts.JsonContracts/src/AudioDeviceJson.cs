/*
 * Describes audio devices for JSON exchange: an abstract base holds shared flags, display text and
 * an ID, Speaker takes its display text from SpeakerName, and AudioDeviceJson lists speakers.
 */
using System.Collections.Generic;

namespace Core.Contracts.JsonContracts;

public abstract class AudioDevice
{
    public virtual bool IsSpeaker { get; set; } = true;

    public bool IsDefault { get; set; }

    public bool IsSelect { get; set; }

    public virtual string DisplayStr { get; set; }

    public virtual int DataFlow { get; set; }

    public string ID { get; set; }
}

public class AudioDeviceJson
{
    public List<Speaker> AudioDevices = new List<Speaker>();
}

public class Speaker:AudioDevice
{
    public string SpeakerName { get; set; }
    /// <summary>
    /// Only the getter is overridden, so reads return SpeakerName while any assignment goes to the
    /// base property's storage.
    /// </summary>
    public override string DisplayStr { get => SpeakerName; }
}
