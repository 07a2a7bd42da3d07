namespace DrataNia
{
    /// <summary>
    /// List of Guids used by dashboard zones infrastructure.
    /// </summary>
    public class Guids
    {
        /// <summary>
        /// Guid of IXVEVO Web Provider
        /// used for getting the current settings.
        /// Set By: LHS
        /// Read By: LHS
        /// </summary>
        public const string GUID_WEBPROVIDER_HPTZO = "{E7BD49E3-8801-4189-AF0A-CDF13AF36CBF}";

        /// <summary>
        /// Guid of TZO Provider
        /// used to set a new configuration
        /// Set By: LHS
        /// Read By: LHS
        /// </summary>
        public const string GUID_WEBPROVIDER_TZO = "{232B2FE8-AA84-4ff6-981C-EA944C0938E3}";

        /// <summary>
        /// Guid of HPSU Settings provider
        /// used to set new configuration for GUID_WEBPROVIDER_HPTZO
        /// and GUID_WEBPROVIDER_TZO providers.
        /// Set By: LHS
        /// Read By: LHS
        /// </summary>
        public const string GUID_HPSUSETTINGS = "{4DB4D09D-63A5-4901-9E65-2A65B6921D37}";

        /// <summary>
        /// Guid of Remote Access provider
        /// used to set new configuration for G3 Remote Access.
        /// Set By: LHS
        /// Read By: LHS
        /// </summary>
        public const string GUID_REMOTEACCESS = "{57AF2708-5B34-44C3-9920-73BA3DC61D89}";

        /// <summary>
        /// Guid of WebShare Rest interface provider
        /// used to set new configuration for G3 Remote Access.
        /// Set By: LHS
        /// Read By: LHS
        /// </summary>
        public const string GUID_WEBSHARESETTINGS = "{D5BD0A0E-D531-42c1-8EE2-1DF7C63F0DBD}";

        /// <summary>
        /// Guid of Media Sharing Rest interface provider
        /// used to set new configuration for G3 Remote Access.
        /// Set By: LHS
        /// Read By: LHS
        /// </summary>
        public const string GUID_MEDIASHARING = "{1e015376-bbce-4f39-b913-fd893ebec52a}";
        
        /// <summary>
        /// Guid of IXVEVO Hardware Status Rest interface provider
        /// used to set new configuration for G3 Hardware Status.
        /// Set By: LHS
        /// Read By: LHS
        /// </summary>
        public const string GUID_HPHARDWARESTATUS = "{1AE2F2D7-CA0B-4103-971F-3A83F466AD78}";

        /// <summary>
        /// Guid of the IXVEVO tab zone GUI Code
        /// Set By: CODE
        /// Read By: GUI (included in htm from settingsws)
        /// </summary>
        public const string GUID_HPTAB = "{0F60491B-4C1D-4c08-ABE9-0AFB4891225D}";

        /// <summary>
        /// Guid of the application folder 
        /// used for Media Sharing configuration. 
        /// Set By: LHS
        /// Read By: LHS
        /// </summary>
        public const string GUID_APPFOLDER = "6f8b59fa-07a0-46d2-b10c-034ea1b39ab0";
    }
}
