/*
 * Tests of RequestModelSerializer, which reads a claim package into a RequestModel and writes a
 * model back out as XML or as a package. The package can come as a zip stream, an entry
 * dictionary, a folder, or a zip file on disk. Loaded is the shared check that a load gave no
 * messages and the expected surname, SNILS, region and two documents, with two images on the
 * passport. The other tests look at warnings and errors for extra, missing or malformed parts, at
 * required fields on a blank model, and at file and folder naming. They also cover splitting
 * multi-page scans and the document lists that follow pension kind and mode.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Legacy.Request;
using Legacy.Request.Domain.Entities;
using Legacy.Request.Entities;
using Tests.Shared;
using UniversalQuery.Drawing;
using UniversalQuery.Framework;
using UniversalQuery.Validation;
using Xunit;

namespace Request.Tests
{
    [Collection("storage")]
    public class SerializerTests
    {
        private static RequestModelSerializer Serializer
        {
            get { return RequestModelSerializer.Instance; }
        }

        private static void Loaded(MsgList list, RequestModel model)
        {
            Assert.Equal("", list.ToString());
            Assert.Equal("Иванов", model.MainPerson.ThePerson.LastName);
            Assert.Equal("112-233-445 95", model.MainPerson.SnilsNumbers);
            Assert.Equal("87", model.CLDIVision.SelectedRegion.Code);
            // Entries with neither a single image nor an image collection are filtered out before
            // the names are compared.
            var documents = model.DocumentCollection.ImagesCollection.Where(d => d.Image != null || d.ImageCollection.Any()).ToList();
            Assert.Equal(new[] { "Паспорт", "Страховое свидетельство" }, documents.Select(d => d.Name));
            Assert.Equal(2, documents[0].ImageCollection.Count);
        }

        private static string[] Texts(MsgList list, MsgType level)
        {
            return list.Where(m => m.Level == level).Select(m => m.Text).ToArray();
        }

        private static MsgList Load(Dictionary<string, byte[]> files, out RequestModel model)
        {
            return Serializer.TryZipDeserialize(ClaimPackage.Zip(files), out _, out model);
        }

        [Fact]
        public void PackageLoadsFromZipFolderAndDictionary()
        {
            // This overload also returns the unzipped entries: four of them, the XML plus three
            // scans. xmlBody then holds the XML bytes as read, which equal the input text.
            var list = Serializer.TryZipDeserialize(ClaimPackage.Zip(ClaimPackage.Files()), out Dictionary<string, byte[]> files, out RequestModel model);
            Loaded(list, model);
            Assert.Equal(4, files.Count);
            Assert.Equal(ClaimPackage.Xml(), Encoding.UTF8.GetString(Serializer.xmlBody));

            // Entries placed at the root, with no SNILS folder, load the same way from a
            // dictionary.
            Loaded(Serializer.TryZipDeserialize(ClaimPackage.Files(folder: ""), out model, LoadImagesEnum.WithImages, false), model);

            var folder = FileNameHelper.GetTempPathName();
            Directory.CreateDirectory(folder);
            foreach (var file in ClaimPackage.Files(folder: ""))
                File.WriteAllBytes(Path.Combine(folder, file.Key), file.Value);
            // Given the XML path, the scans beside it in the same folder are found; given a .zip
            // path, the archive is read.
            Loaded(Serializer.TryDeserialize(Path.Combine(folder, ClaimPackage.Name + ".xml"), out model), model);

            File.WriteAllBytes(Path.Combine(folder, "package.zip"), ClaimPackage.Zip(ClaimPackage.Files()).ToArray());
            Loaded(Serializer.TryDeserialize(Path.Combine(folder, "package.zip"), out model), model);
            Directory.Delete(folder, true);
        }

        [Fact]
        public void PackageFaultsAreReported()
        {
            var files = ClaimPackage.Files();
            files.Add("112-233-445-95\\Лишний.djvu", ClaimPackage.Scan);
            // An extra entry is a warning rather than an error, and the message shows the entry
            // name in lower case.
            Assert.Equal(new[] { "Найден файл не прикрепленный к заявлению: '112-233-445-95\\лишний.djvu'" }, Texts(Load(files, out _), MsgType.Warn));

            files = ClaimPackage.Files();
            files.Remove("112-233-445-95\\Паспорт-2.djvu");
            // A missing image is an error that names the lower-cased entry and the document it
            // belongs to.
            Assert.Equal(new[] { "К заявлению не прикреплен файл: '112-233-445-95\\паспорт-2.djvu' из набора для Паспорт" }, Texts(Load(files, out _), MsgType.Error));

            files = ClaimPackage.Files();
            files.Remove("112-233-445-95\\" + ClaimPackage.Name + ".xml");
            var list = Load(files, out var model);
            // Without the XML entry the model is still returned, with an empty person, and the
            // message shows the sample of the expected name.
            Assert.Equal(new[] { "Архив должен содержать файл вида: '" + RegexHelper.Claim.ClaimXmlFileNameSample + "'" }, Texts(list, MsgType.Error));
            Assert.Null(model.MainPerson.ThePerson.LastName);
            // Three bytes that are not a zip give exactly one error.
            Assert.Single(Texts(Serializer.TryZipDeserialize(new MemoryStream(new byte[] { 1, 2, 3 }), out _, out model), MsgType.Error));

            // A path with a .txt extension gets the format message.
            Assert.Equal(new[] { "Файл имеет не верный формат или поврежден" }, Texts(Serializer.TryDeserialize("claim.txt", out model), MsgType.Error));

            // An emptied Type_Statement_Of_Delivery element and a DOCTYPE declaring an entity both
            // fail parsing with a message that starts the same way.
            var broken = ClaimPackage.Files(ClaimPackage.Xml(x => x.Replace("<Type_Statement_Of_Delivery>0<", "<Type_Statement_Of_Delivery><")));
            Assert.StartsWith("Не удалось разобрать файл:", Texts(Load(broken, out _), MsgType.Error).Single());
            var doctype = ClaimPackage.Files("<!DOCTYPE Request [<!ENTITY x \"y\">]>" + ClaimPackage.Xml());
            Assert.StartsWith("Не удалось разобрать файл:", Texts(Load(doctype, out _), MsgType.Error).Single());

            var noRetirement = ClaimPackage.Files(ClaimPackage.Xml(x => x.Replace("<RetirementDate_Claimer_Main>01.01.2020</RetirementDate_Claimer_Main>", "")));
            // Without a retirement date the load gives one message, whose text ends with the hint
            // to set that date.
            Assert.EndsWith("Укажите дату выхода на пенсию", Load(noRetirement, out _).Single().Text);

            // A pension kind is a set of known flags; an unknown one is not taken.
            Load(ClaimPackage.Files(ClaimPackage.Xml(x => x.Replace("</Type_Statement_Of_Delivery>", "</Type_Statement_Of_Delivery><PensionKind_Granting>16</PensionKind_Granting>"))), out model);
            // 16 falls back to Без_вида_назначения, while 3, made of the flags 1 and 2, is kept as
            // it is.
            Assert.Equal(PensionKindGrantingEnum.Без_вида_назначения, model.MainPerson.PensionKindGranting);
            Load(ClaimPackage.Files(ClaimPackage.Xml(x => x.Replace("</Type_Statement_Of_Delivery>", "</Type_Statement_Of_Delivery><PensionKind_Granting>3</PensionKind_Granting>"))), out model);
            Assert.Equal((PensionKindGrantingEnum)3, model.MainPerson.PensionKindGranting);

            // A claimer without SNILS says so and leaves the number out.
            var noSnils = ClaimPackage.Files(ClaimPackage.Xml(x => x.Replace("<SNILS_Claimer_Notexists>0</SNILS_Claimer_Notexists><SNILS_Claimer_Main>112-233-445 95</SNILS_Claimer_Main>", "<SNILS_Claimer_Notexists>1</SNILS_Claimer_Notexists>")));
            // The load gives no messages, and the model records that the SNILS is absent.
            Assert.Equal("", Load(noSnils, out model).ToString());
            Assert.True(model.MainPerson.NotExistsSnils);
        }

        [Fact]
        public void BlankModelIsCheckedAndNamed()
        {
            var model = new RequestModel();
            // Serializing to Stream.Null still runs the checks, so a blank model yields its
            // required-field messages without writing a file.
            var list = Serializer.Serialize(Stream.Null, model, out _);
            Assert.Contains("'Отсканированные документы' обязательно должны содержать 'Паспорт'", list.Select(m => m.Text));
            Assert.Contains("'Отсканированные документы' обязательно должны содержать 'СНИЛС'", list.Select(m => m.Text));
            Assert.Contains(list, m => m.Text.Contains("Фамилия"));
            // Each residence address names itself in the label.
            Assert.Contains("Ошибка в заполнении параметра: 'Сведения об адресе проживания заявителя:Адрес постоянного места жительства:Российский адрес, ввод вручную:Регион'. Укажите регион", list.Select(m => m.Text));

            // Unset parts of the name show as x placeholders in the same layout as a real name,
            // and a null model gets the fixed name Запрос.
            Assert.Equal("PFR-Pen-Dat-" + DateTime.Today.ToString("dd_MM_yyyy") + "-ORG-xxx-xxx-xxxxxx-Reg-xxx-Rai-xxx-Snils-xxx-xxx-xxx-xx", RequestModel.GetFileName(model));
            Assert.Equal("xxx-xxx-xxx-xx", RequestModel.GetFolderName(model));
            Assert.Equal("Запрос", RequestModel.GetFileName(null));

            // A new main person gets the model's handlers: the recipient follows the name.
            model.MainPerson = new MainPerson();
            model.MainPerson.ThePerson.LastName = "Петров";
            // Recipient was never set directly; it took the last name through the handlers the
            // model attaches.
            Assert.Equal("Петров", model.Delivery.CreditInstitution.Recipient);

            Load(ClaimPackage.Files(), out model);
            Assert.Equal(ClaimPackage.Name, RequestModel.GetFileName(model));
            Assert.Equal("112-233-445-95", RequestModel.GetFolderName(model));
        }

        [Fact]
        public void SavedPackageLoadsAgain()
        {
            // The loaded package is saved and read again. Entry names come back lower-cased, the
            // passport's two images are saved as 1_1 and 1_2, and the single-image document keeps
            // its name.
            Load(ClaimPackage.Files(), out var model);

            var zip = new MemoryStream();
            Assert.Equal("", Serializer.TrySerialize(zip, model).ToString());
            // OrderBy makes the check independent of the order in which the entries were written.
            var entries = zip.ToArray().Unzip().Keys.OrderBy(k => k).ToArray();
            Assert.Equal(new[]
            {
                ("112-233-445-95\\" + ClaimPackage.Name + ".xml").ToLower(), "112-233-445-95\\паспорт-1_1.djvu", "112-233-445-95\\паспорт-1_2.djvu",
                "112-233-445-95\\страховоесвидетельство-1.djvu"
            }, entries);
            // After writing, the stream sits at its end, so it is rewound before it is read again.
            zip.Position = 0;
            Loaded(Serializer.TryZipDeserialize(zip, out _, out var again), again);

            var folder = FileNameHelper.GetTempPathName();
            Directory.CreateDirectory(folder);
            // The folder overload writes loose files, which TryDeserialize then reads from the XML
            // path.
            Assert.Equal("", Serializer.TrySerialize(folder, model).ToString());
            Loaded(Serializer.TryDeserialize(Path.Combine(folder, ClaimPackage.Name + ".xml"), out again), again);
            Directory.Delete(folder, true);

            // Both residences abroad: the request's one foreign address pair keeps the permanent one.
            var residence = model.MainPerson.AddressOfResidence;
            residence.HasTemporaryResidenceAddress = true;
            foreach (var address in new[] { residence.AddressOfPermanentResidence, residence.AddressOfTemporaryResidence })
            {
                address.Country.SelectedItem = address.Country.Items.Single(c => c.Code == "BY");
                address.ForeignAddress.AddressBeforeDepartureString = "Москва";
            }
            residence.AddressOfPermanentResidence.ForeignAddress.AddressStringRus = "Минск, ул. Немига, 1";
            residence.AddressOfTemporaryResidence.ForeignAddress.AddressStringRus = "Гомель, ул. Советская, 2";
            var xml = new MemoryStream();
            Serializer.Serialize(xml, model, out _);
            Assert.Contains("<ResidenceAddress_Claimer_ForeignRus>Минск, ул. Немига, 1<", Encoding.UTF8.GetString(xml.ToArray()));
        }

        [Fact]
        public void MultiPageScanIsSplitOnSave()
        {
            var folder = FileNameHelper.GetTempPathName();
            // Only the returned bundle is kept, so the temp folder is deleted right away.
            var bundle = DjvuSample.Bundle(folder, 2);
            Directory.Delete(folder, true);
            Load(ClaimPackage.Files(), out var model);
            var snils = model.DocumentCollection.ImagesCollection.Single(d => d.Name == "Страховое свидетельство");
            snils.Image = bundle;

            // With the last argument true, the multi-page scan is split into entries suffixed _1
            // and _2, and each one checks as a single-page DjVu.
            Serializer.Serialize(Stream.Null, model, out var files, true);
            var pages = files.Where(f => f.Key.StartsWith("СтраховоеСвидетельство")).OrderBy(f => f.Key).ToList();
            Assert.Equal(new[] { "СтраховоеСвидетельство-1_1.djvu", "СтраховоеСвидетельство-1_2.djvu" }, pages.Select(p => p.Key));
            Assert.All(pages, p => Assert.Equal(DjvuType.Single, ImageHelper.KindOfDjvu(p.Value)));

            // Without that argument, the bundle is written unchanged under the document's single
            // entry name.
            Serializer.Serialize(Stream.Null, model, out files);
            Assert.Equal(bundle, files["СтраховоеСвидетельство-1.djvu"]);
        }

        [Fact]
        public void DocumentListsFollowPensionKindAndMode()
        {
            // Build takes a pension granting and two flags. With no granting and both flags false,
            // the list holds three types and the passport is preselected.
            var scans = new DocumentImagesCollection();
            scans.Build(null, false, false);
            Assert.Equal(new[] { "Паспорт", "Страховое свидетельство", "Другой документ" }, scans.DocTypeSet.Select(d => d.Name));
            Assert.Equal("Паспорт", scans.DocType.Name);
            Assert.True(scans.CanAdd);

            // The first flag gives six types, among them the claim itself, while the second gives
            // a set that has the work certificate but no passport.
            scans.Build(null, true, false);
            Assert.Equal(6, scans.DocTypeSet.Count);
            Assert.Contains("Заявление о назначении пенсии", scans.DocTypeSet.Select(d => d.Name));

            scans.Build(null, false, true);
            Assert.Contains("Справка с места работы", scans.DocTypeSet.Select(d => d.Name));
            Assert.DoesNotContain("Паспорт", scans.DocTypeSet.Select(d => d.Name));

            var storage = Legacy.Request.Storage.RamStorage.Instance;
            storage.TryGet(out List<Legacy.Request.Storage.Entities.PensionGranting> pensions);
            // Granting 007 from RamStorage adds the residence permit before Другой документ.
            scans.Build(pensions.Single(p => p.Code == "007"), false, false);
            Assert.Equal(new[] { "Паспорт", "Страховое свидетельство", "Вид на жительство", "Другой документ" }, scans.DocTypeSet.Select(d => d.Name));

            // ShowAll lists 39 types and turns ShowOnlyList off, and ShowOther then hides ITU
            // documents and the passport.
            scans.ShowAll = true;
            Assert.Equal(39, scans.DocTypeSet.Count);
            Assert.False(scans.ShowOnlyList);
            scans.ShowOther = true;
            Assert.DoesNotContain(scans.DocTypeSet, d => d.IsITU || d.Name == "Паспорт");
            Assert.Contains("Диплом", scans.DocTypeSet.Select(d => d.Name));
            scans.ShowOther = false;
            Assert.True(scans.ShowOther);
        }
    }
}
