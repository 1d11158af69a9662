/*
 * Builds the input files that the list-registry loader tests read. These are dBASE files written
 * with NetTopologySuite's DbfWriter in code page 866, copies of sample Excel files shipped beside
 * the test binaries, and files of raw bytes. Every file goes into one temp folder whose name
 * carries a fresh GUID, and the static constructor creates that folder before any member is used.
 * Row supplies a valid record that a test edits through a callback, and Dbf writes a sequence of
 * such rows and can then mark chosen records as deleted by patching bytes in the written file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using NetTopologySuite.IO.Esri.Dbf;
using NetTopologySuite.IO.Esri.Dbf.Fields;

namespace ListRegistry.Tests
{
    /// <summary>
    /// Writes small list files (dBASE III, cp866) into a folder of their own.
    /// </summary>
    internal static class ListFiles
    {
        public static readonly string Folder = Path.Combine(Path.GetTempPath(), "list-tests-" + Guid.NewGuid().ToString("N"));

        static ListFiles()
        {
            // Code page 866 is not available on .NET Core until the code-pages provider is
            // registered, so Encoding.GetEncoding(866) in Dbf depends on this call.
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            Directory.CreateDirectory(Folder);
        }

        /// <summary>
        /// A clean row; each test changes the fields it is about.
        /// </summary>
        public static Dictionary<string, object> Row(Action<Dictionary<string, object>> change = null)
        {
            // The keys match the field names declared in Dbf. A_INDEX is a double because it goes
            // into a numeric field, and DEL is null so that character field stays blank.
            var row = new Dictionary<string, object>
            {
                { "FAM", "Иванов" }, { "IM", "Иван" }, { "OT", "Иванович" },
                { "BIRTHDAY", new DateTime(1960, 5, 12) }, { "SEX", "м" }, { "SNILS", "112-233-445 95" },
                { "A_INDEX", 101000.0 }, { "A_REGION", "087" }, { "A_RAYON", "001" },
                { "DATA_PENS", new DateTime(2022, 5, 12) }, { "DEL", null },
            };
            // The callback runs after the defaults are set, so a test overwrites or nulls out only
            // the fields it is checking.
            change?.Invoke(row);
            return row;
        }

        /// <summary>
        /// deleted holds one-based record numbers to flag after writing; for example, 2 marks the
        /// second row.
        /// </summary>
        public static string Dbf(string name, IEnumerable<Dictionary<string, object>> rows, params int[] deleted)
        {
            var fields = new List<DbfField>
            {
                new DbfCharacterField("FAM", 40), new DbfCharacterField("IM", 40), new DbfCharacterField("OT", 40),
                DbfField.Create("BIRTHDAY", typeof(DateTime)), new DbfCharacterField("SEX", 1), new DbfCharacterField("SNILS", 14),
                new DbfNumericDoubleField("A_INDEX", 6, 0), new DbfCharacterField("A_REGION", 3), new DbfCharacterField("A_RAYON", 3),
                DbfField.Create("DATA_PENS", typeof(DateTime)), new DbfCharacterField("DEL", 1),
            };
            var path = Path.Combine(Folder, name);
            int headerSize, recordSize;
            using (var stream = File.Create(path))
            using (var writer = new DbfWriter(stream, fields, Encoding.GetEncoding(866)))
            {
                foreach (var row in rows)
                    writer.Write(row);
                // The record size is taken from the writer while it is open, and the header size
                // is read afterwards from the file's own bytes.
                recordSize = writer.RecordSize;
            }
            var bytes = File.ReadAllBytes(path);
            // Bytes 8 and 9 of a dBASE header hold the header length as a little-endian 16-bit
            // value, so record n starts at headerSize + (n - 1) * recordSize. For n = 2 that is
            // headerSize + recordSize.
            headerSize = BitConverter.ToUInt16(bytes, 8);
            // The deletion flag is the first byte of a record.
            foreach (var no in deleted)
                bytes[headerSize + (no - 1) * recordSize] = (byte)'*';
            File.WriteAllBytes(path, bytes);
            return path;
        }

        public static string Copy(string dataFile, string name)
        {
            var path = Path.Combine(Folder, name);
            // Sample files are looked up under a Data folder next to the test assembly, and an
            // existing copy with the same name is overwritten.
            File.Copy(Path.Combine(AppContext.BaseDirectory, "Data", dataFile), path, true);
            return path;
        }

        public static string Bytes(string name, byte[] bytes)
        {
            var path = Path.Combine(Folder, name);
            File.WriteAllBytes(path, bytes);
            return path;
        }
    }
}
