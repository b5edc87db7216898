using System;
using System.ServiceProcess;

namespace AlvaRen
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main(string[] args)
        {

            try
            {
                //// Starts main service process in environment.
                if (Environment.UserInteractive)
                {
                    // Interactive runs build the service directly so it can be started and stopped
                    // from a console instead of the service control manager.
                    var service = new ClientService(args);
                    service.TestStartupAndStop(args);
                }
                else
                {
                    // Starts main service process in background.
                    ServiceBase.Run(
                        new ServiceBase[] {
                            new ClientService(args)
                        });
                }
            }
            catch (Exception ex)
            {
                // Startup failures are only written to the console, so in service mode they go
                // nowhere visible.
                Console.WriteLine(ex);
            }
        }
    }
}
