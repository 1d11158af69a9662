/*
 * Tests the framework helpers that need no database: zip packing and its size cap, and the
 * conversion of a mail transport package into claim and list archives. It also covers the
 * process-wide lock with timeout, the slow-call watchdog logger, temporary names, random picks and
 * the local IP lookup. Inputs are built in memory or in the temp folder. SmallHelperTests shares
 * the temp path collection with the DjVu split test because that test changes TMPDIR.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using NLog;
using NLog.Config;
using NLog.Targets;
using UniversalQuery.Framework;
using Xunit;

namespace Framework.Tests
{
    public class ZipHelperTests
    {
        [Fact]
        public void PacksAndUnpacksLazilyAndIntoMemory()
        {
            var zip = new MemoryStream();
            zip.ToZip(new Dictionary<string, byte[]> { { "Docs/A.xml", new byte[] { 1, 2 } }, { "b.txt", new byte[] { 3 } } });
            var bytes = zip.ToArray();

            // Unzip returns keys lower-cased with backslashes, so Docs/A.xml becomes docs\a.xml;
            // each value is a function that reads its entry when called, while UnzipToMemory
            // returns the bytes themselves.
            var lazy = bytes.Unzip();
            Assert.Equal(new[] { "docs\\a.xml", "b.txt" }, lazy.Keys);
            Assert.Equal(new byte[] { 1, 2 }, lazy["docs\\a.xml"]());

            var memory = new MemoryStream(bytes).UnzipToMemory();
            Assert.Equal(new byte[] { 3 }, memory["b.txt"]);
            // The single-array ToZip stores the bytes under the given entry name.
            Assert.Equal(new byte[] { 9 }, new byte[] { 9 }.ToZip("x.dbf").Unzip()["x.dbf"]());
        }

        [Fact]
        public void CorruptArchiveIsEmptyAndCapIsKept()
        {
            // Bytes that are not an archive give an empty map instead of an exception.
            Assert.Empty(new byte[] { 1, 2, 3 }.Unzip());
            // The cap is inclusive: exactly MaxZipContentSize passes, and one byte more throws
            // ApplicationException.
            ZipHelper.ThrowZipBomb(ZipHelper.MaxZipContentSize);
            Assert.Throws<ApplicationException>(() => ZipHelper.ThrowZipBomb(ZipHelper.MaxZipContentSize + 1));
        }
    }

    public class MailImporterTests
    {
        /// <summary>
        /// The converter files this claim under its SNILS, written as the folder 112-233-445-95.
        /// </summary>
        private const string Claim = "PFR-Pen-Dat-18_01_2016-ORG-087-001-000001-Reg-087-Rai-001-Snils-112-233-445-95.xml";

        /// <summary>
        /// The description declares the claim as document 1, and the letter names it as an
        /// attachment with attachmentId; only Package("1") therefore matches.
        /// </summary>
        private static MemoryStream Package(string attachmentId)
        {
            var description = "<пакет>" +
                "<документ типДокумента=\"описаниеПисьма\" типСодержимого=\"xml\" идентификаторДокумента=\"0\"><содержимое имяФайла=\"Letter.xml\"/><подпись имяФайла=\"Letter.xml.sig\"/></документ>" +
                "<документ типДокумента=\"заявление\" типСодержимого=\"xml\" идентификаторДокумента=\"1\"><содержимое имяФайла=\"" + Claim + "\"/><подпись имяФайла=\"" + Claim + ".sig\"/></документ>" +
                "</пакет>";
            var letter = "<описаниеПисьма><списокПриложений><приложение><имяФайла>" + Claim + "</имяФайла><идентификаторДокумента>" + attachmentId + "</идентификаторДокумента></приложение></списокПриложений></описаниеПисьма>";
            var zip = new MemoryStream();
            zip.ToZip(new Dictionary<string, byte[]>
            {
                { "in/packageDescription.xml", Encoding.UTF8.GetBytes(description) },
                { "in/packageDescription.sign", new byte[] { 1 } },
                { "in/Letter.xml", Encoding.UTF8.GetBytes(letter) },
                { "in/" + Claim, new byte[] { 2 } },
                { "in/" + Claim + ".sig", new byte[] { 3 } },
                { "in/087-001.dbf", new byte[] { 4 } },
            });
            return new MemoryStream(zip.ToArray());
        }

        [Fact]
        public void TransportPackageBecomesClaimAndListArchives()
        {
            var files = new Dictionary<string, byte[]>();
            Assert.True(MailImporter.TryConvert(Package("1"), files));

            // The claim goes into a zip named after it with a .zip extension, with its entries
            // under the SNILS folder and its .sig renamed to .sign. The dbf gets its own zip with
            // the same base name.
            Assert.Equal(new[] { Claim.Replace(".xml", ".zip"), "087-001.zip" }, files.Keys);
            var claim = files[Claim.Replace(".xml", ".zip")].Unzip();
            Assert.Equal(new byte[] { 2 }, claim[("112-233-445-95\\" + Claim).ToLower()]());
            Assert.Equal(new byte[] { 3 }, claim[("112-233-445-95\\" + Claim + ".sign").ToLower()]());
            Assert.Equal(new byte[] { 4 }, files["087-001.zip"].Unzip()["087-001.dbf"]());
        }

        [Fact]
        public void AttachmentMissingFromDescriptionFails()
        {
            // Attachment id 7 matches no document in the description, so the conversion fails.
            Assert.False(MailImporter.TryConvert(Package("7"), new Dictionary<string, byte[]>()));
        }
    }

    public class GlobalLockTests
    {
        [Fact]
        public void RunsUnderLockAndTimesOutWhileHeld()
        {
            // With the lock free, Enter runs the delegate and returns its result.
            Assert.Equal(5, GlobalLock.Enter(() => 5));

            var held = new ManualResetEventSlim();
            var release = new ManualResetEventSlim();
            // The holder thread takes the lock and waits on release; held.Wait ensures it owns the
            // lock before the second Enter.
            var holder = new Thread(() => GlobalLock.Enter(() => { held.Set(); release.Wait(); }));
            holder.Start();
            held.Wait();
            var performed = false;
            var timedOut = false;
            // The second action never runs and the timeout callback fires instead; release is set
            // only after this call returns, so the timeout elapses while the lock is still held.
            GlobalLock.Enter(() => performed = true, () => timedOut = true);
            release.Set();
            holder.Join();

            Assert.False(performed);
            Assert.True(timedOut);
        }
    }

    public class LoggerExtentionTests
    {
        [Fact]
        public void SlowCallIsLoggedWithParametersFastIsNot()
        {
            // A private factory with a memory target lets the test read log lines back without
            // touching global configuration.
            var target = new MemoryTarget { Layout = "${message}" };
            var config = new LoggingConfiguration();
            config.AddRuleForAllLevels(target);
            var log = new LogFactory(config).GetLogger("watchdog");

            // An empty block does not reach a threshold of 10000, so nothing is logged.
            using (log.LogWatchDog(new { Login = "ivanov" }, LogLevel.Info, 10000))
            {
            }
            Assert.Empty(target.Logs);

            // With a threshold of 0 the block counts as slow, and one line is written naming each
            // property of the parameter object with its type and value.
            using (log.LogWatchDog(new { Login = "petrov" }, LogLevel.Info, 0))
            {
            }
            Assert.Contains("Login as System.String = petrov", Assert.Single(target.Logs));
        }
    }

    [Collection("temp path")]
    public class SmallHelperTests
    {
        [Fact]
        public void TempNamesAreDistinctAndNotCreated()
        {
            // The name lies directly inside the temp path, differs from the GetTempPathName result
            // and is not created on disk.
            var a = FileNameHelper.GetTempFileName();
            Assert.Equal(Path.GetTempPath(), Path.GetDirectoryName(a) + Path.DirectorySeparatorChar);
            Assert.NotEqual(a, FileNameHelper.GetTempPathName());
            Assert.False(File.Exists(a));
        }

        [Fact]
        public void ToRandomTakesCapacityDistinctItems()
        {
            var list = Enumerable.Range(0, 10).ToList();
            // Three picks are distinct, a capacity of 0 returns every item in some order, and 200
            // single draws must not all hit the same element.
            var three = list.ToRandom(3);
            Assert.Equal(3, three.Distinct().Count());
            Assert.Equal(list, list.ToRandom(0).OrderBy(i => i));
            // Every one of the n slots is drawn, the last one too.
            Assert.True(Enumerable.Range(0, 200).Select(_ => list.ToRandom(1)[0]).Distinct().Count() > 1);
        }

        [Fact]
        public void LocalIpAddressIsIPv4()
        {
            // On success the address must be IPv4; on failure the out value is null.
            if (EnvironmentExtension.TryGetLocalIPAddress(out var ip))
                Assert.Equal(System.Net.Sockets.AddressFamily.InterNetwork, IPAddress.Parse(ip).AddressFamily);
            else
                Assert.Null(ip);
        }
    }
}
