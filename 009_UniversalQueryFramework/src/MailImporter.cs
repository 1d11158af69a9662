/*
 * Turns a mail archive into named byte arrays. The stream is unzipped into lazy entries keyed
 * case-insensitively, and the four-dictionary Convert sorts those entries into claims, claim zips
 * and list files. If one entry name matches the claim extractor, the whole archive becomes a
 * single claim. Otherwise top-level files are picked by name pattern, and every
 * packageDescription.xml that has a .sign file next to it is read to find its letter's
 * attachments. The stream overload then zips each claim, copies claim zips as they are, and zips
 * each list file on its own. It checks the running output size with ZipHelper.ThrowZipBomb after
 * each addition.
 */
using NLog;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using UniversalQuery.Framework.CustomAttribytes;

namespace UniversalQuery.Framework
{
    public static class MailImporter
    {
        private const String PackageDescriptionName = "packageDescription.xml";
        private const String PackageDescriptionAfterBackslash = "\\packageDescription.xml";
        private const String PackageDescriptionAfterSlash = "/packageDescription.xml";

        /// <summary>
        /// When this returns false, files may already hold the entries Convert added before the
        /// failure.
        /// </summary>
        public static Boolean TryConvert(Stream mailZip, IDictionary<String, Byte[]> files)
        {
            try
            {
                Convert(mailZip, files);
                return true;
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Failed to convert mailZip");
                return false;
            }
        }

        private static readonly Logger Log = LogManager.GetCurrentClassLogger();

        public static void Convert(Stream mailZip, IDictionary<String, Byte[]> files)
        {
            // Values stay Func<Byte[]>, so an entry's bytes are read only when invoked; names
            // differing only in case make this constructor throw.
            var source = new Dictionary<String, Func<Byte[]>>(ZipHelper.Unzip(mailZip), StringComparer.InvariantCultureIgnoreCase);
            var claimToConvert = new Dictionary<String, IDictionary<String, Func<Byte[]>>>(StringComparer.InvariantCultureIgnoreCase);
            var claimZipFilesAsIs = new Dictionary<String, Func<Byte[]>>(StringComparer.InvariantCultureIgnoreCase);
            var listFilesToZip = new Dictionary<String, Func<Byte[]>>(StringComparer.InvariantCultureIgnoreCase);
            Convert(source, claimToConvert, claimZipFilesAsIs, listFilesToZip);
            // zipSize sums every array added across all three loops and is checked after each one:
            // results of 10, 20 and then 5 bytes are checked at 10, 30 and 35. For list files the
            // unzipped length is counted.
            long zipSize = 0;
            Byte[] temp = null;         
            foreach (var claim in claimToConvert)
                using (MemoryStream claimResult = new MemoryStream())
                {
                    ZipHelper.ToZip(claimResult, claim.Value);
                    temp = claimResult.ToArray();
                    ZipHelper.ThrowZipBomb(zipSize += temp.Length);
                    files.Add(claim.Key, temp);
                }
            foreach (var directFile in claimZipFilesAsIs)
            {
                temp = directFile.Value();
                ZipHelper.ThrowZipBomb(zipSize += temp.Length);
                files.Add(directFile.Key, temp);
            }
            foreach (var directFile in listFilesToZip)
            {
                temp = directFile.Value();
                ZipHelper.ThrowZipBomb(zipSize += temp.Length);
                // "a.dbf" is stored as "a.zip".
                files.Add(Path.ChangeExtension(directFile.Key, ".zip"), ZipHelper.ToZip(temp, directFile.Key));
            }
        }

