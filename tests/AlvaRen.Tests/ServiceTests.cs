/*
 * Checks that the service starts from the ConfigSettings section of the application config and
 * stops cleanly, judged by the log it writes and the archive folder it leaves.
 */
using System;
using System.Configuration;
using System.IO;
using AlvaRen.Config;
using Xunit;

namespace AlvaRen.Tests
{
    public class ServiceTests
    {
        [Fact]
        public void ServiceStartsFromItsConfigSectionAndStops()
        {
            var cnfg = (ConfigSettings)ConfigurationManager.GetSection("ConfigSettings");
            var root = Path.GetDirectoryName(cnfg.LogSettings.LogPath);
            // Removes the log folder's parent first, so the log read below holds only lines from
            // this run.
            if (Directory.Exists(root)) { Directory.Delete(root, true); }
            Console.SetIn(new StringReader(Environment.NewLine));

            new ClientService(new string[0]).TestStartupAndStop(new string[0]);

            var log = Setup.LogText(cnfg);
            Assert.True(Directory.Exists(cnfg.DirSettings.ArchiveDir));
            Assert.Contains("Starting in SFTP mode", log);
            Assert.Contains("Stop , Stopped", log);
        }
    }
}
