/*
 * Carries a stop command whose single flag marks it as a cancel.
 */
namespace Core.Contracts.JsonContracts;

public class StopCommandJson
{
    public bool cancel { get; set; }
}
