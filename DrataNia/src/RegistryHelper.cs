using Microsoft.Win32;
using System;

namespace DrataNia
{
    /// <summary>
    /// Regsitry access helper class
    /// </summary>
    public class RegistryHelper
    {
        #region PRIVATE_REGISTRY_METHODS

        #region REGISTRY_VALUE_ACCESSOR_METHODS

        /// <summary>
        /// Delete Registry value with specified name
        /// </summary>
        /// <param name="keyName">
        /// HKEY_LOCAL_MACHINE subkey
        /// </param>
        /// <param name="name">
        /// Value name
        /// </param>
        public static void DelteteValue(String keyName, String name)
        {
            // Every failure is swallowed, including a missing key or missing value, so callers
            // cannot tell whether anything was deleted.
            try
            {
                RegistryKey regKey = Registry.LocalMachine.OpenSubKey(keyName,true);
                if ((regKey != null))
                {
                    regKey.DeleteValue(name, false);
                    regKey.Close();
                }
            }
            catch
            {
            }
        }
    

        /// <summary>
        /// Set Registry value under the default HKLM subkey
        /// </summary>
        /// <param name="name">
        /// Value name
        /// </param>
        /// <param name="val">
        /// Value
        /// </param>
        public static void SetIntValue(String name, int val)
        {
            // Writes under the default subkey of HKEY_LOCAL_MACHINE used by every short overload
            // in this class.
            SetIntValue(@"Software\MellaDor\IXVEVO MediaSmart Server", name, val);
        }

