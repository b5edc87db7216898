/*
 * Builds a context around one HttpClient that the upload and download APIs both use, each wrapped
 * by DirUpload or Download. Connect points that client at the configured host and marks the
 * context connected. Requests made through the APIs resolve their relative paths against that
 * address.
 */
using System;
using System.Net.Http;
using System.Reflection;

namespace AlvaRen.Service.RenvetecAPI
{
    using AlvaRen.Utils;
    using AlvaRen.Config;

    internal class RenvetecContext : Context
    {
        //API client
        protected HttpClient _client;

        public RenvetecContext(IConfigSettings cnfg, ILogging log) : base(cnfg, log)
        {            
            // A single client instance is handed to both APIs, so the BaseAddress set in Connect
            // applies to uploads and downloads alike.
            _client = new HttpClient();
            _upload = new DirUpload(cnfg, log, new RenvetecUpload(cnfg, log, _client));
            _download = new Download(cnfg, log, new RenvetecDownload(cnfg, log, _client));
        }

        public override bool Connect() 
        {
            try
            {
                _log.Trace(MethodBase.GetCurrentMethod(), "Entering: " + MethodBase.GetCurrentMethod().Name);
                // HttpClient refuses a BaseAddress change once it has sent a request, so a later
                // Connect throws here, is logged, and returns the current IsConnected. An invalid
                // or empty HostURL fails the same way.
                _client.BaseAddress = new Uri(_cnfg.ServerSettings.HostURL);
                _client.DefaultRequestHeaders.Accept.Clear();

                IsConnected = true;

                _log.Trace(MethodBase.GetCurrentMethod(), "Leaving: " + MethodBase.GetCurrentMethod().Name);
            }
            catch (Exception e)
            {
                _log.LogError(MethodBase.GetCurrentMethod(), e);
            }
            return IsConnected;
        }
    }
}
