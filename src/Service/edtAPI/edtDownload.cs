/*
 * Fetches the files of a host folder over the given SecureFTPConnection. Download connects through
 * the Connect handler when the connection is closed. It downloads each listed file into StageDir,
 * then deletes it on the host. Any exception is logged and returns false. DownloadAsync runs the
 * same work on the thread pool. Connect must be set before a pass meets a closed connection;
 * otherwise the call throws and the pass is logged as failed.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;

namespace AlvaRen.Service.edtAPI
{
    using AlvaRen.Config;
    using AlvaRen.Utils;
    using EnterpriseDT.Net.Ftp;

    internal class edtDownload : IDownloadAPI
    {
        //Connection
        private SecureFTPConnection _sftpConnection;

        //Config
        protected IConfigSettings _cnfg;

        //Logging
        protected ILogging _log;

        public edtDownload(IConfigSettings cnfg, ILogging log, SecureFTPConnection sftpConnection)
        {
            _cnfg = cnfg;
            _log = log;

            _sftpConnection = sftpConnection;
        }

        public ConnectHandler Connect { get; set; } = null;

        /// <summary>
        /// Fetches each file of the host folder into StageDir, then deletes it on the host.
        /// </summary>
        public bool Download(string path)
        {
            // _success turns true only after every file is handled. A failure on any file makes
            // the pass false, while files fetched before it stay staged and deleted on the host.
            bool _success = false;
            try
            {
                _log.Trace(MethodBase.GetCurrentMethod(), "Entering: " + MethodBase.GetCurrentMethod().Name);
                if (!_sftpConnection.IsConnected) { Connect(); }

                foreach (var _name in _sftpConnection.GetFiles(path))
                {
                    _log.Trace(MethodBase.GetCurrentMethod(), "Downloading " + _name);
                    // The local path joins StageDir with the bare name. The host path is built
                    // with '/', the separator of SFTP paths.
                    _sftpConnection.DownloadFile(Path.Combine(_cnfg.DirSettings.StageDir, _name), path + "/" + _name);
                    // Deleting only after DownloadFile returns keeps a file on the host if its
                    // download threw.
                    _sftpConnection.DeleteFile(path + "/" + _name);
                }
                _success = true;

                _log.Trace(MethodBase.GetCurrentMethod(), "Leaving: " + MethodBase.GetCurrentMethod().Name);
            }
            catch (Exception e)
            {
                _log.LogError(MethodBase.GetCurrentMethod(), e);
            }
            return _success;
        }

        public Task<bool> DownloadAsync(string path) => Task.Run(() => Download(path));
    }
}
