/*
 * Tests of ListRegistryLoader.TryLoad, which reads a list file into a ListRegistryModel and
 * returns messages about it. The cases cover clean dBASE and Excel files, a refused extension,
 * checks on the file name and office code, and per-row rule messages numbered by row. They also
 * cover region and district filled in from the postal index, deleted records, and truncated or
 * unreadable files. The class belongs to the storage collection, which is defined with parallel
 * runs disabled.
 */
using System;
using System.IO;
using System.Linq;
using Legacy.ListRegistry;
using UniversalQuery.Framework;
using UniversalQuery.Validation;
using Xunit;

namespace ListRegistry.Tests
{
    [Collection("storage")]
    public class ListRegistryLoaderTests
    {
        /// <summary>
        /// Reduces the loader's message list to its texts so that tests can compare whole arrays in
        /// order.
        /// </summary>
        private static string[] Load(string fileName, out ListRegistryModel model)
        {
            return ListRegistryLoader.Instance.TryLoad(fileName, out model).Select(m => m.Text).ToArray();
        }

        [Fact]
        public void CleanDbfHasNoMessages()
        {
            // The name 087-001.dbf is an accepted form, and the second row differs from the first
            // only in its surname.
            var file = ListFiles.Dbf("087-001.dbf", new[] { ListFiles.Row(), ListFiles.Row(r => r["FAM"] = "Петров") });

            Assert.Empty(Load(file, out var model));
            Assert.Equal(new[] { "Иванов", "Петров" }, model.Items.Select(i => i.FAM));
            // A_INDEX was written as the double 101000.0 and comes back as the text 101000, with
            // no decimal part.
            Assert.Equal("101000", model.Items[0].A_INDEX);
            Assert.Equal(new DateTime(1960, 5, 12), model.Items[0].BIRTHDAY);
        }

        [Theory]
        [InlineData("087-001.xlsx")]
        [InlineData("087-001.xls")]
        public void CleanExcelHasNoMessages(string dataFile)
        {
            var file = ListFiles.Copy(dataFile, dataFile);

            Assert.Empty(Load(file, out var model));
            Assert.Equal(new[] { "Иванов", "Петрова" }, model.Items.Select(i => i.FAM));
            Assert.Equal(new DateTime(1960, 5, 12), model.Items[0].BIRTHDAY);
            // The second row has no region: it comes from the postal index 143900.
            Assert.Equal("060", model.Items[1].A_REGION);
            Assert.Equal("001", model.Items[1].A_RAYON);
        }

        [Fact]
        public void UnknownExtensionIsRefused()
        {
            var file = ListFiles.Bytes("087-001.txt", new byte[] { 1 });

            // An unknown extension gives exactly one message and still sets model, whose item list
            // is empty.
            Assert.Equal(new[] { "Файл имеет не верный формат или поврежден" }, Load(file, out var model));
            Assert.Empty(model.Items);
        }

        [Fact]
        public void FileNameAndOfficeAreChecked()
        {
            var badName = ListFiles.Dbf("list.dbf", new[] { ListFiles.Row() });
            // Contains is used because other messages may come with this one; the office case
            // below expects exactly one message.
            Assert.Contains("Файл имеет не допустимое название. Выберите другой или переименуйте файл. Корректное название может быть: '087-001.dbf'", Load(badName, out _));

            var otherOffice = ListFiles.Dbf("999-001-000001.dbf", new[] { ListFiles.Row() });
            // The office is parsed from the file name, and district 001 shows as 1 in the message,
            // so it is read as a number.
            Assert.Equal(new[] { "Использован не допустимый код территориального органа пенсионного фонда: (Регион: 999, Район: 1)" }, Load(otherOffice, out _));
        }

