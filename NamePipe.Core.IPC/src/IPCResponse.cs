using Newtonsoft.Json.Linq;

namespace NamePipe.Core.IPC;

/// <summary>
/// One reply of the helper; Data is the JSON the command returned, or null.
/// </summary>
public class IPCResponse
{
    public bool Success { get; set; }
    public string ErrorMessage { get; set; }
    public JToken Data { get; set; }

    /// <summary>
    /// Yields default(T) when the reply carries no data, e.g. after a failure.
    /// </summary>
    public T GetData<T>() => Data == null || Data.Type == JTokenType.Null ? default : Data.ToObject<T>();
}
