/*
 * Tests of the local data sources that LocalDataSourceRegistry serves from files in its
 * DataSourceDirectory. These are the office tree of regions, districts and raions, the lookup from
 * postal index to office, and the app record holding a version text and a linker timestamp. The
 * start test overwrites the shipped app.csv and moves location.csv away, putting both back
 * afterwards. The classes that use these files join the storage collection declared here.
 */
using System;
using System.IO;
using System.Linq;
using NLog;
using UniversalQuery.Framework;
using UniversalQuery.LocalData;
using Xunit;

namespace ListRegistry.Tests
{
    /// <summary>
    /// In xUnit, DisableParallelization keeps this collection from running alongside any other
    /// collection.
    /// </summary>
    [CollectionDefinition("storage", DisableParallelization = true)]
    public class StorageCollection
    {
    }

    [Collection("storage")]
    public class LocalDataTests
    {
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();

        [Fact]
        public void OfficeTree()
        {
            // Each test builds its own registry and disposes of it at the end of the using block.
            using (var registry = new LocalDataSourceRegistry(Log))
            {
                var cldi = registry.Get<ILocalCLDIDataSource>();
                Assert.True(cldi.Exists("087001"));
                Assert.True(cldi.Exists("060002"));
                Assert.False(cldi.Exists("087002"));
                // Get takes the six-digit region-plus-district code, and Rai holds the district as
                // a number: 5 for 087005.
                Assert.Equal(5, cldi.Get("087005").Rai);

                var regions = cldi.GetRegions();
                // Region codes come without leading zeros and are not sorted numerically: 87 comes
                // before 60.
                Assert.Equal(new[] { "87", "60" }, regions.Select(r => r.Code));
                var moscow = regions[0];
                Assert.Equal(new[] { "Северный административный округ", "Центральный административный округ" }, cldi.GetDistricts(moscow).Select(d => d.Name));
                // Region 60 has no districts, so its raions are listed directly under the region,
                // while region 87's raions sit under its districts.
                Assert.Empty(cldi.GetDistricts(regions[1]));
                Assert.Equal(new[] { "001", "002" }, cldi.GetRaions(regions[1]).Select(r => r.Code));
                var central = cldi.GetDistricts(moscow).Single(d => d.Code == "01");
                Assert.Equal(new[] { "Район Арбат", "Район Тверской" }, cldi.GetRaions(central).Select(r => r.Name));
            }
        }

        [Fact]
        public void PostalIndexGivesOffice()
        {
            using (var registry = new LocalDataSourceRegistry(Log))
            {
                var location = registry.Get<ILocalLocationDataSource>();
                // FindFirst maps a six-digit index to an office code, and a four-digit index finds
                // nothing and returns null.
                Assert.Equal("087001", location.FindFirst("101000").Code);
                Assert.Equal("060002", location.FindFirst("142100").Code);
                // Rows of office 999 are left out of the index.
                Assert.Null(location.FindFirst("101001"));
                Assert.Null(location.FindFirst("1010"));
            }
        }

        [Fact]
        public void StartChecksStorageAndReadsVersion()
        {
            var folder = LocalDataSourceRegistry.DataSourceDirectory;
            var app = Path.Combine(folder, "app.csv");
            // The shipped text is kept so it can be written back at the end, since the test
            // overwrites app.csv twice.
            var shipped = File.ReadAllText(app);
            var types = new[] { typeof(ILocalLinkerDataSource), typeof(ILocalCLDIDataSource), typeof(ILocalLocationDataSource) };
            using (var registry = new LocalDataSourceRegistry(Log))
            {
                // Initialize takes the source types whose files are checked.
                registry.Initialize(types);
                var linker = registry.Get<ILocalLinkerDataSource>();
                Assert.Equal("Версия 1.0.0.0", linker.GetApp(true).VersionBlock);

                // Recreate writes the record and clears the cache.
                var stamp = new DateTime(2020, 1, 2, 3, 4, 5);
                Assert.True(linker.Recreate(stamp));
                Assert.True(linker.TryRetrieveLinkerTimestamp(out var read));
                Assert.Equal(stamp, read);
                Assert.Equal(AssemblyLinker.GetVersionBlock(), linker.GetVersionBlock());

                // A file without a record is stamped again from the linker time.
                linker.Recreate(stamp);
                // The comparison allows up to one second of difference between the stored and the
                // linked time.
                File.WriteAllText(app, "LinkerTimestamp;VersionBlock\n");
                Assert.True(AssemblyLinker.TryRetrieveLinkerTimestamp(out var linked));
                Assert.Equal(linked, linker.GetApp(true).LinkerTimestamp, TimeSpan.FromSeconds(1));

                linker.Recreate(stamp);
                // Writing the shipped text back restores the file for the tests that follow.
                File.WriteAllText(app, shipped);
            }

            // A package without one of its files is refused at start.
            var region = Path.Combine(folder, "cldi_location_moved.csv");
            // The finally block moves location.csv back even if the assertion fails, so later
            // tests still find it.
            File.Move(Path.Combine(folder, "location.csv"), region);
            try
            {
                using (var registry = new LocalDataSourceRegistry(Log))
                    Assert.ThrowsAny<Exception>(() => registry.Initialize(types));
            }
            finally
            {
                File.Move(region, Path.Combine(folder, "location.csv"));
            }
        }
    }
}
