/*
 * Gives each test its own config rooted in a new temporary folder, so tests do not share files,
 * plus helpers to seed an input file, read the day's log and poll until an outcome appears.
 */
using System;
using System.IO;
using AlvaRen.Config;
using AlvaRen.Utils;

namespace AlvaRen.Tests
{
    /// <summary>
    /// A config with every local folder under a new temporary root, as the service reads it.
    /// </summary>
    internal static class Setup
    {
        public static ConfigSettings Config()
        {
            // The GUID in "N" form is 32 hex digits with no hyphens, which makes a fresh root for
            // every call.
            var root = Path.Combine(Path.GetTempPath(), "alvaren-tests", Guid.NewGuid().ToString("N"));
            var cnfg = new ConfigSettings();
            cnfg.LogSettings.LogPath = Path.Combine(root, "Logs");
            cnfg.LogSettings.Tracing = true;
            cnfg.MonitoringSettings.Interval = 1;
            cnfg.ServerSettings.ConnectRetry = 2;
            cnfg.ServerSettings.HostKey = "ssh-ed25519 AAAAkey";
            cnfg.DirSettings.InboundDir = Path.Combine(root, "Inbound");
            cnfg.DirSettings.OutboundDir = Path.Combine(root, "Outbound");
            cnfg.DirSettings.StageDir = Path.Combine(root, "Staging");
            cnfg.DirSettings.ArchiveDir = Path.Combine(root, "Archive");
            cnfg.DirSettings.LastWriteDelay = 0;
            // Only the four working folders are created here; the Logs folder is not.
            foreach (var d in new[] { cnfg.DirSettings.InboundDir, cnfg.DirSettings.OutboundDir, cnfg.DirSettings.StageDir, cnfg.DirSettings.ArchiveDir })
            {
                Directory.CreateDirectory(d);
            }
            return cnfg;
        }

        public static string Inbound(ConfigSettings cnfg, string name, string text)
        {
            var path = Path.Combine(cnfg.DirSettings.InboundDir, name);
            File.WriteAllText(path, text);
            // Backdates the write time by a minute so the file does not look freshly written.
            File.SetLastWriteTime(path, DateTime.Now.AddMinutes(-1));
            return path;
        }

        public static string LogText(ConfigSettings cnfg)
        {
            // The log file name comes from the current local date in yyyy-MM-dd form. A missing
            // file yields an empty string, so the assertions fail instead of throwing.
            var path = Path.Combine(cnfg.LogSettings.LogPath, "log_" + DateTime.Now.ToString("yyyy-MM-dd") + ".txt");
            return File.Exists(path) ? File.ReadAllText(path) : "";
        }

        public static bool WaitFor(Func<bool> done)
        {
            // Polls up to 300 times, 100 ms apart, which is about 30 seconds; the final check
            // decides the result.
            for (var i = 0; i < 300 && !done(); i++) { System.Threading.Thread.Sleep(100); }
            return done();
        }
    }
}
