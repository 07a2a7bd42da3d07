/*
 * Holds string constants used as names: environment variables, settings keys, e-mail, media-server
 * and update option names, and registry key paths with the value names read under them. The class
 * has no behaviour; other code, such as the user lookup, builds registry paths and value lookups
 * from these values. Several groups reuse the same text for different settings, so a constant's
 * group, not its text, tells which store it belongs to.
 */
using System;

namespace DrataNia
{
    public class KeyNames
    {
     //   WebSite Manager
   //   Port              REG_DWORD 0xc350 (50000)
   //   Advertise         REG_DWORD 0x1
   //   Status            REG_SZ    Bound

        // Java environment
        public const string ENV_HP_DATA_DIR = "HP_DATA_DIR";
        /// <summary>
        /// These are environment variable names only; the paths they point to are not held here.
        /// </summary>
        public const string ENV_HP_PROG_DIR = "HP_PROG_DIR";
        public const string ENV_PG_PROG_DIR = "PG_PROG_DIR";
        public const string ENV_PG_DATA_DIR = "PG_DATA_DIR";
        public const string ENV_JETTY_HOME = "JETTY_HOME";

        // settings
        public const string BIOSVERSION = "BIOSVersion";
        /// <summary>
        /// MODELNUMBER and SERIALNUMBER differ from their text, so when tracing uses, search by
        /// value as well as by constant name.
        /// </summary>
        public const string SERIALNUMBER = "Serial";
        public const string MODELNUMBER = "Model";
        public const string PRODUCTVERSION = "ProductVersion";
        public const string SOFTWAREVERSION = "SoftwareVersion";
        public const string POSTOOBEENABLE = "PostOOBEEnable";
        public const string POSTOOBE = "PostOOBE";
        public const string NETBIOSNAME = "NetBIOSName";

        // webshare settings, shared with WHS
        public const string DOMAINNAME = "DomainName";
        /// <summary>
        /// DOMAINNAME shares its text with TZO_DOMAIN_NAME and REG_DOMAINNAME, and DOMAINURL shares
        /// its text with REG_DOMAINURL; changing one constant's value leaves the others unchanged.
        /// </summary>
        public const string TITLE = "Title";
        /// <summary>
        /// WHSUser reads "ServerLoginNames" with a literal string rather than this constant, and
        /// URLs reads "DomainUrl" the same way, so a change here does not reach them.
        /// </summary>
        public const string SERVERLOGINS = "ServerLoginNames";
        public const string MAXUPLOAD = "MaxUpload";
        public const string DOMAINURL = "DomainUrl";
        public const string LOCALDOMAINURL = "LocalDomainUrl";

        // TZO settings
        public const string TZO_MACADDR = "MacAddr";
        public const string TZO_GLOBAL_TZO_KEY = "GlobalTzoKey";
        public const string TZO_EMAIL_ADDRESS = "EmailAddress";
        public const string TZO_DOMAIN_NAME = "DomainName";
        public const string TZO_SERVICES = "Services";
        public const string TZO_EXPIRES = "Expires";
        public const string TZO_CURRENT_IP = "CurrentIP";
        public const string TZO_DOMAINTYPE = "DomainType";
        public const string TZO_DOMAINTYPE_FAMILY = "family";
        public const string TZO_DOMAINTYPE_VANITY = "vanity";
        public const string TZO_EMAIL_FIRSTNAME = "FirstName";
        public const string TZO_EMAIL_LASTNAME = "LastName";
        public const string TZO_ENABLED = "Enabled";
        public const string TZO_WEBFWD_ENABLED = "WebForwarding";
        public const string TZO_WEBFWD_PORT = "WebForwardPort";
        public const string TZO_WEBFWD_USERPORT = "WebForwardUserPort";
        public const string TZO_LAST_REFRESH = "LastRefresh";
        public const string TZO_EXPIRED = "Expired";
        public const string TZO_LANIPFALLBACK = "LanIPFallback";

        // e-mail notificatoin key names
        public const string EMAIL_TYPE = "type";
        public const string EMAIL_NONE = "none";
        public const string EMAIL_TZO = "tzo";
        public const string EMAIL_SMTP = "smtp";
        public const string EMAIL_FROM = "from";
        public const string EMAIL_FROMNAME = "fromName";
        public const string EMAIL_SMTP_HOST = "host";
        public const string EMAIL_SMTP_PORT = "port";
        public const string EMAIL_SSL = "ssl";
        public const string EMAIL_AUTH = "auth";
        public const string EMAIL_LOGINNAME = "loginName";
        public const string EMAIL_PASSWORD = "password";

        // Firefly config for iTunes
        public const string FIREFLY_SERVERNAME = "servername";
        public const string FIREFLY_MUSICDIR = "mp3_dir";
        /// <summary>
        /// EMAIL_PASSWORD and FIREFLY_PASSWORD share the text "password", as MCPC_ENABLED and
        /// TZO_ENABLED share "Enabled"; they differ only in where they are used.
        /// </summary>
        public const string FIREFLY_PASSWORD = "password";
        public const string FIREFLY_RESCANINTERVAL = "rescan_interval";

        // MCPC
        // HKLM\Software\IXVEVO\Mediasmart Server\MCPC REG_DWORD 0x32
        public const string MCPC_STORAGEPERCENT = "StoragePercent";
        // HKML\Software\IXVEVO\Mediasmart Server\MCPC REG_DWORD 0x1
        public const string MCPC_ENABLED = "Enabled";

