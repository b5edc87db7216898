/*
 * Checks that Log and Trace entries reach the day file, that Trace obeys LogSettings.Tracing at
 * call time, and that ClearLogs deletes old files by LogAge.
 */
using System.IO;
using AlvaRen.Utils;
using Xunit;

namespace AlvaRen.Tests
{
    public class LoggingTests
    {
        [Fact]
        public void EntriesReachTheDayFileAndTracesOnlyWhenTracing()
        {
            var cnfg = Setup.Config();
            var log = new Logging(cnfg);

            log.Log("Uploading /in/inv{1}.edi");
            log.Trace(System.Reflection.MethodBase.GetCurrentMethod(), "traced");
            // Tracing is read at each call, so turning it off after construction takes effect at
            // once.
            cnfg.LogSettings.Tracing = false;
            log.Trace(System.Reflection.MethodBase.GetCurrentMethod(), "not traced");

            var text = Setup.LogText(cnfg);
            Assert.Contains("Information , ", text);
            Assert.Contains("Uploading /in/inv{1}.edi", text);
            Assert.Contains("traced", text);
            Assert.DoesNotContain("not traced", text);
        }

        [Fact]
        public void ClearLogsDeletesFilesOfLogAgeDaysOrMore()
        {
            var cnfg = Setup.Config();
            var log = new Logging(cnfg);
            var old = Path.Combine(cnfg.LogSettings.LogPath, "old.txt");
            File.WriteAllText(old, "");

            // A file written just now is 0 days old. LogAge 1 keeps it and LogAge 0 deletes it,
            // since files of LogAge days or more are removed.
            cnfg.LogSettings.LogAge = 1;
            log.ClearLogs();
            Assert.True(File.Exists(old));

            cnfg.LogSettings.LogAge = 0;
            log.ClearLogs();
            Assert.False(File.Exists(old));
        }
    }
}
