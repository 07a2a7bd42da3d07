using DrataNia;

namespace HPServerDiscovery
{
    /// <summary>
    /// Finds the home server for the client programs.
    /// </summary>
    public class ServerDiscovery
    {
        /// <summary>
        /// Records the server's name, where the registry holds it, in the Login section of the
        /// client settings, which the client programs read.
        /// </summary>
        public void CheckForServer()
        {
            IniFile clientSettings = new IniFile(string.Empty, true);
            clientSettings.UpdateServerName();
            clientSettings.Dispose();
        }
    }
}
