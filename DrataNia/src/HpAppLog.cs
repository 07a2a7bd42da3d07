using System;
using System.Diagnostics;

namespace DrataNia
{
    /// <summary>A class for logging message/exception 
    /// events to the Application event/trace log.</summary>
    public class HpAppLog
    {
        private const string logName = "Application";
        private EventLog log;
        private int debugLevel;

        public int DebugLevel
        {
          get
          {
            return debugLevel;
          }
          set
          {
            debugLevel = value;
          }
        }

        private void loadDebugSetting()
        {
            // Read once per instance from the "Debug" value under the default subkey; 0 when the
            // value is missing or unreadable. Later registry changes are not seen unless
            // DebugLevel is set.
            debugLevel = RegistryHelper.GetIntValue("Debug", 0);
        }

        /// <summary>The class constructor.</summary>
        public HpAppLog() : this(null) 
        {
            loadDebugSetting();
        }

        /// <summary>
        /// Fallback event source, used when no source is given or the named one cannot be checked
        /// or registered.
        /// </summary>
        private string src = "MediaSmartServer";
        /// <summary>The class constructor.</summary>
        public HpAppLog(string source)
        {
            loadDebugSetting();
            try
            {
                if (source == null)
                {
                    source = src;
                }
                // Checking for or registering a source can throw SecurityException without
                // administrative rights. The catch then logs under the default source instead.
                if (!EventLog.SourceExists(source))
                {
                    EventLog.CreateEventSource(source, logName);
                }
                if (log == null)
                {
                    log = new EventLog(logName, ".", source);
                }
            }
            catch (System.Security.SecurityException)
            {
                log = new EventLog(logName, ".", src);
            }
        }

        /// <summary>Write an error event.</summary>
        /// <param name="message">The message logged to the Application event/trace log.</param>
        public void Error(string message)
        {
            Error(message, null);
        }

        /// <summary>Write an error event. Supply an exception object to get stack trace</summary>
        /// <param name="message">The message logged to the Application event/trace log.</param>
        /// <param name="exception">The error/exception object.</param>
        public void Error(string message, Exception exception)
        {
            WriteEntry(message, EventLogEntryType.Error, exception);
        }

        /// <summary>Write an information event.</summary>
        /// <param name="message">The information message to log.</param>
        public void Info(string message)
        {
            WriteEntry(message, EventLogEntryType.Information, null);
        }

        /// <summary>Write a warning event.</summary>
        /// <param name="message">The message logged to the Application event/trace log.</param>
 		public void Warn(string message)
		{
            Warn(message, null);
		}

        /// <summary>Write a warning event. Supply and exception to get stack trace</summary>
        /// <param name="message">The message logged to the Application event/trace log.</param>
        /// <param name="exception">The warning/exception object.</param>
		public void Warn(string message, Exception exception)
		{
			WriteEntry(message, EventLogEntryType.Warning, exception);
		}
		
        /// <summary>Write a debug event.</summary>
        /// <param name="message">The message logged to the Application event/trace log.</param>
        public void Debug( string message )
        {
            Debug(message,null);
        }

        /// <summary>Write a debug event.</summary>
        /// <param name="message">The message logged to the Application event/trace log.</param>
        /// <param name="exception">The debug/exception object.</param>
        public void Debug(string message, Exception exception)
        {
          // Debug entries are written only when DebugLevel is above 0, and are logged as
          // Information with a "[DEBUG] " prefix.
          if (debugLevel > 0)
            {
                WriteEntry("[DEBUG] " + message, EventLogEntryType.Information, exception);
            }
        }

        /// <summary>Central method to write/log event messages.</summary>
        public void WriteEntry(string msg, EventLogEntryType type, Exception ex)
        {
          // Turns a null message into an empty string before the exception details are appended.
          msg += "";
            // Exception details go on separate lines after the message, each prefixed by a
            // resource label; the stack trace starts on its own line.
            if (ex != null)
            {
                msg = msg + "\n" + DrataNia.Properties.Resources.msgException
                            + ex.GetType().ToString();
                msg = msg + "\n" + DrataNia.Properties.Resources.msgMessage + ex.Message;
                msg = msg + "\n" + DrataNia.Properties.Resources.msgSource + ex.Source;
                msg = msg + "\n" + DrataNia.Properties.Resources.msgStackTrace + "\n" + ex.StackTrace;
            }
            if (log != null)
            {
                log.WriteEntry(msg, type);
            }
        }

    }
}
