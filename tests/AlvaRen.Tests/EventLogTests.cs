/*
 * Checks the event-log side of Logging by pointing MONO_EVENTLOG_TYPE at a local folder, so
 * entries land as files the test can read. A file placed where the log folder should be makes the
 * file write fail. That failure must show up as an error entry naming Write, alongside the logged
 * message and the startup error, with no writer-lock message.
 */
using System;
using System.IO;
using System.Linq;
using AlvaRen.Utils;
using Xunit;

namespace AlvaRen.Tests
{
    /// <summary>
    /// DisableParallelization keeps this collection from running alongside other tests while the
    /// environment variable is set.
    /// </summary>
    [CollectionDefinition("EventLog", DisableParallelization = true)]
    public class EventLogCollection { }

    /// <summary>
    /// The event-log half of logging, kept as files by Mono's local event log (MONO_EVENTLOG_TYPE);
    /// run alone, as Logging shares one event log between all instances.
    /// </summary>
    [Collection("EventLog")]
    public class EventLogTests
    {
        [Fact]
        public void EntriesAndStartupErrorsReachTheEventLogAndAFailedWriteIsOneError()
        {
            var cnfg = Setup.Config();
            var store = Path.Combine(Path.GetDirectoryName(cnfg.LogSettings.LogPath), "eventlog");
            // A file at LogPath makes writing the log files fail, so the error path runs.
            File.WriteAllText(cnfg.LogSettings.LogPath, "a file where the log folder should be");
            Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + store);
            try
            {
                new Logging(cnfg).Log("Uploading /in/inv{1}.edi");
                Logging.LogStartupError(cnfg.LogSettings, "Start failed");
            }
            finally
            {
                // Cleared in finally so that later tests never log into this folder.
                Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", null);
            }

            // Reads every file under the store, whatever folders the local event log creates.
            var text = string.Concat(Directory.GetFiles(store, "*", SearchOption.AllDirectories).Select(File.ReadAllText));
            Assert.Contains("Uploading /in/inv{1}.edi", text);
            Assert.Contains("Write , ", text);
            Assert.Contains("Start failed", text);
            Assert.DoesNotContain("writer lock", text);
        }
    }
}
