namespace DrataNia
{
    /// <summary>
    /// A recommended list of BaseDir filenames which are used 
    /// by multiple components to share state.
    /// </summary>
    public class FileNames
    {
        /// <summary>
        /// A directory under BaseDir where updater stores update packages.
        /// </summary>
        public const string HPSU_UPDATE_DIRECTORY = ".updates";

        /// <summary>
        /// A file under BaseDir where HPSU stores status. This file
        /// can be used to determine the proper display strings depending
        /// on the current status.
        /// </summary>
        public const string HPSU_STATUS_FILE = ".status";

        /// <summary>
        /// A file that when present, indicates that HPSU.status file contains valid data.
        /// </summary>
        public const string HPSU_STATUS_READY_FILE = ".status.MRK";

        /// <summary>
        /// A file for custom components to communicate status back to the server.
        /// The original idea is to use this mechanism to communicate error status.
        /// </summary>
        public const string HPSU_NOTIFY_FILE = ".notify";

        /// <summary>
        /// If this file exist it is an indication the MCPC is to be enabled
        /// before updating, and then restored to the disabled state. Typically
        /// used for external drives.
        /// </summary>
        public const string MCPC_ENABLED_FILE   = "MCPC.enabled";

        /// <summary>
        /// If this file exist it is an indication the MCPC is to be disabled
        /// before updating, and then restored to the enabled state. Typically
        /// used for the internal hard mounted drive.
        /// </summary>
        public const string MCPC_DISABLED_FILE  = "MCPC.disabled";

        /// <summary>
        /// If this file exists its contents is read and applied to the registry
        /// following an installation of the miniwhs binaries. The location of
        /// this file is defined in the configuration file for the updater.
        /// The configuration file is data\psc\syunc.cfg
        /// NOTE: this file will be deleted after it is applied and then
        /// reinstated following a system restore.
        /// </summary>
        public const string WHS_SETTINGS_FILE = "WHS-Settings.reg";
    }
}
