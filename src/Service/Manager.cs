/*
 * Picks the context once at construction: RenvetecContext when AppSettings.API is true, edtContext
 * otherwise. It then gives the Monitoring timer its two pass handlers. Start checks the four local
 * folders before the timer starts, and Stop halts the timer before disconnecting the context. Each
 * pass clears old logs, uploads, and downloads only when AppSettings.Download is set.
 */
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;

namespace AlvaRen.Service
{
    using AlvaRen.Config;
    using AlvaRen.Service.edtAPI;
    using AlvaRen.Service.RenvetecAPI;
    using AlvaRen.Utils;

    /// <summary>
    /// Joins the context of the configured mode (API or SFTP) to the monitoring timer.
    /// </summary>
    internal class Manager : IManager
    {
        //Config
        protected IConfigSettings _cnfg;

        //Logging
        protected ILogging _log;

        private IContext _context;
        private IMonitoring _monitoring;

        public Manager(IConfigSettings cnfg, ILogging log)
        {
            _cnfg = cnfg;
            _log = log;

            _context = cnfg.AppSettings.API ? new RenvetecContext(cnfg, log) : new edtContext(cnfg, log);
            _monitoring = new Monitoring(cnfg, log) { Handler = Handler, HandlerAsync = HandlerAsync };
        }

        public void Start()
        {
            _log.Log(MethodBase.GetCurrentMethod(), string.Format("Starting in {0} mode", _cnfg.AppSettings.API ? "API" : "SFTP"));
            var _dir = _cnfg.DirSettings;
            // All four folders are validated before any pass can run, because the first tick comes
            // only after _monitoring.Start.
            foreach (var d in new[] { _dir.InboundDir, _dir.ArchiveDir, _dir.StageDir, _dir.OutboundDir })
            {
                FileUtils.ValidateDir(_log, d);
            }
            _monitoring.Start();
        }

        public void Stop()
        {
            // The timer is stopped first, so no further pass is scheduled after the disconnect.
            _monitoring.Stop();
            _context.Disconnect();
            _log.Log(MethodBase.GetCurrentMethod(), "Stopped");
        }

        private void Handler()
        {
            _log.ClearLogs();
            // Post and Get report failure only as false, which is dropped here. Exceptions were
            // already logged inside the context's RunAsync.
            _context.Post();
            if (_cnfg.AppSettings.Download) { _context.Get(); }
        }

        private async Task<IEnumerable<bool>> HandlerAsync()
        {
            _log.ClearLogs();
            // Upload is awaited before download starts, as in Handler. The list holds one result,
            // or two when Download is on.
            var rtn = new List<bool> { await _context.PostAsync() };
            if (_cnfg.AppSettings.Download) { rtn.Add(await _context.GetAsync()); }
            return rtn;
        }
    }
}
