/*
 * Sends one local file to HostUpload over the given SecureFTPConnection, first connecting through
 * the Connect handler when the connection is closed. With DirSettings.Overwrite the file keeps its
 * own name. Otherwise FileUtils.UpdateFileName picks the name, using the connection's Exists to
 * test for collisions. Any exception is logged and returns false. UploadAsync runs the same work
 * on the thread pool.
 */
using System;
using System.Reflection;
using System.Threading.Tasks;

namespace AlvaRen.Service.edtAPI
{
    using AlvaRen.Config;
    using AlvaRen.Utils;
    using EnterpriseDT.Net.Ftp;

    internal class edtUpload : IUploadAPI
    {
        //Connection
        private SecureFTPConnection _sftpConnection;

        //Config
        protected IConfigSettings _cnfg;

        //Logging
        protected ILogging _log;

        public edtUpload(IConfigSettings cnfg, ILogging log, SecureFTPConnection sftpConnection)
        {
            _cnfg = cnfg;
            _log = log;

            _sftpConnection = sftpConnection;
        }

        public ConnectHandler Connect { get; set; } = null;

        public bool Upload(sftpFile f)
        {
            bool _success = false;
            try
            {
                _log.Trace(MethodBase.GetCurrentMethod(), "Entering: " + MethodBase.GetCurrentMethod().Name);
                if (!_sftpConnection.IsConnected) { Connect(); }

                // IsBusy marks the file as in transfer, and the finally clears it on success and
                // failure alike.
                f.IsBusy = true;
                _log.Trace(MethodBase.GetCurrentMethod(), string.Format("Uploading {0}", f));
                string _dir = _cnfg.DirSettings.HostUpload;
                // As RuleTests shows, a.edi stays a.edi when Exists finds no match, and it gets a
                // timestamp suffix when HostUpload/a.edi exists.
                string _name = _cnfg.DirSettings.Overwrite ? f.File.Name : FileUtils.UpdateFileName(_log, _dir, f.File.Name, _sftpConnection.Exists);
                _sftpConnection.UploadFile(f.File.FullName, _dir + "/" + _name);
                _success = true;

                _log.Trace(MethodBase.GetCurrentMethod(), "Leaving: " + MethodBase.GetCurrentMethod().Name);
            }
            catch (Exception e)
            {
                _log.LogError(MethodBase.GetCurrentMethod(), e);
            }
            finally
            {
                f.IsBusy = false;
            }
            return _success;
        }

        public Task<bool> UploadAsync(sftpFile f) => Task.Run(() => Upload(f));
    }
}
