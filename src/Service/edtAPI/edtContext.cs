/*
 * Manages one SFTP connection through SecureFTPConnection and shares it with an upload object and
 * a download object, which hold this context's Connect as their connect handler. Connect makes up
 * to ConnectRetry + 1 attempts. Before each attempt, SetServerInfo resolves the host, username and
 * transfer settings, and SetServerValidation sets host checking and client authentication.
 * Authentication failures, a failure on the last attempt, and setup exceptions are logged and
 * rethrown. Disconnect closes and disposes the shared connection.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Net.Http;
using System.Net.Http.Headers;

namespace AlvaRen.Service.edtAPI
{
    using AlvaRen.Utils;
    using AlvaRen.Config;
    using AlvaRen.Server;
    using System.IO;
    using static AlvaRen.Server.Servers;
    using EnterpriseDT.Net.Ftp;
    using EnterpriseDT.Net.Ftp.Ssh;
    using EnterpriseDT.Net.Ssh;
    using System.Diagnostics;



    internal class edtContext : Context
    {
        //License
        private SecureFTPConnection _sftpConnection;
        private const string _edtOwner = "ExampleLicenseOwner";
        private const string _edtKey = "YOUR-LICENSE-KEY";

        /// <summary>
        /// Derived from the shared connection on every read rather than stored, and false while the
        /// field is null.
        /// </summary>
        public override bool IsConnected => (_sftpConnection != null) && _sftpConnection.IsConnected;

        public edtContext(IConfigSettings cnfg, ILogging log) :base(cnfg, log) 
        {
            // The connection is created once, and this same instance goes to both edtUpload and
            // edtDownload, so all three act on one session.
            _sftpConnection = new SecureFTPConnection();
            _sftpConnection.LicenseOwner = _edtOwner;
            _sftpConnection.LicenseKey = _edtKey;

            // Binding the method group ties each API's ConnectHandler to this instance, so
            // invoking it runs the retrying Connect below.
            edtUpload _APIUpload = new edtUpload(cnfg, log, _sftpConnection); _APIUpload.Connect = Connect;
            edtDownload _APIDownload = new edtDownload(cnfg, log, _sftpConnection); _APIDownload.Connect = Connect;

            _upload = new DirUpload(cnfg, log, _APIUpload);
            _download = new Download(cnfg, log, _APIDownload);
        }
        
        public override bool Connect()
        {
            try
            {
                _log.Trace(MethodBase.GetCurrentMethod(), "Entering: " + MethodBase.GetCurrentMethod().Name);
                // _retry drops by one after each attempt in the finally block. With ConnectRetry
                // 2, attempts run at _retry 2, 1 and 0, giving three in total. A negative
                // ConnectRetry skips the loop entirely.
                int _retry = _cnfg.ServerSettings.ConnectRetry;
                _log.Trace(MethodBase.GetCurrentMethod(), string.Format("Checking Connection: {0}", IsConnected));
                // The condition is checked before every attempt, and short-circuits so
                // SetServerInfo is not called once connected. SetServerInfo returns true or
                // throws. A throw there bypasses the inner catch, so Connect ends through the
                // outer catch without retrying.
                while (!IsConnected && SetServerInfo() && _retry >= 0)
                {
                    _log.Trace(MethodBase.GetCurrentMethod(), "Connecting");
                    try
                    {
                        _sftpConnection.Connect();
                        // A Connect call that returns without throwing but leaves the link down is
                        // logged as a warning and still uses up an attempt.
                        if (!IsConnected)
                        {
                            _log.Log(MethodBase.GetCurrentMethod(), string.Format("Failed to connect: attempts remaining {0}", _retry), EventLogEntryType.Warning);
                        }
                        else
                        {
                            _log.LogSuccess(MethodBase.GetCurrentMethod(), "Successfully connected");
                        }                        
                        _log.Trace(MethodBase.GetCurrentMethod(), "Connected");
                    }
                    catch (Exception e)
                    {                        
                        _log.Trace(MethodBase.GetCurrentMethod(), "Closing Connection: " + e.Message);
                        // The connection is closed before deciding whether to retry, so the next
                        // attempt starts from a closed state.
                        _sftpConnection.Close();

                        // Authentication failures end Connect at once instead of consuming the
                        // remaining attempts.
                        if (e is SFTPAuthenticationException) 
                        {
                            _log.LogError(MethodBase.GetCurrentMethod(), e, EventLogEntryType.Error);
                            throw;
                        }

                        _log.LogError(MethodBase.GetCurrentMethod(), string.Format("Failed to connect: attempts remaining {0}: {1}", _retry, e.Message), EventLogEntryType.Warning);
                        // On the last permitted attempt (_retry 0), the exception propagates. On
                        // earlier attempts, the loop continues after the finally decrement.
                        if(_retry <= 0) { throw; }                        
                    }
                    finally 
                    { 
                        _retry--; 
                    }
                }
                if (!IsConnected)
                {
                    // Attempts made equals ConnectRetry - _retry. With ConnectRetry 2 and three
                    // failed attempts that did not throw, _retry ends at -1, and 2 - (-1) = 3.
                    _log.LogFailure(MethodBase.GetCurrentMethod(), string.Format("Failed to connect after: {0} attempts", _cnfg.ServerSettings.ConnectRetry - _retry));
                }
                _log.Trace(MethodBase.GetCurrentMethod(), "Leaving: " + MethodBase.GetCurrentMethod().Name);
            }
            catch (Exception e)
            {
                // Every exception that reaches this catch, including those rethrown above, is
                // logged again and rethrown. Callers must therefore handle exceptions as well as a
                // false result.
                _log.LogError(MethodBase.GetCurrentMethod(), e, EventLogEntryType.Error);
                throw;
            }
            return IsConnected;
        }

        public override bool Disconnect()
        {
            try
            {
                _log.Trace(MethodBase.GetCurrentMethod(), "Entering: " + MethodBase.GetCurrentMethod().Name);

                _log.Trace(MethodBase.GetCurrentMethod(), "Disconnecting");
                // The connection is closed and then disposed. The field still holds the disposed
                // object, so the returned IsConnected reads that object's state, not the null
                // branch.
                _sftpConnection.Close();
                _sftpConnection.Dispose();
                _log.Trace(MethodBase.GetCurrentMethod(), string.Format("Disconnected: {0}", IsConnected));
                _log.Trace(MethodBase.GetCurrentMethod(), "Leaving: " + MethodBase.GetCurrentMethod().Name);

            }
            catch (Exception e)
            {
                _log.LogError(MethodBase.GetCurrentMethod(), e);
                throw;
            }
            return IsConnected;
        }

        private bool SetServerInfo()
        {
            try
            {
                _log.Trace(MethodBase.GetCurrentMethod(), "Entering: " + MethodBase.GetCurrentMethod().Name);
                _log.Trace(MethodBase.GetCurrentMethod(), "Retrieving url");
                // HostURL is passed to GetServerAddress. When a non-default pair comes back, its
                // Value becomes the address and the pair also drives GetUsername; otherwise
                // HostURL is used as is.
                string _url = _cnfg.ServerSettings.HostURL;
                KeyValuePair<ServerEnum, string> _host = GetServerAddress(_url);
                if (!_host.IsDefault()) 
                { 
                    _url = _host.Value;
                }

                _log.Trace(MethodBase.GetCurrentMethod(), "Retrieved url: " + _url);

                _log.Trace(MethodBase.GetCurrentMethod(), "Setting Information");
                
                // Library logging turns on only when tracing is enabled and the log directory
                // exists. LogFile and LogLevel are set on the FTPConnection type, so they apply to
                // every connection in the process. The file name includes the current date, giving
                // one file per day.
                if (_cnfg.LogSettings.Tracing && Directory.Exists(_cnfg.LogSettings.LogPath))
                {
                    FTPConnection.LogFile = _cnfg.LogSettings.LogPath + Path.DirectorySeparatorChar + "edtLog_" + DateTime.Now.ToString("yyyy-MM-dd") + @".txt";
                    FTPConnection.LogLevel = EnterpriseDT.Util.Debug.LogLevel.Information;
                }

                // ServerAddress must be set before SetServerValidation runs, because that method
                // registers the host key under this address.
                _sftpConnection.ServerAddress = _url;
                _sftpConnection.ServerPort = _cnfg.ServerSettings.ServerPort;
                _sftpConnection.UserName = GetUsername(_host);
                _sftpConnection.Timeout = 10000;
                _sftpConnection.Protocol = FileTransferProtocol.SFTP;
                _sftpConnection.TransferType = FTPTransferType.BINARY;
                // ActiveConnection true selects active mode; false selects passive.
                _sftpConnection.ConnectMode = _cnfg.ServerSettings.ActiveConnection ? FTPConnectMode.ACTIVE : FTPConnectMode.PASV;

                // SetServerValidation either returns true or throws, so this method never returns
                // false.
                bool _result = SetServerValidation();

                _log.Trace(MethodBase.GetCurrentMethod(), "Set Information");


                _log.Trace(MethodBase.GetCurrentMethod(), "Leaving: " + MethodBase.GetCurrentMethod().Name); 
                return _result;
            }
            catch (Exception e)
            {
                _log.LogError(MethodBase.GetCurrentMethod(), e);
                throw;
            }
        }

        private bool SetServerValidation()
        {
            try
            {
                bool _validation = false;

                _log.Trace(MethodBase.GetCurrentMethod(), "Entering: " + MethodBase.GetCurrentMethod().Name); 
                _log.Trace(MethodBase.GetCurrentMethod(), "Setting Server validation");

                // A known-hosts file takes precedence over a single configured HostKey. When
                // neither is set, only the client key branch below can satisfy the check.
                if (!string.IsNullOrEmpty(_cnfg.ServerSettings.KnownHostsFile))
                {                                                            
                    _log.Trace(MethodBase.GetCurrentMethod(), "Host file validation"); 

                    _sftpConnection.ServerValidation = SecureFTPServerValidationType.Automatic;
                    _sftpConnection.KnownHosts.KnownHostsFile = _cnfg.ServerSettings.KnownHostsFile;

                    _validation = true;
                }
                else if (!string.IsNullOrEmpty(_cnfg.ServerSettings.HostKey))
                {                    

                    _log.Trace(MethodBase.GetCurrentMethod(), "Host key validation"); 
                                         
                    _sftpConnection.ServerValidation = SecureFTPServerValidationType.Automatic;
                    _sftpConnection.KnownHosts.AddKnownHost(_sftpConnection.ServerAddress, _cnfg.ServerSettings.HostKey);

                    _validation = true;                    
                }
                else
                {
                    _sftpConnection.ServerValidation = SecureFTPServerValidationType.Automatic;
                }

                _log.Trace(MethodBase.GetCurrentMethod(), "Set Server validation");
                _log.Trace(MethodBase.GetCurrentMethod(), "Setting Client validation"); 

                // Client authentication defaults to keyboard-interactive. It switches to public
                // key only when both ClientKey and Passphrase are non-empty. With a key and
                // passphrase but no password, the method is PublicKey; with a password as well, it
                // is PublicKeyAndKeyboardInteractive.
                _sftpConnection.AuthenticationMethod = AuthenticationType.KeyboardInteractive;

                string _pswrd = _cnfg.ServerSettings.Password;                
                bool _isNullPswrd = string.IsNullOrEmpty(_pswrd);

                if(!string.IsNullOrEmpty(_cnfg.ServerSettings.ClientKey) && !string.IsNullOrEmpty(_cnfg.ServerSettings.Passphrase))
                {
                    _sftpConnection.AuthenticationMethod = _isNullPswrd ? AuthenticationType.PublicKey : AuthenticationType.PublicKeyAndKeyboardInteractive; 
                    _sftpConnection.ClientPrivateKeyFile = _cnfg.ServerSettings.ClientKey;                    
                    _sftpConnection.ClientPrivateKeyPassphrase = _cnfg.ServerSettings.Passphrase;

                    _validation = true;                    
                }                

                // At least one of a known-hosts file, a host key, or a client key with passphrase
                // is required. A password alone leaves _validation false and throws, which Connect
                // logs and rethrows.
                if (!_validation)
                {
                    throw new FTPAuthenticationException("Validation not set"); 
                }

                // An empty or null password is never assigned, so the connection's current
                // Password is left as it was.
                if (!_isNullPswrd)
                {
                    _sftpConnection.Password = _pswrd;
                }

                _log.Trace(MethodBase.GetCurrentMethod(), "Set Client Validation");
                _log.Trace(MethodBase.GetCurrentMethod(), "Leaving: " + MethodBase.GetCurrentMethod().Name); 
                return _validation;
            }
            catch (Exception e)
            {
                _log.LogError(MethodBase.GetCurrentMethod(), e);
                throw;
            }
        }

        private string GetUsername(KeyValuePair<ServerEnum,string> server)
        {
            try
            {
                _log.Trace(MethodBase.GetCurrentMethod(), "Entering: " + MethodBase.GetCurrentMethod().Name);
                string _username = _cnfg.ServerSettings.UserName;

                // The login is built from UserName according to the matched server. One server
                // appends a fixed domain suffix. Two others prefix the server value and a pipe,
                // e.g. value host with UserName user gives host|user. Any other key leaves
                // UserName unchanged.
                switch (server.Key)
                {
                    case ServerEnum.SFTP_RENVETEC_CA:
                        _username += "@company.example";
                        break;

                    case ServerEnum.SFTP_PELMENIX_US:
                    case ServerEnum.SFTP_RENVETEC_US:
                        _username = server.Value + "|" + _username;
                        break;

                    default:                        
                        break;
                }

                _log.Trace(MethodBase.GetCurrentMethod(), "Leaving: " + MethodBase.GetCurrentMethod().Name);
                return _username;
            }
            catch (Exception e)
            {
                _log.LogError(MethodBase.GetCurrentMethod(), e);
                throw;
            }
        }
    }
}
