/*
 * Wraps Newtonsoft.Json so that conversion failures become null or default values instead of
 * exceptions. Each failure is reported as a Trace warning. A static constructor first makes sure
 * the library file sits beside the application, copying it from an embedded resource when it is
 * absent. The parameterless overloads build settings that ignore nulls and then delegate to the
 * overloads that take settings. CloneByJson chains SerializeObject and DeserializeObject to make a
 * deep copy.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using Newtonsoft.Json;

namespace Core.Json
{
public static class calriVioJsonConvert
{
    /// <summary>
    /// Runs once before any member is first used. The DLL is written only when no file of that name
    /// exists in the base directory and the resource is found, so a missing resource leaves nothing
    /// on disk.
    /// </summary>
    static calriVioJsonConvert()
    {
        var libPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Newtonsoft.Json.dll");
        if (File.Exists(libPath) == false)
        {
            var resourceName = "Core.Json.Resource.Newtonsoft.Json.dll";
            var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName);
            if (stream != null)
            {
                var bytes = new byte[stream.Length];
                stream.Read(bytes, 0, (int)stream.Length);
                using (var f = new FileStream(libPath, FileMode.Create))
                {
                    f.Write(bytes, 0, bytes.Length);
                }
                stream.Dispose();
            }
        }
    }

    /// <summary>
    /// Ignoring nulls means a JSON property whose value is null leaves the matching member at its
    /// constructed value rather than overwriting it.
    /// </summary>
    public static T DeserializeObject<T>(string str)
    {
        var settings = new JsonSerializerSettings
        {
            NullValueHandling = NullValueHandling.Ignore
        };
        return DeserializeObject<T>(str, settings);
    }

    public static object DeserializeObject(string str, Type targetType)
    {
        var settings = new JsonSerializerSettings
        {
            NullValueHandling = NullValueHandling.Ignore
        };
        return DeserializeObject(str, targetType, settings);
    }

    /// <summary>
    /// Empty input and any exception both give null, so callers cannot tell a parse failure from
    /// JSON that was simply null.
    /// </summary>
    public static object DeserializeObject(string str, Type targetType, JsonSerializerSettings settings)
    {
        try
        {
            if (string.IsNullOrEmpty(str))
            {
                return null;
            }
            return JsonConvert.DeserializeObject(str, targetType, settings);
        }
        catch (Exception e)
        {
            Trace.TraceWarning($"deserialize string exception: {e}");
            return null;
        }
    }

    /// <summary>
    /// The failure result is default(T), so a value type such as int yields 0 rather than null.
    /// </summary>
    public static T DeserializeObject<T>(string str, JsonSerializerSettings settings)
    {
        try
        {
            if (string.IsNullOrEmpty(str))
            {
                return default(T);
            }
            return JsonConvert.DeserializeObject<T>(str, settings);
        }
        catch (Exception e)
        {
            Trace.TraceWarning($"deserialize string exception: {e}");
            return default(T);
        }
    }

    /// <summary>
    /// For example, "[1,2]" with T as int gives a list of two elements, while "" or malformed text
    /// gives null.
    /// </summary>
    public static List<T> DeserializeObjectList<T>(string str)
    {
        try
        {
            if (string.IsNullOrEmpty(str))
            {
                return null;
            }
            var settings = new JsonSerializerSettings
            {
                NullValueHandling = NullValueHandling.Ignore
            };
            return JsonConvert.DeserializeObject<List<T>>(str, settings);
        }
        catch (Exception e)
        {
            Trace.TraceWarning($"deserialize string exception: {e}");
            return null;
        }
    }

    /// <summary>
    /// A null object gives "" rather than "null". Without settings, output is indented and
    /// reference loops are skipped instead of throwing. After an exception, "" is returned.
    /// </summary>
    public static string SerializeObject(object serializerObject,
        JsonSerializerSettings setting = null)
    {
        var result = "";
        try
        {
            if (serializerObject == null)
            {
                return result;
            }
            JsonSerializerSettings temp;
            if (setting == null) 
            {
                temp = new JsonSerializerSettings
                {
                    NullValueHandling = NullValueHandling.Ignore,
                    Formatting = Formatting.Indented,
                    ReferenceLoopHandling = ReferenceLoopHandling.Ignore
                };
            }
            else 
            {
                temp = setting;
            }
            result = JsonConvert.SerializeObject(serializerObject, temp);
        }
        catch (Exception e)
        {
            Trace.TraceWarning($"serialize exception: {e}");   
        }
        return result;
    }

    /// <summary>
    /// The source is always serialized with SerializeObject's default settings, so setting applies
    /// only when reading the copy back. A null source serializes to "", which deserializes to null.
    /// </summary>
    public static T CloneByJson<T>(T source, JsonSerializerSettings setting) where T : class
    {
        var serializeObjectString = SerializeObject(source);
        return serializeObjectString == null ? default(T) : DeserializeObject<T>(serializeObjectString, setting);
    }
}
}