        // MSU
        public const string MSU_DAYS = "msu-ndays";
        public const string MSU_CURRENT = "msu-current";
        public const string MSU_NEVER = "msu-never";
        public const string MSU_NOTIFY = "msu-notify";

        // DDNS
        public const string DDNSURL = "DDNSURL";

        // Log file 
        public const string LOG_DEBUG = "DEBUG";

        // registry entries
        public const String REG_HPMSS = @"Software\Hewlett-Packard\IXVEVO MediaSmart Server";
        /// <summary>
        /// REG_ constants mix key paths, which contain backslashes, with bare value names that are
        /// read under such a path.
        /// </summary>
        public const String REG_WHSOOBE = "WHSOOBE";
        public const String REG_OOBE = "OOBE";
        public const String REG_RECOVER = "Recover";

        // SU Makers
        public const String REG_HPUPDATEMSCHECKED = "HPSUMsChecked";

        // assistant
        public const String REG_HPMSS_ASSISTANT = REG_HPMSS + @"\Assistant";
        /// <summary>
        /// REG_HPMSS_ASSISTANT above is built from REG_HPMSS, so it follows any change to that
        /// path.
        /// </summary>
        public const String REG_RESTART = "Restart";
        public const String REG_ASSIST = "Show";
        public const String REG_STEP = "Step";
        public const String REG_HPUPDATE = "HPSU";
        public const String REG_USERACCOUNTS = "Users";
        public const String REG_MEDIASHARING = "MediaSharing";
        public const String REG_LEARN = "LearnMore";
        public const String REG_WEBSHARE = "Webshare";
        public const String REG_REMOTE = "RemoteAccess";


        // microsoft media conenct
        public const String REG_MSMEDIACONNECT2 = @"SOFTWARE\Microsoft\Windows Media Connect 2";
        /// <summary>
        /// The last path part is the well-known SID of the built-in Administrators group.
        /// </summary>
        public const String REG_MSMCSHARES = REG_MSMEDIACONNECT2 + @"\Shares\S-1-5-32-544"; // Administrator key 
        // Server Users
        public const String REG_MSWHSUSERMGR = @"SOFTWARE\Microsoft\Windows Home Server\User Manager";
        /// <summary>
        /// WHSUser appends a backslash and an account name to REG_MSWHSUSERS and reads
        /// REG_FIRSTNAME, REG_LASTNAME and REG_ISREMOTE under that key.
        /// </summary>
        public const String REG_MSWHSUSERS = REG_MSWHSUSERMGR + @"\Users";

        /// <summary>
        /// Verbatim @-strings and escaped "\\" strings both give single backslashes, so the two
        /// path styles here are equivalent.
        /// </summary>
        public const String REG_WHSWEBSITEMGR = "SOFTWARE\\Microsoft\\Windows Home Server\\Website Manager";
        public const String REG_WHSTRANSPORT = "SOFTWARE\\Microsoft\\Windows Home Server\\Transport";
        public const String REG_WHSFOLDERS = "SOFTWARE\\Microsoft\\Windows Home Server\\Storage Manager\\Folders";
        public const String REG_WHSINSTALL = "SOFTWARE\\Microsoft\\Windows Home Server\\install";
        public const String REG_CONNECTIVITY = "Connectivity";
        public const String REG_WSHEADLINE = "WebsiteHeadline";

        public const String REG_DOMAINGUID_SELECTED = "SelectedGuid";
        public const String REG_DOMAINURL = "DomainUrl";
        public const String REG_DOMAINGUID = "DomainGuid";
        public const String REG_DOMAINNAME = "DomainName";

        public const String REG_WHSPORTFWD = "SOFTWARE\\Microsoft\\Windows Home Server\\Port Forwarding Service";
        public const String REG_EXTERNALPORT = "External Port";

        public const String REG_FIRSTNAME = "FirstName";
        public const String REG_LASTNAME = "LastName";
        public const String REG_ISREMOTE = "IsRemoteAccessUser";

        // Install GUID
        public const String REG_INSTALLGUID = "InstallGUID";

        // installed software keys
        public const String REG_UNINSTALL = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";

        /// <summary>
        /// This is written out in full, although it equals REG_WHSTRANSPORT plus "\Server".
        /// </summary>
        public const string REG_TRANSPORTSVR = @"SOFTWARE\Microsoft\Windows Home Server\Transport\Server";
        
        /// <summary>
        /// REG_HPMSS_LEDS, REG_HPMSS_HEALTH and REG_HPMSS_DRIVES repeat the REG_HPMSS text instead
        /// of building on it, so changing REG_HPMSS does not move them.
        /// </summary>
        public const string REG_HPMSS_LEDS = @"Software\Hewlett-Packard\IXVEVO MediaSmart Server\LEDs";
        public const string REG_LED_BRIGHTNESS = "Brightness";
        public const string REG_LED_THEME = "Theme";

        public const string REG_HPMSS_HEALTH = @"Software\Hewlett-Packard\IXVEVO MediaSmart Server\Health";
        public const string REG_HEALTH = "Health";
        public const string REG_HEALTH_HW = "Hardware";
        public const string REG_HEALTH_DISK = "Disk";
        public const string REG_HEALTH_WHS = "WHS";
        public const string REG_SHOWWHSHEALTH = "ShowWHSHealth";

        public const string REG_HPMSS_DRIVES = @"Software\Hewlett-Packard\IXVEVO MediaSmart Server\Drives";
        public const string REG_DRIVE_NAME = "Name";
        /// <summary>
        /// REG_DRIVE_STATE names the value "Status", not "State".
        /// </summary>
        public const string REG_DRIVE_STATE = "Status";
    }
}
