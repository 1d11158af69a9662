/*
 * Checks the in-memory reference tables held by the RamStorage singleton. List lookups return a
 * table with its expected row count, keyed lookups build a dictionary from a named property and
 * count the rows dropped as repeated keys, and grouped lookups keep every row. The tests read and
 * change static state (the singleton, IgnoreDuplicateKeysCount and
 * IgnoreDuplicateKeysWhenSorting), so they join a collection that does not run in parallel.
 */
using System.Collections.Generic;
using System.Linq;
using Legacy.Request.Storage;
using Legacy.Request.Storage.Entities;
using UniversalQuery.LocalData.Entities;
using Xunit;

namespace Request.Tests
{
    /// <summary>
    /// Both test classes join this collection because they change static RamStorage flags and
    /// rename a data file, which must not race other tests.
    /// </summary>
    [CollectionDefinition("storage", DisableParallelization = true)]
    public class StorageCollection
    {
    }

    [Collection("storage")]
    public class RamStorageTests
    {
        /// <summary>
        /// Fails the test if no table for T is stored, and otherwise returns its row count.
        /// </summary>
        private static int Count<T>() where T : IEntity
        {
            Assert.True(RamStorage.Instance.TryGet<T>(out List<T> list));
            return list.Count;
        }

        [Fact]
        public void TablesInTheirOrder()
        {
            Assert.True(RamStorage.Instance.TryGet(out List<Country> countries));
            Assert.Equal(Country.RussianFederationCode, countries.First().Code);
            Assert.Same(Country.Other, countries.Last());
            Assert.Equal(6, countries.Count);
            // Expected row counts, in the same order as the tables listed below.
            Assert.Equal(new[] { 1, 1, 15, 21, 5, 3, 39 }, new[]
            {
                Count<Document>(), Count<ClaimType>(), Count<PensionGranting>(), Count<DependentFromClaimer>(),
                Count<Citizenship>(), Count<CategoryDelegateType>(), Count<ScanDocumentType>()
            });
            // IEntity is not a stored table, so the lookup fails but still gives an empty list
            // rather than null.
            Assert.False(RamStorage.Instance.TryGet(out List<IEntity> none));
            Assert.Empty(none);
        }

        [Fact]
        public void KeyedAndGroupedLookups()
        {
            Assert.True(RamStorage.Instance.TryGet(out Dictionary<string, PensionGranting> pensions, "Code"));
            Assert.Equal(15, pensions.Count);
            // Unique codes drop no rows, so the repeat counter stays at zero.
            Assert.Equal(0, RamStorage.IgnoreDuplicateKeysCount);
            Assert.True(RamStorage.Instance.TryGet(out Dictionary<string, ScanDocumentType> scans, "Code"));
            Assert.Equal(39, scans.Count);
            Assert.Equal(0, RamStorage.IgnoreDuplicateKeysCount);
            Assert.Equal("Паспорт", scans[ScanDocumentType.PassportCode].Name);

            // Priority repeats: the keyed lookup keeps the last one and counts the repeats ...
            Assert.True(RamStorage.Instance.TryGet(out Dictionary<int, ScanDocumentType> byPriority, "Priority"));
            Assert.Equal("Согласие на обработку персональных данных", byPriority[5].Name);
            // Each row beyond the first for a key is counted, so the counter equals 39 minus the
            // number of distinct priorities. Priority 5 keeps the last of its three rows.
            Assert.Equal(39 - byPriority.Count, RamStorage.IgnoreDuplicateKeysCount);
            // ... or refuses when duplicates are not ignored; grouping keeps them all.
            RamStorage.IgnoreDuplicateKeysWhenSorting = false;
            // The finally block restores the static flag, so later tests in the shared collection
            // still see repeats ignored.
            try
            {
                Assert.False(RamStorage.Instance.TryGet(out byPriority, "Priority"));
            }
            finally
            {
                RamStorage.IgnoreDuplicateKeysWhenSorting = true;
            }
            Assert.True(RamStorage.Instance.TryGetByGroup(out Dictionary<int, List<ScanDocumentType>> groups, "Priority"));
            Assert.Equal(3, groups[5].Count);
            // An unknown property name makes the keyed lookup fail.
            Assert.False(RamStorage.Instance.TryGet(out pensions, "NoSuchProperty"));
        }
    }
}
