/*
 * Exercises TB_UAM's licence file handling and its activation requests against the LicenseServer
 * class from TeachBoard.Stubs. Each test points LicensePath into a unique temp folder. Where the
 * network is needed, it sets TB_LICENSE_SERVER to the server's BaseUrl before calling TB_UAM.
 * Dispose clears the variable and removes the folder. Activation reports through the Success and
 * Failure events, which the Activate helper turns into a task, so tests can await the first event
 * with a timeout.
 */
using System;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using TB3_Class;
using TeachBoard.Stubs;
using Xunit;

namespace TeachBoard.Tests.TB3Class
{
    // The licence file goes to a temp path (LicensePath), never to /TBS-K; the licence server is
    // the always-refusing stand-in of stubs/LicenseServer, reached through TB_LICENSE_SERVER.
    public class UamTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "tb3class-uam-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("TB_LICENSE_SERVER", null);
            if (Directory.Exists(folder))
            {
                // Attributes are reset to Normal first, since Directory.Delete refuses to remove
                // read-only files.
                foreach (string file in Directory.GetFiles(folder)) File.SetAttributes(file, FileAttributes.Normal);
                Directory.Delete(folder, true);
            }
        }

        private TB_UAM NewUam()
        {
            // The TBS-K and Q folders are not made here; CreateLicenseFile has to create the file
            // before WriteLicenseFile can succeed.
            return new TB_UAM { LicensePath = Path.Combine(folder, "TBS-K", "Q") };
        }

        [Fact]
        public void WritesTheLicenceFileAndReadsItBack()
        {
            TB_UAM tbUam = NewUam();
            // Before any file exists, ReadLicenseFile gives null rather than throwing.
            Assert.Null(tbUam.ReadLicenseFile());
            LicenseFactors license = new LicenseFactors { Key = "ABCD1234EFGH5678", Limit = new DateTime(2031, 3, 31), Type = LicenseType.Product };
            // the file must be created first
            Assert.False(tbUam.WriteLicenseFile(license));
            Assert.True(tbUam.CreateLicenseFile());
            Assert.True(tbUam.WriteLicenseFile(license));

            // 25 bytes: the 16-character key, 8 date characters and 1 type character, the layout
            // the hand-made files of the next test follow.
            Assert.Equal(25, new FileInfo(tbUam.LicensePath).Length);
            // A new instance reads the file, so the values come from disk.
            LicenseFactors read = NewUam().ReadLicenseFile();
            Assert.Equal("ABCD1234EFGH5678", read.Key);
            Assert.Equal(new DateTime(2031, 3, 31), read.Limit);
            Assert.Equal(LicenseType.Product, read.Type);

            Assert.True(tbUam.DeleteLicenseFile());
            Assert.False(tbUam.ExistLicenseFile());
        }

        [Fact]
        public void BadLicenceFilesDoNotReadAsProduct()
        {
            TB_UAM tbUam = NewUam();
            Assert.True(tbUam.CreateLicenseFile());
            Encoding sjis = Encoding.GetEncoding("Shift_JIS");

            // an unknown type character reads as Trial
            File.WriteAllBytes(tbUam.LicensePath, sjis.GetBytes("ABCD1234EFGH5678203103319"));
            Assert.Equal(LicenseType.Trial, tbUam.ReadLicenseFile().Type);
            // a broken date is no licence at all
            File.WriteAllBytes(tbUam.LicensePath, sjis.GetBytes("ABCD1234EFGH5678XXXXXXXX1"));
            // With the eight date characters unparsable, ReadLicenseFile returns null even though
            // key and type are present.
            Assert.Null(tbUam.ReadLicenseFile());
        }

        private static Task<EventArgs> Activate(TB_UAM tbUam, ActivationType type, string key)
        {
            TaskCompletionSource<EventArgs> done = new TaskCompletionSource<EventArgs>();
            // TrySetResult lets whichever event comes first complete the task; a later event is
            // ignored instead of throwing.
            tbUam.Success += (s, e) => done.TrySetResult(e);
            tbUam.Failure += (s, e) => done.TrySetResult(e);
            // Activation posts its events to the caller's context (the UI thread in the program)
            SynchronizationContext previous = SynchronizationContext.Current;
            // A plain SynchronizationContext posts callbacks to the thread pool, so the events
            // arrive without a message loop on the test thread. The previous context is restored
            // in finally so later code on this thread is unaffected.
            SynchronizationContext.SetSynchronizationContext(new SynchronizationContext());
            try
            {
                tbUam.Activation(type, key);
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(previous);
            }
            return done.Task;
        }

        [Fact]
        public async Task ActivationAgainstTheRefusingServerEndsInFailure()
        {
            using (LicenseServer server = new LicenseServer())
            {
                Environment.SetEnvironmentVariable("TB_LICENSE_SERVER", server.BaseUrl);
                Assert.True(TB_UAM.NetworkConnection());

                foreach (ActivationType type in new[] { ActivationType.Register, ActivationType.Confirm, ActivationType.Release })
                {
                    Task<EventArgs> result = Activate(NewUam(), type, "ABCD1234EFGH5678");
                    // WhenAny against a 30-second delay turns a missing event into a failed assert
                    // instead of a hung test.
                    Assert.True(await Task.WhenAny(result, Task.Delay(30000)) == result, "no event for " + type);
                    // All three types end in ActivationFailureArgs, which carries the type it was
                    // raised for.
                    ActivationFailureArgs failure = Assert.IsType<ActivationFailureArgs>(await result);
                    Assert.Equal(type, failure.Type);
                    // "limit" reached TB_UAM only if the request went to the stand-in
                    Assert.Equal(type != ActivationType.Release, failure.LimitOver);
                }
                // The server received the same key three times, once per pass of the loop.
                Assert.Equal(new[] { "ABCD1234EFGH5678", "ABCD1234EFGH5678", "ABCD1234EFGH5678" }, server.PostedKeys);
            }
        }

        [Fact]
        public void ServerChecksReleaseTheirConnections()
        {
            using (LicenseServer server = new LicenseServer())
            {
                Environment.SetEnvironmentVariable("TB_LICENSE_SERVER", server.BaseUrl);
                // more checks than the two connections a server gets: each must give its connection back
                for (int i = 0; i < 3; i++)
                {
                    Assert.True(TB_UAM.NetworkConnection());
                    // Both the static check and the per-type instance check must succeed on every
                    // pass.
                    Assert.True(NewUam().NetworkConnection(ActivationType.Confirm));
                }
            }
        }

        [Fact]
        public async Task ActivationWithoutServerEndsInFailure()
        {
            // nothing listens on this port
            using (LicenseServer server = new LicenseServer())
            {
                // The server is disposed at the end of this block, before any request, so only its
                // address is left behind.
                Environment.SetEnvironmentVariable("TB_LICENSE_SERVER", server.BaseUrl);
            }
            Assert.False(TB_UAM.NetworkConnection());
            Task<EventArgs> result = Activate(NewUam(), ActivationType.Register, "ABCD1234EFGH5678");
            Assert.True(await Task.WhenAny(result, Task.Delay(30000)) == result);
            ActivationFailureArgs failure = Assert.IsType<ActivationFailureArgs>(await result);
            // A failed connection is still reported through Failure, with LimitOver false.
            Assert.False(failure.LimitOver);
        }
    }
}
