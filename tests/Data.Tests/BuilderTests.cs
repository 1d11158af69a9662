/*
 * Builds local data storage from an office tree written to the database, reads it back through the
 * registry, then injects that storage folder into the application archive the database names. The
 * test writes into the shipped data-source folder and changes the working directory. So it first
 * snapshots every file of that folder, and in the finally block restores the directory, writes the
 * saved bytes back and removes its scratch folder. One builder serves both halves, and the
 * registry is disposed before the packaging half starts.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using NLog;
using UniversalQuery.Data.Entities.Application;
using UniversalQuery.Data.Entities.CLDI;
using UniversalQuery.Framework;
using UniversalQuery.LocalData;
using Xunit;

namespace Data.Tests
{
    /// <summary>
    /// Inherits Storage, whose constructor replays the seed script before each test.
    /// </summary>
    public class BuilderTests : Storage
    {
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// The part scan meets this interface too and must pass it by.
        /// </summary>
        public interface IDerivedPart : IPartLocalBuilder
        {
        }

        [DbFact]
        public void OfficeTreeFromDatabaseBecomesStorageAndPackage()
        {
            var admin = Admin();
            Db.Store(admin, "tree.xml", Encoding.UTF8.GetBytes("<tree/>"), new List<CLDITreeItem>
            {
                new CLDITreeItem { Region = 87, GU = 1, Raion = 5, Name = "Тверской", District = "Центральный" },
                new CLDITreeItem { Region = 87, GU = 3, Raion = 20, Name = "Новый район", District = "Новый округ" },
                new CLDITreeItem { Region = 60, GU = 11, Raion = 7, Name = "Химки" },
            });
            // Chained Set calls gather the regions, districts and raions as the database returns
            // them after the tree was stored, and Build takes this scheme as its input.
            var scheme = new SchemeSource().Set(Db.GetRegions()).Set(Db.GetDistricts()).Set(Db.GetRaions());
            var folder = LocalDataSourceRegistry.DataSourceDirectory;
            // Keyed by full path, so the finally block can put back exactly these bytes after
            // Build has overwritten files in the shipped folder.
            var shipped = Directory.GetFiles(folder).ToDictionary(f => f, File.ReadAllBytes);
            // A fresh scratch folder; the N format gives 32 hex digits with no dashes.
            var work = Path.Combine(Path.GetTempPath(), "builder-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(work);
            var current = Environment.CurrentDirectory;
            try
            {
                using (var builder = new LocalDataSourceBuilder(Log))
                {
                    builder.Build(scheme);
                    using (var registry = new LocalDataSourceRegistry(Log))
                    {
                        var cldi = registry.Get<ILocalCLDIDataSource>();
                        // Codes are a three-digit region followed by a three-digit raion: region
                        // 87, raion 20 gives 087020.
                        Assert.True(cldi.Exists("087020"));
                        Assert.False(cldi.Exists("087001"));
                        var regions = cldi.GetRegions();
                        // Region 60 received a single tree row, so its raion list holds only that
                        // one name.
                        Assert.Equal(new[] { "Химки" }, cldi.GetRaions(regions.Single(r => r.Code == "60")).Select(r => r.Name));
                        // The expected order is the reverse of insertion and matches alphabetical
                        // order by district name.
                        Assert.Equal(new[] { "Новый округ", "Центральный" }, cldi.GetDistricts(regions.Single(r => r.Code == "87")).Select(d => d.Name));
                        // The linker source must carry the running assembly's version block and
                        // link timestamp; the timestamp is compared with one second of tolerance.
                        Assert.Equal(AssemblyLinker.GetVersionBlock(), registry.Get<ILocalLinkerDataSource>().GetApp(false).VersionBlock);
                        Assert.True(AssemblyLinker.TryRetrieveLinkerTimestamp(out var linked));
                        Assert.Equal(linked, registry.Get<ILocalLinkerDataSource>().GetApp(false).LinkerTimestamp, TimeSpan.FromSeconds(1));
                    }
                    // The raion CSV is written into the shipped folder with this header; TrimStart
                    // drops a leading byte-order mark if one was written.
                    Assert.StartsWith("RegionCode;DistrictCode;Code;Name", File.ReadAllText(Path.Combine(folder, "cldi_raion.csv")).TrimStart('\uFEFF'));

                    // The package: the app archive gets the data folder, named as the database says.
                    Environment.CurrentDirectory = work;
                    // Relative names below now resolve inside the scratch folder. This minimal
                    // archive holds a dll and an app.csv of one byte, which the injected copy must
                    // replace, as checked below.
                    using (var zip = File.Create("list.zip"))
                        zip.ToZip(new Dictionary<string, byte[]> { { "list/Insurance.dll", new byte[] { 1 } }, { "list/storage/app.csv", new byte[] { 2 } } });
                    // The database is pointed at the updated name first. GetNameWithoutUpdate then
                    // strips the marker (list.U.zip becomes list.zip), and GetTargetFile adds it
                    // back.
                    Db.UpdateFile(AppName.ListZip, "list.U.zip");
                    var source = builder.GetNameWithoutUpdate(Db.GetActualName(AppName.ListZip));
                    Assert.Equal("list.zip", source);
                    var target = builder.GetTargetFile(source);
                    Assert.Equal("list.U.zip", target);

                    // The fourth argument names location.csv, which is absent from the entries
                    // expected below.
                    Assert.True(builder.Inject(AppName.ListZip, source, target, new[] { "location.csv" }));
                    Assert.True(Db.UpdateFile(AppName.ListZip, target));
                    var entries = File.ReadAllBytes(target).Unzip();
                    // Entry keys come back lower-cased with backslash separators, so
                    // list/Insurance.dll appears as list\insurance.dll; ordinal ordering keeps the
                    // comparison independent of archive order.
                    Assert.Equal(new[] { "list\\insurance.dll", "list\\storage\\app.csv", "list\\storage\\cldi_district.csv", "list\\storage\\cldi_raion.csv", "list\\storage\\cldi_region.csv", "list\\storage\\kladr.csv" },
                        entries.Keys.OrderBy(k => k, StringComparer.Ordinal));
                    // The app.csv inside the archive now equals the built file, not the single
                    // byte put there by hand.
                    Assert.Equal(File.ReadAllBytes(Path.Combine(folder, "app.csv")), entries["list\\storage\\app.csv"]());

                    // A missing source archive, or a target that cannot be replaced, gives false.
                    Assert.False(builder.Inject(AppName.ListZip, "none.zip", "none.U.zip", new string[0]));
                    // A directory carrying the target's name means the target cannot be replaced
                    // as a file.
                    Directory.CreateDirectory("busy.U.zip");
                    Assert.False(builder.Inject(AppName.ListZip, source, "busy.U.zip", new string[0]));
                }
            }
            finally
            {
                Environment.CurrentDirectory = current;
                // Restores every snapshotted file, undoing what Build wrote into the shipped
                // folder.
                foreach (var file in shipped)
                    File.WriteAllBytes(file.Key, file.Value);
                Directory.Delete(work, true);
            }
        }
    }
}
