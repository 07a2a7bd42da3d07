namespace DrataNia
{
    /// <summary>
    /// Values must match the header text exactly, because section lookup is case sensitive; for
    /// example WEBSHARE is "Webshare". UpdateVersion and the constructor compare against the same
    /// literal names.
    /// </summary>
    public class Sections
    {
        #region Sections in the ini file
        /// <summary>
        /// [Server] section
        /// </summary>
        public const string SERVER = "Server";

        /// <summary>
        /// [env] section
        /// </summary>
        public const string ENVIRONMENT = "env";

        /// <summary>
        /// [Tab] section
        /// </summary>
        public const string TAB = "Tab";

        /// <summary>
        /// [WebShare] section
        /// </summary>
        public const string WEBSHARE = "Webshare";

        /// <summary>
        /// [email] section
        /// </summary>
        public const string EMAIL = "email";

        /// <summary>
        /// [TZO] section
        /// </summary>
        public const string TZO = "TZO";

        /// <summary>
        /// [HealthMon] section 
        /// </summary>
        public const string HEALTHMON = "HealthMon";

        /// <summary>
        /// [Snapfish] section
        /// </summary>
        public const string SNAPFISH = "Snapfish";

        /// <summary>
        /// [MCPC] section
        /// </summary>
        public const string MCPC = "MCPC";

        /// <summary>
        /// [HPSU] section
        /// </summary>
        public const string HPSU = "HPSU";

        /// <summary>
        /// [Login] section
        /// </summary>
        public const string LOGIN = "Login";

        /// <summary>
        /// [ShellIntegration] section
        /// </summary>
        public const string SHELL = "ShellIntegration";

        /// <summary>
        /// [ControlCenter] section
        /// </summary>
        public const string CONTROLCENTER = "ControlCenter";

        /// <summary>
        /// [iTunesContentAggregator] section
        /// </summary>
        public const string ITUNESAGGR = "iTunesContentAggregator";

        /// <summary>
        /// [MCPSOffloader] section
        /// </summary>
        public const string MCPSOFF = "MCPSOffloader";

        /// <summary>
        /// [ProductInfo] section
        /// </summary>
        public const string PRODUCTINFO = "ProductInfo";

        /// <summary>
        /// [Servers] section
        /// </summary>
        public const string SERVERS = "Servers";

        /// <summary>
        /// [Language] section
        /// </summary>
        public const string LANGUAGE = "Language";

        /// <summary>
        /// [general] section
        /// </summary>
        public const string FIREFLY_GENERAL = "general";
       
        #endregion
    }
}
