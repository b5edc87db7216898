/*
 * Runs SFTP mode against a connection that fails its licence check. One test checks that an upload
 * pass retries, ends in an error and leaves the file in place; the other checks that an empty host
 * key stops a connect before any connection is tried.
 */
using System.IO;
using System.Text.RegularExpressions;
using AlvaRen.Service;
using AlvaRen.Service.edtAPI;
using AlvaRen.Utils;
using EnterpriseDT.Net.Ftp;
using Xunit;

namespace AlvaRen.Tests
{
    /// <summary>
    /// SFTP mode through the library's stand-in, whose licence check always refuses.
    /// </summary>
    public class SftpModeTests
    {
        [Fact]
        public void UploadPassEndsInTheLicenceRefusalAfterEveryAttempt()
        {
            var cnfg = Setup.Config();
            cnfg.AppSettings.Download = false;
            var inbound = Setup.Inbound(cnfg, "sftp.edi", "stays");
            var manager = new Manager(cnfg, new Logging(cnfg));

            manager.Start();
            // A Post error line in the log marks the end of the upload pass.
            var ended = Setup.WaitFor(() => Regex.IsMatch(Setup.LogText(cnfg), "Error , .* , Post , "));
            manager.Stop();

            var log = Setup.LogText(cnfg);
            Assert.True(ended);
            // There is one first attempt plus ConnectRetry retries, so a ConnectRetry of 2 gives 3
            // warning lines.
            Assert.Equal(cnfg.ServerSettings.ConnectRetry + 1, Regex.Matches(log, "Warning , .*Failed to connect: .*Licence check failed").Count);
            // The file is still in Inbound, so it was neither sent nor moved.
            Assert.True(File.Exists(inbound));
        }

        [Fact]
        public void ConnectWithNoValidationSetFailsBeforeConnecting()
        {
            var cnfg = Setup.Config();
            // With an empty HostKey, the test expects "Validation not set" to be logged.
            cnfg.ServerSettings.HostKey = "";

            Assert.Throws<FTPAuthenticationException>(() => new edtContext(cnfg, new Logging(cnfg)).Connect());

            Assert.Contains("Validation not set", Setup.LogText(cnfg));
            Assert.DoesNotContain("Connecting", Setup.LogText(cnfg));
        }
    }
}
