/*
 * Keeps the CLDI region, district and raion directories as three CSV files in the registry's data
 * directory and answers lookups from static in-memory indexes built from them. Recreate rewrites
 * the files from a CLDI object under the shared lock and then clears every index, and the next
 * getter call reloads all five indexes at once through InitializeWithoutLock. The files store
 * codes as plain integers, and reading pads them to two digits for regions and districts and three
 * for raions, while the indexes are keyed by the integer values. Because the indexes are static,
 * every instance shares them, and callers get the cached lists themselves, not copies.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CsvHelper;
using JetBrains.Annotations;
using NLog;
using UniversalQuery.LocalData.Entities.CLDI;

namespace UniversalQuery.LocalData
{
    public interface ILocalCLDIDataSource : IPartLocalDataSource
    {
        List<CLDIRegion> GetRegions();

        List<CLDIDistrict> GetDistricts(CLDIRegion region);

        List<CLDIRaion> GetRaions(CLDIRegion region);
        List<CLDIRaion> GetRaions(CLDIDistrict district);

        bool Exists(string code);
        ReRaItem Get(string code);

        bool Recreate(CLDI cldi);
    }

    class LocalCLDIDataSource : ILocalCLDIDataSource
    {
        #region Константы
        private const string CurrentClassName = "[LocalCLDIDataSource] ";
        internal const string RegionFile = "cldi_region.csv";
        internal const string DistrictFile = "cldi_district.csv";
        internal const string RaionFile = "cldi_raion.csv";
        /// <summary>
        /// These are the three files that Initialize requires and Truncate deletes, and Recreate
        /// writes each of them again.
        /// </summary>
        private static readonly string[] FilesIntoStorage = new[] { RegionFile, DistrictFile, RaionFile };
        #endregion
        #region static-методы работы с кэшированными списками
        /// <summary>
        /// Double-checked lazy load. The field is volatile and read once outside the lock, so a
        /// reader sees either null or a fully built cache, even while Recreate clears it. One load
        /// fills all five caches, so whichever getter runs first loads them all.
        /// </summary>
        private static List<CLDIRegion> GetRegionList()
        {
            var cached = _regionList;
            if (cached != null) return cached;
            lock (m_lock) {
                if (_regionList != null) return _regionList;
                InitializeWithoutLock();
                return _regionList;
            }
        }


        private static Dictionary<int, List<CLDIDistrict>> GetDistrictList()
        {
            var cached = _districtDict;
            if (cached != null) return cached;
            lock (m_lock) {
                if (_districtDict != null) return _districtDict;
                InitializeWithoutLock();
                return _districtDict;
            }
        }


        private static Dictionary<int, List<CLDIRaion>> GetRaionListByRegion()
        {
            var cached = _raionsByRegions;
            if (cached != null) return cached;
            lock (m_lock) {
                if (_raionsByRegions != null) return _raionsByRegions;
                InitializeWithoutLock();
                return _raionsByRegions;
            }
        }


        private static Dictionary<int, Dictionary<int, List<CLDIRaion>>> GetRaionListByRegionAndDistrict()
        {
            var cached = _raionsByRegionsAndDistrict;
            if (cached != null) return cached;
            lock (m_lock) {
                if (_raionsByRegionsAndDistrict != null) return _raionsByRegionsAndDistrict;
                InitializeWithoutLock();
                return _raionsByRegionsAndDistrict;
            }
        }


        private static Dictionary<string, ReRaItem> GetReRaList()
        {
            var cached = _rera;
            if (cached != null) return cached;
            lock (m_lock) {
                if (_rera != null) return _rera;
                InitializeWithoutLock();
                return _rera;
            }
        }


        private static void InitializeWithoutLock()
        {
            var folder = LocalDataSourceRegistry.DataSourceDirectory;
            var dataSource = CsvDataSourceBuilder.Instance;
            // It checks for all three files before reading any of them, so a missing file fails
            // with ApplicationException before any reading starts.
            Initialize(folder);
            var regions = ReadCldiRegions(folder, dataSource);
            var districts = ReadCldiDistricts(folder, dataSource);
            Dictionary<int, List<CLDIRaion>> byRegions;
            Dictionary<int, Dictionary<int, List<CLDIRaion>>> byRegionsAndDistrict;
            Dictionary<string, ReRaItem> rera;
            ReadRaions(folder, dataSource, out byRegions, out byRegionsAndDistrict, out rera);
            // The results stay in locals and go to the static fields only after all three files
            // are read, so an exception partway leaves the fields unset and the next getter call
            // tries again.
            _regionList = regions;
            _districtDict = districts;
            _raionsByRegions = byRegions;
            _raionsByRegionsAndDistrict = byRegionsAndDistrict;
            _rera = rera;
        }
        #endregion



        private static void Initialize(string folder)
        {
            if (!FilesIntoStorage.All(fileName => File.Exists(Path.Combine(folder, fileName)))) {
                throw new ApplicationException("Failed to create 'LocalCLDIDataSource'");
            }
        }


        /// <summary>
        /// Regions come back in file order, and unlike districts and raions they are not sorted by
        /// name.
        /// </summary>
        private static List<CLDIRegion> ReadCldiRegions(string folder, ICsvDataSourceBuilder dataSource)
        {
            List<CLDIRegion> list = new List<CLDIRegion>();
            
            using (var reader = new StreamReader(Path.Combine(folder, RegionFile))) {
                CsvReader csv = dataSource.CreateReader(reader);
                foreach (CLDIRegion entity in csv.GetRecords<CLDIRegion>()) {
                    string code = entity.Code; 
                    // Adding 100 and dropping the first digit pads codes 0 to 99 to two
                    // characters: "5" becomes 105 and then "05", and "12" stays "12".
                    entity.Code = (int.Parse(code) + 100).ToString().Substring(1, 2);
                    list.Add(entity);
                }
            }

            return list;
        }


        private static Dictionary<int, List<CLDIDistrict>> ReadCldiDistricts(string folder,
                                                                             ICsvDataSourceBuilder dataSource)
        {
            Dictionary<int, List<CLDIDistrict>> dict = new Dictionary<int, List<CLDIDistrict>>();

            using (var reader = new StreamReader(Path.Combine(folder, DistrictFile))) {
                CsvReader csv = dataSource.CreateReader(reader);
                foreach (CLDIDistrict entity in csv.GetRecords<CLDIDistrict>()) {
                    // The dictionary key is the integer region code, parsed before RegionCode is
                    // overwritten with its padded form, so lookups parse the padded string back to
                    // an int.
                    int regionCode = int.Parse(entity.RegionCode);
                    if (!dict.ContainsKey(regionCode)) {
                        dict[regionCode] = new List<CLDIDistrict>();
                    }
                    entity.RegionCode = (regionCode + 100).ToString().Substring(1, 2);
                    entity.Code = (int.Parse(entity.Code) + 100).ToString().Substring(1, 2);
                    dict[regionCode].Add(entity);
                }
            }

            //сортируем списки
            foreach (int regionCode in dict.Keys.ToList()) {
                // Each region's districts are replaced by a copy ordered by name, and the keys
                // were copied with ToList first because assigning to the dictionary while
                // enumerating its live Keys would throw InvalidOperationException.
                var entities = dict[regionCode].OrderBy(p => p.Name).ToList();
                dict[regionCode] = entities;
            }

            return dict;
        }


        private static void ReadRaions(string folder,
                                       ICsvDataSourceBuilder dataSource,
                                       out Dictionary<int, List<CLDIRaion>> raionsByRegions,
                                       out Dictionary<int, Dictionary<int, List<CLDIRaion>>> raionsByRegionsAndDistrict,
                                       out Dictionary<string, ReRaItem> rera)
        {
            raionsByRegions = new Dictionary<int, List<CLDIRaion>>();
            raionsByRegionsAndDistrict = new Dictionary<int, Dictionary<int, List<CLDIRaion>>>();
            rera = new Dictionary<string, ReRaItem>();

            using (var reader = new StreamReader(Path.Combine(folder, RaionFile))) {
                CsvReader csv = dataSource.CreateReader(reader);
                foreach (CLDIRaion entity in csv.GetRecords<CLDIRaion>()) {
                    int regionCode = int.Parse(entity.RegionCode);
                    // An empty DistrictCode means the raion belongs directly to its region, so it
                    // goes only into the by-region index and the ReRa map, not into the
                    // by-district index.
                    int? districtCode = string.IsNullOrEmpty(entity.DistrictCode) ? (int?) null : int.Parse(entity.DistrictCode);
                    int code = int.Parse(entity.Code);

                    entity.RegionCode = (regionCode + 100).ToString().Substring(1, 2);
                    entity.DistrictCode = districtCode == null ? null : (districtCode + 100).ToString().Substring(1, 2);
                    // Raion codes get three digits the same way, so 7 becomes 1007 and then "007".
                    entity.Code = (code + 1000).ToString().Substring(1, 3);

                    //Кэшируем по регионам
                    if (!raionsByRegions.ContainsKey(regionCode)) {
                        raionsByRegions[regionCode] = new List<CLDIRaion>();
                    }
                    raionsByRegions[regionCode].Add(entity);

                    //Кэшируем по регионам и районам
                    if (districtCode != null) {
                        if (!raionsByRegionsAndDistrict.ContainsKey(regionCode)) {
                            raionsByRegionsAndDistrict[regionCode] = new Dictionary<int, List<CLDIRaion>>();
                        }
                        if (!raionsByRegionsAndDistrict[regionCode].ContainsKey(districtCode.Value)) {
                            raionsByRegionsAndDistrict[regionCode][districtCode.Value] = new List<CLDIRaion>();
                        }
                        raionsByRegionsAndDistrict[regionCode][districtCode.Value].Add(entity);
                    }

                    // ReRaItem.Get builds the item from the integer region and raion codes. When
                    // two rows give the same Code, only the first is kept, so Dictionary.Add never
                    // sees a duplicate key.
                    var raItem = ReRaItem.Get(regionCode, code);
                    if (!rera.ContainsKey(raItem.Code)) {
                        rera.Add(raItem.Code, raItem);
                    }
                }
            }


            //сортируем списки
            foreach (int regionCode in raionsByRegions.Keys.ToList()) {
                var entities = raionsByRegions[regionCode].OrderBy(p => p.Name).ToList();
                raionsByRegions[regionCode] = entities;
            }

            // Both nesting levels copy their keys before replacing each list with a copy ordered
            // by name.
            foreach (int regionCode in raionsByRegionsAndDistrict.Keys.ToList()) {
                foreach (int distCode in raionsByRegionsAndDistrict[regionCode].Keys.ToList()) {
                    var entities = raionsByRegionsAndDistrict[regionCode][distCode].OrderBy(p => p.Name).ToList();
                    raionsByRegionsAndDistrict[regionCode][distCode] = entities;
                }
            }
        }


        /// <summary>
        /// An instance holds only the owner, its logger and the disposed flag, and all the data
        /// lives in the static fields.
        /// </summary>
        public LocalCLDIDataSource(LocalDataSourceRegistry owner)
        {
            this._owner = owner;
            this._log = this._owner.GetLogger();
        }


        /// <summary>
        /// This only checks that the three files exist, and loading waits until the first getter
        /// call.
        /// </summary>
        public void Initialize()
        {
            Initialize(LocalDataSourceRegistry.DataSourceDirectory);
        }


        public Logger GetLogger()
        {
            return this._log;
        }


        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }


        public void TryDisposed()
        {
            if (this._disposed) throw new ObjectDisposedException("Object is already disposed");

        }


        public List<CLDIRegion> GetRegions()
        {
            this.TryDisposed();
            return GetRegionList();
        }


        internal List<CLDIDistrict> GetDistricts(string region)
        {
            this.TryDisposed();

            // A null or empty region code, or a code with no districts, returns the shared empty
            // list, while a non-numeric code makes int.Parse throw FormatException.
            if (string.IsNullOrEmpty(region)) return m_emptyDistrictList;

            var code = int.Parse(region);
            var list = GetDistrictList();
            if (!list.ContainsKey(code)) return m_emptyDistrictList;
            return list[code]; //дополнительная копия не создается
        }


        public List<CLDIDistrict> GetDistricts(CLDIRegion region)
        {
            // region.Code already holds the padded form, such as "05", which int.Parse turns back
            // into the key 5.
            return this.GetDistricts(region.Code);
        }


        internal List<CLDIRaion> GetRaions(string region)
        {
            this.TryDisposed();
            if (string.IsNullOrEmpty(region)) return m_emptyRaionList;
            var code = int.Parse(region);
            var list = GetRaionListByRegion();
            if (!list.ContainsKey(code)) return m_emptyRaionList;
            return list[code]; //дополнительная копия не создается
        }


        public List<CLDIRaion> GetRaions(CLDIRegion region)
        {
            return this.GetRaions(region.Code);
        }


        internal List<CLDIRaion> GetRaions(string region, string district)
        {
            this.TryDisposed();

            if (string.IsNullOrEmpty(region)) return m_emptyRaionList;
            // Without a district, every raion of the region is returned, including raions that
            // have no district.
            if (string.IsNullOrEmpty(district)) return this.GetRaions(region);

            var regionCode = int.Parse(region);
            var districtCode = int.Parse(district);
            var dict = GetRaionListByRegionAndDistrict();
            // A region with no district-coded raions has no entry in this index, so it gets the
            // empty list.
            if (!dict.ContainsKey(regionCode)) return m_emptyRaionList;
            var raionsByDistrict = dict[regionCode];
            if (!raionsByDistrict.ContainsKey(districtCode)) return m_emptyRaionList;
            return raionsByDistrict[districtCode]; //дополнительная копия не создается
        }


        public List<CLDIRaion> GetRaions(CLDIDistrict district)
        {
            // A district named CLDIDistrict.EmptyName stands for the whole region, so the
            // region-level list is returned instead of a district lookup.
            if (district.Name == CLDIDistrict.EmptyName) {
                return GetRaions(district.RegionCode);
            } else {
                return GetRaions(district.RegionCode, district.Code);
            }
        }


        public bool Exists(string code)
        {
            // Codes are matched exactly against ReRaItem.Code, with no parsing or padding.
            this.TryDisposed();
            var dict = GetReRaList();
            return dict.ContainsKey(code);
        }


        [CanBeNull]
        public ReRaItem Get(string code)
        {
            this.TryDisposed();
            var dict = GetReRaList();
            // An unknown code returns null instead of throwing.
            if (!dict.ContainsKey(code)) return null;
            return dict[code];
        }


        public bool Recreate(CLDI cldi)
        {
            this.TryDisposed();

            // Holding m_lock for the whole rewrite keeps a concurrent first load in
            // InitializeWithoutLock from reading half-written files.
            lock (m_lock) {
                string folder = LocalDataSourceRegistry.DataSourceDirectory;
                ICsvDataSourceBuilder dataSource = CsvDataSourceBuilder.Instance;
                // Old files are deleted before writing, and the five caches are cleared only after
                // all three files are written, so the next getter reloads from the new files.
                // Callers that already hold a cached list keep the old data.
                Truncate(folder);
                Recreate(folder, dataSource, cldi.Regions);
                Recreate(folder, dataSource, cldi.Districts);
                Recreate(folder, dataSource, cldi.Raions);
                _regionList = null;
                _districtDict = null;
                _raionsByRegions = null;
                _raionsByRegionsAndDistrict = null;
                _rera = null;
            }
            // It returns true once the files are rewritten, and failures surface as exceptions
            // from parsing or file I/O instead of a false result.
            return true;
        }


        /// <summary>
        /// Missing files are skipped, so truncating an empty directory is not an error.
        /// </summary>
        private static void Truncate(string folder)
        {
            foreach (string fileName in FilesIntoStorage) {
                var filePath = Path.Combine(folder, fileName);
                if (File.Exists(filePath)) {
                    File.Delete(filePath);
                }
            }
        }


        private static void Recreate(string folder, ICsvDataSourceBuilder dataSource, IList<CLDIRegion> regions)
        {
            using (StreamWriter writer = new StreamWriter(Path.Combine(folder, RegionFile))) {
                CsvWriter csv = dataSource.CreateWriter(writer);
                csv.WriteHeader<CLDIRegion>();
                csv.NextRecord();
                foreach (var region in regions) {
                    // Codes are written as plain integers, so "05" is stored as "5", and both this
                    // change and the trimmed name are made on the passed-in entities themselves.
                    region.Code = int.Parse(region.Code).ToString();
                    region.Name = region.Name.Trim();
                    csv.WriteRecord(region);
                    csv.NextRecord();
                }
            }
        }


        private static void Recreate(string folder, ICsvDataSourceBuilder dataSource, IList<CLDIDistrict> districts)
        {
            using (StreamWriter writer = new StreamWriter(Path.Combine(folder, DistrictFile))) {
                CsvWriter csv = dataSource.CreateWriter(writer);
                csv.WriteHeader<CLDIDistrict>();
                csv.NextRecord();
                foreach (var district in districts) {
                    district.RegionCode = int.Parse(district.RegionCode).ToString();
                    district.Code = int.Parse(district.Code).ToString();
                    district.Name = district.Name.Trim();
                    csv.WriteRecord(district);
                    csv.NextRecord();
                }
            }
        }


        private static void Recreate(string folder, ICsvDataSourceBuilder dataSource, IList<CLDIRaion> raions)
        {
            using (StreamWriter writer = new StreamWriter(Path.Combine(folder, RaionFile))) {
                CsvWriter csv = dataSource.CreateWriter(writer);
                csv.WriteHeader<CLDIRaion>();
                csv.NextRecord();
                foreach (var raion in raions) {
                    raion.RegionCode = int.Parse(raion.RegionCode).ToString();
                    // A null or empty DistrictCode is written as an empty field, which ReadRaions
                    // reads back as a null district.
                    raion.DistrictCode = string.IsNullOrEmpty(raion.DistrictCode) ? "" : int.Parse(raion.DistrictCode).ToString();
                    raion.Code = int.Parse(raion.Code).ToString();
                    raion.Name = raion.Name.Trim();
                    csv.WriteRecord(raion);
                    csv.NextRecord();
                }
            }
        }


        /// <summary>
        /// This only marks the instance as disposed, and the static caches stay loaded for the
        /// other instances.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (this._disposed) return;
            this._disposed = true;
        }


        ~LocalCLDIDataSource()
        {
            this.Dispose(false);
        }


        private readonly LocalDataSourceRegistry _owner;

        private readonly Logger _log;
        private bool _disposed;

        /// <summary>
        /// It guards the lazy load and Recreate, and it is static because the caches it protects
        /// are shared by every instance.
        /// </summary>
        private static readonly object m_lock = new object();

        /// <summary>
        /// Заглушка для вовзратов по регионам
        /// </summary>
        static readonly List<CLDIDistrict> m_emptyDistrictList = new List<CLDIDistrict>();

        /// <summary>
        /// Заглушка для вовзратов по регионам
        /// </summary>
        static readonly List<CLDIRaion> m_emptyRaionList = new List<CLDIRaion>();

        /// <summary>
        /// Null means not yet loaded or cleared by Recreate, and volatile lets each getter's
        /// lock-free first check see a value that another thread wrote under the lock.
        /// </summary>
        static volatile List<CLDIRegion> _regionList;
        static volatile Dictionary<int, List<CLDIDistrict>> _districtDict;
        static volatile Dictionary<int, List<CLDIRaion>> _raionsByRegions;
        static volatile Dictionary<int, Dictionary<int, List<CLDIRaion>>> _raionsByRegionsAndDistrict;
        static volatile Dictionary<string, ReRaItem> _rera;
    }
}
