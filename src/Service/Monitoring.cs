/*
 * Drives the passes with a one-shot System.Timers.Timer. Each Elapsed runs HandlerAsync when
 * AppSettings.Async is set and Handler otherwise. The finally block rearms the timer only while
 * _running is true. Start and Stop set _running together with the timer, so a pass that ends after
 * Stop does not rearm it. An unset handler throws inside the try and is only logged.
 */
using System;
using System.Reflection;
using System.Timers;

namespace AlvaRen.Service
{
    using AlvaRen.Config;
    using AlvaRen.Utils;

    /// <summary>
    /// Runs a pass every MonitoringSettings.Interval seconds; the timer restarts only after a pass
    /// ends, so passes never overlap.
    /// </summary>
    internal class Monitoring : IMonitoring
    {
        //Config
        protected IConfigSettings _cnfg;

        //Logging
        protected ILogging _log;

        private Timer _timer;
        /// <summary>
        /// It is volatile because OnElapsed reads it on a thread-pool thread while Start and Stop
        /// write it from another thread.
        /// </summary>
        private volatile bool _running;

        public Monitoring(IConfigSettings cnfg, ILogging log)
        {
            _cnfg = cnfg;
            _log = log;

            // Interval is in seconds, so 60 becomes 60000 ms; 0 or less throws here. With
            // AutoReset false, the timer fires once per Start.
            _timer = new Timer(cnfg.MonitoringSettings.Interval * 1000.0) { AutoReset = false };
            _timer.Elapsed += OnElapsed;
        }

        public MonitoringEventHandler Handler { get; set; }

        public MonitoringEventHandlerAsync HandlerAsync { get; set; }

        public void Start()
        {
            _log.Log(MethodBase.GetCurrentMethod(), "Monitoring started");
            _running = true;
            _timer.Start();
        }

        public void Stop()
        {
            _running = false;
            _timer.Stop();
            _log.Log(MethodBase.GetCurrentMethod(), "Monitoring stopped");
        }

        /// <summary>
        /// As an async void handler, this method returns to the timer at its first await.
        /// Exceptions must therefore be caught here, where they are logged instead of reaching the
        /// thread pool.
        /// </summary>
        private async void OnElapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                _log.Trace(MethodBase.GetCurrentMethod(), "Pass started");
                if (_cnfg.AppSettings.Async)
                {
                    await HandlerAsync();
                }
                else
                {
                    Handler();
                }
                _log.Trace(MethodBase.GetCurrentMethod(), "Pass ended");
            }
            catch (Exception ex)
            {
                _log.LogError(MethodBase.GetCurrentMethod(), ex);
            }
            finally
            {
                // Rearming also follows a failed pass, so one exception does not end monitoring.
                if (_running) { _timer.Start(); }
            }
        }
    }
}
