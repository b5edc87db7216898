using System;
using System.Reflection;
using System.Threading.Tasks;

namespace AlvaRen.Service
{
    using AlvaRen.Config;
    using AlvaRen.Utils;

    /// <summary>
    /// Connects when needed and runs the upload and download passes; a failing pass is logged and
    /// gives false.
    /// </summary>
    internal abstract class Context : IContext
    {
        //Config
        protected IConfigSettings _cnfg;

        //Logging
        protected ILogging _log;

        protected IUpload _upload;

        protected IDownload _download;

        protected Context(IConfigSettings cnfg, ILogging log)
        {
            _cnfg = cnfg;
            _log = log;
        }

        public virtual bool IsConnected { get; protected set; }

        public abstract bool Connect();

        public virtual bool Disconnect()
        {
            IsConnected = false;
            return IsConnected;
        }

        public bool Get() => Run(MethodBase.GetCurrentMethod(), _download.Get);

        public bool Post() => Run(MethodBase.GetCurrentMethod(), _upload.Post);

        public Task<bool> GetAsync() => RunAsync(MethodBase.GetCurrentMethod(), _download.GetAsync);

        public Task<bool> PostAsync() => RunAsync(MethodBase.GetCurrentMethod(), _upload.PostAsync);

        /// <summary>
        /// The sync pass runs through RunAsync on a completed task, so it never leaves this thread.
        /// </summary>
        private bool Run(MethodBase mthd, Func<bool> pass)
        {
            return RunAsync(mthd, () => Task.FromResult(pass())).GetAwaiter().GetResult();
        }

        private async Task<bool> RunAsync(MethodBase mthd, Func<Task<bool>> pass)
        {
            try
            {
                _log.Trace(mthd, "Entering: " + mthd.Name);
                bool _success = (IsConnected || Connect()) && await pass();
                _log.Trace(mthd, "Leaving: " + mthd.Name);
                return _success;
            }
            catch (Exception e)
            {
                _log.LogError(mthd, e);
                return false;
            }
        }
    }
}
