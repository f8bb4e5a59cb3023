/*
 * Holds a speaker's display name and an integer volume.
 */
namespace Core.Contracts.JsonContracts;

public class SpeakerJson
{
    public int Volume { get; set; }

    public string DisplayName { get; set; }
}
