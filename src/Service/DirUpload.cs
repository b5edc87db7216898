/*
 * Uploads the ready files of InboundDir through the injected IUploadAPI and archives each uploaded
 * file into ArchiveDir. Post and PostAsync walk the same list from GetFiles in the same order, and
 * PostAsync awaits one file at a time. A false from either step makes the whole pass false without
 * stopping the remaining files.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;

namespace AlvaRen.Service
{
    using AlvaRen.Config;
    using AlvaRen.Utils;

    /// <summary>
    /// Upload pass over InboundDir: each file through the API, then archived into ArchiveDir.
    /// </summary>
    internal class DirUpload : IUpload
    {
        //Config
        protected IConfigSettings _cnfg;

        //Logging
        protected ILogging _log;

        private IUploadAPI _api;

        public DirUpload(IConfigSettings cnfg, ILogging log, IUploadAPI api)
        {
            _cnfg = cnfg;
            _log = log;

            _api = api;
        }

        public bool Post()
        {
            bool _success = true;
            foreach (var f in GetFiles())
            {
                // The && skips the archive after a failed upload, so that file is not archived.
                // The &= still lets every later file run.
                _success &= _api.Upload(f) && Archive(f);
            }
            return _success;
        }

        public async Task<bool> PostAsync()
        {
            bool _success = true;
            foreach (var f in GetFiles())
            {
                _success &= await _api.UploadAsync(f) && Archive(f);
            }
            return _success;
        }

        /// <summary>
        /// Files last written less than LastWriteDelay seconds ago wait for the next pass.
        /// </summary>
        private List<sftpFile> GetFiles()
        {
            // With LastWriteDelay 30, a file written 10 seconds ago is newer than _ready and is
            // skipped; one written 45 seconds ago is taken. An empty list leaves Post at true.
            var _ready = DateTime.Now.AddSeconds(-_cnfg.DirSettings.LastWriteDelay);
            var rtn = new List<sftpFile>();
            foreach (var f in FileUtils.GetFiles(_log, _cnfg.DirSettings.InboundDir, FileUtils.GetSearchPattern(_log, _cnfg.DirSettings.FileType)))
            {
                if (f.File.LastWriteTime <= _ready) { rtn.Add(f); }
                else { _log.Trace(MethodBase.GetCurrentMethod(), "Waiting for " + f); }
            }
            return rtn;
        }

        private bool Archive(sftpFile f)
        {
            // A null path from ArchiveMessage counts as a failed archive.
            return FileUtils.ArchiveMessage(_log, f.File.FullName, _cnfg.DirSettings.ArchiveDir) != null;
        }
    }
}