        /// <summary>
        /// Set Registry value under HKLM subkey
        /// </summary>
        /// <param name="keyName">
        /// HKEY_LOCAL_MACHINE subkey
        /// </param>
        /// <param name="name">
        /// Value name
        /// </param>
        /// <param name="val">
        /// Value
        /// </param>
        public static void SetIntValue(String keyName, String name, int val)
        {
            // Failures, such as missing write access to HKEY_LOCAL_MACHINE, are swallowed and
            // nothing is written.
            try
            {
                // Creates the subkey if it does not exist yet.
                RegistryKey regKey = Registry.LocalMachine.CreateSubKey(keyName);
                if ((regKey != null))
                {
                    // Stored as a DWORD value.
                    regKey.SetValue(name, val, RegistryValueKind.DWord);
                    regKey.Close();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Get Registry value under HKLM subkey
        /// </summary>
        /// <param name="keyName">
        /// HKEY_LOCAL_MACHINE subkey
        /// </param>
        /// <param name="name">
        /// Value name
        /// </param>
        /// <param name="defaultVal">
        /// Default value to retrun if value not found
        /// </param>
        /// <returns>
        /// Value or default value
        /// </returns>
        public static int GetIntValue(String keyName, String name, int defaultVal)
        {
            // The default is returned when the key is missing, the value is missing, or the stored
            // value is not a DWORD, such as a string value.
            int val = defaultVal;
            try
            {
                RegistryKey regKey = Registry.LocalMachine.OpenSubKey(keyName);
                if ((regKey != null))
                {
                    val = regKey.GetValue(name, defaultVal) as int? ?? defaultVal;
                    regKey.Close();
                }
            }
            catch
            {
            }
            return val;
        }
        /// <summary>
        /// Get Registry value under the default HKLM subkey
        /// </summary>
        /// <param name="name">
        /// Value name
        /// </param>
        /// <param name="defaultVal">
        /// Default value to retrun if value not found
        /// </param>
        /// <returns>
        /// Value or default value
        /// </returns>
        public static int GetIntValue(String name, int defaultVal)
        {
            return GetIntValue(@"Software\MellaDor\IXVEVO MediaSmart Server", name, defaultVal);
        }
        #endregion

        #region BOOL_FLAG_ACCESSOR_METHODS
        /// <summary>
        /// Set bool value under HKLM subkey (represented as an integer: 0/1)
        /// </summary>
        /// <param name="keyName">
        /// HKEY_LOCAL_MACHINE subkey
        /// </param>
        /// <param name="name">
        /// Value name
        /// </param>
        /// <param name="val">
        /// Value
        /// </param>
        public static void SetBoolValue(String keyName, String name, bool val)
        {
            // Stored as int (0 or 1)
            SetIntValue(keyName, name, val ? 1 : 0);
        }

        /// <summary>
        /// Set bool value under the default HKLM subkey (represented as an integer: 0/1)
        /// </summary>
        /// <param name="name">
        /// Value name
        /// </param>
        /// <param name="val">
        /// Value
        /// </param>
        public static void SetBoolValue(String name, bool val)
        {
            SetBoolValue(@"Software\MellaDor\IXVEVO MediaSmart Server", name, val);
        }


        /// <summary>
        /// Get bool value under HKLM subkey (represented as an integer: 0/1)
        /// </summary>
        /// <param name="keyName">
        /// HKEY_LOCAL_MACHINE subkey
        /// </param>
        /// <param name="name">
        /// Value name
        /// </param>
        /// <param name="defaultVal">
        /// Default value to retrun if value not found
        /// </param>
        /// <returns>
        /// Value or default value
        /// </returns>
        public static bool GetBoolValue(String keyName, String name, bool defaultVal)
        {
            // A bool default becomes 1 or 0 so the integer lookup can return it unchanged.
            int intVal = defaultVal ? 1 : 0;
            int val = GetIntValue(keyName, name, intVal);
            // Any non-zero value reads as true; e.g. a stored 2 gives true.
            return (val == 0) ? false : true;
        }
        /// <summary>
        /// Get bool value under the default HKLM subkey (represented as an integer: 0/1)
        /// </summary>
        /// <param name="name">
        /// Value name
        /// </param>
        /// <param name="defaultVal">
        /// Default value to retrun if value not found
        /// </param>
        /// <returns>
        /// Value or default value
        /// </returns>
        public static bool GetBoolValue(String name, bool defaultVal)
        {
            return GetBoolValue(@"Software\MellaDor\IXVEVO MediaSmart Server", name, defaultVal);
        }
        #endregion
        #region STRING_ACCESSOR_METHODS
        /// <summary>
        /// Set String value under the default HKLM subkey
        /// </summary>
        /// <param name="name">
        /// Value name
        /// </param>
        /// <param name="val">
        /// Value
        /// </param>
        public static void SetStringValue(String name, String val)
        {
            SetStringValue(@"Software\MellaDor\IXVEVO MediaSmart Server", name, val);
        }
        /// <summary>
        /// Set String value under HKLM subkey
        /// </summary>
        /// <param name="keyName">
        /// HKEY_LOCAL_MACHINE subkey
        /// </param>
        /// <param name="name">
        /// Value name
        /// </param>
        /// <param name="val">
        /// Value
        /// </param>
        public static void SetStringValue(String keyName, String name, String val)
        {
            // Failures are swallowed; nothing is written.
            try
            {
                RegistryKey regKey = Registry.LocalMachine.CreateSubKey(keyName);
                if ((regKey != null))
                {
                    // Stored as a plain string value, without environment variable expansion.
                    regKey.SetValue(name, val, RegistryValueKind.String);
                    regKey.Close();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Get String value under HKLM subkey
        /// </summary>
        /// <param name="keyName">
        /// HKEY_LOCAL_MACHINE subkey
        /// </param>
        /// <param name="name">
        /// Value name
        /// </param>
        /// <param name="defaultVal">
        /// Default value to retrun if value not found
        /// </param>
        /// <returns>
        /// Value or default value
        /// </returns>
        public static String GetStringValue(String keyName, String name, String defaultVal)
        {
            // The default is returned when the key or value is missing, or when the stored value
            // is not a string.
            String val = defaultVal;
            try
            {
                RegistryKey regKey = Registry.LocalMachine.OpenSubKey(keyName);
                if ((regKey != null))
                {
                    val = regKey.GetValue(name, defaultVal) as String ?? defaultVal;
                    regKey.Close();
                }
            }
            catch
            {
            }
            return val;
        }
        /// <summary>
        /// Get String value under the default HKLM subkey
        /// </summary>
        /// <param name="name">
        /// Value name
        /// </param>
        /// <param name="defaultVal">
        /// Default value to retrun if value not found
        /// </param>
        /// <returns>
        /// Value or default value
        /// </returns>
        public static String GetStringValue(String name, String defaultVal)
        {
            return GetStringValue(@"Software\MellaDor\IXVEVO MediaSmart Server", name, defaultVal);
        }
        #endregion
        #region KEY_ACCESSOR_METHODS
        /// <summary>
        /// Check if key exist
        /// </summary>
        /// <param name="keyName">
        /// HKEY_LOCAL_MACHINE subkey to check
        /// </param>
        /// <returns>
        /// true if exists
        /// </returns>
        public static bool KeyExists(String keyName)
        {
            try
            {
                // A missing key gives null here. Close then throws, and the catch turns that into
                // false.
                RegistryKey regKey = Registry.LocalMachine.OpenSubKey(keyName);
                regKey.Close();
                return true;
            }
            catch
            {
            }
            return false;
        }

        /// <summary>
        /// List subkeys under HKLM key
        /// </summary>
        /// <param name="keyName">
        /// HKEY_LOCAL_MACHINE subkey to list
        /// </param>
        /// <returns>
        /// Array of subkeys or NULL if key not found or error
        /// </returns>
        public static String[] GetSubkeys(String keyName)
        {
            // A missing key makes GetSubKeyNames throw, so the result is null; a key without
            // subkeys gives an empty array.
            try
            {
                RegistryKey regKey = Registry.LocalMachine.OpenSubKey(keyName);
                String[] subkeyNames = regKey.GetSubKeyNames();
                regKey.Close();
                for (int i = 0; i < subkeyNames.Length; i++)
                {
                    // Names are returned as full paths under HKEY_LOCAL_MACHINE so they can be
                    // passed back in. Example: "Software\X" with child "A" gives "Software\X\A".
                    subkeyNames[i] = keyName + "\\" + subkeyNames[i];
                }
                return subkeyNames;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// List value names under HKLM key
        /// </summary>
        /// <param name="keyName">
        /// HKEY_LOCAL_MACHINE subkey to list
        /// </param>
        /// <returns>
        /// Array of value names or NULL if key not found or error
        /// </returns>
        public static String[] GetValueNames(String keyName)
        {
            try
            {
                // A missing key gives null; a key without values gives an empty array.
                RegistryKey regKey = Registry.LocalMachine.OpenSubKey(keyName);
                String[] valueNames = regKey.GetValueNames();
                regKey.Close();
                return valueNames;
            }
            catch
            {
                return null;
            }
        }

        #endregion
        #region KEY_CHANGE_MONITOR
        /// <summary>
        /// Create and start RegistryMonitor
        /// </summary>
        /// <param name="HKLM_KeyName">
        /// HKEY_LOCAL_MACHINE subkey to monitor
        /// </param>
        /// <param name="handler">
        /// Change handler function to invoke when registry changes
        /// </param>
        /// <param name="filter">
        /// Specific values to monitor for change
        /// </param>
        /// <param name="start">
        /// Start
        /// </param>
        /// <returns>
        /// RegistryMonitor object (to stop)
        /// </returns>
        public static RegistryMonitor MonitorKey(String HKLM_KeyName, EventHandler handler, RegChangeNotifyFilter filter, bool start)
        {
            // Returns null on any failure, so a caller that keeps the result must check it before
            // stopping the monitor.
            try
            {
                // Creates the key if it is missing, so it can be watched before anything has been
                // written to it.
                RegistryMonitor monitor = new RegistryMonitor(Registry.LocalMachine.CreateSubKey(HKLM_KeyName));
                monitor.RegChanged += new EventHandler(handler);
                monitor.RegChangeNotifyFilter = filter;
                // When start is false, the caller must start the monitor itself.
                if (start)
                {
                    monitor.Start();
                }
                return monitor;
            }
            catch
            {
                return null;
            }
        }
        /// <summary>
        /// Create and start RegistryMonitor on value changes
        /// </summary>
        /// <param name="HKLM_KeyName">
        /// HKEY_LOCAL_MACHINE subkey to monitor
        /// </param>
        /// <param name="handler">
        /// Change handler function to invoke when registry changes
        /// </param>
        /// <returns>
        /// RegistryMonitor object (to stop)
        /// </returns>
        public static RegistryMonitor MonitorKey(String HKLM_KeyName, EventHandler handler)
        {
            // Watches value changes only and starts at once.
            return MonitorKey(HKLM_KeyName, handler, RegChangeNotifyFilter.Value, true);
        }
        #endregion
        #endregion
    }
}
