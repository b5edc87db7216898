using System.Linq;

namespace AlvaRen.Config
{
    /// <summary>
    /// Feature switches read from the AppSettings element; any attribute that is left out takes its
    /// DefaultValue.
    /// </summary>
    public class AppSettings : System.Configuration.ConfigurationElement
    {
        /// <summary>
        /// Flag for switching to `API` mode.
        /// </summary>
        [System.Configuration.ConfigurationProperty("API", DefaultValue = false, IsRequired = false)]
        public bool API
        {
            get { return (bool)this["API"]; }
            set { this["API"] = value; }
        }

        [System.Configuration.ConfigurationProperty("Async", DefaultValue = false, IsRequired = false)]
        public bool Async
        {
            get { return (bool)this["Async"]; }
            set { this["Async"] = value; }
        }

        [System.Configuration.ConfigurationProperty("Download", DefaultValue = true, IsRequired = false)]
        public bool Download
        {
            get { return (bool)this["Download"]; }
            set { this["Download"] = value; }
        }
    }
    /// <summary>
    /// Root section that groups all settings; each child element is created with defaults when
    /// absent from the configuration file.
    /// </summary>
    public class ConfigSettings : System.Configuration.ConfigurationSection, IConfigSettings
    {
        [System.Configuration.ConfigurationProperty("AppSettings")]
        public AppSettings AppSettings
        {
            get { return (AppSettings)this["AppSettings"]; }
            set { this["AppSettings"] = value; }
        }

        [System.Configuration.ConfigurationProperty("LogSettings")]
        public LogSettings LogSettings
        {
            get { return (LogSettings)this["LogSettings"]; }
            set { this["LogSettings"] = value; }
        }

        [System.Configuration.ConfigurationProperty("MonitoringSettings")]
        public MonitoringSettings MonitoringSettings
        {
            get { return (MonitoringSettings)this["MonitoringSettings"]; }
            set { this["MonitoringSettings"] = value; }
        }

        [System.Configuration.ConfigurationProperty("ServerSettings")]
        public ServerSettings ServerSettings
        {
            get { return (ServerSettings)this["ServerSettings"]; }
            set { this["ServerSettings"] = value; }
        }

        [System.Configuration.ConfigurationProperty("DirSettings")]
        public DirSettings DirSettings
        {
            get { return (DirSettings)this["DirSettings"]; }
            set { this["DirSettings"] = value; }
        }
    }

    /// <summary>
    /// Remote and local folder settings; the host paths use forward slashes and the local defaults
    /// are Windows paths.
    /// </summary>
    public class DirSettings : System.Configuration.ConfigurationElement
    {
        /// <summary>
        /// Host directory to search API for *new* files.
        /// </summary>
        [System.Configuration.ConfigurationProperty("HostDownload", DefaultValue = "/", IsRequired = false)]
        public string HostDownload
        {
            get { return (string)this["HostDownload"]; }
            set { this["HostDownload"] = value; }
        }

        /// <summary>
        /// Host directory to upload files to start of Mail Services process.
        /// </summary>
        [System.Configuration.ConfigurationProperty("HostUpload", DefaultValue = "/ToRenvetec", IsRequired = false)]
        public string HostUpload
        {
            get { return (string)this["HostUpload"]; }
            set { this["HostUpload"] = value; }
        }

        /// <summary>
        /// Directory on local host to send to end of Mail Services process or search for *new* files to upload via API.
        /// </summary>
        [System.Configuration.ConfigurationProperty("InboundDir", DefaultValue = @"C:\Renvetec\Inbound", IsRequired = false)]
        public string InboundDir
        {
            get { return (string)this["InboundDir"]; }
            set { this["InboundDir"] = value; }
        }

        /// <summary>
        /// Directory on local host to send files to after end of Mail Services process.
        /// </summary>
        [System.Configuration.ConfigurationProperty("OutboundDir", DefaultValue = @"C:\Renvetec\Outbound", IsRequired = false)]
        public string OutboundDir
        {
            get { return (string)this["OutboundDir"]; }
            set { this["OutboundDir"] = value; }
        }

        /// <summary>
        /// Directory on local host to send *new* files downloaded from API.
        /// </summary>
        [System.Configuration.ConfigurationProperty("StageDir", DefaultValue = @"C:\Renvetec\Staging", IsRequired = false)]
        public string StageDir
        {
            get { return (string)this["StageDir"]; }
            set { this["StageDir"] = value; }
        }

        /// <summary>
        /// Directory on local host to send *new* processed files to after successful API transaction.
        /// </summary>
        [System.Configuration.ConfigurationProperty("ArchiveDir", DefaultValue = @"C:\Renvetec\Archive", IsRequired = false)]
        public string ArchiveDir
        {
            get { return (string)this["ArchiveDir"]; }
            set { this["ArchiveDir"] = value; }
        }

        /// <summary>
        /// Flag to overwrite a file on host with same file name.
        /// </summary>
        [System.Configuration.ConfigurationProperty("Overwrite", DefaultValue = false, IsRequired = false)]
        public bool Overwrite
        {
            get { return (bool)this["Overwrite"]; }
            set { this["Overwrite"] = value; }
        }

        /// <summary>
        /// Search pattern for files. Default '*.*'
        /// </summary>
        [System.Configuration.ConfigurationProperty("FileType", DefaultValue = "*.*", IsRequired = false)]
        public string FileType
        {
            get { return (string)this["FileType"]; }
            set { this["FileType"] = value; }
        }

