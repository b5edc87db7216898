/*
 * Starts the RenvetecApi server as a child dotnet process for the test class and kills it on
 * Dispose. A free port comes from binding a TcpListener to port 0 and releasing it. The DLL path
 * is found by climbing from the test binaries to the folder holding AlvaRen.sln and reusing the
 * test build's configuration folder name. The constructor returns only once the server answers
 * HTTP.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;

namespace AlvaRen.Tests
{
    /// <summary>
    /// Runs the partner API's stand-in (stubs/RenvetecApi, built with the solution) on a free port of
    /// 127.0.0.1, storing into a new temporary folder.
    /// </summary>
    public sealed class ApiStandIn : IDisposable
    {
        private readonly Process _process;

        public string Url { get; }

        public string Store { get; } = Path.Combine(Path.GetTempPath(), "alvaren-tests", Guid.NewGuid().ToString("N"));

        public ApiStandIn()
        {
            // Port 0 lets the OS choose a free port. The listener is stopped so the server can
            // bind that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Url = "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            // TrimEnd drops the trailing separator so Parent climbs real folders. For
            // .../bin/Debug/net10.0/, bin is net10.0 and bin.Parent.Name is Debug, which is reused
            // in the server's path.
            var bin = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/', '\\'));
            var root = bin;
            while (!File.Exists(Path.Combine(root.FullName, "AlvaRen.sln"))) { root = root.Parent; }
            var dll = Path.Combine(root.FullName, "stubs", "RenvetecApi", "bin", bin.Parent.Name, "net10.0", "RenvetecApi.dll");

            var start = new ProcessStartInfo("dotnet", $"\"{dll}\" --urls {Url} --store \"{Store}\"") { UseShellExecute = false };
            // Raises the server's log level to Warning to keep its console output quiet during
            // tests.
            start.EnvironmentVariables["Logging__LogLevel__Default"] = "Warning";
            _process = Process.Start(start);
            if (!Setup.WaitFor(Answers)) { throw new InvalidOperationException("The API stand-in did not start: " + dll); }
        }

        private bool Answers()
        {
            try
            {
                using (var client = new System.Net.Http.HttpClient())
                {
                    // Any HTTP answer counts, even a 404 for FileID 0. Only a failed connection
                    // throws, which means the server is not listening yet.
                    client.GetAsync(Url + "/File/Download?FileID=0").GetAwaiter().GetResult();
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public void Dispose()
        {
            _process.Kill();
            _process.WaitForExit();
        }
    }
}
