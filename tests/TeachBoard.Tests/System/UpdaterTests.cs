using System;
using System.IO;
using System.Linq;
using TB3_System.Models;
using TB3_System.Properties;
using TeachBoard.Stubs;
using Xunit;

namespace TeachBoard.Tests.TB3System
{
    /// <summary>
    /// TB3_System's update check and download (SystemUpdater) against the loopback stand-in
    /// under stubs/UpdateServer. The server address comes from the user setting UpdateServer,
    /// which these tests set in memory only (never saved).
    /// </summary>
    public class UpdaterTests : IDisposable
    {
        public void Dispose()
        {
            Settings.Default.UpdateServer = "";
            if (File.Exists(SystemUpdater.UpdateLogPath))
                File.Delete(SystemUpdater.UpdateLogPath);
            var setup = Path.Combine(SystemUpdater.UpdateDirectory, "TB3_Setup.exe");
            if (File.Exists(setup))
                File.Delete(setup);
            if (Directory.Exists(SystemUpdater.UpdateDirectory) && !Directory.EnumerateFileSystemEntries(SystemUpdater.UpdateDirectory).Any())
                Directory.Delete(SystemUpdater.UpdateDirectory);
        }

        [Fact]
        public void NewerVersion_IsFound_AndItsInstallerDownloaded()
        {
            var installer = Enumerable.Range(0, 300000).Select(i => (byte)(i * 7)).ToArray();
            using (var server = new UpdateServer("Ver 3.1.0", "TB3_Setup.exe", installer))
            {
                Settings.Default.UpdateServer = server.Address;

                Assert.True(SystemUpdater.UpdateCheck("Ver 3.0.9"));
                Assert.Equal("Ver 3.1.0", SystemUpdater.NewVersion);

                int last = -1;
                var path = SystemUpdater.DownloadUpdate(p => { Assert.True(p >= last); last = p; });
                Assert.Equal(Path.Combine(SystemUpdater.UpdateDirectory, "TB3_Setup.exe"), path);
                Assert.Equal(installer, File.ReadAllBytes(path));
                Assert.Equal(100, last);
            }
        }

        [Fact]
        public void SameVersion_IsNoUpdate_AndNothingToDownload()
        {
            using (var server = new UpdateServer("3.1.0", "TB3_Setup.exe", new byte[] { 1 }))
            {
                Settings.Default.UpdateServer = server.Address;

                Assert.False(SystemUpdater.UpdateCheck("3.1.0"));
                Assert.Null(SystemUpdater.DownloadUpdate(null));
            }
        }

        [Fact]
        public void NoServer_OrUnreachable_IsNoUpdate_AndLogged()
        {
            // Empty setting: no update, nothing asked.
            SystemUpdater.DeleteUpdateLog();
            Settings.Default.UpdateServer = "";
            Assert.False(SystemUpdater.UpdateCheck("3.0.0"));
            Assert.False(File.Exists(SystemUpdater.UpdateLogPath));

            // Nobody listens on the port: the failure counts as "no update" and goes to the log,
            // which DeleteUpdateLog removes at the next start.
            Settings.Default.UpdateServer = "http://127.0.0.1:" + UpdateServer.FreePort() + "/update/";
            Assert.False(SystemUpdater.UpdateCheck("3.0.0"));
            Assert.Contains("check failed", File.ReadAllText(SystemUpdater.UpdateLogPath));
            SystemUpdater.DeleteUpdateLog();
            Assert.False(File.Exists(SystemUpdater.UpdateLogPath));
        }
    }
}
