/*
 * Provides one shared downloader that fetches remote activity resources into a given folder.
 * Callers reach it through the lazily built Instance singleton. DownloadFile names each local file
 * with FileTool.GetStringMD5 of the URL, creates the folder if needed and returns the local path.
 * ActiceModelBase calls it for every image asset it caches.
 */
using Core.Downloader.Business;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using Core.GA4Tracing;
using Utilities.FileOperation;
using VidHacker_Common.Model.Active;

namespace VidHacker_Common.Utilities.Active
{
    public class ActiveBuilder
    {
        private static ActiveBuilder _instance;
        static object _lockInit = new object();

        /// <summary>
        /// The single Downloader reused by every DownloadFile call, since only one ActiveBuilder is
        /// ever built.
        /// </summary>
        private Downloader webClient;
        protected IGA4Service _gA4;
        public readonly String Secret_key = "YOUR_SECRET_KEY";


        private ActiveBuilder()
        {
            webClient = new Downloader();
        }

        public static ActiveBuilder Instance
        {
            get
            {
                // Double-checked locking: the outer test skips the lock once the instance exists,
                // and the inner test stops two threads that both passed the outer test from each
                // building an instance.
                if (_instance == null)
                {
                    lock (_lockInit)
                    {
                        if (_instance == null)
                        {
                            _instance = new ActiveBuilder();
                        }
                    }
                }
                return _instance;
            }
        }

        public List<ActiveModel> GetActive(int activeType)
        {

            return new List<ActiveModel>();
        }

        /// <summary>
        /// 远程资源下载
        /// </summary>
        /// <param name="url"></param>
        /// <param name="path"></param>
        /// <returns></returns>
        internal String DownloadFile(string url, string path)
        {
            // The local name comes from the URL alone, not from the remote file's own name.
            string fileName = FileTool.GetStringMD5(url);
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }

            string filePath = Path.Combine(path, fileName);
            try
            {
                // Downloads only when nothing exists at the target path yet.
                if (!File.Exists(filePath))
                {
                    webClient.Download(url, filePath);
                }
                else
                {
                    if (Path.GetFileName(filePath) != fileName)
                    {
                        if (File.Exists(filePath))
                        {
                            File.Delete(filePath);
                        }
                        webClient.Download(url, filePath);
                    }
                }
            }
            catch (Exception ex)
            {
                // Download failures are only traced. The computed path is still returned, so a
                // caller may receive a path where no file exists.
                Trace.TraceInformation(ex.Message);
            }

            return filePath;
        }

    }
}
