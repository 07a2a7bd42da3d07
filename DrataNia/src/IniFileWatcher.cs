using System;
using System.Collections;
using System.Diagnostics;
using System.IO;

namespace DrataNia
{
    /// <summary>
    /// This class started as an IniFile class that could be used to read and write
    /// regisdtry-like strings. When configuration refresh mechanism was agreed uppon
    /// most of the reader/writer functions of this class were removed and this calss
    /// left to be used to notify subscribes of configuration changes only.
    /// </summary>
    public class IniFileWatcher
    {
        /// <summary>
        /// Shared by all instances: one FileSystemWatcher per file name string, with a count of
        /// instances using it.
        /// </summary>
        private static Hashtable watchers;
        private static Hashtable watchCounters;

        private static HpAppLog log;
        private static object initLock = new object();

        private string fileName = null;

        /// <summary>The class constructor.</summary>
        /// <param name="watchFileName">The file to watch for changes.</param>
        public IniFileWatcher(String watchFileName)
        {
            // Tables are created, and the poller started, on the first construction only.
            lock (initLock)
            {
                if (watchers == null)
                {
                    log = new HpAppLog("IniFileWatcher");

                    log.Debug("Initialize watcher table");

                    watchers = new Hashtable(10);
                    watchCounters = new Hashtable(10);

                    EventPoller.Start();
                }
            }

            fileName = watchFileName;


            lock (watchers)
            {
                // Names are compared as exact strings, so two spellings of the same path get
                // separate watchers.
                if (watchCounters.ContainsKey(fileName))
                {
                    int i = (int)watchCounters[fileName];
                    i++;
                    watchCounters[fileName] = i;

                    log.Debug("Add another watcher for " + fileName + " (" + i + ")");

                    return;
                }

                log.Debug("Add first watcher for " + fileName);

                // A bare file name gives an empty directory, which FileSystemWatcher rejects. The
                // catch below then leaves the file unwatched.
                string path = Path.GetDirectoryName(fileName);
                string fname = Path.GetFileName(fileName);


                FileSystemWatcher fsw = null;
                try
                {
                    fsw = new FileSystemWatcher(path, fname);

                    // Only changes to the last write time raise events.
                    fsw.NotifyFilter = NotifyFilters.LastWrite;

                    // Add event handler.
                    fsw.Changed += new FileSystemEventHandler(fw_Changed);

                    // Begin watching.

                    watchers.Add(fileName, fsw);
                    watchCounters.Add(fileName, 1);
                    // Events start only after both table entries exist.
                    fsw.EnableRaisingEvents = true;
                }
                catch (Exception ex)
                {
                    log.Debug("Exception creating watcher for " + fileName, ex);

                    // Entries are removed on failure, so a later instance for the same file tries
                    // again from scratch.
                    if (fsw != null)
                    {
                        fsw.Dispose();
                        fsw = null;
                    }

                    // remove entries from dictionaries if created
                    if (watchers.ContainsKey(fileName))
                    {
                        watchers.Remove(fileName);
                    }
                    if (watchCounters.ContainsKey(fileName))
                    {
                        watchCounters.Remove(fileName);
                    }
                }
            }

        }

        /// <summary>
        /// Triggered by FSW notification of configuration change.
        /// Fires an event.
        /// </summary>
        private static void fw_Changed(Object sender, FileSystemEventArgs e)
        {
            // A single save can raise several Changed events; the poller merges them into one
            // configuration change event.
            EventPoller.FireChangeEvent();
        }

        /// <summary>
        /// Guards against decrementing the shared count more than once per instance.
        /// </summary>
        private bool disposed = false;

        /// <summary>
        /// Called by user to free file watcher resources. Notir
        /// that finalized uses the same Dispose function to 
        /// make sure resources are freed if user forgets to do it.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases the managed (if disposing==true) and unmanaged resources
        /// used by this instance.
        /// </summary>
        /// <param name="disposing"></param>
        private void Dispose(bool disposing)
        {
            if (!disposed)
            {
                // The finalizer passes false, so the shared count drops only on an explicit
                // Dispose call.
                if (disposing)
                {
                    // Here is where we get rid of FileSystemWatcher

                    // Check WatchCounter for this file. Subtract one, and
                    // delete FileSystemWatcher if counter=0
                    lock (watchers)
                    {
                        if (watchCounters.ContainsKey(fileName))
                        {
                            int i = (int)watchCounters[fileName];
                            i--;

                            watchCounters[fileName] = i;

                            if (i>0)
                                log.Debug("Remove a watcher for " + fileName + " (" + i + " left)");

                            // The watcher is stopped and disposed only when the last instance
                            // using this file name is disposed.
                            if (i == 0)
                            {
                                log.Debug("Disposing watcher for " + fileName);

                                FileSystemWatcher fsw = (FileSystemWatcher)watchers[fileName];

                                watchers.Remove(fileName);
                                watchCounters.Remove(fileName);

                                fsw.EnableRaisingEvents = false;
                                fsw.Dispose();
                                fsw=null;
                            }
                        }
                    }
                }
            }
            disposed = true;
        }

        /// <summary>
        /// Destructor makes sure all resources were released.
        /// </summary>
        ~IniFileWatcher()
        {
            // Does not touch the shared tables, since they are static and may be in use on other
            // threads.
            Dispose(false);
        }
    }
}
