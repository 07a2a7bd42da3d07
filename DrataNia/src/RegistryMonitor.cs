using System;
using System.Text;
using System.Threading;
using Microsoft.Win32;

namespace DrataNia
{
    /// <summary>
    /// Watches one key under HKEY_LOCAL_MACHINE and raises RegChanged when it changes. The registry gives no change
    /// notification here, so a background thread compares snapshots of the key at an interval:
    /// value names and values for Value, sub-key names for Key. The looks of all monitors are taken one at a time,
    /// and a look that is spoiled all the same (it throws, or reads a listed value back as null) counts as no look:
    /// it raises nothing and the next interval looks again.
    /// </summary>
    public class RegistryMonitor
    {
        private const int PollIntervalMs = 250;
        private static readonly object LookLock = new object();

        private RegistryKey registryKey;
        private RegChangeNotifyFilter regFilter = RegChangeNotifyFilter.Key | RegChangeNotifyFilter.Value;
        private Thread thread;
        private volatile bool stopping;
        private string last;

        public event EventHandler RegChanged;

        public RegistryMonitor(RegistryKey registryKey)
        {
            this.registryKey = registryKey;
        }

        public RegChangeNotifyFilter RegChangeNotifyFilter
        {
            get { return regFilter; }
            set { regFilter = value; }
        }

        public void Start()
        {
            if (thread != null)
                return;
            stopping = false;
            last = Snapshot();
            thread = new Thread(MonitorThread);
            thread.IsBackground = true;
            thread.Start();
        }

        public void Stop()
        {
            stopping = true;
            if (thread != null && thread != Thread.CurrentThread)
                thread.Join();
            thread = null;
        }

        /// <summary>
        /// The key is opened anew by name for each look: the registry here spoils a held handle
        /// once another handle of the same key is closed. Returns null for a spoiled look.
        /// </summary>
        private string Snapshot()
        {
            lock (LookLock)
            {
                try
                {
                    return Look();
                }
                catch (Exception)
                {
                    return null;
                }
            }
        }

        private string Look()
        {
            StringBuilder sb = new StringBuilder();
            string name = registryKey.Name;
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(name.Substring(name.IndexOf('\\') + 1)))
            {
                if (key == null)
                    return string.Empty;
                if ((regFilter & RegChangeNotifyFilter.Value) != 0)
                {
                    foreach (string valueName in key.GetValueNames())
                    {
                        object value = key.GetValue(valueName);
                        if (value == null)
                            return null;
                        Array array = value as Array;
                        sb.Append(valueName).Append('=');
                        if (array != null)
                        {
                            foreach (object item in array)
                                sb.Append(item).Append(',');
                        }
                        else
                        {
                            sb.Append(value);
                        }
                        sb.Append('\n');
                    }
                }
                if ((regFilter & RegChangeNotifyFilter.Key) != 0)
                {
                    foreach (string subKeyName in key.GetSubKeyNames())
                        sb.Append('\\').Append(subKeyName).Append('\n');
                }
            }
            return sb.ToString();
        }

        private void MonitorThread()
        {
            while (!stopping)
            {
                Thread.Sleep(PollIntervalMs);
                string current = Snapshot();
                if (last == null)
                    last = current;
                if (current != null && current != last && !stopping)
                {
                    last = current;
                    EventHandler handler = RegChanged;
                    if (handler != null)
                        handler(this, EventArgs.Empty);
                }
            }
        }
    }
}
