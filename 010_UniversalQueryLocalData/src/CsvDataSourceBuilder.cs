/*
 * Supplies one shared CsvHelper factory for reading and writing local data files. Reader and
 * writer use the same semicolon delimiter and double-quote character, so files written here parse
 * back with the same settings.
 */
using System.IO;
using System.Text;
using CsvHelper;

namespace UniversalQuery.LocalData
{
    public sealed class CsvDataSourceBuilder : ICsvDataSourceBuilder
    {
        public static readonly ICsvDataSourceBuilder Instance;

        static CsvDataSourceBuilder()
        {
            Instance = new CsvDataSourceBuilder();
        }

        /// <summary>
        /// The private constructor keeps Instance the only object of this type.
        /// </summary>
        private CsvDataSourceBuilder()
        {
        }

        public CsvReader CreateReader(StreamReader sr)
        {
            // Only the reader also sets UTF-8 in its configuration.
            return new CsvReader(sr)
                       {
                           Configuration =
                               {
                                   Delimiter = ";",
                                   Encoding = Encoding.UTF8,
                                   Quote = '"'
                               }
                       };
        }

        public CsvWriter CreateWriter(StreamWriter sw)
        {
            return new CsvWriter(sw)
                       {
                           Configuration =
                               {
                                   Delimiter = ";",
                                   Quote = '"'
                               }
                       };
        }
    }
}
