/*
 * Wraps a FileSystemWatcher and funnels its created, changed, deleted, renamed and error
 * notifications into one EventChanged event tagged with a WatchChangeType. The parameterised
 * WatchStart tears down any previous watcher and builds a fresh one, while the parameterless
 * WatchStart and WatchStop only toggle event raising on the watcher already built. Dispose
 * detaches and releases it, after which only the parameterised WatchStart can watch again.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace Utilities.FileOperation
{
    public class FileWatcher
    {
        /// <summary>
        /// Null until the parameterised WatchStart succeeds, and again after Dispose; every other
        /// member checks for null before use.
        /// </summary>
        private FileSystemWatcher watcher;
        /// <summary>
        /// Subscribers receive the original sender and event args, which are null when the error
        /// comes from WatchStart itself.
        /// </summary>
        public event Action<object, EventArgs, WatchChangeType> EventChanged;
        public void WatchStart()
        {
            // With no configured watcher this does nothing rather than creating one.
            if (watcher != null)
            {
                watcher.EnableRaisingEvents = true;
            }
        }
        public bool WatchStart(string folderPath, string fileType, bool isEnabledEventRaising, bool isIncludeChildeFolder, NotifyFilters notifyFilters)
        {
            bool result = false;
            try
            {
                // Handlers are detached from the old watcher before disposal so it can no longer
                // raise EventChanged alongside the new one.
                if (watcher != null)
                {
                    (watcher).Created -= Watcher_Created;
                    (watcher).Changed -= Watcher_Changed;
                    (watcher).Deleted -= Watcher_Deleted;
                    (watcher).Renamed -= Watcher_Renamed;
                    (watcher).Error -= Watcher_Error;
                    watcher.EnableRaisingEvents = false;
                    watcher.Dispose();
                    watcher = null;
                }
                // BeginInit defers applying settings until EndInit, so enabling events before Path
                // is set does not start watching an unset folder.
                watcher = new FileSystemWatcher();
                (watcher).BeginInit();
                // A null or empty fileType keeps the watcher's default filter, which matches all
                // files.
                if (!string.IsNullOrEmpty(fileType))
                {
                    (watcher).Filter = fileType;
                }
                (watcher).IncludeSubdirectories = isIncludeChildeFolder;
                (watcher).EnableRaisingEvents = isEnabledEventRaising;
                (watcher).NotifyFilter = notifyFilters;
                (watcher).Path = folderPath;
                (watcher).Created += Watcher_Created;
                (watcher).Changed += Watcher_Changed;
                (watcher).Deleted += Watcher_Deleted;
                (watcher).Error += Watcher_Error;
                (watcher).Renamed += Watcher_Renamed;
                (watcher).EndInit();
                result = true;
            }
            catch (Exception ex)
            {
                Trace.TraceError("File watch error: " + ex.Message);
                // Configuration failures, such as an invalid folder path, surface here as an Error
                // notification and a false result instead of an exception.
                EventChanged?.Invoke(null, null, WatchChangeType.Error);
            }
            return result;
        }
        private void Watcher_Renamed(object sender, RenamedEventArgs e)
        {
            EventChanged?.Invoke(sender, e, WatchChangeType.Rename);
        }
        private void Watcher_Error(object sender, ErrorEventArgs e)
        {
            EventChanged?.Invoke(sender, e, WatchChangeType.Error);
        }
        private void Watcher_Deleted(object sender, FileSystemEventArgs e)
        {
            EventChanged?.Invoke(sender, e, WatchChangeType.Deleted);
        }
        private void Watcher_Changed(object sender, FileSystemEventArgs e)
        {
            EventChanged?.Invoke(sender, e, WatchChangeType.Changed);
        }
        private void Watcher_Created(object sender, FileSystemEventArgs e)
        {
            EventChanged?.Invoke(sender, e, WatchChangeType.Created);
        }
        /// <summary>
        /// The configuration is kept, so the parameterless WatchStart can resume watching the same
        /// folder.
        /// </summary>
        public void WatchStop()
        {
            if (watcher != null)
            {
                (watcher).EnableRaisingEvents = false;
            }
        }
        public void Dispose()
        {
            if (watcher != null)
            {
                // Raising is turned off before handlers are removed so no notification arrives
                // mid-teardown.
                watcher.EnableRaisingEvents = false;
                (watcher).Created -= Watcher_Created;
                (watcher).Changed -= Watcher_Changed;
                (watcher).Deleted -= Watcher_Deleted;
                (watcher).Renamed -= Watcher_Renamed;
                (watcher).Error -= Watcher_Error;
                watcher.Dispose();
                watcher = null;
            }
        }
    }
}
