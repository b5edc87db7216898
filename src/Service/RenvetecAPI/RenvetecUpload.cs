/*
 * Uploads a local file as multipart form data to /File/Upload, using the HttpClient shared from
 * RenvetecContext. Each call builds a form with a fixed DataSource field and the file's content in
 * a part named File, carrying the file's own name. Success means a 2xx response. Upload blocks on
 * PostAsync, while UploadAsync awaits it and also marks the file busy for the duration. Exceptions
 * are logged and turned into false.
 */
using AlvaRen.Config;
using AlvaRen.Utils;
using System;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;
using System.Diagnostics;
using System.Net.Http.Headers;

namespace AlvaRen.Service.RenvetecAPI
{
    internal class RenvetecUpload : IUploadAPI
    {
        //Client
        private HttpClient _client;

        //Config
        protected IConfigSettings _cnfg;

        //Logging
        protected ILogging _log;

        public RenvetecUpload(IConfigSettings cnfg, ILogging log, HttpClient client) 
        {
            _cnfg = cnfg;
            _log = log;

            _client = client;
        }

        public ConnectHandler Connect { get; set; } = null;
        
        public bool Upload(sftpFile f)
        {
            bool _success = false;            
            try
            {
                _log.Trace(MethodBase.GetCurrentMethod(), "Entering: " + MethodBase.GetCurrentMethod().Name);                

                _log.Trace(MethodBase.GetCurrentMethod(), string.Format("Uploading {0}", f));                    
                // The form is disposed when the block ends, after the response has been read and
                // disposed.
                using (MultipartFormDataContent form = new MultipartFormDataContent())
                {
                    // DataSource is a fixed string, not taken from configuration.
                    StringContent content = new StringContent("TESTUSER");
                    form.Add(content, "DataSource");
                    // The file is opened by full path. A missing or locked file throws before any
                    // request is sent, and the method returns false.
                    var stream = new StreamContent(File.OpenRead(f.File.FullName));
                    // The third argument sets the part's filename, e.g. a full path ending in
                    // out/a.csv sends a.csv.
                    form.Add(stream, "File", Path.GetFileName(f.File.FullName));                    
                    // Blocks until the response arrives. Only the status code is used; the body is
                    // never read.
                    using (HttpResponseMessage response = _client.PostAsync("/File/Upload", form).GetAwaiter().GetResult())
                    {
                        _log.Log(response.StatusCode.ToString(), EventLogEntryType.Information);

                        _success = response.IsSuccessStatusCode;                                
                    }
                }

                _log.Trace(MethodBase.GetCurrentMethod(), "Leaving: " + MethodBase.GetCurrentMethod().Name);                                 
            }
            catch (Exception e)
            {
                _log.LogError(MethodBase.GetCurrentMethod(), e);
            }
            return _success;
        }



        public async Task<bool> UploadAsync(sftpFile f)
        {
            bool _success = false;            
            try
            {
                _log.Trace(MethodBase.GetCurrentMethod(), "Entering: " + MethodBase.GetCurrentMethod().Name);
                
                // IsBusy is raised before any work and cleared in finally, so it is reset even
                // when opening the file or posting throws.
                f.IsBusy = true;
                _log.Trace(MethodBase.GetCurrentMethod(), string.Format("Uploading {0}", f));
                              
                using (MultipartFormDataContent form = new MultipartFormDataContent())
                {
                    StringContent content = new StringContent("TESTUSER");
                    form.Add(content, "DataSource");
                    var stream = new StreamContent(File.OpenRead(f.File.FullName));
                    form.Add(stream, "File", Path.GetFileName(f.File.FullName));   

                    // The named arguments pick the string-URI overload; the request itself is the
                    // same as in the synchronous version.
                    using (HttpResponseMessage response = await _client.PostAsync(requestUri: "/File/Upload", content: form))
                    {
                        _log.Log(response.StatusCode.ToString(), EventLogEntryType.Information);

                        _success = response.IsSuccessStatusCode;                
                    }
                }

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
    }
}
