/*
 * Turns a flat RequestModelRaw, whose fields are plain strings and ints, into a structured
 * RequestModel for a pension claim form. Each raw field goes through a helper inherited from
 * RequestModelChecker (IsValid, TryGetTrue, TryGetForSelected), and the value is copied into the
 * model only when that helper returns true. Run walks the form in a fixed order and calls Enter
 * with a SectionEnum value before each group of checks. Several steps read flags that earlier
 * steps stored: the citizen flag, the SNILS flag, city before settlement, the pension kind flags
 * and the dependents flag. The three residence addresses repeat one pattern: entry type, country,
 * a country-versus-type match, then manual, foreign, house and postcode fields.
 */
#region Using directives

using System;
using Legacy.Request.Domain.Entities;
using Legacy.Request.Storage.Entities;
using UniversalQuery.Entities.Claim;
using UniversalQuery.LocalData.Entities.CLDI;
using UniversalQuery.Validation;

#endregion

namespace Legacy.Request
{
    /// <summary>
    /// The class holds no fields of its own. Any state lives in the base checker and the MsgList
    /// given to it, so one instance may run several times against the same list.
    /// </summary>
    internal sealed class RawToModelLoader : RequestModelChecker
    {
        #region Constructors

        /// <summary>
        /// Gives the loader its own new MsgList, so the base checker it starts with is not shared
        /// with any other instance.
        /// </summary>
        public RawToModelLoader() : this(new MsgList()) { }
        /// <summary>
        /// Lets callers pass an existing MsgList, so this loader's checks and those of other
        /// checkers built on the same list share one list.
        /// </summary>
        public RawToModelLoader(MsgList list) : base(list) { }

        #endregion

        #region Methods

