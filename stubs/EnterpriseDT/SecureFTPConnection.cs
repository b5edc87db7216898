// Stand-in for EnterpriseDT's SFTP library (a paid product that no package registry serves).
// It holds only the members that AlvaRen calls. The licence check stays in force: no licence server
// can be reached here, so Connect always refuses, whatever LicenseOwner and LicenseKey say, and the
// transfer members fail as they do on a connection that is not open; a disposed connection can't be
// connected again. No SSH is written behind it.
using System;
using System.Collections.Generic;

namespace EnterpriseDT.Util.Debug
{
    public enum LogLevel { Off, Information }
}

namespace EnterpriseDT.Net.Ssh
{
    public enum AuthenticationType { KeyboardInteractive, PublicKey, PublicKeyAndKeyboardInteractive }

    /// <summary>
    /// Host keys that the server must present, from a known_hosts file or added one by one.
    /// </summary>
    public class KnownHosts
    {
        private readonly Dictionary<string, string> _keys = new Dictionary<string, string>();

        public string KnownHostsFile { get; set; }

        public void AddKnownHost(string host, string key) => _keys[host] = key;
    }
}

namespace EnterpriseDT.Net.Ftp.Ssh
{
    public class SFTPAuthenticationException : EnterpriseDT.Net.Ftp.FTPException
    {
        public SFTPAuthenticationException(string message) : base(message) { }
    }
}

namespace EnterpriseDT.Net.Ftp
{
    using EnterpriseDT.Net.Ssh;

    public enum FileTransferProtocol { SFTP }

    public enum FTPTransferType { BINARY }

    public enum FTPConnectMode { ACTIVE, PASV }

    public enum SecureFTPServerValidationType { Automatic }

    public class FTPException : Exception
    {
        public FTPException(string message) : base(message) { }
    }

    public class FTPAuthenticationException : FTPException
    {
        public FTPAuthenticationException(string message) : base(message) { }
    }

    public class FTPConnection : IDisposable
    {
        public static string LogFile { get; set; }

        public static EnterpriseDT.Util.Debug.LogLevel LogLevel { get; set; }

        public bool IsConnected { get; protected set; }

        public string ServerAddress { get; set; }

        public int ServerPort { get; set; }

        public string UserName { get; set; }

        public string Password { get; set; }

        public int Timeout { get; set; }

        public FTPTransferType TransferType { get; set; }

        public FTPConnectMode ConnectMode { get; set; }

        public void Close() => IsConnected = false;

        protected bool Disposed { get; private set; }

        public void Dispose()
        {
            Close();
            Disposed = true;
        }

        public bool Exists(string remoteFile) => NotOpen<bool>();

        public string[] GetFiles(string directory) => NotOpen<string[]>();

        public void UploadFile(string localPath, string remoteFile) => NotOpen<bool>();

        public void DownloadFile(string localPath, string remoteFile) => NotOpen<bool>();

        public bool DeleteFile(string remoteFile) => NotOpen<bool>();

        private static T NotOpen<T>() => throw new FTPException("The connection is not open");
    }

    public class SecureFTPConnection : FTPConnection
    {
        public string LicenseOwner { get; set; }

        public string LicenseKey { get; set; }

        public FileTransferProtocol Protocol { get; set; }

        public SecureFTPServerValidationType ServerValidation { get; set; }

        public KnownHosts KnownHosts { get; } = new KnownHosts();

        public AuthenticationType AuthenticationMethod { get; set; }

        public string ClientPrivateKeyFile { get; set; }

        public string ClientPrivateKeyPassphrase { get; set; }

        public void Connect()
        {
            if (Disposed) { throw new ObjectDisposedException(GetType().Name); }
            throw new FTPException(string.Format("Licence check failed for '{0}': the licence could not be verified", LicenseOwner));
        }
    }
}
