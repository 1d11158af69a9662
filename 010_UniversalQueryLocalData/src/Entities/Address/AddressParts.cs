/*
 * Defines the address entities used when parsing addresses and indexing their parts. A
 * ParsedAddress holds an optional postal code and an ordered list of parts, each with a level, id
 * and reduction. Index entries extend a part with a postal code and full name, and the write
 * variant adds a search key. AddressPartReduction.Dummy builds a reduction directly from such a
 * write entry.
 */
using System.Collections.Generic;
using System.Text;
namespace UniversalQuery.LocalData.Entities.Address
{
    public class ParsedAddressPartInfo
    {
        public int No { get; set; }
        public int TotalHits { get; set; }
    }

    public class ParsedAddressPart
    {
        public int Level { get; set; }
        public string Id { get; set; }
        public string Reduction { get; set; }
        public string Name { get; set; }
        public string NameWithShortReduction { get; set; }
        public string NameWithReduction { get; set; }
        public ParsedAddressPartInfo LastInfo { get; set; }

        /// <summary>
        /// Returns NameWithReduction unchanged, so it gives null when that property is unset.
        /// </summary>
        public override string ToString()
        {
            return NameWithReduction;
        }
    }

    public abstract class AddressPartIndex : ParsedAddressPart
    {
        public string PostalCode { get; set; }
        public string FullName { get; set; }
    }

    public sealed class AddressPartIndexWrite : AddressPartIndex
    {
        public string SearchName { get; set; }
        public override string ToString()
        {
            return string.Format("{0} = {1}, {2} on {3}, {4}, {5}, {6}", SearchName, PostalCode, FullName, Level, Id, Reduction, Name);
        }
    }

    public sealed class AddressPartIndexSearch : AddressPartIndex
    {
    }

    public sealed class ParsedAddress
    {
        public string PostalCode { get; set; }
        public List<ParsedAddressPart> AddressPart { get; set; }
        public ParsedAddressPartInfo LastInfo { get; set; }

        public override string ToString()
        {
            var builder = new StringBuilder();
            if (!string.IsNullOrEmpty(PostalCode))
            {
                builder.Append(PostalCode);
            }
            // AddressPart must not be null. The separator is added only once the builder already
            // has text, so an address without a postal code gets no leading comma. Example:
            // PostalCode "123456" with parts (r1, A) and (r2, B) gives "123456, r1 A, r2 B".
            foreach (var part in AddressPart)
            {
                if (builder.Length > 0)
                {
                    builder.Append(", ");
                }
                builder.Append(string.Format("{0} {1}", part.Reduction, part.Name));
            }
            return builder.ToString();
        }
    }

    public sealed class AddressPartReduction
    {
        public int Level { get; set; }
        public string Short { get; set; }
        public string Name { get; set; }

        internal static AddressPartReduction Dummy(AddressPartIndexWrite d)
        {
            // Copies the level and the reduction, and Name is the reduction plus an asterisk:
            // Reduction "x" gives Short "x" and Name "x*".
            return new AddressPartReduction
                       {
                           Level = d.Level,
                           Short = d.Reduction,
                           Name = string.Format("{0}*", d.Reduction)
                       };
        }
    }
}