        /// <summary>
        /// Builds a new RequestModel on every call and only reads from data. The model is returned
        /// even when checks fail, because a failure only skips an assignment and leaves that
        /// property as a new RequestModel holds it. The return value alone therefore does not show
        /// whether every field passed.
        /// </summary>
        public RequestModel Run(RequestModelRaw data)
        {
            // Runs before any check in this call. The same instance and MsgList can serve several
            // Run calls, so each run starts from the state this call sets.
            SetWithoutError();
            RequestModel model = new RequestModel();

            #region Simplification

            // The string.Equals overload used here compares ordinally and accepts a null
            // Simplified field, which gives false. Any spelling other than the exact constant
            // leaves the form non-simplified.
            model.Simplified = string.Equals(RequestModelCheckerConst.IsSimplified, data.Simplified);

            #endregion

            // Shared scratch variable for every string field. Each step reassigns it before
            // reading, so a step that skipped the assignment would see the previous field's text.
            string value;

            //-----------------------
            #region Сведения из начала заявления
            //-----------------------

            // Обратиться за...
            value = data.ClaimMethod;
            // The method must be one of the two listed strings. Only the second of them sets
            // ExtraditeClaim. The first passes the check but leaves the flag as initialised, and
            // any other text fails the check and also leaves it. The comparison is ordinal, so a
            // change in letter case fails it.
            if (IsValid(value, new[] { "Заявление о назначении пенсии", "Заявление о выдаче пенсии" }) &&
                string.Equals(value, "Заявление о выдаче пенсии"))
            {
                model.ExtraditeClaim = true;
            }

            // Scratch out-variable shared by every date field. It is read only inside the branch
            // where the date check returned true.
            DateTime valueDateTime;

            // Дата заполнения заявления
            value = data.ClaimDate;
            // The IsValid overload with an out DateTime both checks and converts the date.
            // CreationDate is written only when both succeed.
            if (IsValid(value, out valueDateTime))
            {
                model.CreationDate = valueDateTime;
            }

            // Рег. № заявления
            value = data.ORGCOD;
            // The registration code is copied as raw text into the existing RegistrationNo object.
            // Nothing is trimmed or reformatted.
            if (IsValid(value))
            {
                model.RegistrationNo.Code = value;
            }

            // Куда обращается заявитель
            Enter(SectionEnum.Section2);
            {
                // ГУ-УПФР
                value = data.DPTCOD;
                CLDIRegion cldiRegion;
                // The region is picked from CLDIVision.Regions by its code. The trailing string
                // names the list being searched and is the same text used for the raion lookup
                // below.
                if (TryGetForSelectedByCode(value,
                    model.CLDIVision.Regions, out cldiRegion, "списка наименований ТО ПФР"))
                {
                    model.CLDIVision.SelectedRegion = cldiRegion;
                }

                // ОПФР
                value = data.TDPTCOD;
                // The raion lookup does not depend on the region lookup above. A raion can be
                // selected even when the region code failed, and the reverse also holds.
                CLDIRaion cldiRaion;
                if (TryGetForSelectedByCode(value,
                    model.CLDIVision.Raions, out cldiRaion, "списка наименований ТО ПФР"))
                {
                    model.CLDIVision.SelectedRaion = cldiRaion;
                }

                // Наименование ТО ПФР
                value = data.NameDPT;
                // The name is checked, but the result is discarded and nothing is copied into the
                // model. Only the check itself takes place.
                IsValid(value);
            }

            #endregion

            #region Заявление о назначении страховой пенсии по старости
            // Enter comes before this block's checks. Moving a check across an Enter call puts it
            // under a different SectionEnum value.
            Enter(SectionEnum.Section3);
            //-----------------------
            {
                // Данное заявления заявитель подает (представитель, самостоятельно)
                value = data.ClaimType;
                ClaimType selectedClaimType;
                // The two allowed ClaimType values are passed explicitly, together with the
                // collection that the selected item comes from. The generic argument fixes the
                // type of the out value.
                if (TryGetForSelected<ClaimType>(value,
                    new[] { ClaimType.NotSelf, ClaimType.Self },
                    model.MainPerson.ClaimTypeCollection, out selectedClaimType))
                {
                    model.MainPerson.SelectedClaimType = selectedClaimType;
                }
            }
            #endregion

            #region Сведения о гражданстве
            Enter(SectionEnum.Section4);
            //-----------------------
            {
                // Гражданин

                int intValue = data.Citizenship_Claimer_Type;
                bool isCitizen;
                // The int field is matched against two constants, the first for citizen and the
                // second for non-citizen. If it matches neither, IsCitizen keeps its initial
                // value.
                if (TryGetTrue(intValue,
                    RequestModelCheckerConst.CitizenshipType_IsCitizen,
                    RequestModelCheckerConst.CitizenshipType_IsNotCitizen,
                    out isCitizen))
                {
                    model.MainPerson.IsCitizen = isCitizen;
                }

                // В гражданах
                // 1
                Citizenship selectedCitizenship;
                // The first citizenship is read only when IsCitizen is true. If the check above
                // failed, the initial value of IsCitizen alone decides whether this field is
                // examined.
                if (model.MainPerson.IsCitizen)
                {
                    value = data.Citizenship_Claimer_First;
                    if (TryGetForSelected(value,
                        model.MainPerson.CitizenshipCollection,
                        out selectedCitizenship, "справочника ОКСМ"))
                    {
                        model.MainPerson.SelectedFirstCitizenship = selectedCitizenship;
                    }
                }

                // 2
                if (model.MainPerson.IsCitizen && model.MainPerson.SelectedFirstCitizenship != null)
                {
                    // The second citizenship is read only when the person is a citizen and the
                    // first lookup actually selected an entry. A failed first lookup means this
                    // field is never examined.
                    value = data.Citizenship_Claimer_Second;
                    // An empty second citizenship is not treated as a failure; it stores
                    // Citizenship.None explicitly. A non-empty value is checked against
                    // CitizenshipSecondCollection, which is a separate list from the one used for
                    // the first citizenship.
                    if (string.IsNullOrEmpty(value))
                    {
                        model.MainPerson.SelectedSecondCitizenship =
                            Citizenship.None;
                    }
                    else if (TryGetForSelected(value,
                        model.MainPerson.CitizenshipSecondCollection,
                        out selectedCitizenship, "справочника ОКСМ"))
                    {
                        model.MainPerson.SelectedSecondCitizenship = selectedCitizenship;
                    }
                }
            }
            #endregion

            #region Сведения о заявителе - Сведения о физическом лице из паспорта
            // Personal data starts here. Surname, first name and the dates go through IsValid,
            // while the patronymic is only tested for emptiness.
            Enter(SectionEnum.Section5);
            //-----------------------
            {
                // Фамилия, Имя, Отчество, Пол, Дата рождения, Дата выхода на пенсию
                {
                    // Фамилия
                    value = data.NameLast_Claimer_Main;
                    // The surname must pass IsValid. On failure LastName stays as the new model
                    // holds it and processing continues with the next field.
                    if (IsValid(value))
                    {
                        model.MainPerson.ThePerson.LastName = value;
                    }

                    // Имя
                    value = data.NameFirst_Claimer_Main;
                    if (IsValid(value))
                    {
                        model.MainPerson.ThePerson.FirstName = value;
                    }

                    // Отчество
                    value = data.Patronymic_Claimer_Main;
                    // The patronymic is optional. An empty or null value is skipped without any
                    // check, and any non-empty text is copied unchanged.
                    if (!string.IsNullOrEmpty(value))
                    {
                        model.MainPerson.ThePerson.MiddleName = value;
                    }

                    // Пол
                    value = data.Gender_Claimer_Main;
                    bool isMale;
                    // Gender is matched against the man and woman constants, and the out flag
                    // receives true for the first one. An unmatched value leaves IsMale as
                    // initialised.
                    if (TryGetTrue(value,
                        RequestModelCheckerConst.Gender_IsMan,
                        RequestModelCheckerConst.Gender_IsWoman,
                        out isMale))
                    {
                        model.MainPerson.IsMale = isMale;
                    }

                    // Дата рождения
                    value = data.BirthDate_Claimer_Main;
                    // Birth date goes through the same check-and-convert overload as the claim
                    // date, so an unparsable value leaves BirthDate untouched.
                    if (IsValid(value, out valueDateTime))
                    {
                        model.MainPerson.BirthDate = valueDateTime;
                    }

                    // Дата выхода на пенсию
                    value = data.RetirementDate_Claimer_Main;
                    // Retirement date is checked on its own. Nothing here compares it with the
                    // birth date or the claim date.
                    if (IsValid(value, out valueDateTime))
                    {
                        model.MainPerson.RetirementDate = valueDateTime;
                    }
                }

                // СНИЛС
                {
                    // У Заявителя нет и не было СНИЛСа
                    value = data.SNILS_Claimer_Notexists;
                    bool snilsNotexists;
                    // This field says whether the person has no SNILS at all. It is matched
                    // against the not-exists and exists constants, with true meaning no SNILS.
                    if (TryGetTrue(value,
                        RequestModelCheckerConst.SNILS_Notexists,
                        RequestModelCheckerConst.SNILS_Exists,
                        out snilsNotexists))
                    {
                        model.MainPerson.NotExistsSnils = snilsNotexists;
                    }                    

                    // Если есть
                    if (model.MainPerson.NotExistsSnils == false)
                    {
                        // The number is read only when NotExistsSnils is false. If the flag check
                        // above failed, the flag's initial value decides whether the number is
                        // examined.
                        value = data.SNILS_Claimer_Main;
                        if (IsValid(value))
                        {
                            // The number is stored exactly as received, with no reformatting or
                            // splitting into parts.
                            model.MainPerson.SnilsNumbers = value;
                        }
                    }
                }
            }
            #endregion

            #region 6.1.2.1. Рождения
            // Birth address. It has no house, building, apartment or postcode fields, unlike the
            // residence addresses below.
            Enter(SectionEnum.Section6);
            //-----------------------
            {
                // ОКСМ
                Country selectedCountry = null;
                
                // Типы вводов улиц и домов
                int intValue = data.TypeEnterAddress_Claimer_Birth;
                // Only the three known entry types pass. Any other value skips the whole birth
                // address, country included.
                if (IsValid(intValue,
                    new[] {
							RequestModelCheckerConst.TypeEnterAddress_KLADR,
							RequestModelCheckerConst.TypeEnterAddress_LocalAddress,
							RequestModelCheckerConst.TypeEnterAddress_Foreign
						}))
                {
                    // The rest of this block works through these two local references, one to the
                    // birth address and one to its country.
                    EnterAddress address = model.MainPerson.AddressOfBirth;
                    CountyEntity facadeCountry = address.Country;

                    // Страна
                    // - Проверка на принадлежность
                    value = data.Country_Claimer_Birth;
                    // The delegate lets the lookup build a Country from a bare name; such an entry
                    // carries Country.AnyCode and the given text as its Name.
                    if (TryGetForSelected(value,
                        facadeCountry.Items, out selectedCountry, "справочника ОКСМ",
                        delegate(string name) { return new Country() { Code = Country.AnyCode, Name = name }; }))
                    {
                        // Проверка соответствия страны регионам в разных типах ввода
                        bool isPassingTypeEnter = true;
                        // The country must fit the entry type: KLADR or local entry needs the
                        // Russian Federation code, and foreign entry needs any other code. For
                        // example, KLADR with the RF code turns the flag false and the address is
                        // filled. Foreign with the RF code leaves it true and the rest is skipped.
                        if (
                            data.TypeEnterAddress_Claimer_Birth ==
                            RequestModelCheckerConst.TypeEnterAddress_KLADR
                            ||
                            data.TypeEnterAddress_Claimer_Birth ==
                            RequestModelCheckerConst.TypeEnterAddress_LocalAddress)
                        {
                            if (selectedCountry.Code == Country.RussianFederationCode)
                            {
                                isPassingTypeEnter = false;
                            }
                        }
                        else if (data.TypeEnterAddress_Claimer_Birth == RequestModelCheckerConst.TypeEnterAddress_Foreign &&
                                    selectedCountry.Code != Country.RussianFederationCode)
                        {
                            isPassingTypeEnter = false;
                        }

                        // False here means the country matches the entry type. On a mismatch
                        // nothing below runs, so not even the country is stored.
                        if (!isPassingTypeEnter)
                        {
                            // Спецкод
                            if (selectedCountry.Code.Equals(Country.AnyCode))
                            {
                                // An entry carrying AnyCode, such as one made by the delegate, is
                                // swapped for the shared Country.Other item. Its text is kept in
                                // OtherCountry so the free-text country name survives.
                                facadeCountry.OtherCountry = selectedCountry.Name;
                                selectedCountry = Country.Other;
                            }
                            // SelectedItem is set only after the match has passed, so a mismatched
                            // address leaves the country selection untouched.
                            facadeCountry.SelectedItem = selectedCountry;

                            // Если это РФ
                            if (intValue == RequestModelCheckerConst.TypeEnterAddress_KLADR)
                            {
                                // KLADR entry marks the address as not manual. No region, city or
                                // street text is copied into the model for this type.
                                Enter(SectionEnum.Section611);
                                address.IsManually.Value = false;

                                // СУБЪЕКТ РФ
                                value = data.RegionName_Claimer_Birth;
                            }
                            else if (intValue == RequestModelCheckerConst.TypeEnterAddress_LocalAddress)
                            {
                                // Local entry marks the address as manual and copies region,
                                // district, city and settlement text into LocalAddress.
                                Enter(SectionEnum.Section612);
                                address.IsManually.Value = true;

                                // СУБЪЕКТ РФ
                                value = data.RegionName_Claimer_Birth;
                                // The region is mandatory for manual entry. The district below is
                                // optional and is copied only when non-empty.
                                if (IsValid(value))
                                {
                                    address.LocalAddress.Region = value;
                                }

                                // РАЙОН
                                value = data.DistrictName_Claimer_Birth;
                                if (!string.IsNullOrEmpty(value))
                                {
                                    address.LocalAddress.Raion = value;
                                }

                                // ГОРОД
                                value = data.CityName_Claimer_Birth;
                                // Either city or settlement must be present. The city is checked
                                // as mandatory only when the settlement field is empty; otherwise
                                // it is optional. For example, an empty city with a filled
                                // settlement raises no city check.
                                if (string.IsNullOrEmpty(data.SettlementName_Claimer_Birth))
                                {
                                    if (IsValid(value))
                                    {
                                        address.LocalAddress.City = value;
                                    }
                                }
                                else
                                {
                                    if (!string.IsNullOrEmpty(value))
                                    {
                                        address.LocalAddress.City = value;
                                    }
                                }

                                // Нас. ПУНКТ
                                value = data.SettlementName_Claimer_Birth;
                                // This reads the City already written to the model, so it must
                                // stay after the city step. The settlement becomes mandatory only
                                // when no city was stored. If both are empty, both checks run.
                                if (string.IsNullOrEmpty(address.LocalAddress.City))
                                {
                                    if (IsValid(value))
                                    {
                                        address.LocalAddress.Settlement = value;
                                    }
                                }
                                else
                                {
                                    if (!string.IsNullOrEmpty(value))
                                    {
                                        address.LocalAddress.Settlement = value;
                                    }
                                }
                            }
                            else if (intValue == RequestModelCheckerConst.TypeEnterAddress_Foreign)
                            {
                                // Foreign entry stores a single address string in Russian and
                                // nothing else from the birth fields.
                                Enter(SectionEnum.Section613);

                                value = data.PlaceBirth_Claimer_Rus;
                                if (IsValid(value))
                                {
                                    address.ForeignAddress.AddressStringRus = value;
                                }
                            }
                        }
                    }
                }
            }
            #endregion

            #region 6.1.2.2. Регистрации по месту жительства
            // Permanent residence follows the birth pattern and adds street, house, building,
            // apartment and postcode handling.
            Enter(SectionEnum.Section7);
            //-----------------------
            {
                // Типы вводов улиц и домов
                int intValue = data.TypeEnterAddress_Claimer_PermanentResidence;
                // An unknown entry type skips the permanent address entirely. Unlike the temporary
                // and actual addresses, zero is not treated as absent here and goes through the
                // check like any other value.
                if (IsValid(intValue,
                    new[] {
							RequestModelCheckerConst.TypeEnterAddress_KLADR,
							RequestModelCheckerConst.TypeEnterAddress_LocalAddress,
							RequestModelCheckerConst.TypeEnterAddress_Foreign
						}))
                {
                    {
                        // The target is the permanent-residence address. The temporary and actual
                        // blocks below use the same steps on their own address objects.
                        EnterAddress address = model.MainPerson.AddressOfResidence.AddressOfPermanentResidence;
                        CountyEntity facadeCountry = address.Country;

                        // Страна
                        // - Проверка на принадлежность
                        value = data.Country_Claimer_PermanentResidence;
                        Country selectedCountry = null;
                        // Country lookup with the same delegate as the birth address, so a name
                        // missing from Items can still end up as Country.Other.
                        if (TryGetForSelected(value,
                            facadeCountry.Items, out selectedCountry, "справочника ОКСМ",
                            delegate(string name) { return new Country() { Code = Country.AnyCode, Name = name }; }))
                        {
                            // Проверка соответствия страны регионам в разных типах ввода
                            bool isPassingTypeEnter = true;
                            // Same country-versus-type rule as for the birth address: RF only with
                            // KLADR or local entry, non-RF only with foreign entry.
                            if (
                                data.TypeEnterAddress_Claimer_PermanentResidence ==
                                RequestModelCheckerConst.TypeEnterAddress_KLADR
                                ||
                                data.TypeEnterAddress_Claimer_PermanentResidence ==
                                RequestModelCheckerConst.TypeEnterAddress_LocalAddress)
                            {
                                if (selectedCountry.Code == Country.RussianFederationCode)
                                {
                                    isPassingTypeEnter = false;
                                }
                            }
                            else if (data.TypeEnterAddress_Claimer_PermanentResidence ==
                                        RequestModelCheckerConst.TypeEnterAddress_Foreign &&
                                        selectedCountry.Code != Country.RussianFederationCode)
                            {
                                isPassingTypeEnter = false;
                            }

                            // Only a matching pair continues. A mismatch leaves the whole
                            // permanent address, postcode included, as initialised.
                            if (!isPassingTypeEnter)
                            {
                                // Спецкод
                                if (selectedCountry.Code.Equals(Country.AnyCode))
                                {
                                    // The free-text name moves to OtherCountry before the
                                    // selection is replaced by Country.Other.
                                    facadeCountry.OtherCountry = selectedCountry.Name;
                                    selectedCountry = Country.Other;
                                }
                                facadeCountry.SelectedItem = selectedCountry;

                                // Set only by the local-entry branch below, so house, building and
                                // apartment are written only for manual addresses.
                                bool isHouseParameters = false;

                                // Если это РФ
                                if (intValue == RequestModelCheckerConst.TypeEnterAddress_KLADR)
                                {
                                    // The Claimer_6111, Claimer_6112 and Claimer_6113 values are
                                    // also used by the temporary and actual residence blocks, so
                                    // the section alone does not tell the three addresses apart.
                                    Enter(SectionEnum.Claimer_6111);
                                    address.IsManually.Value = false;

                                    // СУБЪЕКТ РФ
                                    value = data.RegionName_Claimer_PermanentResidence;
                                }
                                else if (intValue == RequestModelCheckerConst.TypeEnterAddress_LocalAddress)
                                {
                                    // Manual entry repeats the region, district, city and
                                    // settlement rules of the birth address, then adds a mandatory
                                    // street.
                                    Enter(SectionEnum.Claimer_6112);
                                    address.IsManually.Value = true;

                                    // СУБЪЕКТ РФ
                                    value = data.RegionName_Claimer_PermanentResidence;
                                    if (IsValid(value))
                                    {
                                        address.LocalAddress.Region = value;
                                    }

                                    // РАЙОН
                                    value = data.DistrictName_Claimer_PermanentResidence;
                                    if (!string.IsNullOrEmpty(value))
                                    {
                                        address.LocalAddress.Raion = value;
                                    }

                                    // ГОРОД
                                    value = data.CityName_Claimer_PermanentResidence;
                                    // City is mandatory only when the settlement field is empty,
                                    // as for the birth address.
                                    if (string.IsNullOrEmpty(data.SettlementName_Claimer_PermanentResidence))
                                    {
                                        if (IsValid(value))
                                        {
                                            address.LocalAddress.City = value;
                                        }
                                    }
                                    else
                                    {
                                        if (!string.IsNullOrEmpty(value))
                                        {
                                            address.LocalAddress.City = value;
                                        }
                                    }

                                    // Нас. ПУНКТ
                                    value = data.SettlementName_Claimer_PermanentResidence;
                                    // The settlement rule reads the City stored just above, so the
                                    // city step has to come first.
                                    if (string.IsNullOrEmpty(address.LocalAddress.City))
                                    {
                                        if (IsValid(value))
                                        {
                                            address.LocalAddress.Settlement = value;
                                        }
                                    }
                                    else
                                    {
                                        if (!string.IsNullOrEmpty(value))
                                        {
                                            address.LocalAddress.Settlement = value;
                                        }
                                    }

                                    // УЛИЦА
                                    value = data.StreetName_Claimer_PermanentResidence;
                                    // The street is mandatory for manual entry; on failure Street
                                    // stays unset but the house fields are still processed.
                                    if (IsValid(value))
                                    {
                                        address.LocalAddress.Street = value;
                                    }

                                    // Turns on the house, building and apartment step that follows
                                    // the branches.
                                    isHouseParameters = true;
                                }
                                else if (intValue == RequestModelCheckerConst.TypeEnterAddress_Foreign)
                                {
                                    // Foreign entry copies two strings: the address abroad in
                                    // Russian and the address held before departure.
                                    Enter(SectionEnum.Claimer_6113);

                                    value = data.ResidenceAddress_Claimer_ForeignRus;
                                    if (IsValid(value))
                                    {
                                        address.ForeignAddress.AddressStringRus = value;
                                    }

                                    value = data.ResidenceAddress_Claimer_BeforeDeparture;
                                    if (IsValid(value))
                                    {
                                        address.ForeignAddress.AddressBeforeDepartureString = value;
                                    }
                                }

                                // Each of house, building and apartment works the same way. Empty
                                // text sets IsManually to false, and non-empty text sets it to
                                // true and stores the text. No check runs, so all three are
                                // optional.
                                if (isHouseParameters)
                                {
                                    // ДОМ
                                    value = data.HouseName_Claimer_PermanentResidence;
                                    if (string.IsNullOrEmpty(value))
                                    {
                                        address.HouseEnitity.IsManually = false;
                                    }
                                    else
                                    {
                                        address.HouseEnitity.IsManually = true;
                                        address.HouseEnitity.StringValue = value;
                                    }

                                    // КОРПУС
                                    value = data.HousingName_Claimer_PermanentResidence;
                                    // The building gets the same empty-versus-text treatment as
                                    // the house, independent of it.
                                    if (string.IsNullOrEmpty(value))
                                    {
                                        address.BuildingEnitity.IsManually = false;
                                    }
                                    else
                                    {
                                        address.BuildingEnitity.IsManually = true;
                                        address.BuildingEnitity.StringValue = value;
                                    }

                                    // КВАРТИРА
                                    value = data.ApartmentName_Claimer_PermanentResidence;
                                    // The apartment is likewise independent. For example, a filled
                                    // house with an empty apartment gives a manual house and a
                                    // non-manual apartment.
                                    if (string.IsNullOrEmpty(value))
                                    {
                                        address.AppartmentsEnitity.IsManually = false;
                                    }
                                    else
                                    {
                                        address.AppartmentsEnitity.IsManually = true;
                                        address.AppartmentsEnitity.StringValue = value;
                                    }
                                }

                                // The postcode is checked for both KLADR and local entry, so a
                                // KLADR address gets a postcode even though no other text was
                                // copied. Foreign entry has no postcode.
                                if (data.TypeEnterAddress_Claimer_PermanentResidence ==
                                    RequestModelCheckerConst.TypeEnterAddress_KLADR ||
                                    data.TypeEnterAddress_Claimer_PermanentResidence ==
                                    RequestModelCheckerConst.TypeEnterAddress_LocalAddress
                                    )
                                {
                                    // ПОЧТОВЫЙ ИНДЕКС
                                    value = data.PostIndex_Claimer_PermanentResidence;
                                    if (IsValid(value))
                                    {
                                        address.Postcode = value;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            #endregion

            #region 6.1.2.3. Регистрации по месту пребывания
            {
                // Типы вводов улиц и домов
                int intValue = data.TypeEnterAddress_Claimer_TemporaryResidence;
                // The flag is cleared first and set for any non-zero type. A non-zero value
                // outside the three types therefore still marks the temporary address as present,
                // while the check below skips its contents.
                model.MainPerson.AddressOfResidence.HasTemporaryResidenceAddress = false;
                if (intValue != 0)
                {
                    model.MainPerson.AddressOfResidence.HasTemporaryResidenceAddress = true; 
                }

                // The zero test comes first and short-circuits, so an absent temporary address
                // triggers no check at all.
                if (intValue != 0 && IsValid(intValue,
                    new[] {
							RequestModelCheckerConst.TypeEnterAddress_KLADR,
							RequestModelCheckerConst.TypeEnterAddress_LocalAddress,
							RequestModelCheckerConst.TypeEnterAddress_Foreign
						}))
                {
                    {
                        // Same steps as the permanent address, applied to the temporary-residence
                        // object with the temporary-residence raw fields.
                        EnterAddress address = model.MainPerson.AddressOfResidence.AddressOfTemporaryResidence;
                        CountyEntity facadeCountry = address.Country;

                        // Страна
                        // - Проверка на принадлежность
                        value = data.Country_Claimer_TemporaryResidence;
                        Country selectedCountry = null;
                        // Country lookup and free-name delegate, as for the other addresses.
                        if (TryGetForSelected(value,
                            facadeCountry.Items, out selectedCountry, "справочника ОКСМ",
                            delegate(string name) { return new Country() { Code = Country.AnyCode, Name = name }; }))
                        {
                            // Проверка соответствия страны регионам в разных типах ввода
                            bool isPassingTypeEnter = true;
                            // The match is tested against the temporary entry type read from data,
                            // which is the same value already held in intValue.
                            if (
                                data.TypeEnterAddress_Claimer_TemporaryResidence ==
                                RequestModelCheckerConst.TypeEnterAddress_KLADR
                                ||
                                data.TypeEnterAddress_Claimer_TemporaryResidence ==
                                RequestModelCheckerConst.TypeEnterAddress_LocalAddress)
                            {
                                if (selectedCountry.Code == Country.RussianFederationCode)
                                {
                                    isPassingTypeEnter = false;
                                }
                            }
                            else if (data.TypeEnterAddress_Claimer_TemporaryResidence ==
                                        RequestModelCheckerConst.TypeEnterAddress_Foreign &&
                                        selectedCountry.Code != Country.RussianFederationCode)
                            {
                                isPassingTypeEnter = false;
                            }

                            // A mismatch skips everything below, leaving the temporary address
                            // empty apart from HasTemporaryResidenceAddress.
                            if (!isPassingTypeEnter)
                            {
                                // Спецкод
                                if (selectedCountry.Code.Equals(Country.AnyCode))
                                {
                                    // A free-text country is kept by name and replaced with
                                    // Country.Other, as in the blocks above.
                                    facadeCountry.OtherCountry = selectedCountry.Name;
                                    selectedCountry = Country.Other;
                                }
                                facadeCountry.SelectedItem = selectedCountry;

                                // Only local entry sets this, so KLADR and foreign temporary
                                // addresses keep their house fields as initialised.
                                bool isHouseParameters = false;

                                // Если это РФ
                                if (intValue == RequestModelCheckerConst.TypeEnterAddress_KLADR)
                                {
                                    // The same SectionEnum value as the permanent-address KLADR
                                    // branch.
                                    Enter(SectionEnum.Claimer_6111);
                                    address.IsManually.Value = false;

                                    // СУБЪЕКТ РФ
                                    value = data.RegionName_Claimer_TemporaryResidence;
                                }
                                else if (intValue == RequestModelCheckerConst.TypeEnterAddress_LocalAddress)
                                {
                                    // Manual temporary entry applies the same mandatory-region and
                                    // optional-district rules.
                                    Enter(SectionEnum.Claimer_6112);
                                    address.IsManually.Value = true;

                                    // СУБЪЕКТ РФ
                                    value = data.RegionName_Claimer_TemporaryResidence;
                                    if (IsValid(value))
                                    {
                                        address.LocalAddress.Region = value;
                                    }

                                    // РАЙОН
                                    value = data.DistrictName_Claimer_TemporaryResidence;
                                    if (!string.IsNullOrEmpty(value))
                                    {
                                        address.LocalAddress.Raion = value;
                                    }

                                    // ГОРОД
                                    value = data.CityName_Claimer_TemporaryResidence;
                                    // City is mandatory here only if the temporary settlement
                                    // field is empty.
                                    if (string.IsNullOrEmpty(data.SettlementName_Claimer_TemporaryResidence))
                                    {
                                        if (IsValid(value))
                                        {
                                            address.LocalAddress.City = value;
                                        }
                                    }
                                    else
                                    {
                                        if (!string.IsNullOrEmpty(value))
                                        {
                                            address.LocalAddress.City = value;
                                        }
                                    }

                                    // Нас. ПУНКТ
                                    value = data.SettlementName_Claimer_TemporaryResidence;
                                    // This depends on the temporary City that was just written, so
                                    // the step order must be kept.
                                    if (string.IsNullOrEmpty(address.LocalAddress.City))
                                    {
                                        if (IsValid(value))
                                        {
                                            address.LocalAddress.Settlement = value;
                                        }
                                    }
                                    else
                                    {
                                        if (!string.IsNullOrEmpty(value))
                                        {
                                            address.LocalAddress.Settlement = value;
                                        }
                                    }

                                    // УЛИЦА
                                    value = data.StreetName_Claimer_TemporaryResidence;
                                    // The street is mandatory for manual temporary entry.
                                    if (IsValid(value))
                                    {
                                        address.LocalAddress.Street = value;
                                    }

                                    isHouseParameters = true;
                                }
                                else if (intValue == RequestModelCheckerConst.TypeEnterAddress_Foreign)
                                {
                                    // The foreign branch reads the
                                    // ResidenceAddress_Claimer_ForeignRus and
                                    // ResidenceAddress_Claimer_BeforeDeparture fields, the same
                                    // raw fields the permanent block reads.
                                    Enter(SectionEnum.Claimer_6113);

                                    value = data.ResidenceAddress_Claimer_ForeignRus;
                                    if (IsValid(value))
                                    {
                                        address.ForeignAddress.AddressStringRus = value;
                                    }

                                    value = data.ResidenceAddress_Claimer_BeforeDeparture;
                                    if (IsValid(value))
                                    {
                                        address.ForeignAddress.AddressBeforeDepartureString = value;
                                    }
                                }

                                // Empty text turns the manual flag off, and non-empty text turns
                                // it on and stores the text, for each of house, building and
                                // apartment.
                                if (isHouseParameters)
                                {
                                    // ДОМ
                                    value = data.HouseName_Claimer_TemporaryResidence;
                                    if (string.IsNullOrEmpty(value))
                                    {
                                        address.HouseEnitity.IsManually = false;
                                    }
                                    else
                                    {
                                        address.HouseEnitity.IsManually = true;
                                        address.HouseEnitity.StringValue = value;
                                    }

                                    // КОРПУС
                                    value = data.HousingName_Claimer_TemporaryResidence;
                                    if (string.IsNullOrEmpty(value))
                                    {
                                        address.BuildingEnitity.IsManually = false;
                                    }
                                    else
                                    {
                                        address.BuildingEnitity.IsManually = true;
                                        address.BuildingEnitity.StringValue = value;
                                    }

                                    // КВАРТИРА
                                    value = data.ApartmentName_Claimer_TemporaryResidence;
                                    if (string.IsNullOrEmpty(value))
                                    {
                                        address.AppartmentsEnitity.IsManually = false;
                                    }
                                    else
                                    {
                                        address.AppartmentsEnitity.IsManually = true;
                                        address.AppartmentsEnitity.StringValue = value;
                                    }
                                }

                                // The postcode is checked only for the KLADR and local entry
                                // types.
                                if (data.TypeEnterAddress_Claimer_TemporaryResidence ==
                                    RequestModelCheckerConst.TypeEnterAddress_KLADR ||
                                    data.TypeEnterAddress_Claimer_TemporaryResidence ==
                                    RequestModelCheckerConst.TypeEnterAddress_LocalAddress)
                                {
                                    // ПОЧТОВЫЙ ИНДЕКС
                                    value = data.PostIndex_Claimer_TemporaryResidence;
                                    if (IsValid(value))
                                    {
                                        address.Postcode = value;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            #endregion

            #region 6.1.2.4. Фактадреса
            {
                // Типы вводов улиц и домов
                int intValue = data.TypeEnterAddress_Claimer_ActualResidence;
                // As for the temporary address, any non-zero type marks the actual address as
                // present before its type is checked.
                model.MainPerson.AddressOfResidence.HasActualResidenceAddress = false;
                if (intValue != 0)
                {
                    model.MainPerson.AddressOfResidence.HasActualResidenceAddress = true;
                }

                // Zero means no actual address, and the short-circuit spares it the type check.
                if (intValue != 0 && IsValid(intValue,
                    new[] {
							RequestModelCheckerConst.TypeEnterAddress_KLADR,
							RequestModelCheckerConst.TypeEnterAddress_LocalAddress,
							RequestModelCheckerConst.TypeEnterAddress_Foreign
						}))
                {
                    {
                        // The target is the actual-residence address object; the rest mirrors the
                        // permanent block.
                        EnterAddress address = model.MainPerson.AddressOfResidence.AddressOfActualResidence;
                        CountyEntity facadeCountry = address.Country;

                        // Страна
                        // - Проверка на принадлежность
                        value = data.Country_Claimer_ActualResidence;
                        Country selectedCountry = null;
                        // Country lookup with the free-name delegate, as for the other addresses.
                        if (TryGetForSelected(value,
                            facadeCountry.Items, out selectedCountry, "справочника ОКСМ",
                            delegate(string name) { return new Country() { Code = Country.AnyCode, Name = name }; }))
                        {
                            // Проверка соответствия страны регионам в разных типах ввода
                            bool isPassingTypeEnter = true;
                            // Same RF-versus-entry-type rule, tested against the actual-residence
                            // type.
                            if (
                                data.TypeEnterAddress_Claimer_ActualResidence ==
                                RequestModelCheckerConst.TypeEnterAddress_KLADR
                                ||
                                data.TypeEnterAddress_Claimer_ActualResidence ==
                                RequestModelCheckerConst.TypeEnterAddress_LocalAddress)
                            {
                                if (selectedCountry.Code == Country.RussianFederationCode)
                                {
                                    isPassingTypeEnter = false;
                                }
                            }
                            else if (data.TypeEnterAddress_Claimer_ActualResidence ==
                                        RequestModelCheckerConst.TypeEnterAddress_Foreign &&
                                        selectedCountry.Code != Country.RussianFederationCode)
                            {
                                isPassingTypeEnter = false;
                            }

                            // A mismatch leaves the actual address, country included, as
                            // initialised.
                            if (!isPassingTypeEnter)
                            {
                                // Спецкод
                                if (selectedCountry.Code.Equals(Country.AnyCode))
                                {
                                    facadeCountry.OtherCountry = selectedCountry.Name;
                                    selectedCountry = Country.Other;
                                }
                                facadeCountry.SelectedItem = selectedCountry;

                                // House parameters are processed only after manual entry of the
                                // actual address.
                                bool isHouseParameters = false;

                                // Если это РФ
                                if (intValue == RequestModelCheckerConst.TypeEnterAddress_KLADR)
                                {
                                    // The same section value as the other residence blocks use for
                                    // KLADR entry.
                                    Enter(SectionEnum.Claimer_6111);
                                    address.IsManually.Value = false;

                                    // СУБЪЕКТ РФ
                                    value = data.RegionName_Claimer_ActualResidence;
                                }
                                else if (intValue == RequestModelCheckerConst.TypeEnterAddress_LocalAddress)
                                {
                                    // Region is mandatory and district optional, as in the other
                                    // manual branches.
                                    Enter(SectionEnum.Claimer_6112);
                                    address.IsManually.Value = true;

                                    // СУБЪЕКТ РФ
                                    value = data.RegionName_Claimer_ActualResidence;
                                    if (IsValid(value))
                                    {
                                        address.LocalAddress.Region = value;
                                    }

                                    // РАЙОН
                                    value = data.DistrictName_Claimer_ActualResidence;
                                    if (!string.IsNullOrEmpty(value))
                                    {
                                        address.LocalAddress.Raion = value;
                                    }

                                    // ГОРОД
                                    value = data.CityName_Claimer_ActualResidence;
                                    // City is mandatory only when the actual-residence settlement
                                    // field is empty.
                                    if (string.IsNullOrEmpty(data.SettlementName_Claimer_ActualResidence))
                                    {
                                        if (IsValid(value))
                                        {
                                            address.LocalAddress.City = value;
                                        }
                                    }
                                    else
                                    {
                                        if (!string.IsNullOrEmpty(value))
                                        {
                                            address.LocalAddress.City = value;
                                        }
                                    }

                                    // Нас. ПУНКТ
                                    value = data.SettlementName_Claimer_ActualResidence;
                                    // Settlement is mandatory only when the step above stored no
                                    // city.
                                    if (string.IsNullOrEmpty(address.LocalAddress.City))
                                    {
                                        if (IsValid(value))
                                        {
                                            address.LocalAddress.Settlement = value;
                                        }
                                    }
                                    else
                                    {
                                        if (!string.IsNullOrEmpty(value))
                                        {
                                            address.LocalAddress.Settlement = value;
                                        }
                                    }

                                    // УЛИЦА
                                    value = data.StreetName_Claimer_ActualResidence;
                                    // The street is mandatory for manual actual-residence entry.
                                    if (IsValid(value))
                                    {
                                        address.LocalAddress.Street = value;
                                    }

                                    isHouseParameters = true;
                                }
                                else if (intValue == RequestModelCheckerConst.TypeEnterAddress_Foreign)
                                {
                                    // The foreign branch copies the same pair of raw
                                    // foreign-address fields as the other two residence blocks.
                                    Enter(SectionEnum.Claimer_6113);

                                    value = data.ResidenceAddress_Claimer_ForeignRus;
                                    if (IsValid(value))
                                    {
                                        address.ForeignAddress.AddressStringRus = value;
                                    }

                                    value = data.ResidenceAddress_Claimer_BeforeDeparture;
                                    if (IsValid(value))
                                    {
                                        address.ForeignAddress.AddressBeforeDepartureString = value;
                                    }
                                }

                                // House, building and apartment follow the same empty-versus-text
                                // rule here as well.
                                if (isHouseParameters)
                                {
                                    // ДОМ
                                    value = data.HouseName_Claimer_ActualResidence;
                                    if (string.IsNullOrEmpty(value))
                                    {
                                        address.HouseEnitity.IsManually = false;
                                    }
                                    else
                                    {
                                        address.HouseEnitity.IsManually = true;
                                        address.HouseEnitity.StringValue = value;
                                    }

                                    // КОРПУС
                                    value = data.HousingName_Claimer_ActualResidence;
                                    if (string.IsNullOrEmpty(value))
                                    {
                                        address.BuildingEnitity.IsManually = false;
                                    }
                                    else
                                    {
                                        address.BuildingEnitity.IsManually = true;
                                        address.BuildingEnitity.StringValue = value;
                                    }

                                    // КВАРТИРА
                                    value = data.ApartmentName_Claimer_ActualResidence;
                                    if (string.IsNullOrEmpty(value))
                                    {
                                        address.AppartmentsEnitity.IsManually = false;
                                    }
                                    else
                                    {
                                        address.AppartmentsEnitity.IsManually = true;
                                        address.AppartmentsEnitity.StringValue = value;
                                    }
                                }

                                // Postcode for KLADR and local entry only.
                                if (data.TypeEnterAddress_Claimer_ActualResidence ==
                                    RequestModelCheckerConst.TypeEnterAddress_KLADR ||
                                    data.TypeEnterAddress_Claimer_ActualResidence ==
                                    RequestModelCheckerConst.TypeEnterAddress_LocalAddress)
                                {
                                    // ПОЧТОВЫЙ ИНДЕКС
                                    value = data.PostIndex_Claimer_ActualResidence;
                                    if (IsValid(value))
                                    {
                                        address.Postcode = value;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            #endregion

            //-----------------------
            #region Сведения из личных документов заявителя
            //-----------------------

            Enter(SectionEnum.Section8);
            {
                // Документ, удостоверяющий личность
                {
                    // Вид доки
                    Document selectedDocument;
                    value = data.DocumentName_Claimer_Identification;
                    // The document type is picked from DocTypeSet. The trailing string names that
                    // list.
                    if (TryGetForSelected(value,
                        model.MainPerson.MainDocument.DocTypeSet, out selectedDocument, "списка документов удостоверяющих личность"))
                    {
                        model.MainPerson.MainDocument.DocType = selectedDocument;
                    }

                    // Паспорт
                    if (model.MainPerson.MainDocument.IsPassport)
                    {
                        // Passport fields are read only when IsPassport is true, and this step
                        // comes after DocType has been assigned. Other document types get no
                        // series, number or issue data here.
                        Passport mainDocument = model.MainPerson.MainDocument.Passport;

                        // Серия
                        value = data.DocumentSeries_Claimer_Identification;
                        // Series and number are both mandatory and are checked independently, so
                        // one can be stored while the other fails.
                        if (IsValid(value))
                        {
                            mainDocument.Series = value;
                        }

                        // Номер
                        value = data.DocumentNumber_Claimer_Identification;
                        if (IsValid(value))
                        {
                            mainDocument.Number = value;
                        }

                        // Дата выдачи
                        value = data.DocumentIssueDate_Claimer_Identification;
                        // The issue date uses the check-and-convert overload. An unparsable date
                        // leaves IssueDate unset.
                        if (IsValid(value, out valueDateTime))
                        {
                            mainDocument.IssueDate = valueDateTime;
                        }

                        // Кем выдан
                        value = data.DocumentIssueWho_Claimer_Identification;
                        // The issuing authority is mandatory free text.
                        if (IsValid(value))
                        {
                            mainDocument.IssuedBy = value;
                        }

                        // Код подразделения
                        value = data.DocumentDivCode_Claimer_Identification;
                        // The division code is mandatory text, stored as received.
                        if (IsValid(value))
                        {
                            mainDocument.DivCode = value;
                        }
                    }

                }
            }
            #endregion

            #region 6.4. Общие сведения
            //-----------------------
            {
                // Телефон
                value = data.PhoneNumber_Claimer_General;
                // The phone is optional and unchecked: any non-empty text is copied unchanged.
                if (!string.IsNullOrEmpty(value))
                {
                    model.MainPerson.PhoneNumber = value;
                }

                // Email
                value = data.EMail_Claimer_General;
                // The email is optional and gets no format check here; non-empty text is copied
                // unchanged.
                if (!string.IsNullOrEmpty(value))
                {
                    model.MainPerson.EMailAddress = value;
                }
            }
            #endregion

            #region 6.5 Сведения, необходимые для права на пенсию
            //-----------------------
            {
                // Занят у работодателя
                int intValue = data.QualifyingInformation_Claimer;
                bool isWorker;
                // The worker flag is matched against the IsWorker and IsntWorker constants.
                // isWorker is then reused as the out variable for the later yes-or-no fields.
                if (TryGetTrue(intValue,
                    RequestModelCheckerConst.IsWorker,
                    RequestModelCheckerConst.IsntWorker,
                    out isWorker))
                {
                    model.MainPerson.IsWorker = isWorker;
                }

                // Вид пенсии
                PensionKindGrantingEnum pensionKindGranting;
                // This overload takes the raw int and converts it straight to the enum, with no
                // collection or list name.
                if (TryGetForSelected(data.PensionKind_Granting,
                    out pensionKindGranting))
                {
                    model.MainPerson.PensionKindGranting = pensionKindGranting;
                }

                // PensionKindGranting is tested as a bit flag. For example, a value that combines
                // this flag with others still satisfies (x & F) == F, so the consider field is
                // read.
                if ((model.MainPerson.PensionKindGranting & PensionKindGrantingEnum.По_старости_как_дальневосточник) == PensionKindGrantingEnum.По_старости_как_дальневосточник)
                {
                    // Считать ли выбранной за основу...
                    intValue = data.ConsiderAsPartOfPension;
                    // isWorker is reused as scratch here; its earlier value has already been
                    // copied to IsWorker.
                    if (TryGetTrue(intValue,
                        RequestModelCheckerConst.IsConsider,
                        RequestModelCheckerConst.IsntConsider,
                        out isWorker))
                    {
                        model.MainPerson.ConsiderAsPartOfPension = isWorker;
                    }
                }

                // Только страховая
                if ((model.MainPerson.PensionKindGranting & PensionKindGrantingEnum.По_инвалидности_военнослужащего_или_члена_его_семьи) == PensionKindGrantingEnum.По_инвалидности_военнослужащего_или_члена_его_семьи)
                {
                    // The pension granting choice is read only when the flag tested just above is
                    // set. Otherwise the field is ignored whatever it holds.
                    value = data.Pension_Granting;
                    PensionGranting selectedPensionGranting;
                    if (TryGetForSelected(value,
                        model.MainPerson.PensionGrantingCollection,
                        out selectedPensionGranting, "списка классификатора"))
                    {
                        model.MainPerson.SelectedPensionGranting = selectedPensionGranting;
                    }
                }

                // Whether a pension was granted before is read regardless of pension kind.
                intValue = data.Pension_Granting_Old;
                if (TryGetTrue(intValue,
                    RequestModelCheckerConst.WasPension,
                    RequestModelCheckerConst.WasntPension,
                    out isWorker))
                {
                    model.MainPerson.WasPensionGrantingOld = isWorker;
                }

                // Согласие на перерасчет
                value = data.Pension_Group_Recalculate;
                // The && means an empty consent field is skipped without a check. Only a non-empty
                // value must match the enable or disable constant.
                if (!string.IsNullOrEmpty(value) &&
                    TryGetTrue(value,
                    RequestModelCheckerConst.Enable,
                    RequestModelCheckerConst.Disable,
                    out isWorker))
                {
                    model.MainPerson.ConsentOnPensionGroupRecalculate = isWorker;
                }

                // Просьба произвести зачет в размер пенсии период работы
                value = data.Pension_FSD_Recalculate;
                // Same optional yes-or-no handling as the consent above, written to
                // PleasePensionFSDRecalculate.
                if (!string.IsNullOrEmpty(value) &&
                    TryGetTrue(value,
                    RequestModelCheckerConst.Enable,
                    RequestModelCheckerConst.Disable,
                    out isWorker))
                {
                    model.MainPerson.PleasePensionFSDRecalculate = isWorker;
                }
            }
            #endregion

            #region 6.6. Иждивенцы

            // Статус заявителя
            value = data.Dependents_Claimer_Status;
            bool thereAreDependets;
            // Dependents status is matched against the Yes and No constants.
            if (TryGetTrue(value,
                RequestModelCheckerConst.Yes,
                RequestModelCheckerConst.No,
                out thereAreDependets))
            {
                model.MainPerson.ThereAreDependents = thereAreDependets;
            }

            // Iждивенцы есть
            if (model.MainPerson.ThereAreDependents)
            {
                // Количество
                value = data.Dependents_Claimer_Count;
                DependentFromClaimer selectedDependentFromClaimer;
                // The count is examined only when ThereAreDependents is true, so a "no" answer
                // makes any count in data irrelevant.
                if (TryGetForSelected(value,
                    model.MainPerson.DependentFromClaimerCollection,
                    out selectedDependentFromClaimer, "списка количества нетрудоспособных членов семьи"))
                {
                    model.MainPerson.SelectedDependentFromClaimer = selectedDependentFromClaimer;
                }
            }
            #endregion
            #region 6.7. Способ доставки пенсии, денежных средств

            // One int holds the delivery type; further down it is reused for the postal pension
            // type.
            int intDeliverValue = data.Type_Statement_Of_Delivery;
            // Deliver defaults to false and becomes true only for one of the three recognised
            // delivery types.
            model.Deliver = false;
            // The None constant is excluded before IsValid runs, so choosing no delivery raises no
            // check.
            if (intDeliverValue != RequestModelCheckerConst.Type_Statement_Of_Delivery_None &&
                    IsValid(intDeliverValue,
                    new[] {
							RequestModelCheckerConst.Type_Statement_Of_Delivery_CreditInstitution,
							RequestModelCheckerConst.Type_Statement_Of_Delivery_FederalPostalService,
							RequestModelCheckerConst.Type_Statement_Of_Delivery_OtherOrganizations
						}))
            {
                model.Deliver = true;
                // Bank details are copied raw with no checks, so null or empty values pass
                // straight into CreditInstitution.
                if (intDeliverValue == RequestModelCheckerConst.Type_Statement_Of_Delivery_CreditInstitution)
                {
                    model.Delivery.ShowCreditInstitution = true;
                    model.Delivery.CreditInstitution.BankName = data.Statement_Of_Delivery_BankName;
                    model.Delivery.CreditInstitution.Recipient = data.Statement_Of_Delivery_Recipient;
                    model.Delivery.CreditInstitution.AccountNumber = data.Statement_Of_Delivery_AccountNumber;
                    model.Delivery.CreditInstitution.CorrespondingAccount = data.Statement_Of_Delivery_CorrespondingAccount;
                    model.Delivery.CreditInstitution.BIK = data.Statement_Of_Delivery_BIK;
                    model.Delivery.CreditInstitution.INN = data.Statement_Of_Delivery_INN;
                    model.Delivery.CreditInstitution.KPP = data.Statement_Of_Delivery_KPP;
                    model.Delivery.CreditInstitution.OKPO = data.Statement_Of_Delivery_OKPO; 
                }
                else if (intDeliverValue == RequestModelCheckerConst.Type_Statement_Of_Delivery_FederalPostalService)
                {
                    model.Delivery.ShowFederalPostalService = true;
                    // intDeliverValue is overwritten with the postal pension type. This is safe
                    // because none of the later branches is tested once this branch has been
                    // taken.
                    intDeliverValue = data.Statement_Of_Delivery_TypePension;

                    // Only 1, 2 and 3 are accepted before the cast. For example, 2 becomes
                    // (DeliveryTypePensionEnum)2, while 4 fails and leaves TypePension unset.
                    if (IsValid(intDeliverValue, new[] { 1, 2, 3 }))
                    {
                        model.Delivery.FederalPostalService.TypePension = (DeliveryTypePensionEnum)intDeliverValue;
                    }

                    // The full address is copied even when the pension type above failed.
                    model.Delivery.FederalPostalService.FullAddress = data.Statement_Of_Delivery_FullAddress;
                }
                else if (intDeliverValue == RequestModelCheckerConst.Type_Statement_Of_Delivery_OtherOrganizations)
                {
                    // Other organisations read the same Statement_Of_Delivery_FullAddress field as
                    // the postal branch, together with their own name field.
                    model.Delivery.ShowOtherOrganizations = true;
                    model.Delivery.OtherOrganizations.Name = data.Statement_Of_Delivery_OrgName;
                    model.Delivery.OtherOrganizations.FullAddress = data.Statement_Of_Delivery_FullAddress;
                }
            }
            #endregion 

            // Окончательный возврат бланка заявления
            return model;
        }

        #endregion
    }
}
