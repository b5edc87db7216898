/*
 * Exercises RenvetecContext, RenvetecUpload and Manager in API mode against the RenvetecApi server
 * that the class-wide ApiStandIn fixture runs. Config switches API on and points HostURL at that
 * server. Stored finds an uploaded file among the server's numbered FileID folders. The tests
 * cover holding back fresh files, the timer-driven async pass, clearing IsBusy after a failed
 * upload, a full upload-then-download round trip, and an unknown FileID.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using AlvaRen.Config;
using AlvaRen.Service;
using AlvaRen.Service.RenvetecAPI;
using AlvaRen.Utils;
using Xunit;

namespace AlvaRen.Tests
{
    /// <summary>
    /// Upload and download passes in API mode, against the partner API's stand-in.
    /// </summary>
    public class ApiModeTests : IClassFixture<ApiStandIn>
    {
        private readonly ApiStandIn _api;

        public ApiModeTests(ApiStandIn api)
        {
            _api = api;
        }

        private ConfigSettings Config()
        {
            var cnfg = Setup.Config();
            cnfg.AppSettings.API = true;
            cnfg.ServerSettings.HostURL = _api.Url;
            return cnfg;
        }

        private string Stored(string name)
        {
            // Single fails unless the name is stored exactly once. Each test therefore uses its
            // own file name, because every test in the class shares the fixture's store.
            return Directory.GetFiles(_api.Store, name, SearchOption.AllDirectories).Single();
        }

        [Fact]
        public void SyncUploadPostsReadyFilesAndArchivesThem()
        {
            var cnfg = Config();
            // With a 30-second delay, the just-written fresh.edi stays out of the pass. The
            // assertions need the file from Setup.Inbound to be older than that.
            cnfg.DirSettings.LastWriteDelay = 30;
            var ready = Setup.Inbound(cnfg, "sync.edi", "sync upload");
            var fresh = Path.Combine(cnfg.DirSettings.InboundDir, "fresh.edi");
            File.WriteAllText(fresh, "still being written");

            Assert.True(new RenvetecContext(cnfg, new Logging(cnfg)).Post());

            Assert.Equal("sync upload", File.ReadAllText(Stored("sync.edi")));
            Assert.Equal("sync upload", File.ReadAllText(Path.Combine(cnfg.DirSettings.ArchiveDir, "sync.edi")));
            // The archive moved the ready file out of InboundDir, while the fresh file waits for a
            // later pass.
            Assert.False(File.Exists(ready));
            Assert.True(File.Exists(fresh));
        }

        [Fact]
        public void AsyncUploadPassRunsOnTheTimer()
        {
            var cnfg = Config();
            cnfg.AppSettings.Async = true;
            // With Download off, the pass only uploads, so the test waits for the archive alone.
            cnfg.AppSettings.Download = false;
            Setup.Inbound(cnfg, "async.edi", "async upload");
            var manager = new Manager(cnfg, new Logging(cnfg));

            manager.Start();
            // WaitFor polls until the archived file appears. Its result is asserted only after
            // Stop, so the timer is stopped even when waiting fails.
            var archived = Setup.WaitFor(() => File.Exists(Path.Combine(cnfg.DirSettings.ArchiveDir, "async.edi")));
            manager.Stop();

            Assert.True(archived);
            Assert.Equal("async upload", File.ReadAllText(Stored("async.edi")));
        }

        [Fact]
        public async Task FailedAsyncUploadLeavesTheFileNotBusy()
        {
            var cnfg = Config();
            // The file does not exist, so the upload fails, yet IsBusy must still end false.
            var missing = new sftpFile(Path.Combine(cnfg.DirSettings.InboundDir, "missing.edi"));
            var upload = new RenvetecUpload(cnfg, new Logging(cnfg), new HttpClient { BaseAddress = new Uri(_api.Url) });

            Assert.False(await upload.UploadAsync(missing));

            Assert.False(missing.IsBusy);
        }

        [Fact]
        public void DownloadPassMovesTheFileIdThroughStageToOutbound()
        {
            var cnfg = Config();
            var context = new RenvetecContext(cnfg, new Logging(cnfg));
            Setup.Inbound(cnfg, "partner.edi", "from partner");
            Assert.True(context.Post());
            // In API mode HostDownload holds a FileID: the name of the numbered folder in which
            // the server stored partner.edi.
            cnfg.DirSettings.HostDownload = Path.GetFileName(Path.GetDirectoryName(Stored("partner.edi")));

            Assert.True(context.Get());

            Assert.Equal("from partner", File.ReadAllText(Path.Combine(cnfg.DirSettings.OutboundDir, "partner.edi")));
            // StageDir ends empty because MoveStaged deletes each source after copying it to
            // OutboundDir.
            Assert.Empty(Directory.GetFiles(cnfg.DirSettings.StageDir));
        }

        [Fact]
        public void UnknownFileIdStagesNothingAndFails()
        {
            var cnfg = Config();
            // The store has no folder 999999, so the server answers 404 and nothing is staged.
            cnfg.DirSettings.HostDownload = "999999";

            Assert.False(new RenvetecContext(cnfg, new Logging(cnfg)).Get());

            Assert.Empty(Directory.GetFiles(cnfg.DirSettings.StageDir));
            Assert.Empty(Directory.GetFiles(cnfg.DirSettings.OutboundDir));
        }
    }
}
