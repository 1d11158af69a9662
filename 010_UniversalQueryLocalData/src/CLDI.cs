/*
 * Converts lists of region, district and raion data records into local entities and gathers them
 * in one CLDI holder. SchemeSource maps each record with TinyMapper, which depends on the bindings
 * its static constructor registers before any Map call. It then hands the finished list to the
 * CLDI.Set overload for that level. If no holder was supplied, the first list Set creates one, so
 * the three levels can be filled in any order and chained. Each Set replaces that level's list
 * rather than adding to it.
 */
using System.Collections.Generic;
using UniversalQuery.Data;
using UniversalQuery.Data.Entities.CLDI;
using UniversalQuery.LocalData.Entities.CLDI;
using Nelibur.ObjectMapper;

namespace UniversalQuery.LocalData
{
    public sealed class SchemeSource
    {
        /// <summary>
        /// TinyMapper maps only bound pairs: the three levels of the office tree.
        /// </summary>
        static SchemeSource()
        {
            TinyMapper.Bind<CLDIRegionData, CLDIRegion>();
            TinyMapper.Bind<CLDIDistrictData, CLDIDistrict>();
            TinyMapper.Bind<CLDIRaionData, CLDIRaion>();
        }

        /// <summary>
        /// Stays null until a Set call. Set(CLDI) swaps in an outside holder, and later list Sets
        /// write into that same instance.
        /// </summary>
        public CLDI CLDI { get; private set; }

        public SchemeSource Set(CLDI cldi)
        {
            CLDI = cldi;
            return this;
        }

        public SchemeSource Set(IList<CLDIRegionData> regions)
        {
            if (CLDI == null)
            {
                CLDI = new CLDI();
            }
            // The capacity comes from regions.Count, so a null list throws here before anything is
            // mapped. An empty list gives an empty, non-null Regions.
            var set = new List<CLDIRegion>(regions.Count);
            foreach (var region in regions)
            {
                var adaptedRegion = TinyMapper.Map<CLDIRegion>(region);
                set.Add(adaptedRegion);
            }
            CLDI.Set(set);
            return this;
        }

        public SchemeSource Set(IList<CLDIDistrictData> districts)
        {
            if (CLDI == null)
            {
                CLDI = new CLDI();
            }
            var set = new List<CLDIDistrict>(districts.Count);
            foreach (var district in districts)
            {
                var adaptedDistrict = TinyMapper.Map<CLDIDistrict>(district);
                set.Add(adaptedDistrict);
            }
            CLDI.Set(set);
            return this;
        }

        public SchemeSource Set(IList<CLDIRaionData> raions)
        {
            if (CLDI == null)
            {
                CLDI = new CLDI();
            }
            var set = new List<CLDIRaion>(raions.Count);
            foreach (var raion in raions)
            {
                var adaptedRaion = TinyMapper.Map<CLDIRaion>(raion);
                set.Add(adaptedRaion);
            }
            CLDI.Set(set);
            return this;
        }
    }

    public sealed class CLDI
    {
        public IList<CLDIRegion> Regions { get; private set; }

        public IList<CLDIDistrict> Districts { get; private set; }

        public IList<CLDIRaion> Raions { get; private set; }

        /// <summary>
        /// Stores the caller's list reference as is. The element type of the argument decides which
        /// level is set.
        /// </summary>
        public CLDI Set(IList<CLDIRegion> list)
        {
            Regions = list;
            return this;
        }

        public CLDI Set(IList<CLDIDistrict> list)
        {
            Districts = list;
            return this;
        }

        public CLDI Set(IList<CLDIRaion> list)
        {
            Raions = list;
            return this;
        }
    }
}
