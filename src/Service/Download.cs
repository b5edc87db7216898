using System.Threading.Tasks;

namespace AlvaRen.Service
{
    using AlvaRen.Config;
    using AlvaRen.Utils;

    /// <summary>
    /// Download pass: the API puts the files of HostDownload into StageDir, and what is staged
    /// moves on to OutboundDir, also when the API fails.
    /// </summary>
    internal class Download : IDownload
    {
        //Config
        protected IConfigSettings _cnfg;

        //Logging
        protected ILogging _log;

        private IDownloadAPI _api;

        public Download(IConfigSettings cnfg, ILogging log, IDownloadAPI api)
        {
            _cnfg = cnfg;
            _log = log;

            _api = api;
        }

        public bool Get()
        {
            return _api.Download(_cnfg.DirSettings.HostDownload) & MoveStaged();
        }

        public async Task<bool> GetAsync()
        {
            return await _api.DownloadAsync(_cnfg.DirSettings.HostDownload) & MoveStaged();
        }

        private bool MoveStaged()
        {
            bool _success = true;
            foreach (var f in FileUtils.GetFiles(_log, _cnfg.DirSettings.StageDir))
            {
                _success &= FileUtils.CopyFile(_log, f.File.FullName, _cnfg.DirSettings.OutboundDir, updateDest: true, dltSrc: true) != null;
            }
            return _success;
        }
    }
}