        public static void Convert(IDictionary<String, Func<Byte[]>> input, IDictionary<String, IDictionary<String, Func<Byte[]>>> claimFiles, IDictionary<String, Func<Byte[]>> claimZipFiles, IDictionary<String, Func<Byte[]>> listDbfFiles)
        {
            // SingleOrDefault returns null when no entry matches and throws
            // InvalidOperationException when more than one does.
            var claimMatch = input.Select(e =>
            {
                return RegexHelper.Claim.ClaimRegexExtractor.Match(e.Key);
            }).SingleOrDefault(m => m.Success);

            if (claimMatch != null)
            {
                // The output name is the 78 characters at offset 15 of the matched text plus
                // ".zip"; a shorter match throws ArgumentOutOfRangeException. The whole input
                // becomes this claim's contents, and the return skips all other sorting.
                var zipFilename = claimMatch.Value.Substring(15, 78)+".zip";
                claimFiles.Add(zipFilename, input);
                return;
            }                          
            // n is the name after the last slash or backslash, so "a/b\\c.zip" gives "c.zip". From
            // the stream overload the targets are case-insensitive dictionaries, so equal names in
            // different folders make Add throw.
            var list = input.Select(e => new { n = e.Key.Split(new[] { '/', '\\' }).Last(), e }).ToArray();
            var claimZip = list.Where(e => RegexHelper.Claim.ClaimRegexZIP.IsMatch(e.n));
            foreach (var e in claimZip)
            {
                claimZipFiles.Add(e.n, e.e.Value);
            }
            // A name that fits both the claim zip pattern and a list pattern lands in both groups.
            var listFiles = list.Where(e => IsMatch(e.n));
            foreach (var e in listFiles)
            {
                listDbfFiles.Add(e.n, e.e.Value);
            }

            foreach (var node in input)
            {
                var packageDescriptionFile = node.Key;
                // "d/packageDescription.xml" and a root-level name match;
                // "xpackageDescription.xml" does not.
                if (packageDescriptionFile.Equals(PackageDescriptionName, StringComparison.InvariantCultureIgnoreCase) || packageDescriptionFile.EndsWith(PackageDescriptionAfterBackslash, StringComparison.InvariantCultureIgnoreCase)
                    || packageDescriptionFile.EndsWith(PackageDescriptionAfterSlash, StringComparison.InvariantCultureIgnoreCase))
                {
                    // The last three characters are swapped for "sign": "d/packageDescription.xml"
                    // gives "d/packageDescription.sign". A description with no such entry is
                    // skipped.
                    var packageDescriptionSignFile = packageDescriptionFile.Substring(0, packageDescriptionFile.Length - 3) + "sign";
                    if (input.ContainsKey(packageDescriptionSignFile))
                    {
                        Log.Trace("Find file: " + packageDescriptionFile + " and " + packageDescriptionSignFile);
                        var index = packageDescriptionFile.Length - PackageDescriptionName.Length;                        
                        // requestFolder keeps the trailing separator ("d/" in the example, empty
                        // at the root) and is prefixed to every file name read from the
                        // descriptors.
                        var requestFolder = index == 0 ? String.Empty : packageDescriptionFile.Substring(0, index);

                        var packageDescriptionItem = new XmlDocument();
                        // With no resolver, external DTDs and entities referenced by the XML are
                        // not fetched during Load.
                        packageDescriptionItem.XmlResolver = null;
                        using (var stream = new MemoryStream(node.Value()))
                            packageDescriptionItem.Load(stream);
                        var claimFilenameNode = packageDescriptionItem.SelectSingleNode("/пакет/документ[@типДокумента='описаниеПисьма' and @типСодержимого='xml']/содержимое/@имяФайла");
                        // If the descriptor names no letter description, or its file is not in
                        // input, this package adds nothing.
                        if (claimFilenameNode != null)
                        {
                            var claimFilename = requestFolder + claimFilenameNode.InnerText;
                            Func<Byte[]> claimContent;
                            if (input.TryGetValue(claimFilename, out claimContent))
                            {
                                Log.Trace("Find file: " + claimFilename);
                                var xmlClaim = new XmlDocument();
                                xmlClaim.XmlResolver = null;
                                using (var stream = new MemoryStream(claimContent()))
                                    xmlClaim.Load(stream);

                                // A missing file-name or id child makes InnerText throw
                                // NullReferenceException.
                                var items = xmlClaim.SelectNodes("/описаниеПисьма/списокПриложений/приложение").Cast<XmlElement>().Select(attachment =>
                                {                                  
                                    return new
                                    {
                                        name = attachment.SelectSingleNode("имяФайла").InnerText,
                                        id = attachment.SelectSingleNode("идентификаторДокумента").InnerText
                                    };
                                }).ToArray();
                                // The first attachment fitting ClaimRegex turns the whole
                                // attachment list into one claim archive; otherwise attachments
                                // are sorted into claim zips and list files.
                                var filteredBySig = items.FirstOrDefault(e => RegexHelper.Claim.ClaimRegex.IsMatch(e.name));

                                if (filteredBySig != null)
                                {
                                    // The 14 characters at offset 64 name the folder inside the
                                    // archive, so names shorter than 78 throw; the output name
                                    // replaces the last three characters with "zip".
                                    var guid = filteredBySig.name.Substring(64, 14);
                                    var zipFilename = filteredBySig.name.Substring(0, filteredBySig.name.Length - 3) + "zip";

                                    var zipUnsortedDictionary = new Dictionary<String, Func<Byte[]>>();
                                    foreach (var item in items)//формируей письмо
                                    {
                                        // An unknown id makes FindDocument return null and the
                                        // next line throw, and a named file missing from input
                                        // throws KeyNotFoundException; either aborts the
                                        // conversion.
                                        var document = FindDocument(packageDescriptionItem, item.id);//Опись пакета по id
                                        var claimPart = input[requestFolder + document.SelectSingleNode("содержимое/@имяФайла").InnerText];
                                        var claimSigPart = input[requestFolder + document.SelectSingleNode("подпись/@имяФайла").InnerText];
                                        // Each attachment adds "guid\name" and "guid\name.sign".
                                        zipUnsortedDictionary.Add(String.Format("{0}\\{1}", guid, item.name), claimPart);
                                        zipUnsortedDictionary.Add(String.Format("{0}\\{1}.sign", guid, item.name), claimSigPart);
                                    }
                                    claimFiles.Add(zipFilename, zipUnsortedDictionary);
                                }
                                else
                                {
                                    // Names come from the attachment list, while the content file
                                    // is looked up through the descriptor.
                                    var claimLoad = items.Where(e => RegexHelper.Claim.ClaimRegexZIP.IsMatch(e.name));
                                    foreach (var item in claimLoad)
                                    {
                                        var document = FindDocument(packageDescriptionItem, item.id);//Опись пакета по id
                                        var claimPart = input[requestFolder + document.SelectSingleNode("содержимое/@имяФайла").InnerText];
                                        claimZipFiles.Add(item.name, claimPart);
                                    }

                                    var listItems = items.Where(e => IsMatch(e.name));
                                    foreach (var item in listItems)
                                    {
                                        var document = FindDocument(packageDescriptionItem, item.id);//Опись пакета по id
                                        var claimPart = input[requestFolder + document.SelectSingleNode("содержимое/@имяФайла").InnerText];
                                        listDbfFiles.Add(item.name, claimPart);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        private static Boolean IsMatch(String fileName)
        {
            // True when the name fits either the DBF or the XLSX list pattern.
            return RegexHelper.DbfList.ListRegexExtractor.IsMatch(fileName) || RegexHelper.XlsxList.ListRegexExtractor.IsMatch(fileName);
        }

        private static XmlNode FindDocument(XmlDocument package, String id)
        {
            // A linear scan compares the id attribute ordinally; the first match wins, and null
            // means no match.
            foreach (XmlElement document in package.SelectNodes("/пакет/документ"))
            {
                var attribute = document.GetAttributeNode("идентификаторДокумента");
                if (attribute != null && attribute.Value == id)
                    return document;
            }
            return null;
        }
    }
}
