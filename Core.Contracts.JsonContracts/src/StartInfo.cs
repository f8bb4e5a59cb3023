/*
 * Holds two strings: a file name and GPName.
 */
namespace Core.Contracts.JsonContracts
{
    public class StartInfo
    {
       public string FileName { get; set; }

        public string GPName { get; set; }
    }
}
