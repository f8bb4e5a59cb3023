/*
 * Carries an audio command: a mapping name plus a frequency that defaults to 30.
 */
namespace Core.Contracts.JsonContracts;

public class AudioCommandJson
{
    public string MappingName { get; set; }
    public int Freq { get; set; } = 30;
}
