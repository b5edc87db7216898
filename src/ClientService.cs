/*
 * Runs the program as a service named AlvaRen. OnStart reads the ConfigSettings section, builds a
 * Manager with a Logging tied to that config, and starts it; OnStop stops it again.
 * TestStartupAndStop drives the same start and stop from a console.
 */
using System;
using System.Configuration;
using System.ServiceProcess;

namespace AlvaRen
{
    using AlvaRen.Config;
    using AlvaRen.Service;
    using AlvaRen.Utils;

    public class ClientService : ServiceBase
    {
        private IManager _manager;

        public ClientService(string[] args)
        {
            ServiceName = "AlvaRen";
        }

        protected override void OnStart(string[] args)
        {
            ConfigSettings cnfg = null;
            try
            {
                cnfg = (ConfigSettings)ConfigurationManager.GetSection("ConfigSettings");
                _manager = new Manager(cnfg, new Logging(cnfg));
                _manager.Start();
            }
            catch (Exception e)
            {
                // If reading the section threw, cnfg is still null, so the startup error is
                // written with default LogSettings. The rethrow makes the service start fail.
                Logging.LogStartupError(cnfg?.LogSettings ?? new LogSettings(), e.Message);
                throw;
            }
        }

        protected override void OnStop()
        {
            // _manager is still null when OnStart threw before creating it.
            _manager?.Stop();
        }

        /// <summary>
        /// Runs the service from a console: starts, waits for Enter, and stops.
        /// </summary>
        public void TestStartupAndStop(string[] args)
        {
            OnStart(args);
            Console.WriteLine("Started; press Enter to stop.");
            Console.ReadLine();
            OnStop();
        }
    }
}