        [Fact]
        public void RowRulesAreReportedByRowNumber()
        {
            // The dash-less name 087001.dbf is also accepted, since no file-name message appears
            // among the expected ones.
            var file = ListFiles.Dbf("087001.dbf", new[]
            {
                ListFiles.Row(r => r["FAM"] = null),
                ListFiles.Row(r => r["SNILS"] = "112-233-445 96"),
                ListFiles.Row(r => r["DATA_PENS"] = null),
                ListFiles.Row(r => { r["A_REGION"] = null; r["A_RAYON"] = null; r["A_INDEX"] = 999999.0; }),
                ListFiles.Row(r => r["A_RAYON"] = "007"),
            });

            // Messages come in row order, and one row can give more than one. The missing
            // DATA_PENS in row 3 is read as DateTime.MinValue, which then fails the
            // later-than-birth check. Row 4 has a blank region and district and index 999999, and
            // only A_REGION is reported. Row 5 keeps region 087 with district 007, a pair that is
            // refused.
            Assert.Equal(new[]
            {
                "В строке: 1 отсутствует обязательное поле: FAM",
                "В строке: 2 поле: SNILS СНИЛС: 112-233-445 96 - не верная контрольная сумма",
                "В строке: 3 отсутствует обязательное поле: DATA_PENS",
                "В строке: 3 дата выхода на пенсию: " + DateTime.MinValue + " должна быть больше чем дата рождения: " + new DateTime(1960, 5, 12),
                "В строке: 4 отсутствует обязательное поле: A_REGION",
                "В строке: 5 поля: A_REGION и A_RAYON содержат не допустимые значения: 087 007",
            }, Load(file, out var model));
            // Rows with rule errors are still loaded, so all five items are in the model.
            Assert.Equal(5, model.Items.Count);
        }

        [Fact]
        public void RegionAndDistrictComeFromPostalIndex()
        {
            // The district filled in from index 103009 is 005, yet no message arises even though
            // the file name says 001.
            var file = ListFiles.Dbf("087-001.dbf", new[] { ListFiles.Row(r => { r["A_REGION"] = null; r["A_RAYON"] = null; r["A_INDEX"] = 103009.0; }) });

            Assert.Empty(Load(file, out var model));
            Assert.Equal("087", model.Items[0].A_REGION);
            Assert.Equal("005", model.Items[0].A_RAYON);
        }

        [Fact]
        public void DeletedRecordsAreSkippedButCounted()
        {
            // Record 2 is flagged deleted, so its missing FAM is not reported, yet the next record
            // is still reported as row 3.
            var file = ListFiles.Dbf("087-001.dbf", new[] { ListFiles.Row(), ListFiles.Row(r => r["FAM"] = null), ListFiles.Row(r => r["IM"] = null) }, 2);

            Assert.Equal(new[] { "В строке: 3 отсутствует обязательное поле: IM" }, Load(file, out var model));
            Assert.Equal(2, model.Items.Count);
        }

        [Fact]
        public void CutDbfGivesTheRecordsItHolds()
        {
            var bytes = File.ReadAllBytes(ListFiles.Dbf("087-001.dbf", Enumerable.Range(0, 5).Select(_ => ListFiles.Row())));
            // The header length sits at offset 8 and the record length at offset 10, both 16-bit.
            // Keeping the header plus two records cuts the file short of the five records its
            // header announces.
            int headerSize = BitConverter.ToUInt16(bytes, 8), recordSize = BitConverter.ToUInt16(bytes, 10);
            var file = ListFiles.Bytes("087-001.dbf", bytes.Take(headerSize + 2 * recordSize).ToArray());

            // The loader reports a single read failure but keeps the two records it read before
            // that.
            Assert.StartsWith("Не удалось прочитать записи из файла списка", Assert.Single(Load(file, out var model)));
            Assert.Equal(2, model.Items.Count);
        }

        [Theory]
        [InlineData("087-001.dbf")]
        [InlineData("087-001.xlsx")]
        public void UnreadableFileIsReported(string name)
        {
            // One hundred copies of a single byte value form neither a valid dBASE nor a valid
            // Excel file. Both extensions give one message in the OpenFile section and an empty
            // model.
            var file = ListFiles.Bytes(name, Enumerable.Repeat((byte)0x41, 100).ToArray());

            var log = ListRegistryLoader.Instance.TryLoad(file, out var model);
            Assert.StartsWith("Не удалось прочитать записи из файла списка", Assert.Single(log).Text);
            Assert.Equal(SectionEnum.OpenFile.Description(), log.Single().Section);
            Assert.Empty(model.Items);
        }
    }
}
