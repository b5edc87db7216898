using System;
using System.Threading.Tasks;
using System.Reflection;
using System.Net.Http;
using System.Diagnostics;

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
                HttpResponseMessage response = _client.GetAsync(string.Format("/File/Download?FileID={0}", "121214693")).GetAwaiter().GetResult();
                var result = response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
                _log.Log(response.StatusCode.ToString(), EventLogEntryType.Information);
                _success = response.IsSuccessStatusCode;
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
                HttpResponseMessage response = await _client.GetAsync(string.Format("/File/Download?FileID={0}", "121214693"));
                var result = await response.Content.ReadAsByteArrayAsync();                
                _log.Log(response.StatusCode.ToString(), EventLogEntryType.Information);
                _success = response.IsSuccessStatusCode;
                _log.Trace(MethodBase.GetCurrentMethod(), "Leaving: GetAsync");
            }
            catch (Exception e)
            {
                _log.LogError(MethodBase.GetCurrentMethod(), e);
            }
            return _success;
        }
    }
}
