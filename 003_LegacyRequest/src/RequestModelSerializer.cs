/*
 * Reads a request package, either a zip archive or a loose XML with its sibling files, into a
 * dictionary of entry names and bytes. It then finds the request XML by its name pattern, parses
 * it into a raw model and converts that into a RequestModel. Signatures and linked scan images are
 * pulled out of the dictionary as they are used, so any entries left over are reported as
 * unattached. Serialization runs the other way: the model is checked, flattened into a Request XML
 * with LinkToDocuments, and its images are written as sibling files or zip entries named from
 * document masks. Every call goes through the one Instance, and the fields _list, xmlBody,
 * _folderName and _folderExists are overwritten by each call.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using ICSharpCode.SharpZipLib.Zip;
using Legacy.Request.Domain.Entities;
using Legacy.Request.Domain.Model;
using Legacy.Request.Storage;
using Legacy.Request.Storage.Entities;
using NLog;
using UniversalQuery.Drawing;
using UniversalQuery.Entities.Claim;
using UniversalQuery.Framework;
using UniversalQuery.Validation;

namespace Legacy.Request
{
	public class RequestModelSerializer
	{
		internal class RawToModelCheckerWrapper
		{
			public RequestModelRaw raw { get; set; }
		}

		private static readonly Logger Log = LogManager.GetCurrentClassLogger();
		/// <summary>
		/// Guards the first creation of m_instance in Instance.
		/// </summary>
		private static readonly object m_lock = new object();

		private static RequestModelSerializer m_instance;

		private readonly Logger _log;

		/// <summary>
		/// Messages for the current call. It is replaced at the start of the dictionary
		/// TryZipDeserialize and of Serialize, and helpers and checkers append to it.
		/// </summary>
		private MsgList _list;

		/// <summary>
		/// Request XML bytes from the last deserialization. It is reset to null first and stays
		/// null if parsing fails.
		/// </summary>
		public byte[] xmlBody { get; private set; }

		private const string FileIsNotFormat = "Архив должен содержать файл вида: '{0}'";

		private const string FileHasInvalidFormat = "Файл имеет не верный формат или поврежден";

		private const string NotFoundFile = "Не удалось найти файл: '{0}' внутри архива";

		private const string FileShouldBeNamedDifferently = "Файл: '{0}' должен быть назван по другому. Маска: '{1}'";

		private const string FailedToDeserializeFile = "Не удалось разобрать файл: '{0}', нарушен формат";

		private const string ArchiveExceedsSize = "Архив превышает допустимый размер '{0}'";

		private const string FileOfSetIsNotAttachedToRequest = "К заявлению не прикреплен файл: '{0}' из набора для {1}";

		private const string FoundFileIsNotAttachedToRequest = "Найден файл не прикрепленный к заявлению: '{0}'";

		/// <summary>
		/// Its "snils" group supplies the folder prefix used for nested entry keys.
		/// </summary>
		private static readonly Regex m_fileNameRegex = new Regex(Consts.FileNameRegexPattern, RegexOptions.IgnoreCase);

		/// <summary>
		/// Extensions that PackFromXml takes from the XML's directory, compared after lowercasing.
		/// The list includes ".xml", so the request file itself is picked up.
		/// </summary>
		private static readonly string[] SupportFileInPackage = { ".png", ".jpeg", ".jpg", ".djvu", ".xml", ".sign", ".p7s" };

		/// <summary>
		/// Double-checked locking creates the single shared instance on first access.
		/// </summary>
		public static RequestModelSerializer Instance {
			get {
				if (m_instance == null) {
					lock (m_lock) {
						if (m_instance == null) {
							m_instance = new RequestModelSerializer();
						}
					}
				}
				return m_instance;
			}
		}

		private RequestModelSerializer()
		{
			_log = Log;
		}

		/// <summary>
		/// The extension is lowercased, so "a.ZIP" takes the ".zip" branch. Any other extension
		/// returns an error list with an empty model instead of throwing.
		/// </summary>
		public MsgList TryDeserialize(string fileName, out RequestModel model, LoadImagesEnum loadImages = LoadImagesEnum.WithImages, bool withOutSnils = false)
		{
			var ext = Path.GetExtension(fileName).ToLowerInvariant();
			Dictionary<string, byte[]> files = null;
			switch (ext) {
				case ".zip": {
						files = UnzipToMemory(fileName);
						break;
					}
				case ".xml": {
						files = PackFromXml(fileName);
						break;
					}
				default: {
						var list = new MsgList();
						_log.Error("Not the type of file being processed: " + ext);
						list.Add(SectionEnum.OpenFile, FileHasInvalidFormat, MsgType.Error);
						model = new RequestModel();
						return list;
					}
			}
			return TryZipDeserialize(files, out model, loadImages, withOutSnils);
		}

		/// <summary>
		/// The caller receives the raw unzipped entries. Later removals act on an internal copy, so
		/// this dictionary keeps every entry.
		/// </summary>
		public MsgList TryZipDeserialize(Stream stream, out Dictionary<string, byte[]> files, out RequestModel model, LoadImagesEnum loadImages = LoadImagesEnum.WithImages, bool withOutSnils = false)
		{
			files = ZipHelper.UnzipToMemory(stream);
			return TryZipDeserialize(files, out model, loadImages, withOutSnils);
		}

		private Dictionary<string, byte[]> UnzipToMemory(string fileName)
		{
			// The file is opened with FileShare.None, so no other handle can use it while it is
			// being read.
			using (var stream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.None)) {
				return ZipHelper.UnzipToMemory(stream);
			}
		}

		private static Dictionary<string, byte[]> PackFromXml(string fileName)
		{
			var directoryFiles = Directory.EnumerateFiles(Path.GetDirectoryName(fileName)).Where(p => SupportFileInPackage.Contains(Path.GetExtension(p).ToLower()));
			var files = new Dictionary<string, byte[]>();
			var snilsMatch = RegexHelper.Claim.ClaimRegexWithout.Match(Path.GetFileName(fileName));
			if (!snilsMatch.Success) {
				return files;
			}
			var folderName = snilsMatch.Groups["snils"].Value;
			foreach (var file in directoryFiles) {
				var entryFileName = folderName + "\\" + Path.GetFileName(file);
				files.Add(entryFileName, File.ReadAllBytes(file));
			}
			return files;
		}

		/// <summary>
		/// Resets the per-call state, then copies the entries into a case-insensitive dictionary
		/// while totalling their sizes. Null bodies are skipped and do not count toward the total.
		/// </summary>
		public MsgList TryZipDeserialize(Dictionary<string, byte[]> input, out RequestModel model, LoadImagesEnum loadImages, bool withOutSnils)
		{
			_list = new MsgList();
			xmlBody = null;
			var requestModelFileName = RegexHelper.Claim.GetRequestModelFileName(input.Select(n => n.Key), withOutSnils);
			if (string.IsNullOrEmpty(requestModelFileName)) {
				_log.Error("Failed to get request model file name on ZIP");
				_list.Add(SectionEnum.Archive, string.Format(FileIsNotFormat, RegexHelper.Claim.ClaimXmlFileNameSample), MsgType.Error);
				model = new RequestModel();
				return _list;
			}
			long totalLength = 0;
			// Ignoring case lets the later lowercased lookups find entries named in mixed case.
			// Two keys that differ only in case collide, and Add throws on the second one.
			var files = new Dictionary<string, byte[]>(StringComparer.InvariantCultureIgnoreCase);
			foreach (var keyValuePair in input) {
				var fileName = keyValuePair.Key;
				var fileBody = keyValuePair.Value;
				if (fileBody == null) {
					continue;
				}
				// The running total is tested after each entry. The first entry that makes
				// IsZipBomb true stops the load with an empty model.
				if (ZipHelper.IsZipBomb(totalLength += fileBody.Length)) {
					_log.Error("Archive exceeds the allowable size after unzipping. ZipBomb");
					_list.Add(SectionEnum.Archive, string.Format(ArchiveExceedsSize, ZipHelper.MaxZipContentSize), MsgType.Error);
					model = new RequestModel();
					return _list;
				}
				files.Add(fileName, fileBody);
			}
			DeserializeInternal(requestModelFileName, files, out model, loadImages);
			return _list;
		}

		/// <summary>
		/// Set by DeserializeInternal and read through GetEntryFileName, including from
		/// LoadDocument.
		/// </summary>
		private string _folderName;

		private bool _folderExists;

		/// <summary>
		/// With the nested layout, "scan.djvu" under folder "123" becomes "123\scan.djvu".
		/// Otherwise the name is used unchanged.
		/// </summary>
		private string GetEntryFileName(string entryFileName)
		{
			if (!_folderExists) {
				return entryFileName;
			}
			return _folderName + "\\" + entryFileName;
		}

		/// <summary>
		/// The model starts empty, so every early return leaves an empty model with an error in
		/// _list.
		/// </summary>
		private void DeserializeInternal(string requestModelFileName, IDictionary<string, byte[]> files, out RequestModel model, LoadImagesEnum loadImages)
		{
			model = new RequestModel();
			var lowerfileName = requestModelFileName.ToLower();
			var match = m_fileNameRegex.Match(lowerfileName);
			if (!match.Success) {
				var message = string.Format(FileShouldBeNamedDifferently, requestModelFileName, Consts.FileNameRegexPattern);
				_list.Add(SectionEnum.Archive, message, MsgType.Error);
				return;
			}
			_folderName = match.Groups["snils"].Value;
			// The entries count as nested only when some key starts with the snils folder plus a
			// backslash, which is the form PackFromXml builds. All later lookups
			// then carry that prefix.
			_folderExists = files.Any(p => p.Key.StartsWith(_folderName + "\\"));
			// The request name plus ".xml" gives the key, for example "abc" becomes "abc.xml", or
			// "123\abc.xml" when nested.
			var entryFileName = GetEntryFileName(lowerfileName + ".xml");
			if (!files.ContainsKey(entryFileName)) {
				var message = string.Format(NotFoundFile, entryFileName);
				_list.Add(SectionEnum.Archive, message, MsgType.Error);
				return;
			}
			var xmlBytes = files[entryFileName];
			// Each consumed entry is removed, so whatever is left at the end is reported as
			// unattached.
			files.Remove(entryFileName);
			var loader = new RawToModelLoader(_list);
			RequestModelRaw raw;
			using (var stream = new MemoryStream(xmlBytes)) {
				stream.Position = 0;
				var serializer = new XmlSerializer(typeof(RequestModelRaw));
				try {
					// With DTDs prohibited, a document that contains a DTD throws here and is
					// reported as a format error through the catch.
					var readerSettings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
					using (var reader = XmlReader.Create(stream, readerSettings)) {
						raw = (RequestModelRaw)serializer.Deserialize(reader);
					}
				}
				catch (Exception e) {
					var message = string.Format(FailedToDeserializeFile, entryFileName);
					_list.Add(SectionEnum.Archive, message, MsgType.Error);
					_log.Error(e, "Failed to deserialize 'xmlBytes' to 'RequestModelRaw'");
					return;
				}
				// The loader was built with _list, so its messages join this call's list.
				model = loader.Run(raw);
				xmlBody = xmlBytes;
			}
			// Signature keys append the extension to the XML key, for example "abc.xml.sign". A
			// missing signature leaves the property null.
			model.Sign = GetSign(files, entryFileName, ".sign");
			model.P7s = GetSign(files, entryFileName, ".p7s");
			if (raw.LinkToDocuments != null
				&& raw.LinkToDocuments.Length > 0) {
				List<ScanDocumentType> list;
				// Known scan document types, which LoadDocument matches by name.
				RamStorage.Instance.TryGet(out list);
				foreach (var link in raw.LinkToDocuments) {
					// LoadDocument runs at every level, so its file removals and missing-file
					// errors happen even when the document is not kept.
					var document = LoadDocument(files, list, link, loadImages);
					// This relies on enum order: WithImages (1) and WithoutImages (2) keep the
					// document, while WithoutImagesAndDocument (3) drops it.
					if (loadImages <= LoadImagesEnum.WithoutImages) {
						model.DocumentCollection.ImagesCollection.Add(document);
					}
				}
			}
			var checker = new ModelToRawChecker(_list);
			checker.Run(model);

			// Only entries that no step consumed remain here, each producing a warning.
			foreach (var fileName in files.Keys) {
				var message = string.Format(FoundFileIsNotAttachedToRequest, fileName);
				_list.Add(SectionEnum.Archive, message, MsgType.Warn);
			}
			checker.EndCheckContainsDocumentImages(model, loadImages);
		}

		/// <summary>
		/// A found signature is removed so it is not later reported as unattached.
		/// </summary>
		private static byte[] GetSign(IDictionary<string, byte[]> files, string entryFileName, string extn)
		{
			var fileNameSign = entryFileName + extn;
			if (!files.ContainsKey(fileNameSign)) {
				return null;
			}
			var signFile = files[fileNameSign];
			files.Remove(fileNameSign);
			return signFile;
		}

		/// <summary>
		/// Works like GetSign but also records the signature's name in signs.
		/// </summary>
		private static byte[] SetSign(IDictionary<string, byte[]> files, IList<string> signs, string entryFileName, string extn)
		{
			var fileNameSign = entryFileName + extn;
			if (!files.ContainsKey(fileNameSign)) {
				return null;
			}
			var signFile = files[fileNameSign];
			files.Remove(fileNameSign);
			signs.Add(fileNameSign);
			return signFile;
		}

		/// <summary>
		/// Matches the link to a scan type by name, ignoring case. If none matches, it falls back
		/// to the AnyName type and keeps the link's own name; First throws if that type is absent
		/// too.
		/// </summary>
		private DocumentImages LoadDocument(IDictionary<string, byte[]> files, List<ScanDocumentType> list, LinkToDocumentModelRaw link,
			LoadImagesEnum loadImages)
		{
			var raw = list.FirstOrDefault(p => p.Name.Equals(link.Name, StringComparison.InvariantCultureIgnoreCase));
			bool anySet = false;
			if (raw == null) {
				raw = list.First(p => p.Name.Equals(ScanDocumentType.AnyName, StringComparison.InvariantCultureIgnoreCase));
				anySet = true;
			}
			var entryFileNameSet = new List<string>();
			var signFileNameSet = new List<string>();
			var fileNameNotSet = new List<string>();
			var document = DocumentImages.Create(raw);
			if (anySet) {
				document.Name = link.Name;
			}
			// A link without images returns the bare document and consumes no files.
			if (link.Images == null
				|| link.Images.Length == 0) {
				return document;
			}
			for (int i = 0; i < link.Images.Length; i++) {
				var image = link.Images[i];
				byte[] file = null;
				var entryFileName = GetEntryFileName(image.Name.ToLower());
				if (files.ContainsKey(entryFileName)) {
					entryFileNameSet.Add(entryFileName);
					file = files[entryFileName];
					// A single image goes to Image. With several images, each found one goes to
					// ImageCollection with No set to its zero-based index in the link. Three
					// images with the second missing give No 0 and 2.
					if (loadImages == LoadImagesEnum.WithImages
						&& link.Images.Length == 1) {
						document.Image = file;
					}
				}
				else {
					fileNameNotSet.Add(entryFileName);
					continue;
				}
				// These are overwritten for each found image, so the document keeps the last found
				// image's signatures, which are null if that image has none.
				document.Sign = SetSign(files, signFileNameSet, entryFileName, ".sign");
				document.P7s = SetSign(files, signFileNameSet, entryFileName, ".p7s");
				if (loadImages == LoadImagesEnum.WithImages
					&& link.Images.Length != 1) {
					document.ImageCollection.Add(new AttachmentImage { Image = file, No = i });
				}
			}
			// Removal waits until after the loop, so an image name listed twice in one link still
			// finds its file the second time.
			foreach (var fileName in entryFileNameSet) {
				files.Remove(fileName);
			}
			foreach (var fileName in signFileNameSet) {
				files.Remove(fileName);
			}
			// Each missing image is an error that names both the file and the link.
			foreach (var fileName in fileNameNotSet) {
				var message = string.Format(FileOfSetIsNotAttachedToRequest, fileName, link.Name);
				_list.Add(SectionEnum.Archive, message, MsgType.Error);
			}
			return document;
		}

		/// <summary>
		/// The XML is written first, then each image as a sibling file in key order.
		/// FileMode.Create overwrites existing files.
		/// </summary>
		public MsgList TrySerialize(string path, RequestModel model)
		{
			var fileName = RequestModel.GetFileName(model) + ".xml";
			MsgList list = null;
			IDictionary<string, byte[]> files = null;
			using (var stream = new FileStream(Path.Combine(path, fileName), FileMode.Create, FileAccess.Write)) {
				list = Serialize(stream, model, out files);
			}

			foreach (var keyValuePair in files.OrderBy(pair => pair.Key)) {
				using (var stream = new FileStream(Path.Combine(path, keyValuePair.Key), FileMode.Create, FileAccess.Write)) {
					stream.Write(keyValuePair.Value, 0, keyValuePair.Value.Length);
				}
			}

			return list;
		}

		public MsgList TrySerialize(Stream stream, RequestModel model, bool split = false)
		{
			var fileName = RequestModel.GetFileName(model) + ".xml";
			var folder = RequestModel.GetFolderName(model);
			MsgList list = null;
			// IsStreamOwner is false, so the caller's stream stays open after the zip is finished.
			// The XML entry comes first, then the images in key order, all under the model's
			// folder.
			using (var zipStream = new ZipOutputStream(stream)) {
				zipStream.IsStreamOwner = false;
				zipStream.UseZip64 = UseZip64.Off;
				zipStream.SetLevel(6);
				zipStream.SetComment("Заявление о назначении пенсии");

				var entry = new ZipEntry(Path.Combine(folder, fileName)) { DateTime = model.CreationDate, IsUnicodeText = true };
				zipStream.PutNextEntry(entry);
				IDictionary<string, byte[]> files = null;
				// The XML is written between PutNextEntry and CloseEntry, so its bytes become this
				// entry's content.
				list = Serialize(zipStream, model, out files, split);
				zipStream.CloseEntry();

				foreach (var keyValuePair in files.OrderBy(pair => pair.Key)) {
					var entryFile = new ZipEntry(Path.Combine(folder, keyValuePair.Key)) { DateTime = model.CreationDate, IsUnicodeText = true };
					entryFile.Size = keyValuePair.Value.Length;
					zipStream.PutNextEntry(entryFile);
					zipStream.Write(keyValuePair.Value, 0, keyValuePair.Value.Length);
					zipStream.CloseEntry();
				}
			}
			return list;
		}

		/// <summary>
		/// The checker's context pairs become child elements of Request, and null values become
		/// empty elements. Messages from the checkers do not stop the writing.
		/// </summary>
		public MsgList Serialize(Stream stream, RequestModel model, out IDictionary<string, byte[]> files, bool split = false)
		{
			_list = new MsgList();
			files = new Dictionary<string, byte[]>();
			var checker = new ModelToRawChecker(_list);
			var context = checker.Run(model);
			checker.EndCheckContainsDocumentImages(model, LoadImagesEnum.WithImages);

			var root = new XElement("Request");
			foreach (var item in context.Context) {
				var val = string.Empty;
				if (item.Value != null) {
					if (item.Value is string) {
						val = (string)item.Value;
					}
					else {
						val = item.Value.ToString();
					}
				}
				root.Add(new XElement(item.Key, val));
			}
			if (model.DocumentCollection.ImagesCollection.Count > 0) {
				// Documents that share a mask are numbered 1, 2, and so on, so two documents with
				// mask "P" become "P-1.djvu" and "P-2.djvu".
				var counter = new Dictionary<string, int>();
				var links = new XElement("LinkToDocuments");
				foreach (var document in model.DocumentCollection.ImagesCollection) {
					if (!counter.ContainsKey(document.Mask)) {
						counter.Add(document.Mask, 1);
					}
					var no = counter[document.Mask];
					WithFiles(no, links, document, files, split);
					counter[document.Mask]++;
				}
				root.Add(links);
			}
			var xmlDocument = new XDocument(root);
			var settings = new XmlWriterSettings() {
				Encoding = Encoding.UTF8,
				OmitXmlDeclaration = false,
				Indent = true
			};
			// XmlWriterSettings leave CloseOutput false, so disposing the writer leaves the target
			// stream open, for example the current zip entry.
			using (var writer = XmlWriter.Create(stream, settings)) {
				xmlDocument.Save(writer);
			}
			return _list;
		}

		/// <summary>
		/// Adds a LinkToDocument element for one document and puts its files into filesDictionary
		/// under the generated names.
		/// </summary>
		private int WithFiles(int no, XElement root, DocumentImages document, IDictionary<string, byte[]> filesDictionary,
			bool split)
		{
			var djvGen = ImageHelper.DjvuLib;
			// The split pattern adds a page number, so page 3 of document 2 is "M-2_3.djvu". The
			// extension follows the file's type.
			var fileName = document.Mask + (split ? "-{0}_{1}.{2}" : "-{0}.{2}");
			var xitem = new XElement("LinkToDocument");
			var xname = new XElement("Name", document.Name);
			xitem.Add(xname);
			var images = new XElement("Images");
			if (document.Image != null) {
				bool djvuIsSplit = false;
				var img = document.Image;
				int counter = 1;
				// Only a multi-page DjVu is split, and only when split is set. If splitting fails,
				// an error is added and the whole image is stored as one file.
				if (ImageHelper.KindOfDjvu(img) == DjvuType.MultiPage
					&& split) {
					DjvuHelper.DjvuInfo info;
					if (djvGen.TrySplitDjvu(img, out info)) {
						foreach (var page in info.Pages) {
							var name = string.Format(fileName, no, counter, "djvu");
							filesDictionary.Add(name, page.Buffer);
							var xfile = new XElement("File");
							xname = new XElement("Name", name);
							xfile.Add(xname);
							images.Add(xfile);
							counter++;
						}
						djvuIsSplit = true;
					}
					else {
						_list.Add(SectionEnum.ScanFiles, string.Format("Не удалось разобрать файл: {0}", document.Mask), MsgType.Error);
					}
				}
				if (!djvuIsSplit) {
					// Without split, the pattern ignores the page number, giving "M-2.png". With
					// split, a single page gives "M-2_1.png".
					var name = string.Format(fileName, no, counter, ImageHelper.FileType(img));
					filesDictionary.Add(name, img);
					var xfile = new XElement("File");
					xname = new XElement("Name", name);
					xfile.Add(xname);
					images.Add(xfile);
				}
			}
			else if (document.ImageCollection != null) {
				int counter = 0;
				foreach (var attachment in document.ImageCollection) {
					counter++;
					var name = string.Format(document.Mask + "-{0}_{1}.{2}", no, counter, ImageHelper.FileType(attachment.Image));
					filesDictionary.Add(name, attachment.Image);
					var xfile = new XElement("File");
					xname = new XElement("Name", name);
					xfile.Add(xname);
					images.Add(xfile);
				}
			}
			xitem.Add(images);
			root.Add(xitem);
			return no;
		}
	}
}
