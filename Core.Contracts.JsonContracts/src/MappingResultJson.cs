/*
 * Reports an operation's outcome as a success flag with an error string. MappingResultJson also
 * returns the mapping contract with its duplex mode and name.
 */
namespace Core.Contracts.JsonContracts
{
    public class MappingResultJson
    {
        public bool WasSuccessful { get; set; }
        public string Error  { get; set; }

        public MappingContractJson MappingContract { get; set; }
    }

    public class ResultJson
    {
        public bool WasSuccessful { get; set; }
        public string Error { get; set; }
    }

    public class MappingContractJson
    {
        public int DuplexMode { get; set; }
        public string Name { get; set; }
    }
}
