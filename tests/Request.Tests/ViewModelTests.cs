/*
 * Exercises the form's view-model entities. Each string indexer returns a validation message for
 * the named property, or null when the value is valid. IsComplete reflects the required parts. The
 * address search loads a local classifier in the background and, once a result is chosen, fills in
 * the address. The office picker narrows districts and areas by region. Background work is awaited
 * by polling or fixed sleeps. One test temporarily renames the classifier file, so the class
 * shares the non-parallel "storage" collection.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Legacy.Request.Domain.Entities;
using NLog;
using UniversalQuery.LocalData;
using UniversalQuery.LocalData.Entities.Address;
using Xunit;

namespace Request.Tests
{
    [Collection("storage")]
    public class ViewModelTests
    {
        /// <summary>
        /// Polls up to 100 times at 50 ms, about five seconds. It then asserts once more, so a
        /// condition that never turns true fails the test.
        /// </summary>
        private static void WaitFor(Func<bool> condition)
        {
            for (var i = 0; i < 100 && !condition(); i++)
                Thread.Sleep(50);
            Assert.True(condition());
        }

        [Fact]
        public void PersonFieldsAreChecked()
        {
            var person = new MainPerson { SnilsNumbers = "112-233-445 95", PhoneNumber = "8 (495) 123-45-67", EMailAddress = "ivanov@mail.ru" };
            Assert.Null(person["SnilsNumbers"]);
            Assert.Null(person["PhoneNumber"]);
            Assert.Null(person["EMailAddress"]);
            // Only the last digit changes, so the mask still matches and the check-number message
            // appears. The unspaced form below fails the mask before any checksum is reached.
            person.SnilsNumbers = "112-233-445 96";
            Assert.Equal("Контрольное число СНИЛС ошибочно", person["SnilsNumbers"]);
            person.SnilsNumbers = "11223344595";
            Assert.StartsWith("Маска ввода", person["SnilsNumbers"]);

            // The name parts are trimmed and the empty middle name is skipped, which leaves a
            // single space between the two names.
            Assert.Equal("Иванов Иван", new Person { LastName = "Иванов", FirstName = " Иван ", MiddleName = "" }.GetFullName());
            // A null organization name stays null and is not turned into an empty string.
            Assert.Null(new TheDelegate { OrganizationName = null }.OrganizationName);
        }

        [Fact]
        public void PassportAndRegistrationNumberAreChecked()
        {
            var passport = new Passport { Series = "45 01", Number = "123456", IssuedBy = "ОВД Тверской", DivCode = "770-001" };
            // The "Passport" key validates the passport as a whole, alongside the single fields.
            Assert.All(new[] { "Series", "Number", "IssuedBy", "IssueDate", "DivCode", "Passport" }, p => Assert.Null(passport[p]));
            passport.DivCode = "";
            Assert.Equal("Поле обязательно для заполнения", passport["DivCode"]);
            // Whitespace alone counts as an empty required field.
            passport.Number = " ";
            Assert.Equal("Поле обязательно для заполнения", passport["Number"]);
            // A date two days in the future is rejected. Only the presence of a message is
            // checked.
            passport.IssueDate = DateTime.Today.AddDays(2);
            Assert.NotNull(passport["IssueDate"]);

            Assert.Null(new RegistrationNo { Code = "087-001-000001" }["Code"]);
            // The first six digits form the organization code, and the message quotes them. Here
            // 087001 is accepted and 999001 is not.
            Assert.Equal("Использован не допустимый код для организации: 999001...", new RegistrationNo { Code = "999-001-000001" }["Code"]);
            Assert.StartsWith("Маска ввода", new RegistrationNo { Code = "087001000001" }["Code"]);
        }

        [Fact]
        public void BankAndPostalDetailsAreChecked()
        {
            var bank = new CreditInstitution
            {
                Recipient = "Иванов Иван Иванович", AccountNumber = "40817810099910004312", BankName = "ПАО Сбербанк",
                CorrespondingAccount = "30101810400000000225", BIK = "044525225", INN = "7707083893", KPP = "773601001", OKPO = "00032537"
            };
            Assert.All(new[] { "Recipient", "AccountNumber", "BankName", "CorrespondingAccount", "BIK", "INN", "KPP", "OKPO" }, p => Assert.Null(bank[p]));
            bank.AccountNumber = "4081781009";
            Assert.Equal("Введите 20-и значный банковский счёт", bank["AccountNumber"]);
            bank.Recipient = "Ivanov Ivan";
            Assert.Equal("Укажите Фамилия Имя Отчество на русском языке", bank["Recipient"]);
            bank.BIK = "0445";
            Assert.Equal("Укажите БИК Банка", bank["BIK"]);
            // Non-numeric text in the correspondent-account field gets its own message.
            bank.CorrespondingAccount = "ПАО Сбербанк";
            Assert.Equal("Укажите корреспондентский счет", bank["CorrespondingAccount"]);

            var post = new FederalPostalService();
            // A fresh object reports no error. Explicitly choosing None does.
            Assert.Null(post["TypePension"]);
            post.TypePension = DeliveryTypePensionEnum.None;
            Assert.Equal("Выбирите место доставки", post["TypePension"]);

            var address = new EnterAddress { Postcode = "125009" };
            Assert.Null(address["Postcode"]);
            // A five-digit postcode is rejected.
            address.Postcode = "12500";
            Assert.NotNull(address["Postcode"]);

            // A complete street is not yet a complete address: house and postcode are missing.
            var manual = new EnterAddress();
            manual.LocalAddress.Region = "Москва";
            manual.LocalAddress.City = "Москва";
            manual.LocalAddress.Street = "Тверская";
            Assert.True(manual.LocalAddress.IsComplete);
            Assert.False(manual.IsComplete);

            var foreign = new ForeignAddress { AddressStringRus = "Минск, ул. Немига, 1" };
            Assert.False(foreign.IsComplete);
            // With HideEnd set, the Russian address string alone is enough for completeness.
            foreign.HideEnd = true;
            Assert.True(foreign.IsComplete);
        }

        [Fact]
        public void AddressSearchFillsTheAddress()
        {
            var address = new EnterAddress();
            var search = address.SearchAddress;
            // The classifier loads in the background, so typing before it is ready could find
            // nothing.
            WaitFor(() => search.SourceExists.Value);
            search.Height = 400;
            search.AddressPart.Value = "Твер";
            // The search runs asynchronously after AddressPart changes, so the test waits for the
            // single match.
            WaitFor(() => search.Collection.Count == 1);
            var found = search.Collection.Single();
            Assert.Equal("770000000000287", found.Code);
            Assert.Equal("125009, г Москва, ул Тверская", found.Name);

            // Selecting by code fills region, street and postcode from the classifier, leaves City
            // empty for this code, and hides the search panel.
            search.OnNext(found.Code);
            Assert.Equal("Москва", address.LocalAddress.Region);
            Assert.Equal("Тверская", address.LocalAddress.Street);
            Assert.Equal("", address.LocalAddress.City);
            Assert.Equal("125009", address.Postcode);
            Assert.False(address.ShowSearchAddress.Value);

            // A copy gets its own search object rather than sharing the original's.
            var copy = address.Copy();
            Assert.NotSame(address.SearchAddress, copy.SearchAddress);
        }

        [Fact]
        public void ClassifierGivesParentsAndInheritedPostcode()
        {
            // The registry is disposed when the block ends.
            using (var registry = new LocalDataSourceRegistry(LogManager.GetCurrentClassLogger()))
            {
                var kladr = registry.Get<ILocalKLADRDataSource>();
                // The chain runs from region down to street, and the postcode comes back through
                // the out parameter.
                var parents = kladr.GetAllParent("500000010000001", out var postcode, KLADRWithReduction.OnlyName).ToList();
                Assert.Equal(new[] { "Московская", "Балашиха", "Ленина" }, parents.Select(p => p.Name));
                Assert.IsType<KLADRRegion>(parents[0]);
                // A street's settlement code is the first 11 digits of its own code:
                // 500000010000001 gives 50000001000.
                Assert.Equal("50000001000", Assert.IsType<KLADRStreet>(parents[2]).SettlementCode);
                Assert.Equal("143900", postcode);
                // WithShortName prefixes the type abbreviation, so the settlement at the end of
                // the chain reads "г Балашиха".
                Assert.Equal("г Балашиха", kladr.GetAllParent("50000001000", out postcode, KLADRWithReduction.WithShortName).Last().Name);
                // An unknown code gives an empty chain and an empty postcode, not null.
                Assert.Empty(kladr.GetAllParent("99999999999", out postcode, KLADRWithReduction.OnlyName));
                Assert.Equal("", postcode);
                // A blank query finds nothing. The query below matches regardless of case and
                // returns two names in this order.
                Assert.Empty(kladr.Search(" "));
                Assert.Equal(new[] { "Москва", "Московская" }, kladr.Search("моск").Select(p => p.Name));
            }
        }

        [Fact]
        public void WithoutClassifierSearchStaysOff()
        {
            // Moving the file away makes the classifier absent. The finally block moves it back
            // even if an assertion fails.
            var file = Path.Combine(LocalDataSourceRegistry.DataSourceDirectory, "kladr.csv");
            File.Move(file, file + ".off");
            try
            {
                var search = new EnterAddress().SearchAddress;
                // Fixed sleeps give the background loading and search time to run. The source
                // stays off and the results stay empty.
                Thread.Sleep(500);
                Assert.False(search.SourceExists.Value);
                search.AddressPart.Value = "Твер";
                Thread.Sleep(1000);
                Assert.Empty(search.Collection);
            }
            finally
            {
                File.Move(file + ".off", file);
            }
        }

        [Fact]
        public void OfficeChoiceFromLocalData()
        {
            var vision = new CLDIVision();
            // The first region has an empty code.
            Assert.Equal(new[] { "", "87", "60" }, vision.Regions.Select(r => r.Code));
            vision.SelectedRegion = vision.Regions[1];
            Assert.True(vision.HasDistrict);
            Assert.Equal(new[] { "Северный административный округ", "Центральный административный округ" }, vision.Districts.Take(2).Select(d => d.Name));
            // With region 87 selected and no district chosen, three areas are listed. Choosing the
            // second district narrows the list to two.
            Assert.Equal(3, vision.Raions.Count);
            vision.SelectedDistrict = vision.Districts[1];
            Assert.Equal(new[] { "Район Арбат", "Район Тверской" }, vision.Raions.Select(r => r.Name));

            vision.SelectedRegion = vision.Regions[2];
            // Region 60 has no districts, so its areas are listed directly.
            Assert.False(vision.HasDistrict);
            Assert.Equal(new[] { "Балашиха", "Подольск" }, vision.Raions.Select(r => r.Name));
            // Setting null does not leave the selection empty: the getter returns an entry with
            // code "60".
            vision.SelectedRaion = null;
            Assert.Equal("60", vision.SelectedRaion.Code);
        }
    }
}
