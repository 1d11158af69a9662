/*
 * Run turns one RequestModel into a flat DynamicContext whose dynamic properties hold the claim's
 * values as strings, ints and RequestModelCheckerConst constants. It walks the model in a fixed
 * order: the claim header and organization codes, the claimer's citizenship and identity, the
 * birth place, then the permanent, temporary and actual residence, then the identity document,
 * contacts, pension kind flags, dependents and delivery. Most fields follow the same cycle: Enter
 * with a section, RouteEnter with a lambda path into the ModelToRawCheckerWrapper, a test of the
 * value, and then, if the test passes, a write followed by IsValidEnd. The locals stringValue,
 * enterAddress and county are shared across blocks, so each block reloads them before it reads
 * them.
 */
using System;
using Legacy.Request.Domain.Entities;
using Legacy.Request.Domain.Model;
using Legacy.Request.Storage.Entities;
using UniversalQuery.Framework;
using UniversalQuery.LocalData.Entities.Address;
using UniversalQuery.Validation;

namespace Legacy.Request
{
    sealed partial class ModelToRawChecker : RequestModelChecker
    {
        /// <summary>
        /// Run fills one new context per call and returns it through the single return at the end,
        /// with no early exit. A field whose test fails, or whose branch is not taken, is left out
        /// of the context. A field is stored as null or as an empty string only where the code
        /// below assigns that value explicitly.
        /// </summary>
        public DynamicContext Run(RequestModel model)
        {
            // result is typed dynamic, so each property assigned below, such as ClaimMethod or
            // ORGCOD, is resolved at run time on the DynamicContext. The residence blocks later
            // call result.Context.ContainsKey with those same property names to find out whether
            // an earlier block already wrote an entry.
            dynamic result = new DynamicContext();
            SetWithError();
            // The wrapper carrying the model is registered before any RouteEnter call. Every route
            // lambda below starts at p.model, which is the model placed in the wrapper here, so
            // this call must come first.
            ValidEnter(new ModelToRawCheckerWrapper { model = model });

            // The header values, Simplified and ClaimMethod, are written without any IsValid test.
            Enter(SectionEnum.None);
                RouteEnter(p => p.model, null);
                // Simplified is written only when the flag is true. A request that is not
                // simplified gets no Simplified entry at all, not an entry holding false.
                if (model.Simplified)
                    result.Simplified = RequestModelCheckerConst.IsSimplified;
                // ClaimMethod always receives one of the two fixed literals. ExtraditeClaim true
                // selects the first literal and false selects the second, so this entry is never
                // absent.
                result.ClaimMethod = model.ExtraditeClaim
                    ? "Заявление о выдаче пенсии"
                    : "Заявление о назначении пенсии";//назначение(вывоз) пенсии

                // The creation date is formatted with Format.DateFormat before the test, so
                // IsValid receives the formatted text and not the DateTime. Changing the date
                // format changes what this test sees.
                RouteEnter(p => p.model.CreationDate, null);
                Enter(SectionEnum.None);
                    // stringValue is declared here and reused by every later string field in Run.
                    // Each field assigns it right before its own test, so a stale value never
                    // reaches a write.
                    var stringValue = model.CreationDate.ToString(Format.DateFormat);
                    if (IsValid(stringValue))
                    {
                        result.ClaimDate = stringValue;
                        IsValidEnd();
                    }

                // The registration number object is routed before the code is read. The Code path
                // itself is routed only inside the success branch, so a code that fails IsValid is
                // never routed at the Code level.
                RouteEnter(p => p.model.RegistrationNo, null);//Рег.Номер
                Enter(SectionEnum.Block1);//Claim, Claim_Organization
                    // RegistrationNo is dereferenced without a null check, so the model must
                    // always carry a registration number object.
                    stringValue = model.RegistrationNo.Code;
                    if (IsValid(stringValue))
                    {
                        result.ORGCOD = stringValue;//код ПФР
                        RouteEnter(p => p.model.RegistrationNo.Code, null);//код ПФР
                        IsValidEnd();
                    }

            Enter(SectionEnum.Block2);//Claim, Claim_PensionOrganization
                    // CLDIVision and its SelectedRegion are routed one after the other, and then
                    // Code is read directly. Both CLDIVision and SelectedRegion must therefore be
                    // non-null here.
                    RouteEnter(p => p.model.CLDIVision, null);
                    RouteEnter(p=>p.model.CLDIVision.SelectedRegion, null);
                    stringValue = model.CLDIVision.SelectedRegion.Code;
                    if (IsValid(stringValue))
                    {
                            result.DPTCOD = stringValue;//код региона
                            // As with the registration number, the region Code route is recorded
                            // only after the value has passed IsValid.
                            RouteEnter(p=>p.model.CLDIVision.SelectedRegion.Code, null);
                            IsValidEnd();
                    }

                            // The raion mirrors the region: its Code must pass IsValid before
                            // TDPTCOD is written and before the Code path is routed.
                            RouteEnter(p=>p.model.CLDIVision.SelectedRaion, null);
                            stringValue = model.CLDIVision.SelectedRaion.Code;
                            if (IsValid(stringValue))
                            {
                                result.TDPTCOD = stringValue;//КОД_УПФР
                                RouteEnter(p=>p.model.CLDIVision.SelectedRaion.Code, null);//КОД_УПФР
                                IsValidEnd();
                                // NameDPT is written only when the raion code passed. The write
                                // happens after IsValidEnd and without a test of its own, so a
                                // raion with a valid code and an empty name still produces a
                                // NameDPT entry.
                                result.NameDPT = model.CLDIVision.SelectedRaion.Name;//НАИМ_УПФР
                            }

                    RouteEnter(p=>p.model.MainPerson, null);
                    Enter(SectionEnum.None);
                            // ClaimType starts as NotSelf and changes to Self only when the
                            // selected claim type's Name equals ClaimType.Self. Any other name
                            // leaves NotSelf. SelectedClaimType must be non-null for the Name
                            // read.
                            result.ClaimType = ClaimType.NotSelf;// даказчик
                            if (model.MainPerson.SelectedClaimType.Name == ClaimType.Self)
                                result.ClaimType = ClaimType.Self;// Сам

            // Block4 is entered before Block3, so citizenship is handled ahead of the name,
            // gender, dates and SNILS. The order of these Enter calls does not follow the section
            // numbers.
            Enter(SectionEnum.Block4);
                                // The citizenship type is always written. A non-citizen receives
                                // only the not-citizen constant and gets no
                                // Citizenship_Claimer_First or Citizenship_Claimer_Second entry.
                                result.Citizenship_Claimer_Type = RequestModelCheckerConst.CitizenshipType_IsCitizen;//гражданство
                                if (!model.MainPerson.IsCitizen)
                                    result.Citizenship_Claimer_Type = RequestModelCheckerConst.CitizenshipType_IsNotCitizen;//гражданство
                                else
                                {
                                    Citizenship citizenship;
                                    RouteEnter(p=>p.model.MainPerson.SelectedFirstCitizenship, null);

                                    // hasFirstCitizenship gates the second citizenship: the second
                                    // one is read only if the first passed IsValid. For example,
                                    // if the first selection fails the test, a selected second
                                    // citizenship is not written either.
                                    bool hasFirstCitizenship = false;

                                    // citizenship is assigned inside the IsValid call, so the value that
                                    // was checked is the one whose name is written.
                                    if (IsValid(citizenship = model.MainPerson.SelectedFirstCitizenship))
                                    {
                                        result.Citizenship_Claimer_First = citizenship.Name;
                                        hasFirstCitizenship = true;
                                    }
                                    
                                    if (hasFirstCitizenship)
                                    {
                                        RouteEnter(p=>p.model.MainPerson.SelectedFirstCitizenship, null);

                                        // The second citizenship needs two things: it must be
                                        // non-null, and it must not equal Citizenship.None. It is
                                        // not passed through IsValid, and its Name is copied
                                        // directly.
                                        if ((citizenship = model.MainPerson.SelectedSecondCitizenship) != null && !Citizenship.None.Equals(citizenship))
                                        {
                                            result.Citizenship_Claimer_Second = citizenship.Name;
                                        }
                                    }
                                }

            Enter(SectionEnum.Block3);
                            // The person record is routed first, then each name part in turn. The
                            // last name and first name are written only after they pass IsValid.
                            RouteEnter(p => p.model.MainPerson.ThePerson, null);
                            RouteEnter(p=>p.model.MainPerson.ThePerson.LastName, null);
                            stringValue = model.MainPerson.ThePerson.LastName;
                            if (IsValid(stringValue))
                            {
                                result.NameLast_Claimer_Main = stringValue;//Фамилия_Заявителя
                                IsValidEnd();
                            }

                            RouteEnter(p => p.model.MainPerson.ThePerson.FirstName, null);
                            stringValue = model.MainPerson.ThePerson.FirstName;
                            if (IsValid(stringValue))
                            {
                                result.NameFirst_Claimer_Main = stringValue;//Имя_Заявителя
                                IsValidEnd();
                            }

                            RouteEnter(p => p.model.MainPerson.ThePerson.MiddleName, null);
                            stringValue = model.MainPerson.ThePerson.MiddleName;
                            // The middle name is written without any test. A null or empty middle
                            // name therefore still produces a Patronymic_Claimer_Main entry
                            // holding that value.
                            result.Patronymic_Claimer_Main = stringValue;////Отчество_Заявителя
                            IsValidEnd();

                            RouteEnter(p => p.model.MainPerson.IsMale, null);
                            // The gender entry starts as the man constant and switches to the
                            // woman constant when IsMale is false, so exactly one of the two is
                            // always written.
                            result.Gender_Claimer_Main = RequestModelCheckerConst.Gender_IsMan;//Пол
                            if (!model.MainPerson.IsMale)
                                result.Gender_Claimer_Main = RequestModelCheckerConst.Gender_IsWoman;//Пол

                            RouteEnter(p => p.model.MainPerson.BirthDate, null);
                            // The birth date is formatted with Format.DateFormat and written
                            // without any IsValid gate.
                            stringValue = model.MainPerson.BirthDate.ToString(Format.DateFormat);
                            result.BirthDate_Claimer_Main = stringValue;//Дата_Рождения
                            IsValidEnd();

                            RouteEnter(p => p.model.MainPerson.RetirementDate, null);
                            // RetirementDate is nullable. When it has no value the entry is set to
                            // null rather than left out. Otherwise it is formatted like the other
                            // dates.
                            stringValue = model.MainPerson.RetirementDate == null ? null : model.MainPerson.RetirementDate.Value.ToString(Format.DateFormat);
                            result.RetirementDate_Claimer_Main = stringValue;//Дата увольнения
                            IsValidEnd();

                            // The SNILS flag entry is written in both cases. The number is read
                            // only when NotExistsSnils is false, and it is written only if it
                            // passes IsValid. A claimer who marks "no number" therefore gets the
                            // Notexists constant and no SNILS_Claimer_Main entry.
                            result.SNILS_Claimer_Notexists = RequestModelCheckerConst.SNILS_Exists;// - снилс есть
                            if (model.MainPerson.NotExistsSnils)
                                result.SNILS_Claimer_Notexists = RequestModelCheckerConst.SNILS_Notexists;// - нет номера
                            else
                            {
                                RouteEnter(p => p.model.MainPerson.SnilsNumbers, null);
                                stringValue = model.MainPerson.SnilsNumbers;
                                if (IsValid(stringValue))
                                {
                                    result.SNILS_Claimer_Main = stringValue;
                                    IsValidEnd();
                                }
                            }

            Enter(SectionEnum.Block8);
                                // enterAddress and county are first assigned here and are
                                // reassigned later for each residence address. AddressOfBirth must
                                // be non-null, because its Country is read directly.
                                EnterAddress enterAddress = model.MainPerson.AddressOfBirth;
                                RouteEnter(p => p.model.MainPerson.AddressOfBirth, null);
                                CountyEntity county = enterAddress.Country;
                                // A null Country skips the whole birth-place block. In that case
                                // no country, entry-type or place entry is written for the birth
                                // address.
                                if (county != null)
                                {
                                    RouteEnter(p => p.model.MainPerson.AddressOfBirth.Country, null);
                                    Country cityCountry = county.SelectedItem;
                                    if (cityCountry != null)
                                    {
                                        // This country rule repeats for every address. When the
                                        // selected item's Code equals Country.AnyCode, the free
                                        // text in OtherCountry is written instead of the list
                                        // name; for example, such a selection with typed text in
                                        // OtherCountry writes the typed text. Code must be
                                        // non-null for the Equals call. A null SelectedItem writes
                                        // no country entry, but the resident and foreign branches
                                        // below still run.
                                        result.Country_Claimer_Birth = !cityCountry.Code.Equals(Country.AnyCode) ? cityCountry.Name : county.OtherCountry;//"РОССИЯ"
                                    }

                                    // для России
                                    if (county.IsResident)
                                    {
                                        // если ручной ввод
                                        if (enterAddress.IsManually.Value)
                                        {
                                            // IsManually is a nullable bool read through Value,
                                            // which throws InvalidOperationException when it holds
                                            // no value, so it must be set whenever IsResident is
                                            // true. Manual entry writes the local-address type and
                                            // then checks each part; the other mode writes only
                                            // the other type constant.
                                            result.TypeEnterAddress_Claimer_Birth = RequestModelCheckerConst.TypeEnterAddress_LocalAddress;// - ручной ввод
                                            RouteEnter(p => p.model.MainPerson.AddressOfBirth.LocalAddress, null);

                                            // isAddressComplete is computed once for the local
                                            // address and reused by every part below. The form
                                            // !isAddressComplete || IsValid(...) short-circuits:
                                            // for an incomplete address IsValid is never called
                                            // and the part is written as it is, even null or
                                            // empty. Only a complete address sends each part
                                            // through IsValid.
                                            var isAddressComplete = IsComplete(enterAddress.LocalAddress);

                                            // region and city are copied into locals because the
                                            // lambdas passed to IsValid capture them. The region
                                            // test looks at the city, and the city and settlement
                                            // tests look at the region.
                                            string region = enterAddress.LocalAddress.Region;
                                            string city = enterAddress.LocalAddress.City;

                                            RouteEnter(p => p.model.MainPerson.AddressOfBirth.LocalAddress.Region, null);
                                            stringValue = enterAddress.LocalAddress.Region;
                                            // For a complete address the region must pass IsValid
                                            // with an extra predicate that is true only when
                                            // KLADRCity.IsMagicCity(city) is false. For example,
                                            // if the city makes IsMagicCity return true, the
                                            // predicate given to IsValid is false for this region.
                                            if (!isAddressComplete || IsValid(stringValue, () => !KLADRCity.IsMagicCity(city)))
                                            {
                                                result.RegionName_Claimer_Birth = stringValue;//…Адрес_Места_Рождения_Регион_Код
                                                IsValidEnd();
                                            }

                                            RouteEnter(p => p.model.MainPerson.AddressOfBirth.LocalAddress.Raion, null);
                                            stringValue = enterAddress.LocalAddress.Raion;
                                            // The raion is only tested for non-empty and never
                                            // through IsValid. A complete address writes it only
                                            // when it has text; an incomplete address writes
                                            // whatever it holds.
                                            if (!isAddressComplete || !String.IsNullOrEmpty(stringValue))
                                            {
                                                result.DistrictName_Claimer_Birth = stringValue;//Адрес_Места_Рождения_Район_Код
                                                IsValidEnd();
                                            }

                                            RouteEnter(p => p.model.MainPerson.AddressOfBirth.LocalAddress.City, null);
                                            stringValue = enterAddress.LocalAddress.City;
                                            // City and settlement depend on each other. Whichever
                                            // one has an empty partner must pass IsValid with the
                                            // region predicate. When the partner is filled, the
                                            // field only has to be non-empty with a region that
                                            // IsMagicRegion rejects, and no IsValid call is made.
                                            // For example, in a complete address, City "A" with an
                                            // empty Settlement goes through IsValid, while City
                                            // "A" with Settlement "B" is written directly if the
                                            // region is not magic.
                                            if (String.IsNullOrEmpty(enterAddress.LocalAddress.Settlement))
                                            {
                                                if (!isAddressComplete || IsValid(stringValue, () => !KLADRRegion.IsMagicRegion(region)))
                                                {
                                                    result.CityName_Claimer_Birth = stringValue;//Адрес_Места_Рождения_Город_Код
                                                    IsValidEnd();
                                                }
                                            }
                                            else if (!isAddressComplete || (!String.IsNullOrEmpty(stringValue) && !KLADRRegion.IsMagicRegion(region)))
                                            {
                                                // This branch is reached only when Settlement is
                                                // non-empty. For a complete address with an empty
                                                // city or a magic region, nothing is written for the
                                                // city and IsValid is not called.
                                                result.CityName_Claimer_Birth = stringValue;//Адрес_Места_Рождения_Город_Код
                                                IsValidEnd();
                                            }

                                            RouteEnter(p => p.model.MainPerson.AddressOfBirth.LocalAddress.Settlement, null);
                                            stringValue = enterAddress.LocalAddress.Settlement;
                                            // This is the city rule with the roles swapped. An
                                            // empty City makes the settlement go through IsValid;
                                            // a filled City only requires a non-empty settlement
                                            // and a region that is not magic.
                                            if (String.IsNullOrEmpty(enterAddress.LocalAddress.City))
                                            {
                                                if (!isAddressComplete || IsValid(stringValue, () => !KLADRRegion.IsMagicRegion(region)))
                                                {
                                                    result.SettlementName_Claimer_Birth = stringValue;//Адрес_Места_Рождения_Населенный_Пункт_Код
                                                    IsValidEnd();
                                                }
                                            }
                                            else if (!isAddressComplete || (!String.IsNullOrEmpty(stringValue) && !KLADRRegion.IsMagicRegion(region)))
                                            {
                                                result.SettlementName_Claimer_Birth = stringValue;//Адрес_Места_Рождения_Населенный_Пункт_Код
                                                IsValidEnd();
                                            }
                                        }
                                        else
                                        {
                                            // Birth addresses entered the non-manual way get only
                                            // the entry type. No region, district, city or
                                            // settlement entry is written for them.
                                            result.TypeEnterAddress_Claimer_Birth = RequestModelCheckerConst.TypeEnterAddress_KLADR;//- с помощью кладр
                                        }
                                    }
                                    //для вне России
                                    else
                                    {
                                        // Outside the resident country, the birth place is a
                                        // single Russian-language string. It is written when the
                                        // foreign address is incomplete, or when the string passes
                                        // IsValid.
                                        result.TypeEnterAddress_Claimer_Birth = RequestModelCheckerConst.TypeEnterAddress_Foreign;//Тип ввода адреса - ручной

                                        RouteEnter(p => p.model.MainPerson.AddressOfBirth.ForeignAddress, null);

                                        // isAddressComplete here measures the foreign address
                                        // alone and does not depend on the local address. The same
                                        // short-circuit applies to the string below.
                                        var isAddressComplete = IsComplete(enterAddress.ForeignAddress);

                                        RouteEnter(p => p.model.MainPerson.AddressOfBirth.ForeignAddress.AddressStringRus, null);
                                        stringValue = enterAddress.ForeignAddress.AddressStringRus;
                                        if (!isAddressComplete || IsValid(stringValue))
                                        {
                                            result.PlaceBirth_Claimer_Rus = stringValue;//Место_Рождения_Адрес
                                            IsValidEnd();
                                        }
                                    }
                                }

            Enter(SectionEnum.Block5);
                                // The permanent residence is always processed. The temporary and
                                // actual residence blocks below depend on flags.
                                // AddressOfResidence and AddressOfPermanentResidence must both be
                                // non-null.
                                enterAddress = model.MainPerson.AddressOfResidence.AddressOfPermanentResidence;
                                RouteEnter(p=>p.model.MainPerson.AddressOfResidence.AddressOfPermanentResidence, null);
                                county = enterAddress.Country;
                                if (county != null)
                                {
                                    RouteEnter(p => p.model.MainPerson.AddressOfResidence.AddressOfPermanentResidence.Country, null);
                                    Country cityCountry = county.SelectedItem;
                                    if (cityCountry != null)
                                    {
                                        result.Country_Claimer_PermanentResidence = !cityCountry.Code.Equals(Country.AnyCode) ? cityCountry.Name : county.OtherCountry;//"РОССИЯ"
                                    }

                                    // для России
                                    if (county.IsResident)
                                    {
                                        // если ручной ввод
                                        if (enterAddress.IsManually.Value)
                                        {
                                            result.TypeEnterAddress_Claimer_PermanentResidence = RequestModelCheckerConst.TypeEnterAddress_LocalAddress;// - ручной ввод
                                            RouteEnter(p => p.model.MainPerson.AddressOfResidence.AddressOfPermanentResidence, null);
                                            // The same completeness short-circuit as for the birth
                                            // address applies here. The permanent residence adds a
                                            // street part after the settlement.
                                            var isAddressComplete = IsComplete(enterAddress.LocalAddress);

                                            string region = enterAddress.LocalAddress.Region;
                                            string city = enterAddress.LocalAddress.City;

                                            RouteEnter(p => p.model.MainPerson.AddressOfResidence.AddressOfPermanentResidence.LocalAddress.Region, null);
                                            stringValue = enterAddress.LocalAddress.Region;
                                            // The region test again captures the city local.
                                            // Changing City between the copy above and this test
                                            // would not affect the predicate.
                                            if (!isAddressComplete || IsValid(stringValue, () => !KLADRCity.IsMagicCity(city)))
                                            {
                                                result.RegionName_Claimer_PermanentResidence = stringValue;//Адрес_Места_Рождения_Регион_Код
                                                IsValidEnd();
                                            }

                                            RouteEnter(p => p.model.MainPerson.AddressOfResidence.AddressOfPermanentResidence.LocalAddress.Raion, null);
                                            stringValue = enterAddress.LocalAddress.Raion;
                                            if (!isAddressComplete || !String.IsNullOrEmpty(stringValue))
                                            {
                                                result.DistrictName_Claimer_PermanentResidence = stringValue;//Адрес_Места_Проживания_Район
                                                IsValidEnd();
                                            }

                                            RouteEnter(p => p.model.MainPerson.AddressOfResidence.AddressOfPermanentResidence.LocalAddress.City, null);
                                            stringValue = enterAddress.LocalAddress.City;
                                            // The city and settlement pair follows the same rule
                                            // as the birth address: only the field whose partner
                                            // is empty goes through IsValid.
                                            if (String.IsNullOrEmpty(enterAddress.LocalAddress.Settlement))
                                            {
                                                if (!isAddressComplete || IsValid(stringValue, () => !KLADRRegion.IsMagicRegion(region)))
                                                {
                                                    result.CityName_Claimer_PermanentResidence = stringValue;//Адрес_Места_Рождения_Город_Код
                                                    IsValidEnd();
                                                }
                                            }
                                            else if (!isAddressComplete || (!String.IsNullOrEmpty(stringValue) && !KLADRRegion.IsMagicRegion(region)))
                                            {
                                                result.CityName_Claimer_PermanentResidence = stringValue;//Адрес_Места_Рождения_Город_Код
                                                IsValidEnd();
                                            }

                                            RouteEnter(p => p.model.MainPerson.AddressOfResidence.AddressOfPermanentResidence.LocalAddress.Settlement, null);
                                            stringValue = enterAddress.LocalAddress.Settlement;
                                            if (String.IsNullOrEmpty(enterAddress.LocalAddress.City))
                                            {
                                                if (!isAddressComplete || IsValid(stringValue, () => !KLADRRegion.IsMagicRegion(region)))
                                                {
                                                    result.SettlementName_Claimer_PermanentResidence = stringValue;//Адрес_Места_Рождения_Населенный_Пункт_Код
                                                    IsValidEnd();
                                                }
                                            }
                                            else if (!isAddressComplete || (!String.IsNullOrEmpty(stringValue) && !KLADRRegion.IsMagicRegion(region)))
                                            {
                                                result.SettlementName_Claimer_PermanentResidence = stringValue;//Адрес_Места_Рождения_Населенный_Пункт_Код
                                                IsValidEnd();
                                            }

                                            RouteEnter(p => p.model.MainPerson.AddressOfResidence.AddressOfPermanentResidence.LocalAddress.Street, null);
                                            stringValue = enterAddress.LocalAddress.Street;
                                            // Like the raion, the street is only tested for
                                            // non-empty and is never passed to IsValid.
                                            if (!isAddressComplete || !String.IsNullOrEmpty(stringValue))
                                            {
                                                result.StreetName_Claimer_PermanentResidence = stringValue;//Адрес_Места_Рождения_Улица_Кадр
                                                IsValidEnd();
                                            }
                                        }
                                        else
                                        {
                                            // In the non-manual mode no parts are written here.
                                            // The house, building, apartment and postcode handling
                                            // below still runs, because it sits after this
                                            // if/else.
                                            result.TypeEnterAddress_Claimer_PermanentResidence = RequestModelCheckerConst.TypeEnterAddress_KLADR;//- с помощью кладр
                                        }

                                        // isResidenceAddressManual is true only when the address
                                        // was entered manually and LocalAddress.IsComplete is
                                        // true. It uses that property, not the IsComplete method
                                        // called above. When it is false, as in the non-manual
                                        // mode, every manually entered house, building or
                                        // apartment value is written as it is.
                                        var isResidenceAddressManual = (enterAddress.IsManually.Value && enterAddress.LocalAddress.IsComplete);
                                        // House, building and apartment are each handled only when
                                        // their own IsManually flag is set; otherwise no entry is
                                        // written for that part. When the address counts as manual
                                        // and the part fails IsValid, the entry is set to an empty
                                        // string instead of being left out. For example, a manual,
                                        // complete address whose house string fails the test gives
                                        // HouseName_Claimer_PermanentResidence = "".
                                        if (enterAddress.HouseEnitity.IsManually)
                                        {
                                            RouteEnter(p => p.model.MainPerson.AddressOfResidence.AddressOfPermanentResidence.HouseEnitity, null);
                                            stringValue = enterAddress.HouseEnitity.StringValue;
                                            if (!isResidenceAddressManual || IsValid(stringValue))
                                            {
                                                result.HouseName_Claimer_PermanentResidence = stringValue;//Адрес_Места_Проживания_Номер_Дома
                                                IsValidEnd();
                                            }
                                            else
                                                result.HouseName_Claimer_PermanentResidence = "";//Адрес_Места_Проживания_Номер_Дома
                                        }
                                        // The building follows the same rule as the house, with
                                        // its own IsManually flag and its own empty-string
                                        // fallback.
                                        if (enterAddress.BuildingEnitity.IsManually)
                                        {
                                            RouteEnter(p => p.model.MainPerson.AddressOfResidence.AddressOfPermanentResidence.BuildingEnitity, null);
                                            stringValue = enterAddress.BuildingEnitity.StringValue;
                                            if (!isResidenceAddressManual || IsValid(stringValue))
                                            {
                                                result.HousingName_Claimer_PermanentResidence = stringValue;//Адрес_Места_Проживания_Номер_Корпуса
                                                IsValidEnd();
                                            }
                                            else
                                                result.HousingName_Claimer_PermanentResidence = ""; //Адрес_Места_Проживания_Номер_Корпуса
                                        }
                                        // The apartment uses the same gate and fallback, and
                                        // writes ApartmentName_Claimer_PermanentResidence.
                                        if (enterAddress.AppartmentsEnitity.IsManually)
                                        {
                                            RouteEnter(p => p.model.MainPerson.AddressOfResidence.AddressOfPermanentResidence.AppartmentsEnitity, null);
                                            stringValue = enterAddress.AppartmentsEnitity.StringValue;
                                            if (!isResidenceAddressManual || IsValid(stringValue))
                                            {
                                                result.ApartmentName_Claimer_PermanentResidence = stringValue;//Адрес_Места_Проживания_Номер_Квартиры
                                            }
                                            else
                                                result.ApartmentName_Claimer_PermanentResidence = "";//Адрес_Места_Проживания_Номер_Квартиры
                                        }
                                        // The postcode always goes through IsValid, whatever the
                                        // completeness or entry mode, and it is left out when the
                                        // test fails.
                                        RouteEnter(p=>p.model.MainPerson.AddressOfResidence.AddressOfPermanentResidence.Postcode, null);
                                        stringValue = enterAddress.Postcode;
                                        if (IsValid(stringValue))
                                        {
                                            result.PostIndex_Claimer_PermanentResidence = stringValue;//Адрес_Места_Проживания_почтовый_индекс
                                            IsValidEnd();
                                        }
                                    }
                                    //для вне России
                                    else
                                    {
                                        // A foreign permanent residence fills two strings: the
                                        // Russian-language address and the address before
                                        // departure. These writes are not guarded by ContainsKey.
                                        // The temporary and actual blocks check for these names
                                        // and will not overwrite them.
                                        result.TypeEnterAddress_Claimer_PermanentResidence = RequestModelCheckerConst.TypeEnterAddress_Foreign;//Тип ввода адреса - ручной

                                        RouteEnter(p => p.model.MainPerson.AddressOfResidence.AddressOfPermanentResidence.ForeignAddress, null);

                                        // Completeness of the foreign address decides whether both
                                        // strings must pass IsValid. For an incomplete foreign
                                        // address, both are written as they are.
                                        var isAddressComplete = IsComplete(enterAddress.ForeignAddress);

                                        RouteEnter(p => p.model.MainPerson.AddressOfResidence.AddressOfPermanentResidence.ForeignAddress.AddressStringRus, null);
                                        stringValue = enterAddress.ForeignAddress.AddressStringRus;
                                        if (!isAddressComplete || IsValid(stringValue))
                                        {
                                            result.ResidenceAddress_Claimer_ForeignRus = stringValue;//Адрес_Проживания
                                            IsValidEnd();
                                        }

                                        RouteEnter(p => p.model.MainPerson.AddressOfResidence.AddressOfPermanentResidence.ForeignAddress.AddressBeforeDepartureString, null);
                                        stringValue = enterAddress.ForeignAddress.AddressBeforeDepartureString;
                                        if (!isAddressComplete || IsValid(stringValue))
                                        {
                                            result.ResidenceAddress_Claimer_BeforeDeparture = stringValue;//Адрес_Проживания
                                            IsValidEnd();
                                        }
                                    }
                                }

            //есть тимч. регистрация?
            if (model.MainPerson.AddressOfResidence.HasTemporaryResidenceAddress)
            {
                // The temporary residence is handled only when HasTemporaryResidenceAddress is
                // true. No Enter call comes before it, so the last section entered is still
                // Block5. The block repeats the permanent-residence logic but writes the
                // TemporaryResidence entries.
                enterAddress = model.MainPerson.AddressOfResidence.AddressOfTemporaryResidence;
                RouteEnter(p => p.model.MainPerson.AddressOfResidence.AddressOfTemporaryResidence, null);
                // county is reassigned from the temporary address, so a null Country here skips
                // only this block, whatever the permanent address held.
                county = enterAddress.Country;
                if (county != null)
                {
                    RouteEnter(p => p.model.MainPerson.AddressOfResidence.AddressOfTemporaryResidence.Country, null);
                    Country cityCountry = county.SelectedItem;
                    if (cityCountry != null)
                    {
                        result.Country_Claimer_TemporaryResidence = !cityCountry.Code.Equals(Country.AnyCode) ? cityCountry.Name : county.OtherCountry;//"РОССИЯ"
                    }

                    // для России
                    if (county.IsResident)
                    {
                        // если ручной ввод
                        if (enterAddress.IsManually.Value)
                        {
                            result.TypeEnterAddress_Claimer_TemporaryResidence = RequestModelCheckerConst.TypeEnterAddress_LocalAddress;// - ручной ввод
                            RouteEnter(p=>p.model.MainPerson.AddressOfResidence.AddressOfTemporaryResidence, null);

                            // The completeness flag is recomputed for the temporary local address
                            // and does not reuse the permanent one.
                            var isAddressComplete = IsComplete(enterAddress.LocalAddress);

                            string region = enterAddress.LocalAddress.Region;
                            string city = enterAddress.LocalAddress.City;

                            RouteEnter(p => p.model.MainPerson.AddressOfResidence.AddressOfTemporaryResidence.LocalAddress.Region, null);
                            stringValue = enterAddress.LocalAddress.Region;
                            if (!isAddressComplete || IsValid(stringValue, () => !KLADRCity.IsMagicCity(city)))
                            {
                                result.RegionName_Claimer_TemporaryResidence = stringValue;//…Адрес_Места_Рождения_Регион_Код
                                IsValidEnd();
                            }

                            RouteEnter(p => p.model.MainPerson.AddressOfResidence.AddressOfTemporaryResidence.LocalAddress.Raion, null);
                            stringValue = enterAddress.LocalAddress.Raion;
                            if (!isAddressComplete || !String.IsNullOrEmpty(stringValue))
                            {
                                result.DistrictName_Claimer_TemporaryResidence = stringValue;//Адрес_Места_Рождения_Район_Код
                                IsValidEnd();
                            }

                            RouteEnter(p => p.model.MainPerson.AddressOfResidence.AddressOfTemporaryResidence.LocalAddress.City, null);
                            stringValue = enterAddress.LocalAddress.City;
                            // The city and settlement interplay is the same as for the permanent
                            // residence: the empty partner decides which field needs IsValid.
                            if (String.IsNullOrEmpty(enterAddress.LocalAddress.Settlement))
                            {
                                if (!isAddressComplete || IsValid(stringValue, () => !KLADRRegion.IsMagicRegion(region)))
                                {
                                    result.CityName_Claimer_TemporaryResidence = stringValue;//Адрес_Места_Рождения_Город_Код
                                    IsValidEnd();
                                }
                            }
                            else if (!isAddressComplete || (!String.IsNullOrEmpty(stringValue) && !KLADRRegion.IsMagicRegion(region)))
                            {
                                result.CityName_Claimer_TemporaryResidence = stringValue;//Адрес_Места_Рождения_Город_Код
                                IsValidEnd();
                            }

                            RouteEnter(p => p.model.MainPerson.AddressOfResidence.AddressOfTemporaryResidence.LocalAddress.Settlement, null);
                            stringValue = enterAddress.LocalAddress.Settlement;
                            if (String.IsNullOrEmpty(enterAddress.LocalAddress.City))
                            {
                                if (!isAddressComplete || IsValid(stringValue, () => !KLADRRegion.IsMagicRegion(region)))
                                {
                                    result.SettlementName_Claimer_TemporaryResidence = stringValue;//Адрес_Места_Рождения_Населенный_Пункт_Код
                                    IsValidEnd();
                                }
                            }
                            else if (!isAddressComplete || (!String.IsNullOrEmpty(stringValue) && !KLADRRegion.IsMagicRegion(region)))
                            {
                                result.SettlementName_Claimer_TemporaryResidence = stringValue;//Адрес_Места_Рождения_Населенный_Пункт_Код
                                IsValidEnd();
                            }

                            RouteEnter(p => p.model.MainPerson.AddressOfResidence.AddressOfTemporaryResidence.LocalAddress.Street, null);
                            stringValue = enterAddress.LocalAddress.Street;
                            // The street needs only non-empty text when the address is complete.
                            if (!isAddressComplete || !String.IsNullOrEmpty(stringValue))
                            {
                                result.StreetName_Claimer_TemporaryResidence = stringValue;//Адрес_Места_Рождения_Улица_Кадр
                                IsValidEnd();
                            }
                        }
                        else
                        {
                            result.TypeEnterAddress_Claimer_TemporaryResidence = RequestModelCheckerConst.TypeEnterAddress_KLADR;//- с помощью кладр
                        }

                        // This value is recomputed from the temporary address. House, building and
                        // apartment are checked only when that address was entered manually and is
                        // complete; otherwise they are copied as they are.
                        var isResidenceAddressManual = (enterAddress.IsManually.Value && enterAddress.LocalAddress.IsComplete);
                        if (enterAddress.HouseEnitity.IsManually)
                        {
                            RouteEnter(p => p.model.MainPerson.AddressOfResidence.AddressOfTemporaryResidence.HouseEnitity, null);
                            stringValue = enterAddress.HouseEnitity.StringValue;
                            if (!isResidenceAddressManual || IsValid(stringValue))
                            {
                                result.HouseName_Claimer_TemporaryResidence = stringValue;//Адрес_Места_Проживания_Номер_Дома
                                IsValidEnd();
                            }
                            else
                                result.HouseName_Claimer_TemporaryResidence = ""; //Адрес_Места_Проживания_Номер_Дома
                        }
                        if (enterAddress.BuildingEnitity.IsManually)
                        {
                            RouteEnter(p => p.model.MainPerson.AddressOfResidence.AddressOfTemporaryResidence.BuildingEnitity, null);
                            stringValue = enterAddress.BuildingEnitity.StringValue;
                            if (!isResidenceAddressManual || IsValid(stringValue))
                            {
                                result.HousingName_Claimer_TemporaryResidence = stringValue;//Адрес_Места_Проживания_Номер_Корпуса
                                IsValidEnd();
                            }
                            else
                                result.HousingName_Claimer_TemporaryResidence = ""; //Адрес_Места_Проживания_Номер_Корпуса
                        }
                        if (enterAddress.AppartmentsEnitity.IsManually)
                        {
                            RouteEnter(p => p.model.MainPerson.AddressOfResidence.AddressOfTemporaryResidence.AppartmentsEnitity, null);
                            stringValue = enterAddress.AppartmentsEnitity.StringValue;
                            if (!isResidenceAddressManual || IsValid(stringValue))
                            {
                                result.ApartmentName_Claimer_TemporaryResidence = stringValue;//Адрес_Места_Проживания_Номер_Квартиры
                                IsValidEnd();
                            }
                            else
                                result.ApartmentName_Claimer_TemporaryResidence = "";//Адрес_Места_Проживания_Номер_Квартиры
                        }

                        // The temporary postcode must pass IsValid regardless of the entry mode.
                        RouteEnter(p=>p.model.MainPerson.AddressOfResidence.AddressOfTemporaryResidence.Postcode, null);
                        stringValue = enterAddress.Postcode;
                        if (IsValid(stringValue))
                        {
                            result.PostIndex_Claimer_TemporaryResidence = stringValue;//Адрес_Места_Проживания_почтовый_индекс
                            IsValidEnd();
                        }
                    }
                    //для вне России
                    else
                    {
                        result.TypeEnterAddress_Claimer_TemporaryResidence = RequestModelCheckerConst.TypeEnterAddress_Foreign;//Тип ввода адреса - ручной

                        RouteEnter(p => p.model.MainPerson.AddressOfResidence.AddressOfTemporaryResidence.ForeignAddress, null);

                        // The foreign completeness flag comes from the temporary address's own
                        // ForeignAddress.
                        var isAddressComplete = IsComplete(enterAddress.ForeignAddress);

                        // The request holds one foreign address pair, so the values an earlier
                        // residence wrote stay.
                        RouteEnter(p => p.model.MainPerson.AddressOfResidence.AddressOfTemporaryResidence.ForeignAddress.AddressStringRus, null);
                        stringValue = enterAddress.ForeignAddress.AddressStringRus;
                        if (!isAddressComplete || IsValid(stringValue))
                        {
                            // Here is a worked case. The permanent residence, being foreign, wrote
                            // ResidenceAddress_Claimer_ForeignRus = "A". A temporary value "B"
                            // that passes the test is dropped because the key already exists, but
                            // IsValidEnd is still called. If the permanent residence was domestic,
                            // the key is absent and "B" is written.
                            if (!result.Context.ContainsKey("ResidenceAddress_Claimer_ForeignRus"))
                                result.ResidenceAddress_Claimer_ForeignRus = stringValue;//Адрес_Проживания
                            IsValidEnd();
                        }

                        RouteEnter(p => p.model.MainPerson.AddressOfResidence.AddressOfTemporaryResidence.ForeignAddress.AddressBeforeDepartureString, null);
                        stringValue = enterAddress.ForeignAddress.AddressBeforeDepartureString;
                        if (!isAddressComplete || IsValid(stringValue))
                        {
                            // The address before departure follows the same first-writer rule,
                            // keyed on its own entry name.
                            if (!result.Context.ContainsKey("ResidenceAddress_Claimer_BeforeDeparture"))
                                result.ResidenceAddress_Claimer_BeforeDeparture = stringValue;//Адрес_Проживания
                            IsValidEnd();
                        }
                    }
                }
            }

            //есть фактическое проживание?
            if (model.MainPerson.AddressOfResidence.HasActualResidenceAddress)
            {
                // The actual residence is handled only when HasActualResidenceAddress is true, and
                // it runs after the temporary residence. It therefore fills the foreign pair only
                // when neither the permanent nor the temporary residence did.
                enterAddress = model.MainPerson.AddressOfResidence.AddressOfActualResidence;
                RouteEnter(p => p.model.MainPerson.AddressOfResidence.AddressOfActualResidence, null);
                county = enterAddress.Country;
                if (county != null)
                {
                    RouteEnter(p => p.model.MainPerson.AddressOfResidence.AddressOfActualResidence.Country, null);
                    Country cityCountry = county.SelectedItem;
                    if (cityCountry != null)
                    {
                        result.Country_Claimer_ActualResidence = !cityCountry.Code.Equals(Country.AnyCode) ? cityCountry.Name : county.OtherCountry;//"РОССИЯ"
                    }

                    // для России
                    if (county.IsResident)
                    {
                        // если ручной ввод
                        if (enterAddress.IsManually.Value)
                        {
                            result.TypeEnterAddress_Claimer_ActualResidence = RequestModelCheckerConst.TypeEnterAddress_LocalAddress;// - ручной ввод
                            RouteEnter(p=>p.model.MainPerson.AddressOfResidence.AddressOfActualResidence, null);

                            // The actual residence recomputes its own completeness flag and reuses
                            // the same region, city and settlement rules as the other residences.
                            var isAddressComplete = IsComplete(enterAddress.LocalAddress);

                            string region = enterAddress.LocalAddress.Region;
                            string city = enterAddress.LocalAddress.City;

                            RouteEnter(p => p.model.MainPerson.AddressOfResidence.AddressOfActualResidence.LocalAddress.Region, null);
                            stringValue = enterAddress.LocalAddress.Region;
                            if (!isAddressComplete || IsValid(stringValue, () => !KLADRCity.IsMagicCity(city)))
                            {
                                result.RegionName_Claimer_ActualResidence = stringValue;//…Адрес_Места_Рождения_Регион_Код
                                IsValidEnd();
                            }

                            RouteEnter(p => p.model.MainPerson.AddressOfResidence.AddressOfActualResidence.LocalAddress.Raion, null);
                            stringValue = enterAddress.LocalAddress.Raion;
                            if (!isAddressComplete || !String.IsNullOrEmpty(stringValue))
                            {
                                result.DistrictName_Claimer_ActualResidence = stringValue;//Адрес_Места_Рождения_Район_Код
                                IsValidEnd();
                            }

                            RouteEnter(p => p.model.MainPerson.AddressOfResidence.AddressOfActualResidence.LocalAddress.City, null);
                            stringValue = enterAddress.LocalAddress.City;
                            // As above, the city goes through IsValid only when the settlement of
                            // the actual address is empty.
                            if (String.IsNullOrEmpty(enterAddress.LocalAddress.Settlement))
                            {
                                if (!isAddressComplete || IsValid(stringValue, () => !KLADRRegion.IsMagicRegion(region)))
                                {
                                    result.CityName_Claimer_ActualResidence = stringValue;//Адрес_Места_Рождения_Город_Код
                                    IsValidEnd();
                                }
                            }
                            else if (!isAddressComplete || (!String.IsNullOrEmpty(stringValue) && !KLADRRegion.IsMagicRegion(region)))
                            {
                                result.CityName_Claimer_ActualResidence = stringValue;//Адрес_Места_Рождения_Город_Код
                                IsValidEnd();
                            }

                            RouteEnter(p => p.model.MainPerson.AddressOfResidence.AddressOfActualResidence.LocalAddress.Settlement, null);
                            stringValue = enterAddress.LocalAddress.Settlement;
                            if (String.IsNullOrEmpty(enterAddress.LocalAddress.City))
                            {
                                if (!isAddressComplete || IsValid(stringValue, () => !KLADRRegion.IsMagicRegion(region)))
                                {
                                    result.SettlementName_Claimer_ActualResidence = stringValue;//Адрес_Места_Рождения_Населенный_Пункт_Код
                                    IsValidEnd();
                                }
                            }
                            else if (!isAddressComplete || (!String.IsNullOrEmpty(stringValue) && !KLADRRegion.IsMagicRegion(region)))
                            {
                                result.SettlementName_Claimer_ActualResidence = stringValue;//Адрес_Места_Рождения_Населенный_Пункт_Код
                                IsValidEnd();
                            }

                            RouteEnter(p => p.model.MainPerson.AddressOfResidence.AddressOfActualResidence.LocalAddress.Street, null);
                            stringValue = enterAddress.LocalAddress.Street;
                            if (!isAddressComplete || !String.IsNullOrEmpty(stringValue))
                            {
                                result.StreetName_Claimer_ActualResidence = stringValue;//Адрес_Места_Рождения_Улица_Кадр
                                IsValidEnd();
                            }
                        }
                        else
                        {
                            result.TypeEnterAddress_Claimer_ActualResidence = RequestModelCheckerConst.TypeEnterAddress_KLADR;//- с помощью кладр
                        }

                        // For the actual residence, house, building and apartment are gated by
                        // this address's manual mode and its LocalAddress.IsComplete.
                        var isResidenceAddressManual = (enterAddress.IsManually.Value && enterAddress.LocalAddress.IsComplete);
                        if (enterAddress.HouseEnitity.IsManually)
                        {
                            RouteEnter(p => p.model.MainPerson.AddressOfResidence.AddressOfActualResidence.HouseEnitity, null);
                            stringValue = enterAddress.HouseEnitity.StringValue;
                            if (!isResidenceAddressManual || IsValid(stringValue))
                            {
                                result.HouseName_Claimer_ActualResidence = stringValue;//Адрес_Места_Проживания_Номер_Дома
                                IsValidEnd();
                            }
                            else
                                result.HouseName_Claimer_ActualResidence = ""; //Адрес_Места_Проживания_Номер_Дома
                        }
                        if (enterAddress.BuildingEnitity.IsManually)
                        {
                            RouteEnter(p => p.model.MainPerson.AddressOfResidence.AddressOfActualResidence.BuildingEnitity, null);
                            stringValue = enterAddress.BuildingEnitity.StringValue;
                            if (!isResidenceAddressManual || IsValid(stringValue))
                            {
                                result.HousingName_Claimer_ActualResidence = stringValue;//Адрес_Места_Проживания_Номер_Корпуса
                                IsValidEnd();
                            }
                            else
                                result.HousingName_Claimer_ActualResidence = ""; //Адрес_Места_Проживания_Номер_Корпуса
                        }
                        if (enterAddress.AppartmentsEnitity.IsManually)
                        {
                            RouteEnter(p => p.model.MainPerson.AddressOfResidence.AddressOfActualResidence.AppartmentsEnitity, null);
                            stringValue = enterAddress.AppartmentsEnitity.StringValue;
                            if (!isResidenceAddressManual || IsValid(stringValue))
                            {
                                result.ApartmentName_Claimer_ActualResidence = stringValue;//Адрес_Места_Проживания_Номер_Квартиры
                                IsValidEnd();
                            }
                            else
                                result.ApartmentName_Claimer_ActualResidence = "";//Адрес_Места_Проживания_Номер_Квартиры
                        }
                        RouteEnter(p => p.model.MainPerson.AddressOfResidence.AddressOfActualResidence.Postcode, null);
                        stringValue = enterAddress.Postcode;
                        // The actual residence postcode, like the others, is written only after it
                        // passes IsValid.
                        if (IsValid(stringValue))
                        {
                            result.PostIndex_Claimer_ActualResidence = stringValue;//Адрес_Места_Проживания_почтовый_индекс
                            IsValidEnd();
                        }
                    }
                    //для вне России
                    else
                    {
                        result.TypeEnterAddress_Claimer_ActualResidence = RequestModelCheckerConst.TypeEnterAddress_Foreign;//Тип ввода адреса - ручной

                        RouteEnter(p => p.model.MainPerson.AddressOfResidence.AddressOfActualResidence.ForeignAddress, null);

                        var isAddressComplete = IsComplete(enterAddress.ForeignAddress);

                        // The request holds one foreign address pair, so the values an earlier
                        // residence wrote stay.
                        RouteEnter(p => p.model.MainPerson.AddressOfResidence.AddressOfActualResidence.ForeignAddress.AddressStringRus, null);
                        stringValue = enterAddress.ForeignAddress.AddressStringRus;
                        if (!isAddressComplete || IsValid(stringValue))
                        {
                            // For example, with a domestic permanent residence, a foreign
                            // temporary residence "B" and a foreign actual residence "C", the
                            // entry ends up holding "B".
                            if (!result.Context.ContainsKey("ResidenceAddress_Claimer_ForeignRus"))
                                result.ResidenceAddress_Claimer_ForeignRus = stringValue;//Адрес_Проживания
                            IsValidEnd();
                        }

                        RouteEnter(p => p.model.MainPerson.AddressOfResidence.AddressOfActualResidence.ForeignAddress.AddressBeforeDepartureString, null);
                        stringValue = enterAddress.ForeignAddress.AddressBeforeDepartureString;
                        if (!isAddressComplete || IsValid(stringValue))
                        {
                            if (!result.Context.ContainsKey("ResidenceAddress_Claimer_BeforeDeparture"))
                                result.ResidenceAddress_Claimer_BeforeDeparture = stringValue;//Адрес_Проживания
                            IsValidEnd();
                        }
                    }
                }
            }

            //теперь по документам
            Enter(SectionEnum.Block7);
                // DocType is routed and then tested for null. Without a document type, no
                // identity-document entry is written.
                RouteEnter(p=>p.model.MainPerson.MainDocument.DocType, null);
                var documentEntity = model.MainPerson.MainDocument.DocType;
                if (documentEntity != null)
                {
                    result.DocumentName_Claimer_Identification = documentEntity.Name;//Вид_Удостоверения_Личности
                    // Passport fields are written only when IsPassport is set and the Passport
                    // object exists. None of them goes through IsValid. Series, number, issuer and
                    // division code are copied as they are, and may be null. The issue date is
                    // formatted with Format.DateFormat.
                    if (model.MainPerson.MainDocument.IsPassport && model.MainPerson.MainDocument.Passport != null)
                    {
                        RouteEnter(p=>p.model.MainPerson.MainDocument.Passport, null);
                        IsValidEnd();
                        Passport document = model.MainPerson.MainDocument.Passport;
                        result.DocumentSeries_Claimer_Identification = document.Series;//Серия_Документа
                        result.DocumentNumber_Claimer_Identification = document.Number;//Номер_Документа
                        result.DocumentIssueDate_Claimer_Identification = document.IssueDate.ToString(Format.DateFormat);//Дата_Выдачи
                        result.DocumentIssueWho_Claimer_Identification = document.IssuedBy;//Выдан
                        result.DocumentDivCode_Claimer_Identification = document.DivCode;// Код подразделения
                    }
                }

            Enter(SectionEnum.Block6);
                    RouteEnter(p=>p.model.MainPerson.PhoneNumber, null);
                    // Phone and e-mail are optional. Each is written only when non-empty, with no
                    // IsValid call, so any non-empty text is copied as it is.
                    stringValue = model.MainPerson.PhoneNumber;
                    if (!String.IsNullOrEmpty(stringValue))
                    {
                        result.PhoneNumber_Claimer_General = stringValue;//Телефон
                        IsValidEnd();
                    }

                    RouteEnter(p=>p.model.MainPerson.EMailAddress, null);
                    stringValue = model.MainPerson.EMailAddress;
                    if (!String.IsNullOrEmpty(stringValue))
                    {
                        result.EMail_Claimer_General = stringValue;//адрес эл.почты
                        IsValidEnd();
                    }

            Enter(SectionEnum.Block9);
                RouteEnter(p=>p.model.MainPerson.IsWorker, null);
                // The worker entry starts as the not-worker constant and is always written.
                result.QualifyingInformation_Claimer = RequestModelCheckerConst.IsntWorker;
                if (model.MainPerson.IsWorker)
                    result.QualifyingInformation_Claimer = RequestModelCheckerConst.IsWorker;


            Enter(SectionEnum.Block11);
                            RouteEnter(p=>p.model.MainPerson.PensionKindGranting, null);
                            // The enum is cast to int, so the entry holds the combined numeric
                            // flag value. For example, if flags with values 1 and 4 were both set,
                            // 5 would be written.
                            result.PensionKind_Granting = (int)model.MainPerson.PensionKindGranting;//вид пенсии

                            // PensionKindGranting is tested as a set of flags. This holds for any
                            // combination that includes По_старости_как_дальневосточник.
                            // ConsiderAsPartOfPension is written only then, and is absent
                            // otherwise.
                            if ((model.MainPerson.PensionKindGranting & PensionKindGrantingEnum.По_старости_как_дальневосточник) == PensionKindGrantingEnum.По_старости_как_дальневосточник)
                            {
                                // Inside this branch the entry starts as IsntConsider and switches
                                // to IsConsider when ConsiderAsPartOfPension is true.
                                result.ConsiderAsPartOfPension = RequestModelCheckerConst.IsntConsider;//засчитывается ли
                                if (model.MainPerson.ConsiderAsPartOfPension)
                                    result.ConsiderAsPartOfPension = RequestModelCheckerConst.IsConsider;

                            }

                            // This needs both the По_инвалидности_военнослужащего_или_члена_его_семьи bit and a selection.
                            // If the bit is set and nothing is selected, Pension_Granting stays
                            // unset.
                            if ((model.MainPerson.PensionKindGranting & PensionKindGrantingEnum.По_инвалидности_военнослужащего_или_члена_его_семьи) == PensionKindGrantingEnum.По_инвалидности_военнослужащего_или_члена_его_семьи
                                && model.MainPerson.SelectedPensionGranting != null)
                            {
                                // The entry holds the Name of the selected pension granting item,
                                // not its code.
                                result.Pension_Granting = model.MainPerson.SelectedPensionGranting.Name;//вид пенсии
                            }

            Enter(SectionEnum.Block12);
                RouteEnter(p=>p.model.MainPerson.WasPensionGrantingOld, null);
                // This entry is always written, as WasntPension or WasPension.
                result.Pension_Granting_Old = RequestModelCheckerConst.WasntPension;//ранее вид пенсии «Пенсия по инвалидности вследствие профессионального заболевания» был назначен
                if (model.MainPerson.WasPensionGrantingOld)
                    result.Pension_Granting_Old = RequestModelCheckerConst.WasPension;

            Enter(SectionEnum.None);
                RouteEnter(p => p.model.MainPerson.ConsentOnPensionGroupRecalculate, null);
                // Both recalculation entries are always written. Each starts as Disable and
                // switches to Enable on its own model flag.
                result.Pension_Group_Recalculate = RequestModelCheckerConst.Disable;//согласен с перерасчетом группы
                if (model.MainPerson.ConsentOnPensionGroupRecalculate)
                    result.Pension_Group_Recalculate = RequestModelCheckerConst.Enable;

                RouteEnter(p => p.model.MainPerson.PleasePensionFSDRecalculate, null);
                result.Pension_FSD_Recalculate = RequestModelCheckerConst.Disable;//просит перерасчет учитывая иностранные периоды
                if (model.MainPerson.PleasePensionFSDRecalculate)
                    result.Pension_FSD_Recalculate = RequestModelCheckerConst.Enable;

            Enter(SectionEnum.Block10);
                RouteEnter(p=>p.model.MainPerson.ThereAreDependents, null);
                // The dependents status is always written. The count is written only when
                // ThereAreDependents is true and a selection exists, and it takes the selected
                // item's Name.
                result.Dependents_Claimer_Status = RequestModelCheckerConst.No;
                if (model.MainPerson.ThereAreDependents)
                {
                    result.Dependents_Claimer_Status = RequestModelCheckerConst.Yes;
                    RouteEnter(p=>p.model.MainPerson.SelectedDependentFromClaimer, null);
                    if (model.MainPerson.SelectedDependentFromClaimer != null)
                        result.Dependents_Claimer_Count = model.MainPerson.SelectedDependentFromClaimer.Name;
                }

            Enter(SectionEnum.OK_21);
                // When Deliver is false, only the None delivery type is written. Delivery is not
                // read at all then, so it may be null in that case.
                if (!model.Deliver)
                {
                    result.Type_Statement_Of_Delivery = RequestModelCheckerConst.Type_Statement_Of_Delivery_None;
                }
                else
                {
                    Enter(SectionEnum.OK_21);
                        RouteEnter(p => p.model.Delivery, null);
                        // The three delivery kinds are tested in order: credit institution,
                        // federal postal service, then other organizations. Only the first flag
                        // that is true is used. If none is set, Type_Statement_Of_Delivery is not
                        // written.
                        if (model.Delivery.ShowCreditInstitution)
                        {
                            RouteEnter(p=>p.model.Delivery.CreditInstitution, null);
                            result.Type_Statement_Of_Delivery = RequestModelCheckerConst.Type_Statement_Of_Delivery_CreditInstitution;

                            RouteEnter(p=>p.model.Delivery.CreditInstitution.BankName, null);
                            // The bank name, recipient, account number and corresponding account
                            // must each pass IsValid. Any that fails is simply left out.
                            stringValue = model.Delivery.CreditInstitution.BankName;
                            if (IsValid(stringValue))
                            {
                                result.Statement_Of_Delivery_BankName = stringValue;
                                IsValidEnd();
                            }

                            RouteEnter(p=>p.model.Delivery.CreditInstitution.Recipient, null);
                            stringValue = model.Delivery.CreditInstitution.Recipient;
                            if (IsValid(stringValue))
                            {
                                result.Statement_Of_Delivery_Recipient = stringValue;
                                IsValidEnd();
                            }

                            RouteEnter(p=>p.model.Delivery.CreditInstitution.AccountNumber, null);
                            stringValue = model.Delivery.CreditInstitution.AccountNumber;
                            if (IsValid(stringValue))
                            {
                                result.Statement_Of_Delivery_AccountNumber = stringValue;
                                IsValidEnd();
                            }

                            RouteEnter(p=>p.model.Delivery.CreditInstitution.CorrespondingAccount, null);
                            stringValue = model.Delivery.CreditInstitution.CorrespondingAccount;
                            if (IsValid(stringValue))
                            {
                                result.Statement_Of_Delivery_CorrespondingAccount = stringValue;
                                IsValidEnd();
                            }

                            RouteEnter(p=>p.model.Delivery.CreditInstitution.BIK, null);
                            stringValue = model.Delivery.CreditInstitution.BIK;
                            // BIK, INN, KPP and OKPO are tested only for non-empty text and never
                            // through IsValid, so any non-empty value is copied.
                            if (!String.IsNullOrEmpty(stringValue))
                            {
                                result.Statement_Of_Delivery_BIK = stringValue;
                                IsValidEnd();
                            }

                            RouteEnter(p=>p.model.Delivery.CreditInstitution.INN, null);
                            stringValue = model.Delivery.CreditInstitution.INN;
                            if (!String.IsNullOrEmpty(stringValue))
                            {
                                result.Statement_Of_Delivery_INN = stringValue;
                                IsValidEnd();
                            }

                            RouteEnter(p=>p.model.Delivery.CreditInstitution.KPP, null);
                            stringValue = model.Delivery.CreditInstitution.KPP;
                            if (!String.IsNullOrEmpty(stringValue))
                            {
                                result.Statement_Of_Delivery_KPP = stringValue;
                                IsValidEnd();
                            }

                            RouteEnter(p=>p.model.Delivery.CreditInstitution.OKPO, null);
                            stringValue = model.Delivery.CreditInstitution.OKPO;
                            if (!String.IsNullOrEmpty(stringValue))
                            {
                                result.Statement_Of_Delivery_OKPO = stringValue;
                                IsValidEnd();
                            }
                        }
                        else if (model.Delivery.ShowFederalPostalService)
                        {
                            RouteEnter(p=>p.model.Delivery.FederalPostalService, null);
                            result.Type_Statement_Of_Delivery = RequestModelCheckerConst.Type_Statement_Of_Delivery_FederalPostalService;
                            // TypePension is cast to int and written without a test, before the
                            // address is checked.
                            result.Statement_Of_Delivery_TypePension = (int)model.Delivery.FederalPostalService.TypePension;
                            RouteEnter(p=>p.model.Delivery.FederalPostalService.FullAddress, null);
                            stringValue = model.Delivery.FederalPostalService.FullAddress;
                            if (IsValid(stringValue))
                            {
                                // The postal service and other organizations branches both write
                                // Statement_Of_Delivery_FullAddress. Only one branch runs per
                                // call, so the two never compete.
                                result.Statement_Of_Delivery_FullAddress = stringValue;
                                IsValidEnd();
                            }
                        }
                        else if (model.Delivery.ShowOtherOrganizations)
                        {
                            RouteEnter(p=>p.model.Delivery.OtherOrganizations, null);
                            result.Type_Statement_Of_Delivery = RequestModelCheckerConst.Type_Statement_Of_Delivery_OtherOrganizations;

                            RouteEnter(p=>p.model.Delivery.OtherOrganizations.Name, null);
                            stringValue = model.Delivery.OtherOrganizations.Name;
                            if (IsValid(stringValue))
                            {
                                result.Statement_Of_Delivery_OrgName = stringValue;
                                IsValidEnd();
                            }

                            RouteEnter(p=>p.model.Delivery.OtherOrganizations.FullAddress, null);
                            stringValue = model.Delivery.OtherOrganizations.FullAddress;
                            if (IsValid(stringValue))
                            {
                                result.Statement_Of_Delivery_FullAddress = stringValue;
                                IsValidEnd();
                            }
                        }
                }

            // result is returned whatever the outcome of the IsValid calls. In this context, a
            // failed test shows up only as a missing entry.
            return result;
        }
    }
}
