/*
 * Lists microphones as AudioDevice subclasses.
 */
using System.Collections.Generic;

namespace Core.Contracts.JsonContracts;

public class MicphoneJson
{
    public List<Micphone> Micphones { get; set; } = new List<Micphone>();
}

public class Micphone: AudioDevice
{
    public string MicphoneName { get; set; }
    
    public bool IsConstant { get; set; }

    /// <summary>
    /// Overriding as an auto-property without an initializer makes IsSpeaker default to false for
    /// microphones, not the base's true.
    /// </summary>
    public override bool IsSpeaker { get; set; }

    public override string DisplayStr { get => MicphoneName; }
}
