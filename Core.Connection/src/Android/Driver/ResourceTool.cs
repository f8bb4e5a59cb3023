/*
 * Copies resources embedded in this assembly to disk or into byte arrays. ReleaseResource looks
 * names up under the fixed prefix "Core.Connection.Android.Resources.", while ReadResource builds
 * its prefix from the executing assembly's name. Both return through GetResourceFileBytes, which
 * returns null when no resource has that name.
 */
using System.IO;
using System.Reflection;

namespace Core.Connection.Android.Driver
{
    internal static class ResourceTool
    {
        /// <summary>
        /// Creates the parent folder first. If the resource is missing or empty, no file is written
        /// and an existing file at releasePath is left as it was. FileMode.Create overwrites
        /// otherwise.
        /// </summary>
        public static void ReleaseResource(string sourceName, string releasePath)
        {
            string fullName = Directory.GetParent(releasePath).FullName;
            Directory.CreateDirectory(fullName);
            byte[] resourceFileBytes = GetResourceFileBytes("Core.Connection.Android.Resources." + sourceName);
            if (resourceFileBytes != null && resourceFileBytes.Length > 0)
            {
                using (FileStream fileStream = new FileStream(releasePath, FileMode.Create, FileAccess.ReadWrite))
                {
                    var binaryWriter = new BinaryWriter(fileStream);
                    binaryWriter.Write(resourceFileBytes);
                    binaryWriter.Close();
                    binaryWriter.Dispose();
                }
            }
        }

        public static byte[] ReadResource(string sourceName)
        {
            string url = Assembly.GetExecutingAssembly().GetName().Name + ".Resources." + sourceName;
            return GetResourceFileBytes(url);
        }

        private static byte[] GetResourceFileBytes(string resourceUrl)
        {
            Stream manifestResourceStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceUrl);
            if (manifestResourceStream == null)
            {
                return null;
            }
            // The buffer is sized from the full stream length and filled with a single Read call.
            int length = (int)manifestResourceStream.Length;
            byte[] bytes = new byte[length];
            manifestResourceStream.Read(bytes, 0, length);
            manifestResourceStream.Close();
            manifestResourceStream.Dispose();
            return bytes;
        }
    }
}
