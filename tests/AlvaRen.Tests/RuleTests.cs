/*
 * Pins the FileUtils and Servers rules the passes depend on. These cover how a FileType maps to a
 * search pattern, how a colliding upload name gets a suffix, how CopyFile treats an existing
 * destination, and which server addresses are accepted.
 */
using System;
using System.IO;
using AlvaRen.Server;
using AlvaRen.Utils;
using Xunit;

namespace AlvaRen.Tests
{
    /// <summary>
    /// The file and server rules that the passes rest on.
    /// </summary>
    public class RuleTests
    {
        /// <summary>
        /// Each call makes a fresh config and Logging, since the rules only need a logger.
        /// </summary>
        private static ILogging Log() => new Logging(Setup.Config());

        [Fact]
        public void SearchPatternCasesApplyInOrder()
        {
            var log = Log();
            // edi.txt gives *.edi rather than *.txt, showing the edi case is tried first. Text
            // gives *.txt, a ready pattern passes through, and an unknown value or null gives *.*.
            Assert.Equal("*.edi", FileUtils.GetSearchPattern(log, "edi.txt"));
            Assert.Equal("*.txt", FileUtils.GetSearchPattern(log, "Text"));
            Assert.Equal("*.csv", FileUtils.GetSearchPattern(log, "*.csv"));
            Assert.Equal("*.*", FileUtils.GetSearchPattern(log, "tmp"));
            Assert.Equal("*.*", FileUtils.GetSearchPattern(log, null));
        }

        [Fact]
        public void UpdateFileNameAddsASuffixOnACollision()
        {
            var log = Log();
            // The exists callback receives the folder, '/', and the name; false keeps the name
            // unchanged.
            Assert.Equal("a.edi", FileUtils.UpdateFileName(log, "/host", "a.edi", p => false));

            var name = FileUtils.UpdateFileName(log, "/host", "a.edi", p => p == "/host/a.edi");
            // On a collision, an underscore, 8 digits, a T and 10 digits go before the extension.
            Assert.Matches(@"^a_\d{8}T\d{10}\.edi$", name);
        }

        [Fact]
        public void CopyFileMovesOnlyAUniqueNameWithoutOverwrite()
        {
            var cnfg = Setup.Config();
            var log = new Logging(cnfg);
            var dest = cnfg.DirSettings.ArchiveDir;
            var src = Setup.Inbound(cnfg, "m.edi", "new");
            File.WriteAllText(Path.Combine(dest, "m.edi"), "old");

            // Because m.edi already exists in the destination, updateDest with dltSrc moves the
            // source under a new unique name and leaves the old file untouched.
            var moved = FileUtils.CopyFile(log, src, dest, updateDest: true, dltSrc: true);
            Assert.NotEqual(Path.Combine(dest, "m.edi"), moved);
            Assert.Equal("new", File.ReadAllText(moved));
            Assert.Equal("old", File.ReadAllText(Path.Combine(dest, "m.edi")));
            Assert.False(File.Exists(src));

            File.WriteAllText(src, "newer");
            // ovrwrtDest replaces m.edi in place and, without dltSrc, keeps the source. With
            // neither flag, an existing destination throws IOException.
            Assert.Equal(Path.Combine(dest, "m.edi"), FileUtils.CopyFile(log, src, dest, ovrwrtDest: true));
            Assert.Equal("newer", File.ReadAllText(Path.Combine(dest, "m.edi")));
            Assert.True(File.Exists(src));
            Assert.Throws<IOException>(() => FileUtils.CopyFile(log, src, dest));
        }

        [Fact]
        public void ServerAddressIsAnIndexOrARenvetecHost()
        {
            // An index string selects an entry, and a listed host maps to its enum key. An
            // unlisted host of the same company returns a null Value, while any other host throws
            // ArgumentException.
            Assert.Equal("sftp.renvetec.com", Servers.GetServerAddress("0").Value);
            Assert.Equal(Servers.ServerEnum.SFTP_RENVETEC_COM, Servers.GetServerAddress("sftp.renvetec.com").Key);
            Assert.Null(Servers.GetServerAddress("sftp.renvetec.ca").Value);
            var e = Assert.Throws<ArgumentException>(() => Servers.GetServerAddress("sftp.example.com"));
            Assert.Equal("URL not valid for Renvetec", e.Message);
        }
    }
}
