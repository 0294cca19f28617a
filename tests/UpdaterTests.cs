/*
 * Drives Updater end to end against files written into the program's folder: a package of 100000
 * random bytes, and a feed with two updates for product PID, one for SWID and a newer one for
 * other software. Each test builds its Updater through Check, which sets the IDs and installed
 * version before CheckForUpdates. The download tests then call DownloadUpdate and wait on events
 * raised from its background thread.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using RenreRio;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Runs Updater as the program does, on the feed named by the UpdateFeed setting of App.config.
    /// </summary>
    public class UpdaterTests
    {
        static readonly string Folder = AppDomain.CurrentDomain.BaseDirectory;
        /// <summary>
        /// The path where CheckForUpdates places the package: the temp folder plus the package's
        /// file name.
        /// </summary>
        static readonly string Local = Path.Combine(Path.GetTempPath(), "updater-test.zip");
        readonly byte[] _content = new byte[100000];

        public UpdaterTests()
        {
            // Seed 7 gives the same content on every run, so the download can be compared byte for
            // byte.
            new Random(7).NextBytes(_content);
            File.WriteAllBytes(Path.Combine(Folder, "updater-test.zip"), _content);
            // The OTHER entry has the higher version but another software ID, so it must be
            // skipped.
            File.WriteAllText(Path.Combine(Folder, "update-feed.xml"),
                "<updates>" +
                "<update product='PID' software='OTHER' version='3.0.0.0' readme='other.html' package='other.zip' />" +
                "<update product='PID' software='SWID' version='2.0.0.0' readme='readme.html' package='updater-test.zip' />" +
                "</updates>");
            // Removes a package left by an earlier run, so the download and cancel checks start
            // without one.
            File.Delete(Local);
        }

        static Updater Check(string version, out bool found)
        {
            Updater updater = new Updater();
            updater.ProductID = "PID";
            updater.SoftwareID = "SWID";
            updater.UpdateType = "release";
            updater.Language = "eng";
            updater.Version = version;
            updater.OSVersion = Environment.OSVersion.VersionString;
            found = updater.CheckForUpdates();
            return updater;
        }

        [Fact]
        public void FindsOnlyANewerUpdateOfTheSoftware()
        {
            bool found;
            Updater updater = Check("1.9.9.9", out found);

            Assert.True(found);
            Assert.Equal("2.0.0.0", updater.AvailableVersion);
            // readme.html is relative to the feed, so it resolves to a file URI in the program's
            // folder.
            Assert.Equal(new Uri(Path.Combine(Folder, "readme.html")).AbsoluteUri, updater.ReadMeUrl);
            Assert.Equal(Local, updater.Package);

            // An equal version is not newer, because the comparison is strictly greater.
            Check("2.0.0.0", out found);
            Assert.False(found);
        }

        [Fact]
        public void DownloadReportsProgressUpTo100AndLeavesThePackage()
        {
            bool found;
            Updater updater = Check("1.0.0.0", out found);
            List<ulong> percents = new List<ulong>();
            ManualResetEvent done = new ManualResetEvent(false);
            updater.UpdateProgress += e =>
            {
                percents.Add(e.Percent);
                if (e.Percent == 100)
                    done.Set();
            };
            // An error also releases the wait, so a failure shows up in the asserts below instead
            // of as a timeout.
            updater.UpdateError += e => done.Set();

            updater.DownloadUpdate();

            Assert.True(done.WaitOne(10000));
            // When each read fills 8192 bytes, the reports run 8, 16, 24 … 98 and then 100.
            Assert.True(percents.Count > 1);
            Assert.Equal(100UL, percents[percents.Count - 1]);
            Assert.Equal(_content, File.ReadAllBytes(updater.Package));
        }

        [Fact]
        public void CancelStopsTheDownloadShortOf100AndRemovesTheFile()
        {
            bool found;
            Updater updater = Check("1.0.0.0", out found);
            List<ulong> percents = new List<ulong>();
            ManualResetEvent cancelled = new ManualResetEvent(false);
            updater.UpdateProgress += e =>
            {
                percents.Add(e.Percent);
                // Cancelling on the first report makes the engine stop early and delete the
                // unfinished file.
                e.Cancel = true;
                cancelled.Set();
            };

            updater.DownloadUpdate();

            Assert.True(cancelled.WaitOne(10000));
            // The deletion happens on the download thread after the handler returns, so the test
            // polls for it.
            Assert.True(SpinWait.SpinUntil(() => !File.Exists(Local), 10000));
            // Exactly one report arrives, and it is below 100 because 100 is only sent after
            // completion.
            Assert.True(Assert.Single(percents) < 100);
        }

        [Fact]
        public void AHandlerThatThrowsDoesNotStopTheOnesAfterIt()
        {
            Updater updater = new Updater();
            bool reached = false;
            updater.UpdateProgress += e => { throw new InvalidOperationException(); };
            updater.UpdateProgress += e => reached = true;

            // This test passes only if OnUpdateProgress keeps calling handlers after one throws.
            updater.OnUpdateProgress(new UpdateProgressEventArgs("PID", "2.0.0.0", 1, 50));

            Assert.True(reached);
        }
    }
}
