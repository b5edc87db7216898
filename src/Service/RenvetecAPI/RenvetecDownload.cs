/*
 * Downloads a file by ID over the HttpClient that RenvetecContext passes in, and writes the
 * response body into the configured stage directory. Download blocks on the async calls, while
 * DownloadAsync awaits them. Both request /File/Download with the given path as FileID, log the
 * status code, and stage the bytes only on a success status. Any exception is logged and reported
 * as false. The relative URI resolves against the BaseAddress that RenvetecContext.Connect sets.
 */
using System;
using System.Threading.Tasks;
using System.Reflection;
using System.Net.Http;
using System.Diagnostics;
using System.IO;

namespace AlvaRen.Service.RenvetecAPI
{
    using AlvaRen.Config;
    using AlvaRen.Utils;

    internal class RenvetecDownload : IDownloadAPI
    {
        //Client
        private HttpClient _client;

        //Config
        protected IConfigSettings _cnfg;

        //Logging
        protected ILogging _log;

        public RenvetecDownload(IConfigSettings cnfg, ILogging log, HttpClient client) 
        {
            _cnfg = cnfg;
            _log = log;

            _client = client;
        }

        public ConnectHandler Connect { get; set; } = null;

        public bool Download(string path)
        {
            bool _success = false;
            try
            {
                _log.Trace(MethodBase.GetCurrentMethod(), "Entering: " + MethodBase.GetCurrentMethod().Name);
                // GetAwaiter().GetResult() blocks the calling thread and rethrows the original
                // exception rather than an AggregateException. A path of 42 requests
                // /File/Download?FileID=42.
                HttpResponseMessage response = _client.GetAsync(string.Format("/File/Download?FileID={0}", path)).GetAwaiter().GetResult();
                // The whole body is buffered in memory before the status is checked.
                var result = response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
                _log.Log(response.StatusCode.ToString(), EventLogEntryType.Information);
                // IsSuccessStatusCode is true only for 200 to 299; any other status returns false
                // and writes nothing.
                _success = response.IsSuccessStatusCode;
                if (_success) { Stage(response, result); }
                _log.Trace(MethodBase.GetCurrentMethod(), "Leaving: " + MethodBase.GetCurrentMethod().Name);
            }
            catch (Exception e)
            {
                _log.LogError(MethodBase.GetCurrentMethod(), e);
            }
            return _success;
        }

        public async Task<bool> DownloadAsync(string path)
        {
            bool _success = false;
            try
            {                
                _log.Trace(MethodBase.GetCurrentMethod(), "Entering: GetAsync");
                _log.Trace(MethodBase.GetCurrentMethod(), "Downloading: GetAsync: STAGING");                     
                _log.Trace(MethodBase.GetCurrentMethod(), "Downloading: GetAsync: PROD");
                // The same steps as Download, awaited instead of blocked, so the calling thread is
                // released while the request and body read are in flight.
                HttpResponseMessage response = await _client.GetAsync(string.Format("/File/Download?FileID={0}", path));
                var result = await response.Content.ReadAsByteArrayAsync();                
                _log.Log(response.StatusCode.ToString(), EventLogEntryType.Information);
                _success = response.IsSuccessStatusCode;
                if (_success) { Stage(response, result); }
                _log.Trace(MethodBase.GetCurrentMethod(), "Leaving: GetAsync");
            }
            catch (Exception e)
            {
                _log.LogError(MethodBase.GetCurrentMethod(), e);
            }
            return _success;
        }

        /// <summary>
        /// Writes the answer into StageDir under the name its Content-Disposition gives.
        /// </summary>
        private void Stage(HttpResponseMessage response, byte[] result)
        {
            // The Content-Disposition file name usually arrives quoted, e.g. "report.csv". Trim
            // strips the quotes, and GetFileName keeps only the last path segment, so the file is
            // written directly inside StageDir.
            string _name = Path.GetFileName(response.Content.Headers.ContentDisposition.FileName.Trim('"'));
            // WriteAllBytes creates the file or overwrites an existing one of the same name.
            File.WriteAllBytes(Path.Combine(_cnfg.DirSettings.StageDir, _name), result);
        }
    }
}
