/*
 * Queues configuration change notifications and hands them to registered listeners from a
 * background timer. FireEvent adds a source to the queue. The first AddConfigChangeListener call
 * creates a System.Threading.Timer that runs Tick every 500 ms, starting after 5 seconds. Tick
 * wraps the oldest queued source in a ConfigChangeEvent and passes it to each listener. The
 * listener list, the queue and the timer are all static and guarded by one lock on the listener
 * list, so sources fired before any listener exists wait in the queue until the timer starts.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace DrataNia
{
    /// <summary>
    /// Collects configuration change notifications and delivers them
    /// to the registered listeners from a periodic timer.
    /// </summary>
    internal class ConfigChangeSource
    {
        /// <summary>
        /// Also the lock object for the queue and the timer field, so every member uses this same
        /// monitor.
        /// </summary>
        private static List<IConfigChangeListener> listeners = new List<IConfigChangeListener>();
        private static Queue<object> eventSources = new Queue<object>();
        private static Timer eventTimer = null;
        private static HpAppLog log = new HpAppLog("ConfigChangeSource");

        /// <summary>
        /// Called every 500 milliseconds; delivers one event to all listeners
        /// if any change was queued and drops the rest of the queue.
        /// </summary>
        private static void Tick(object state)
        {
            lock (listeners)
            {
                if (eventSources.Count > 0)
                {
                    ConfigChangeEvent changeEvent = new ConfigChangeEvent(eventSources.Dequeue());
                    // Listeners run while the lock is held; because Monitor is reentrant, a
                    // listener may add or remove listeners from inside ConfigChanged, and the
                    // array copy keeps that from breaking the loop.
                    foreach (IConfigChangeListener listener in listeners.ToArray())
                    {
                        try
                        {
                            // Exceptions are caught per listener so a failing listener neither
                            // skips the rest nor escapes onto the timer thread.
                            listener.ConfigChanged(changeEvent);
                        }
                        catch (Exception ex)
                        {
                            log.Debug("Exception on ConfigChanged()", ex);
                        }
                    }
                    eventSources.Clear();
                }
            }
        }

        public static void AddConfigChangeListener(IConfigChangeListener ccl)
        {
            lock (listeners)
            {
                if (eventTimer == null)
                {
                    log.Debug("Initialize 500ms. timer, starting in 5 seconds");
                    eventTimer = new Timer(new TimerCallback(Tick), null, 5000, 500);
                }
                // The caller's stack trace is appended only when DebugLevel is above 1.
                log.Debug("Add listener " + ccl.ToString() + (log.DebugLevel > 1 ? "\n" + new StackTrace(true).ToString() : String.Empty));
                // Duplicates are allowed, so a listener added twice receives each event twice.
                listeners.Add(ccl);
            }
        }

        public static void RemoveConfigChangeListener(IConfigChangeListener ccl)
        {
            lock (listeners)
            {
                log.Debug("Remove listener " + ccl.ToString() + (log.DebugLevel > 1 ? "\n" + new StackTrace(true).ToString() : String.Empty));
                listeners.Remove(ccl);
            }
        }

        public static void FireEvent(object source)
        {
            lock (listeners)
            {
                if (log.DebugLevel > 1)
                {
                    StackTrace trace = new StackTrace(true);
                    StackFrame frame = trace.GetFrame(1);
                    // Frame 1 is the method that called FireEvent.
                    log.Debug("FireEvent(" + source.ToString() + ") from " + frame.GetMethod().Name);
                }
                eventSources.Enqueue(source);
            }
        }
    }
}
