/*
 * Looks up values by key in the application resource tree through Application.TryFindResource, so
 * results follow whichever language and theme dictionaries are currently merged. Exceptions from a
 * lookup are caught and logged as trace warnings through WriteError instead of reaching the
 * caller, and each getter then returns its own fallback value.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Diagnostics;

namespace Resource.Utilities
{
    /// <summary>
    /// get resource in ResourceDictionary
    /// </summary>
    public static class ResourceManager
    {
        /// <summary>
        /// get string of resource with the key
        /// </summary>
        /// <param name="rescourceKey"></param>
        /// <returns></returns>
        public static string GetResourceValue(string rescourceKey)
        {
            // A null or empty key returns "" without a lookup. Any other key with no resource, or
            // one whose text is empty, returns the key itself: a missing "Btn_Ok" returns
            // "Btn_Ok".
            string value = "";
            if (!string.IsNullOrEmpty(rescourceKey))
            {
                try
                {
                    // Non-string resources are turned into text by ToString, e.g. a
                    // SolidColorBrush yields its color string.
                    value = Application.Current?.TryFindResource(rescourceKey)?.ToString();
                }
                catch (Exception e)
                {
                    WriteError(rescourceKey, e.Message);
                }

                if (string.IsNullOrEmpty(value)) { value = rescourceKey; }
            }
            return value;
        }

        public static object GetResourceObject(string rescourceKey)
        {
            object resource = null;
            if (!string.IsNullOrEmpty(rescourceKey))
            {
                try
                {
                    // Returns null when Application.Current is null, the key is missing, or the
                    // lookup throws.
                    resource = Application.Current?.TryFindResource(rescourceKey);
                }
                catch (Exception e)
                {
                    WriteError(rescourceKey, e.Message);
                }
            }
            return resource;
        }

        /// <summary>
        /// get bitmapsource of resource with the key
        /// </summary>
        /// <param name="rescourceKey"></param>
        /// <returns></returns>
        public static BitmapSource GetImageSourceValue(string rescourceKey)
        {
            BitmapSource bmap = null;
            if (!string.IsNullOrEmpty(rescourceKey))
            {
                try
                {
                    bmap = Application.Current?.TryFindResource(rescourceKey) as BitmapSource;
                }
                catch (Exception e)
                {
                    WriteError(rescourceKey, e.Message);
                }
            }
            return bmap;
        }

        /// <summary>
        /// Returns null when the resource is missing or is not of type T.
        /// </summary>
        public static T GetImageSourceValue<T>(string rescourceKey) where T : ImageSource => GetResourceObject(rescourceKey) as T;

        /// <summary>
        /// get ImageSource
        /// </summary>
        /// <param name="rescourceKey"></param>
        /// <returns></returns>
        public static ImageSource GetResourceImageValue(string rescourceKey) 
        {
            var result = GetResourceObject(rescourceKey);
            if (result is ImageSource imageSource) {
                return imageSource;
            }
            // Also logged for an empty or missing key, because GetResourceObject returns null in
            // both cases.
            Trace.TraceWarning($"the resource <{rescourceKey}> is not ImageSource");
            return null;
        }

        /// <summary>
        /// get brush of resource with the key
        /// </summary>
        /// <param name="rescourceKey"></param>
        /// <returns></returns>
        public static Brush GetBrushValue(string rescourceKey)
        {
            // Transparent comes back only for a null or empty key. For any other key, a missing
            // resource or a non-brush makes the as-cast give null.
            Brush brush = Brushes.Transparent;
            if (!string.IsNullOrEmpty(rescourceKey))
            {
                try
                {
                    brush = Application.Current?.TryFindResource(rescourceKey) as Brush;
                }
                catch (Exception e)
                {
                    WriteError(rescourceKey, e.Message);
                }
            }
            return brush;
        }

        /// <summary>
        /// write error for debugging
        /// </summary>
        /// <param name="key"></param>
        /// <param name="message"></param>
        private static void WriteError(string key, string message)
        {
            Trace.TraceWarning($"resource key <{key}> is not exists, message: {message}.");
        }
    }
}
