/*
 * Exercises LicenseEdition's start-up and release paths against licence files written under a
 * per-instance temp folder. Each test builds a TB_UAM through UamWithLicense, which creates and
 * writes a licence file, then either reads the file back for LicenseEdition or hands the TB_UAM to
 * it. The release test points TB_UAM at a local LicenseServer through the process-wide
 * TB_LICENSE_SERVER variable. Dispose clears that variable and deletes the folder. The edition
 * codes checked are 3 for a valid product licence, 1 for a valid trial and 2 for everything else.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using TB3_Class;
using TB3_System;
using TB3_System.Models;
using TeachBoard.Stubs;
using Xunit;

namespace TeachBoard.Tests.TB3System
{
    // TB_LICENSE_SERVER is process-wide, so this class runs alone (after the parallel ones).
    [CollectionDefinition("TB3System licence", DisableParallelization = true)]
    public class LicenseCollection { }

    // The start-up licence check of TB3_System (MainWindow.TB3_System_Initialize) and the -release
    // switch, through LicenseEdition, which touches no WPF type. The licence file goes to a temp
    // path; the licence server is the always-refusing stand-in of stubs/LicenseServer.
    [Collection("TB3System licence")]
    public class LicenseEditionTests : IDisposable
    {
        /// <summary>
        /// The Guid keeps each test's folder apart, since xUnit makes a new instance of the class
        /// for every test.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "tb3system-licence-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            // Clearing it keeps the address of a disposed server from reaching tests that run
            // later.
            Environment.SetEnvironmentVariable("TB_LICENSE_SERVER", null);
            if (Directory.Exists(folder))
            {
                // Directory.Delete throws on read-only files, so every file's attributes are reset
                // to Normal first.
                foreach (string file in Directory.GetFiles(folder, "*", SearchOption.AllDirectories)) File.SetAttributes(file, FileAttributes.Normal);
                Directory.Delete(folder, true);
            }
        }

        private TB_UAM UamWithLicense(DateTime limit, LicenseType type)
        {
            // The licence sits two folders below the temp folder. CreateLicenseFile runs before
            // WriteLicenseFile, and each must return true for the test to go on.
            TB_UAM tbUam = new TB_UAM { LicensePath = Path.Combine(folder, "TBS-K", "Q") };
            Assert.True(tbUam.CreateLicenseFile());
            Assert.True(tbUam.WriteLicenseFile(new LicenseFactors { Key = "ABCD1234EFGH5678", Limit = limit, Type = type }));
            return tbUam;
        }

        [Fact]
        public void StartSetsEditionAndFunctionsFromTheLicenceFile()
        {
            DateTime today = DateTime.Today;
            TB_Base tbBase = new TB_Base();
            // Apply sets each element of these existing arrays, so they are allocated first.
            tbBase.mainFunctionFlagList = new int[5];
            tbBase.productionModeFunctionFlagList = new int[8];

            // A product licence valid for 30 more days gives edition 3, with every main flag
            // ON_FUNCTION and every production flag 1.
            LicenseEdition.Apply(tbBase, UamWithLicense(today.AddDays(30), LicenseType.Product).ReadLicenseFile(), today);
            Assert.Equal(3, tbBase.editionCode);
            Assert.All(tbBase.mainFunctionFlagList, flag => Assert.Equal((int)FunctionFlag.ON_FUNCTION, flag));
            Assert.All(tbBase.productionModeFunctionFlagList, flag => Assert.Equal(1, flag));

            // a licence whose date has passed, or no licence file, stops every recording at once
            LicenseEdition.Apply(tbBase, UamWithLicense(today.AddDays(-1), LicenseType.Product).ReadLicenseFile(), today);
            Assert.Equal(2, tbBase.editionCode);
            // The "none" folder is never created, so ReadLicenseFile finds no licence file.
            LicenseEdition.Apply(tbBase, new TB_UAM { LicensePath = Path.Combine(folder, "none", "Q") }.ReadLicenseFile(), today);
            Assert.Equal(2, tbBase.editionCode);
        }

        [Fact]
        public void EditionFollowsTypeAndDate()
        {
            // A fixed date keeps the limit-day boundary independent of the day the tests run.
            DateTime today = new DateTime(2030, 6, 15);
            Func<LicenseType, DateTime, int> edition = (type, limit) =>
                LicenseEdition.EditionCodeGet(new LicenseFactors { Key = "ABCD1234EFGH5678", Limit = limit, Type = type }, today);

            Assert.Equal(3, edition(LicenseType.Product, today));               // the last day still counts
            Assert.Equal(1, edition(LicenseType.Trial, today.AddDays(10)));     // trial: limited recording time
            Assert.Equal(2, edition(LicenseType.Trial, today.AddDays(-1)));
            Assert.Equal(2, edition(LicenseType.NONE, today.AddYears(5)));      // a type never set is no licence
            Assert.Equal(2, LicenseEdition.EditionCodeGet(null, today));
        }

        [Fact]
        public async Task ReleaseKeepsTheLicenceFileWhenTheServerRefuses()
        {
            // The switch is matched even when it follows another argument. Null arguments or a
            // different word are not a request.
            Assert.True(LicenseEdition.ReleaseRequested(new[] { "1033", UAM_Command.UAM_RELEASE }));
            Assert.False(LicenseEdition.ReleaseRequested(null));
            Assert.False(LicenseEdition.ReleaseRequested(new[] { "release" }));

            TB_UAM tbUam = UamWithLicense(DateTime.Today.AddDays(30), LicenseType.Product);
            using (LicenseServer server = new LicenseServer())
            {
                Environment.SetEnvironmentVariable("TB_LICENSE_SERVER", server.BaseUrl);
                TaskCompletionSource<bool> done = new TaskCompletionSource<bool>();
                // Activation posts its events to the caller's context (the UI thread in the program)
                SynchronizationContext previous = SynchronizationContext.Current;
                // Under a plain context the callback runs on the thread pool, so it can complete
                // done while this method awaits. The previous context is restored right after the
                // call.
                SynchronizationContext.SetSynchronizationContext(new SynchronizationContext());
                try
                {
                    LicenseEdition.Release(tbUam, released => done.TrySetResult(released));
                }
                finally
                {
                    SynchronizationContext.SetSynchronizationContext(previous);
                }
                // A bounded wait turns a lost callback into a failure instead of a hang.
                Assert.True(await Task.WhenAny(done.Task, Task.Delay(30000)) == done.Task, "no answer to the release");
                Assert.False(await done.Task);
                // The key written by UamWithLicense was posted exactly once, so the release
                // request reached the server.
                Assert.Equal(new[] { "ABCD1234EFGH5678" }, server.PostedKeys);
            }
            // The server answered "False", and the licence file stays.
            Assert.True(tbUam.ExistLicenseFile());

            // the file is deleted only on a successful release answer
            Assert.False(LicenseEdition.ReleaseSucceeded(tbUam, new ActivationSuccessArgs(null, ActivationType.Confirm)));
            Assert.True(tbUam.ExistLicenseFile());
            // Only an ActivationSuccessArgs of type Release deletes the file. Confirm returned
            // false above and left it in place.
            Assert.True(LicenseEdition.ReleaseSucceeded(tbUam, new ActivationSuccessArgs(null, ActivationType.Release)));
            Assert.False(tbUam.ExistLicenseFile());
        }
    }
}
