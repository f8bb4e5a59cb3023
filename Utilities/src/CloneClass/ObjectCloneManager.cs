/*
 * Deep-copies an object by serializing it to JSON and back, and returns default for a null source.
 */
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Unicode;

namespace Utilities.CloneClass
{
    /// <summary>
    /// copy all properties of object
    /// </summary>
    public static class ObjectCloneManager
    {
        /// <summary>
        /// deep copy
        /// </summary>
        public static T MemoryClone<T>(this T source)
        {
            if (object.ReferenceEquals(source, null))
            {
                return default(T);
            }
            // Serialization uses T's declared type, so only its public properties survive the
            // copy.
            var str = JsonSerializer.Serialize(source);
            return JsonSerializer.Deserialize<T>(str);
        }
    }
}
