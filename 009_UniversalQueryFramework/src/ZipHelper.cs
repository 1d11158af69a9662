/*
 * Packs named byte arrays into an uncompressed ZIP and reads ZIP archives back into dictionaries
 * keyed by normalised entry name. Reading first buffers the whole archive in memory, then maps
 * each file entry to a lazy delegate that decompresses on demand; UnzipToMemory invokes those
 * delegates eagerly. A 268435456-byte cap is checked per entry while it is read and over the
 * running total across entries. Breaching the cap throws an ApplicationException out of the entry
 * delegate. Other read failures are logged when a log exists and yield empty results instead of
 * exceptions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;
using System.Linq;

namespace UniversalQuery.Framework
{
    public static class ZipHelper
    {
        private const string CurrentClassName = "[ZipHelper] ";
        /// <summary>
        /// Compared with a strict greater-than, so exactly 268435456 bytes is still allowed.
        /// </summary>
        public static readonly long MaxZipContentSize = 268435456L;

        public static byte[] ToZip(this byte[] buffer, string filename)
        {
            using (var ms = new MemoryStream())
            {
                ToZip(ms, new Dictionary<string, byte[]>
                {
                    {filename, buffer}
                });
                // MemoryStream.ToArray works even on a closed stream, so reading the bytes after
                // the zip writer is disposed is valid.
                return ms.ToArray();
            }
        }

        /// <summary>
        /// Every entry uses level 0 and the Stored method, so the archive is roughly the inputs
        /// plus headers; Zip64 is switched on only when sizes need it.
        /// </summary>
        public static void ToZip(this Stream zipStream, IDictionary<string, byte[]> content)
        {
            using (var outputStream = new ZipOutputStream(zipStream))
            {
                outputStream.UseZip64 = UseZip64.Dynamic;
                outputStream.SetLevel(0);
                foreach (var file in content)
                {
                    var fileData = file.Value;
                    outputStream.PutNextEntry(new ZipEntry(file.Key)
                    {
                        Size = fileData.Length,
                        CompressionMethod = CompressionMethod.Stored,
                        IsUnicodeText = true
                    });
                    outputStream.Write(fileData, 0, fileData.Length);
                    outputStream.CloseEntry();
                }
                // Finish writes the central directory, without which readers cannot list the
                // entries.
                outputStream.Finish();
            }
        }

        /// <summary>
        /// Like the byte-array overload, but each entry's bytes come from invoking its delegate
        /// just before it is written, one producer at a time.
        /// </summary>
        public static void ToZip(this Stream zipStream, IDictionary<string, Func<byte[]>> content)
        {
            using (var outputStream = new ZipOutputStream(zipStream))
            {
                outputStream.UseZip64 = UseZip64.Dynamic;
                outputStream.SetLevel(0);

                foreach (var file in content)
                {
                    var fileData = file.Value();
                    outputStream.PutNextEntry(new ZipEntry(file.Key)
                    {
                        Size = fileData.Length,
                        CompressionMethod = CompressionMethod.Stored,
                        IsUnicodeText = true
                    });
                    outputStream.Write(fileData, 0, fileData.Length);
                    outputStream.CloseEntry();
                }
                outputStream.Finish();
            }
        }

        public static Dictionary<string, Func<byte[]>> Unzip(this byte[] zipBytes)
        {
            // Not disposed here, because the returned delegates still read through the ZipFile
            // built on it.
            var zipStream = new MemoryStream(zipBytes);
            return zipStream.Unzip();
        }

        public static Dictionary<string, Func<byte[]>> Unzip(this Stream zipFile)
        {
            try
            {
                // ZipFile needs a seekable stream, so non-memory input is copied to memory first.
                var zip = new ZipFile(AsMemoryStream(zipFile));
                // Directories are dropped. Names that differ only by case or slash direction
                // collide after normalising, and ToDictionary then throws into the catch.
                return zip.Cast<ZipEntry>().Where(e => e.IsFile)
                          .ToDictionary(GetZipEntryName, e => GetZipEntryBody(zip, e));
            }
            catch (Exception ex)
            {
                var log = QueryEnvironment.GetLog();
                if (log != null)
                    log.Error(ex, CurrentClassName + "Failed to read from zip file");
                return new Dictionary<string, Func<byte[]>>();
            }
        }

        public static Dictionary<string, byte[]> UnzipToMemory(this Stream zipFile)
        {
            try
            {
                var result = new Dictionary<string, byte[]>();
                long total = 0;
                foreach (var data in zipFile.Unzip())
                {
                    var bytes = data.Value();
                    total += bytes.Length;
                    // For example, two 150 MiB entries each pass, but the running total of 300 MiB
                    // exceeds the cap and throws.
                    ThrowZipBomb(total);
                    result.Add(data.Key, bytes);
                }
                return result;
            }
            catch (Exception ex)
            {
                var log = QueryEnvironment.GetLog();
                if (log != null)
                    log.Error(ex, CurrentClassName + "Failed to read from zip file");
                // Any failure, including the size cap, gives an empty dictionary, the same as an
                // empty archive.
                return new Dictionary<string, byte[]>();
            }
        }

        public static string GetZipEntryName(ZipEntry e)
        {
            // For example, "Docs/Report.XML" becomes "docs\report.xml".
            return e.Name.ToLower().Replace("/", "\\");
        }

        private static Func<byte[]> GetZipEntryBody(ZipFile zip, ZipEntry e)
        {
            // Each invocation reopens and re-reads the entry, so calling it twice decompresses
            // twice.
            return () =>
            {
                try
                {
                    using (var stream = zip.GetInputStream(e))
                    {
                        return ReadEntryBytes(stream);
                    }
                }
                // The size cap's ApplicationException is not caught here, so the whole archive is
                // rejected.
                catch(Exception ex) when (!(ex is ApplicationException))
                {
                    var msg = $"{CurrentClassName}Failed to get bytes from zip file: '{zip.Name}' entity: {e.Name}";
                    var log = QueryEnvironment.GetLog();
                    if (log != null)
                        log.Error(ex, msg);
                    // An empty array here is indistinguishable from an empty entry.
                    return new byte[0];
                }
            };
        }

        private static byte[] ReadEntryBytes(Stream input)
        {
            using (var ms = new MemoryStream())
            {
                // The cap is checked before each chunk is copied, so memory stops growing once the
                // limit is passed rather than after full inflation.
                var buffer = new byte[81920];
                long total = 0;
                int read;
                while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
                {
                    total += read;
                    ThrowZipBomb(total);
                    ms.Write(buffer, 0, read);
                }
                return ms.ToArray();
            }
        }

        public static MemoryStream AsMemoryStream(Stream inputStream)
        {
            // An existing MemoryStream is returned at its current position; only a copied one is
            // rewound to the start.
            if (inputStream is MemoryStream stream) return stream;

            var ms = new MemoryStream();
            inputStream.CopyTo(ms);
            ms.Seek(0, SeekOrigin.Begin);
            return ms;
        }



        public static bool IsZipBomb(long total)
        {
            return total > MaxZipContentSize;
        }

        public static void ThrowZipBomb(long total)
        {
            if (!IsZipBomb(total)) return;
            var zipBombException = new ApplicationException("Archive exceeds the allowable size after unzipping. ZipBomb");
            // Logs before throwing, so the breach is recorded even where a caller swallows the
            // exception.
            QueryEnvironment.GetLog()?.Error(zipBombException);
            throw zipBombException;
        }
    }
}
