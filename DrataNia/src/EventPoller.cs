using System;
using System.Timers;

namespace DrataNia
{
    /// <summary>
    /// Collapses bursts of file change notifications into single configuration change events, at
    /// most one per 500 ms.
    /// </summary>
    internal class EventPoller
    {
        /// <summary>
        /// Amount of time to quiesce before sending new event to listners.
        /// Every next event received withing the quiesce window resets
        /// the quiesce timer.
        /// </summary>
        const int QUIESCE_TIME_MS = 500;

        static TimeSpan quiesceTime = TimeSpan.FromMilliseconds(QUIESCE_TIME_MS);

        /// <summary>
        /// Time of the last event actually fired; MinValue lets the first notification fire at
        /// once.
        /// </summary>
        static DateTime lastEvent = DateTime.MinValue;
        static object syncObject = new Object();

        /// <summary>
        /// Set when a notification arrived too soon after the last fired event and still has to be
        /// delivered by the poll timer.
        /// </summary>
        static bool doFire = false;

        // Timer is quiesce event timer (500)
        static System.Timers.Timer eventPollTimer = null;

        static HpAppLog log = new HpAppLog("EventPoller");

        static public void Start()
        {
            // Only the first call creates the timer; later calls do nothing.
            if (eventPollTimer == null)
            {
                eventPollTimer = new Timer();
                eventPollTimer.Interval = QUIESCE_TIME_MS;
                eventPollTimer.Elapsed += new ElapsedEventHandler(eventPollTimer_Elapsed);
                eventPollTimer.AutoReset = true;

                eventPollTimer.Start();
            }
        }

        /// <summary>
        /// Called every 500 milliseconds to fire a change event if a file system watch
        /// has occured withing the last period, and the configuration has been quiesced.
        /// </summary>
        static void eventPollTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            lock (syncObject)
            {
                // Fires only if a delayed notification is pending; FireChangeEvent may delay it
                // again if 500 ms have not yet passed.
                if (doFire)
                {
                    log.Debug("pollEventTrigger firing event");
                    FireChangeEvent();
                }
            }
        }

        public static void FireChangeEvent()
        {
            // To avoid quiesce timer being fired the same second - error on a side
            // of quiecing for 1 cycle more.
            lock (syncObject)
            {
                DateTime now = DateTime.UtcNow;
                // Example: an event fires at 0 ms; a change at 200 ms only sets doFire; the first
                // timer tick later than 500 ms fires once for it.
                if (now > lastEvent + quiesceTime)
                {
                    log.Debug("FireChangeEvent");
                    ConfigChangeSource.FireEvent("IniFileWatcher");
                    // The window counts from the last fired event, not from the last notification
                    // received.
                    lastEvent = now;
                    doFire = false;
                }
                else
                {
                    log.Debug("Delaying event");
                    doFire = true;
                }
            }
        }
    }
}
