/*
 * Copies resources out of an assembly manifest or the WPF application's resources into files or
 * byte arrays. The manifest helpers open a stream by resource name and hand it to FileTool to read
 * and save; ReleasingResourcesList keeps files already present, while ReleasingResources replaces
 * the target. The temp-file helpers accept several resource forms, or resolve an image from
 * Application.Current.Resources, copy its stream to a new file in the temp folder and return that
 * path. ExtractImageSourceToTemp needs a running WPF Application, since it reads
 * Application.Current.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Resources;
using Utilities.Extensions;
using Utilities.FileOperation;

namespace Utilities.EmbeddedResources
{
    public static class EmbeddedResourcesTool
    {
        /// <summary>  释放资源文件
        /// </summary>
        /// <param name="assembly">资源所在的 Assembly</param>
        /// <param name="sourceSaveFolderPath">资源在 应用程序和资源文件 中的位置</param>
        /// <param name="targetSaveFolderPath">资源在存储文件夹的位置</param>
        /// <param name="fileNames">资源文件名</param>
        public static void ReleasingResourcesList(Assembly assembly,
            string sourceSaveFolderPath, string targetSaveFolderPath, List<string> fileNames)
        {
            // A null list does nothing, not even create the folder.
            if (fileNames == null)
                return;

            // CreateDirectory does nothing when the folder already exists, and creates missing
            // parent folders.
            Directory.CreateDirectory(targetSaveFolderPath);

            foreach (var fileName in fileNames)
            {
                // Existing files are left untouched, so a changed resource is not released over an
                // older copy.
                if (!StringExtension.Combine(targetSaveFolderPath, fileName).IsExistsFile())
                {
                    // Manifest resource names are dotted, e.g. "App.Assets" + "." + "logo.png"
                    // gives "App.Assets.logo.png"; a name that matches nothing yields a null
                    // stream and the file is skipped without notice.
                    var sourcePath = sourceSaveFolderPath + "." + fileName;
                    using var ms = assembly?.GetManifestResourceStream(sourcePath);
                    if (ms != null)
                    {
                        var buff = FileTool.ReadStream(ms);
                        FileTool.SaveFile(StringExtension.Combine(targetSaveFolderPath, fileName), buff);
                        ms.Dispose();
                    }
                }
            }
        }

        /// <summary>  释放资源文件
        /// </summary>
        /// <param name="assembly">资源所在的 Assembly</param>
        /// <param name="sourcePath">资源在 应用程序和资源文件 中的位置</param>
        /// <param name="releasePath">资源文件所释放的目标位置</param>
        public static bool ReleasingResources(Assembly assembly,
            string sourcePath, string releasePath)
        {
            bool result = false;
            using Stream ms = assembly?.GetManifestResourceStream(sourcePath);
            if (ms != null)
            {
                // The target is written only when FileTool.DeleteFile reports success; otherwise
                // result stays false and the old file is kept.
                if (FileTool.DeleteFile(releasePath))
                {
                    var buff = FileTool.ReadStream(ms);
                    result = FileTool.SaveFile(releasePath, buff);
                    ms.Dispose();
                }
            }
            else
            {
                Trace.TraceInformation("the resource of <" + sourcePath + "> is not exists");
            }
            return result;
        }


        public static byte[] GetResourceByte(Assembly assembly, string sourcePath)
        {
            using Stream ms = assembly?.GetManifestResourceStream(sourcePath);
            // Null when the assembly is null or the name matches no resource.
            return ms != null ? FileTool.ReadStream(ms) : null;
        }


        public static string ExtractResourceByKeyToTemp(object resource, string defaultExtension = ".bin")
        {
            Stream stream = null;

            // Cases are tried in order; a string reaches the last case only as a URI candidate,
            // and one that TryCreate rejects, or a null resource, falls to default and throws.
            switch (resource)
            {
                case Uri uri:
                    stream = System.Windows.Application.GetResourceStream(uri)?.Stream;
                    break;
                case StreamResourceInfo streamInfo:
                    stream = streamInfo.Stream;
                    break;
                case byte[] buffer:
                    stream = new MemoryStream(buffer);
                    break;
                case string name when Uri.TryCreate(name, UriKind.RelativeOrAbsolute, out var resourceUri):
                    stream = System.Windows.Application.GetResourceStream(resourceUri)?.Stream;
                    break;
                default:
                    throw new NotSupportedException("不支持的资源类型: " + resource?.GetType().Name);
            }

            // Reached when a URI lookup yields no stream.
            if (stream == null)
                throw new IOException("资源流为 null，无法提取");

            // GetTempFileName creates an empty .tmp file; the data goes to that path with its
            // extension swapped, e.g. tmpA1B2.tmp becomes tmpA1B2.bin, and FileMode.Create
            // overwrites any file already there.
            var extension = Path.ChangeExtension(Path.GetTempFileName(), defaultExtension);

            using (var outputFile = new FileStream(extension, FileMode.Create, FileAccess.Write))
            {
                stream.CopyTo(outputFile);
            }

            return extension;
        }

        /// <summary>
        /// 导出程序资源中的图片（支持外部 + 内嵌资源）
        /// </summary>
        public static string ExtractImageSourceToTemp(object key)
        {
            // The key must exist and hold a BitmapFrame; each failure raises a different exception
            // type.
            if (!Application.Current.Resources.Contains(key))
                throw new ArgumentException($"资源键 '{key}' 不存在。");

            var imageResource = Application.Current.Resources[key] as BitmapFrame;
            if (imageResource == null)
                throw new InvalidCastException($"资源 '{key}' 不是 BitmapImage 类型。");

            if (imageResource.Decoder == null)
                throw new InvalidOperationException("BitmapImage 的 UriSource 为空，无法提取。");

            // The first frame's BaseUri tells where the image came from and selects one of the
            // three branches below.
            var sourceUri = imageResource.Decoder.Frames[0].BaseUri;

            if (!sourceUri.IsAbsoluteUri || sourceUri.Scheme == "pack")
            {
                // 补全 pack URI（如果是相对名）
                if (!sourceUri.IsAbsoluteUri)
                    sourceUri = new Uri("pack://application:,,,/" + sourceUri.ToString().TrimStart('/'), UriKind.Absolute);

                // Relative and pack URIs are read from the application's resources and copied out;
                // the temp file keeps the source's extension, e.g. "/Images/a.png" gives a .png
                // file.
                var resourceStream = Application.GetResourceStream(sourceUri);
                if (resourceStream?.Stream == null)
                    throw new FileNotFoundException("无法读取资源流：" + sourceUri);

                string ext = Path.GetExtension(sourceUri.ToString()) ?? ".img";
                string tempPath = Path.ChangeExtension(Path.GetTempFileName(), ext);

                using var fs = new FileStream(tempPath, FileMode.Create, FileAccess.Write);
                resourceStream.Stream.CopyTo(fs);

                return tempPath;
            }
            else if (sourceUri.IsFile)
            {
                // A file URI is returned as its local path without copying, so the caller gets the
                // original file, not a temporary one.
                return sourceUri.LocalPath;
            }
            else
            {
                // Other absolute schemes, such as http, are rejected.
                throw new NotSupportedException($"不支持的 URI 类型: {sourceUri}");
            }
        }
    }
}