        /// <summary>
        /// The default is stored as a string and converted to int by the configuration system; the
        /// validator rejects negative values.
        /// </summary>
        [System.Configuration.ConfigurationProperty("LastWriteDelay", DefaultValue = "5", IsRequired = false)]
        [System.Configuration.IntegerValidator(MaxValue = int.MaxValue, MinValue = 0, ExcludeRange = false)]
        public int LastWriteDelay
        {
            get { return (int)this["LastWriteDelay"]; }
            set { this["LastWriteDelay"] = value; }
        }
    }

    /// <summary>
    /// Event log and daily file log settings; Tracing adds the Entering/Leaving entries.
    /// </summary>
    public class LogSettings : System.Configuration.ConfigurationElement
    {
        [System.Configuration.ConfigurationProperty("Source", DefaultValue = "AlvaRen", IsRequired = false)]
        public string Source
        {
            get { return (string)this["Source"]; }
            set { this["Source"] = value; }
        }

        [System.Configuration.ConfigurationProperty("EventLogName", DefaultValue = "Application", IsRequired = false)]
        public string EventLogName
        {
            get { return (string)this["EventLogName"]; }
            set { this["EventLogName"] = value; }
        }

        /// <summary>
        /// Directory on local host for the daily log files.
        /// </summary>
        [System.Configuration.ConfigurationProperty("LogPath", DefaultValue = @"C:\Renvetec\Logs", IsRequired = false)]
        public string LogPath
        {
            get { return (string)this["LogPath"]; }
            set { this["LogPath"] = value; }
        }

        /// <summary>
        /// Days a log file is kept before ClearLogs deletes it.
        /// </summary>
        [System.Configuration.ConfigurationProperty("LogAge", DefaultValue = "30", IsRequired = false)]
        [System.Configuration.IntegerValidator(MaxValue = int.MaxValue, MinValue = 0, ExcludeRange = false)]
        public int LogAge
        {
            get { return (int)this["LogAge"]; }
            set { this["LogAge"] = value; }
        }

        [System.Configuration.ConfigurationProperty("Tracing", DefaultValue = false, IsRequired = false)]
        public bool Tracing
        {
            get { return (bool)this["Tracing"]; }
            set { this["Tracing"] = value; }
        }
    }

    public class MonitoringSettings : System.Configuration.ConfigurationElement
    {
        /// <summary>
        /// Seconds between the end of one pass and the start of the next.
        /// </summary>
        [System.Configuration.ConfigurationProperty("Interval", DefaultValue = "60", IsRequired = false)]
        [System.Configuration.IntegerValidator(MaxValue = int.MaxValue, MinValue = 1, ExcludeRange = false)]
        public int Interval
        {
            get { return (int)this["Interval"]; }
            set { this["Interval"] = value; }
        }
    }

    /// <summary>
    /// Partner host settings; HostURL is a ServerEnum index or a Renvetec host name in SFTP mode and
    /// the API's base address in API mode.
    /// </summary>
    public class ServerSettings : System.Configuration.ConfigurationElement
    {
        [System.Configuration.ConfigurationProperty("HostURL", DefaultValue = "0", IsRequired = false)]
        public string HostURL
        {
            get { return (string)this["HostURL"]; }
            set { this["HostURL"] = value; }
        }

        [System.Configuration.ConfigurationProperty("ServerPort", DefaultValue = "22", IsRequired = false)]
        [System.Configuration.IntegerValidator(MaxValue = 65535, MinValue = 1, ExcludeRange = false)]
        public int ServerPort
        {
            get { return (int)this["ServerPort"]; }
            set { this["ServerPort"] = value; }
        }

        /// <summary>
        /// Connection attempts after the first one.
        /// </summary>
        [System.Configuration.ConfigurationProperty("ConnectRetry", DefaultValue = "3", IsRequired = false)]
        [System.Configuration.IntegerValidator(MaxValue = int.MaxValue, MinValue = 0, ExcludeRange = false)]
        public int ConnectRetry
        {
            get { return (int)this["ConnectRetry"]; }
            set { this["ConnectRetry"] = value; }
        }

        [System.Configuration.ConfigurationProperty("ActiveConnection", DefaultValue = false, IsRequired = false)]
        public bool ActiveConnection
        {
            get { return (bool)this["ActiveConnection"]; }
            set { this["ActiveConnection"] = value; }
        }

        [System.Configuration.ConfigurationProperty("UserName", DefaultValue = "", IsRequired = false)]
        public string UserName
        {
            get { return (string)this["UserName"]; }
            set { this["UserName"] = value; }
        }

        [System.Configuration.ConfigurationProperty("Password", DefaultValue = "", IsRequired = false)]
        public string Password
        {
            get { return (string)this["Password"]; }
            set { this["Password"] = value; }
        }

        [System.Configuration.ConfigurationProperty("KnownHostsFile", DefaultValue = "", IsRequired = false)]
        public string KnownHostsFile
        {
            get { return (string)this["KnownHostsFile"]; }
            set { this["KnownHostsFile"] = value; }
        }

        [System.Configuration.ConfigurationProperty("HostKey", DefaultValue = "", IsRequired = false)]
        public string HostKey
        {
            get { return (string)this["HostKey"]; }
            set { this["HostKey"] = value; }
        }

        /// <summary>
        /// Client private key file; used only together with Passphrase.
        /// </summary>
        [System.Configuration.ConfigurationProperty("ClientKey", DefaultValue = "", IsRequired = false)]
        public string ClientKey
        {
            get { return (string)this["ClientKey"]; }
            set { this["ClientKey"] = value; }
        }

        [System.Configuration.ConfigurationProperty("Passphrase", DefaultValue = "", IsRequired = false)]
        public string Passphrase
        {
            get { return (string)this["Passphrase"]; }
            set { this["Passphrase"] = value; }
        }
    }

}
