/*
 * Holds fixed reference lists in memory and builds them once, when the single shared instance is
 * created: countries, documents, claim types, pension grantings, dependent counts, citizenships,
 * delegate categories and scan document types. The private constructor calls Init, and Init fills
 * one dictionary that maps each concrete entity type to a list of IEntity in insertion order.
 * Callers reach the data through Instance with one of three lookups. The first returns a typed
 * copy of a list. The second returns a dictionary keyed by a named public property. The third
 * returns a dictionary of lists grouped by that property. The two keyed lookups read the property
 * by reflection and report how many duplicate keys they overwrote through a shared static counter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Legacy.Request.Storage.Entities;
using NLog;
using UniversalQuery.LocalData.Entities;

namespace Legacy.Request.Storage
{
    /// <summary>
    /// The constructor is private, so Instance is the only way in. Nothing outside Init adds to the
    /// tables, so their contents are fixed once construction ends.
    /// </summary>
    public class RamStorage
    {
        private const bool CreateCsv = false;
        private static readonly NLog.Logger Log = NLog.LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Static field initializers run in textual order, so Log is set before this constructor
        /// runs and copies it into _log. If this line moved above Log, _log would be null.
        /// </summary>
        private static readonly RamStorage m_instance = new RamStorage();
        /// <summary>
        /// Instance copy of the class logger, assigned in the constructor.
        /// </summary>
        private readonly Logger _log;
        /// <summary>
        /// Each key is an exact concrete type, such as typeof(Country). Dictionary.Add throws on a
        /// repeated key, so a second Init method for the same type would fail during type
        /// initialization. The first use of Instance would then throw TypeInitializationException.
        /// </summary>
        private readonly Dictionary<Type, List<IEntity>> _tables;
        /// <summary>
        /// Read by the single-value keyed TryGet. When true, a later entity with an already-seen
        /// key replaces the earlier one and the replacement is counted. When false, the lookup
        /// returns false instead. The field is static, so a change affects every caller.
        /// </summary>
        public static volatile bool IgnoreDuplicateKeysWhenSorting = true;// подавлять ошибки при дубликатах ключей
        /// <summary>
        /// Reset to zero at the start of each keyed lookup and raised once per overwritten key. It
        /// therefore reflects only the most recent call; TryGetByGroup resets it and never raises
        /// it.
        /// </summary>
        public static volatile int m_ignoreDuplicateKeysCount = 0;

        /// <summary>
        /// Accessing this triggers type initialization on first use, which builds every table
        /// before the value is returned.
        /// </summary>
        public static RamStorage Instance
        {
            get { return m_instance; }
        }

        private RamStorage()
        {
            _log = Log;
            // Must be created before Init, because each Init method adds its list to this
            // dictionary.
            _tables = new Dictionary<Type, List<IEntity>>();
            Init();
        }

        /// <summary>
        /// Each call adds a separate type key, so their relative order does not change the result.
        /// Within each list, the order of Add calls is the order that TryGet returns and that
        /// grouping preserves.
        /// </summary>
        private void Init()
        {
            InitCountries();
            InitDocuments();
            InitClaimTypeCollection();
            InitPensionGrantingCollection();
            InitDependentFromClaimerCollection();
            InitCitizenshipCollection();
            InitCategoryDelegateTypeCollection();
            InitScanDocumentTypes();
        }

        /// <summary>
        /// Six entries with two-letter codes. The Russian Federation code and the Other entry come
        /// from Country members rather than literals.
        /// </summary>
        private void InitCountries()
        {
            List<IEntity> entities = new List<IEntity>();
            entities.Add(new Country {Code = Country.RussianFederationCode, Name = "Российская Федерация"});
            entities.Add(new Country {Code = "BY", Name = "Беларусь"});
            entities.Add(new Country {Code = "UA", Name = "Украина"});
            entities.Add(new Country {Code = "GE", Name = "Грузия"});
            entities.Add(new Country {Code = "AZ", Name = "Азербайджан"});
            entities.Add(Country.Other);
            _tables.Add(typeof (Country), entities);
        }


        /// <summary>
        /// A single entry whose code comes from Document.PassportCode.
        /// </summary>
        private void InitDocuments()
        {
            List<IEntity> result = new List<IEntity>();
            result.Add(new Document {Code = Document.PassportCode, Name = "Паспорт РФ"});
            _tables.Add(typeof (Document), result);
        }

        /// <summary>
        /// A single entry; only Name is set here, so any other key property keeps whatever value
        /// ClaimType gives it by default.
        /// </summary>
        private void InitClaimTypeCollection()
        {
            List<IEntity> result = new List<IEntity>();
            result.Add(new ClaimType {Name = ClaimType.Self});
            _tables.Add(typeof (ClaimType), result);
        }

        /// <summary>
        /// Fifteen entries whose codes are zero-padded strings, such as "001" and "015". A keyed
        /// lookup on Code must use the padded form, because "1" would not match "001". Six codes
        /// come from PensionGranting constants.
        /// </summary>
        private void InitPensionGrantingCollection()
        {
            List<IEntity> result = new List<IEntity>();
            result.Add(new PensionGranting {Code = "001", Name = "Пенсию за выслугу лет"});
            result.Add(new PensionGranting
                               {Code = PensionGranting.Retirement_Pension_Code, Name = "Страховую пенсию по старости"});
            result.Add(new PensionGranting
                               {
                                   Code = PensionGranting.Disability_Pension_Code,
                                   Name = "Страховую пенсию по инвалидности"
                               });
            result.Add(new PensionGranting
                               {
                                   Code = PensionGranting.Survivor_Pension_Code,
                                   Name = "Страховую пенсию по случаю потере кормильца"
                               });
            result.Add(new PensionGranting
                               {
                                   Code = PensionGranting.Social_Invalidity_Pension_Code,
                                   Name = "Социальную пенсию по инвалидности"
                               });
            result.Add(new PensionGranting
                               {
                                   Code = PensionGranting.Social_Pension_Survivor_Pension_Code,
                                   Name = "Социальную пенсию по случаю потере кормильца"
                               });
            result.Add(new PensionGranting
                               {
                                   Code = PensionGranting.Social_Pension_For_Old_Age_Code,
                                   Name = "Социальную пенсию по старости"
                               });
            result.Add(new PensionGranting {Code = "008", Name = "Страховую пенсию по старости за исключением фиксированной выплаты к страховой пенсии по старости"});
            result.Add(new PensionGranting {Code = "009", Name = "Долю страховой пенсии по старости"});
            result.Add(new PensionGranting {Code = "010", Name = "Пенсию по инвалидности и страховую пенсию по старости"});
            result.Add(new PensionGranting {Code = "011", Name = "Пенсию по случаю потере кормильца и страховую пенсию по старости"});
            result.Add(new PensionGranting {Code = "012", Name = "Пенсию по случаю потере кормильца и социальную пенсию"});
            result.Add(new PensionGranting {Code = "013", Name = "Пенсию по случаю потере кормильца и пенсию по старости"});
            result.Add(new PensionGranting {Code = "014", Name = "Пенсию по случаю потере кормильца и страховую пенсию по инвалидности"});
            result.Add(new PensionGranting {Code = "015", Name = "Пенсию по случаю потере кормильца и пенсию за выслугу лет"});
            _tables.Add(typeof (PensionGranting), result);
        }

        /// <summary>
        /// Twenty-one entries: the NoneCode entry plus codes "1" to "20" as unpadded strings, each
        /// named by its number in words.
        /// </summary>
        private void InitDependentFromClaimerCollection()
        {
            List<IEntity> result = new List<IEntity>();
            result.Add(new DependentFromClaimer {Code = DependentFromClaimer.NoneCode, Name = "Нет"});
            result.Add(new DependentFromClaimer {Code = "1", Name = "Один"});
            result.Add(new DependentFromClaimer {Code = "2", Name = "Два"});
            result.Add(new DependentFromClaimer {Code = "3", Name = "Три"});
            result.Add(new DependentFromClaimer {Code = "4", Name = "Четыре"});
            result.Add(new DependentFromClaimer {Code = "5", Name = "Пять"});
            result.Add(new DependentFromClaimer {Code = "6", Name = "Шесть"});
            result.Add(new DependentFromClaimer {Code = "7", Name = "Семь"});
            result.Add(new DependentFromClaimer {Code = "8", Name = "Восемь"});
            result.Add(new DependentFromClaimer {Code = "9", Name = "Девять"});
            result.Add(new DependentFromClaimer {Code = "10", Name = "Десять"});
            result.Add(new DependentFromClaimer {Code = "11", Name = "Одиннадцать"});
            result.Add(new DependentFromClaimer {Code = "12", Name = "Двенадцать"});
            result.Add(new DependentFromClaimer {Code = "13", Name = "Тринадцать"});
            result.Add(new DependentFromClaimer {Code = "14", Name = "Четырнадцать"});
            result.Add(new DependentFromClaimer {Code = "15", Name = "Пятнадцать"});
            result.Add(new DependentFromClaimer {Code = "16", Name = "Шестнадцать"});
            result.Add(new DependentFromClaimer {Code = "17", Name = "Семнадцать"});
            result.Add(new DependentFromClaimer {Code = "18", Name = "Восемнадцать"});
            result.Add(new DependentFromClaimer {Code = "19", Name = "Девятнадцать"});
            result.Add(new DependentFromClaimer {Code = "20", Name = "Двадцать"});
            _tables.Add(typeof (DependentFromClaimer), result);
        }

        /// <summary>
        /// Five entries with three-letter codes, unlike the two-letter codes used for Country
        /// above. A country code cannot be used directly as a citizenship key.
        /// </summary>
        private void InitCitizenshipCollection()
        {
            List<IEntity> result = new List<IEntity>();
            result.Add(new Citizenship
                               {Code = Citizenship.RussianFederationCode, Name = Citizenship.RussianFederationName});
            result.Add(new Citizenship {Code = "UKR", Name = "Украина"});
            result.Add(new Citizenship {Code = "BLR", Name = "Беларусь"});
            result.Add(new Citizenship {Code = "GEO", Name = "Грузия"});
            result.Add(new Citizenship {Code = "AZE", Name = "Азербайджан"});
            _tables.Add(typeof (Citizenship), result);
        }

        /// <summary>
        /// Three entries; the middle code comes from CategoryDelegateType.OrganizationCode, the
        /// others are the literals "1" and "3".
        /// </summary>
        private void InitCategoryDelegateTypeCollection()
        {
            List<IEntity> result = new List<IEntity>();
            result.Add(
                new CategoryDelegateType{Code="1", Name = "Законный представитель несовершеннолетнего или недееспособного лица"});
            result.Add(new CategoryDelegateType
                               {
                                   Code = CategoryDelegateType.OrganizationCode,
                                   Name = "Организация, на которую возложено исполнение обязанностей опекуна или попечителя"
                               });
            result.Add(new CategoryDelegateType{Code="3", Name = "Доверенное лицо"});
            _tables.Add(typeof (CategoryDelegateType), result);
        }

        /// <summary>
        /// Each scan type carries Code, Name, Mask and Priority, and some also set IsITU. The list
        /// is not ordered by Priority: for example, "365" at 20 follows entries at 30, and "62" at
        /// 50 precedes MilitaryID at 30. A caller that needs priority order must sort. Codes mix
        /// constants, numeric strings and the letter "C". If a constant equals one of the literals,
        /// a keyed lookup on Code would take the duplicate path.
        /// </summary>
        private void InitScanDocumentTypes()
        {
            List<IEntity> result = new List<IEntity>();
            result.Add(new ScanDocumentType
                               {
                                   Code = ScanDocumentType.ClaimScan,
                                   Name = "Заявление о назначении пенсии",
                                   Mask = "ЗаявлениеОНазначенииПенсии",
                                   Priority = 5,
                                       
                               });
            result.Add(new ScanDocumentType
                               {
                                   Code = ScanDocumentType.StatementAboutDeliveryOfPensionScan,
                                   Name = "Заявление о доставке пенсии",
                                   Mask = "ЗаявлениеОДоставкеПенсии",
                                   Priority = 5
                               });
            result.Add(new ScanDocumentType
            {
                Code = ScanDocumentType.ConsentToProcessingOfPersonalData,
                Name = "Согласие на обработку персональных данных",
                Mask = "СогласиеНаОбработкуПерсональныхДанных",
                Priority = 5
            });
            result.Add(new ScanDocumentType
                               {
                                   Code = ScanDocumentType.PassportCode,
                                   Name = "Паспорт",
                                   Mask = "Паспорт",
                                   Priority = 10
                               });
            result.Add(new ScanDocumentType
                               {
                                   Code = ScanDocumentType.SnilsCode,
                                   Name = "Страховое свидетельство",
                                   Mask = "СтраховоеСвидетельство",
                                   Priority = 10
                               });
            result.Add(new ScanDocumentType
                               {
                                   Code = ScanDocumentType.WorkBookCode,
                                   Name = "Трудовая книжка",
                                   Mask = "ТрудоваяКнижка",
                                   Priority = 20
                               });
            result.Add(new ScanDocumentType
                               {
                                   Code = "10", Name = "Справка о стаже от страхователя",
                                   Mask = "СправкаОСтажеОтСтрахователя",
                                   Priority = 20
                               });
            result.Add(new ScanDocumentType
                               {
                                   Code = "53",
                                   Name = "Справка о правопреемственности предприятия",
                                   Mask = "Справкаоправопреемственностипредприятия",
                                   Priority = 20
                               });
            result.Add(new ScanDocumentType
                               {
                                   Code = "316",
                                   Name = "Справка архивного учреждения",
                                   Mask = "СправкаАрхивногоУчреждения",
                                   Priority = 20
                               });
            result.Add(new ScanDocumentType
                               {
                                   Code = "118",
                                   Name = "Договор гражданско-правового характера",
                                   Mask = "ДоговорГражданско-ПравовогоХарактера",
                                   Priority = 20
                               });
            result.Add(new ScanDocumentType { Code = "337", Name = "Справка о периоде проживания за границей", Mask = "СправкаОПериодеПроживанияЗаГраницей", Priority = 20 });
            result.Add(new ScanDocumentType { Code = "338", Name = "Справка о периоде проживания супругов военнослужащих", Mask = "СправкаОПериодеПроживанияСупруговВоеннослужащих", Priority=20});
            result.Add(new ScanDocumentType { Code = "131", Name = "Документ налогового органа об освобождении от уплаты обязательных платежей", Mask = "ДокументНалоговогоОрганаОбОсвобожденииОтУплатыОбязательныхПлатежей", Priority=20});
            result.Add(new ScanDocumentType { Code = "132", Name = "Документ налогового органа об уплате ЕСН", Mask = "ДокументНалоговогоОрганаОбУплатеЕсн", Priority=20});
            result.Add(new ScanDocumentType { Code = "137", Name = "Документ о произошедшем стихийном бедствии", Mask = "ДокументОПроизошедшемСтихийномБедствии", Priority = 20 });
            result.Add(new ScanDocumentType { Code = "336", Name = "Справка о не сохранности архива", Mask = "СправкаОНесохранностиАрхива", Priority=20});
            result.Add(new ScanDocumentType
                               {
                                   Code = ScanDocumentType.CertificateOfMarriageCode,
                                   Name = "Свидетельство о заключении (расторжении) брака",
                                   Mask = "СвидетельствоОЗаключенииРасторженииБрака",
                                   Priority = 30
                               });
            result.Add(new ScanDocumentType
                               {
                                   Code = "56",
                                   Name = "Свидетельство об изменении ФИО",
                                   Mask = "СвидетельствообизмененииФИО",
                                   Priority = 30
                               });
            result.Add(new ScanDocumentType
                               {
                                   Code = ScanDocumentType.CertificateOfEmployment,
                                   Name = "Справка с места работы",
                                   Mask = "Справка_с_места_работы", 
                                   Priority = 30
                               });
            result.Add(new ScanDocumentType { Code = "365", Name = "Справка, уточняющая характер работы", Mask = "СправкаУточняющаяХарактерРаботы", Priority=20});
            result.Add(new ScanDocumentType { Code = "144", Name = "Документ работодателя о предоставлении отпуска по уходу за ребенком", Mask = "ДокументРаботодателяОПредоставленииОтпускаПоУходуЗаРебенком", Priority=20});
            result.Add(new ScanDocumentType { Code = "246", Name = "Положение (устав) организации", Mask = "Положение(Устав)Организации", Priority = 20 });
            result.Add(new ScanDocumentType { Code = "335", Name = "Справка о заработной плате", Mask = "СправкаОЗаработнойПлате", Priority = 20 });
            result.Add(new ScanDocumentType { Code = "62", Name = "Диплом", Mask = "Диплом", Priority = 50 });
            result.Add(new ScanDocumentType
                               {
                                   Code = ScanDocumentType.MilitaryIDCode,
                                   Name = "Военный билет",
                                   Mask = "ВоенныйБилет", 
                                   Priority = 30
                               });
            result.Add(new ScanDocumentType { Code = "317", Name = "Справка военного комиссариата/воинского подразделения", Mask = "СправкаВоенногоКомиссариата_ВоинскогоПодразделения", Priority = 30 });
            result.Add(new ScanDocumentType
                               {
                                   Code = ScanDocumentType.BirthCertificateCode,
                                   Name = "Свидетельство о рождении",
                                   Mask = "СвидетельствоОРождении",
                                   Priority = 30
                               });
            result.Add(new ScanDocumentType
                               {
                                   Code = ScanDocumentType.DocumentsOfEducationalInstitutionCode,
                                   Name = "Документы из образовательного учреждения (для детей от 18 до 23 лет)",
                                   Mask = "ДокументыИОбразовательногоУчреждения",
                                   Priority = 30
                               });
            result.Add(new ScanDocumentType { Code="C", Name = "Справка МСЭК на ребенка - инвалида (ребенка инвалида с детства)", Mask = "СправкаМсэкНаРебенка-Инвалида", Priority = 30});
            // IsITU is set only on this block of seven entries, all with Priority 40; the other
            // entries leave it at its default.
            result.Add(new ScanDocumentType { Code = "399", IsITU = true, Name = "Удостоверение участника ликвидации последствий катастрофы на ЧАЭС", Mask = "УдостоверениеУчастникаЛиквидацииПоследствийКатастрофыНаЧаэс", Priority=40});
            result.Add(new ScanDocumentType { Code = "403", IsITU = true,  Name = "Удостоверение участника действий подразделений особого риска", Mask = "УдостоверениеУчастникаДействийПодразделенийОсобогоРиска", Priority=40});
            result.Add(new ScanDocumentType { Code = "405", IsITU = true , Name = "Удостоверение участника ликвидации последствий аварии в 1957 году на ПО \"МАЯК\"" , Mask = "УдостоверениеУчастникаЛиквидацииПоследствийАварииВ1957ГодуНаПоМаяк", Priority=40});
            result.Add(new ScanDocumentType{Code = "371", IsITU=true, Name="Удостоверение подтвержд. факт проживания в зоне радиоакт. загрязнения", Mask="УдостоверениеПодтверждФактПроживанияВЗонеРадиоактЗагрязненияЭвакИлиПереселИзЗоныРадиоактЗагрязнения", Priority = 40});
            result.Add(new ScanDocumentType{Code="379", IsITU=true, Name="Удостоверение гражданина, подвергш. радиац. воздействию на Семипалатинском полигоне", Mask="УдостоверениеГражданинаПодвергшРадиацВоздействиюНаСемипалатинскомПолигоне",Priority=40});
            result.Add(new ScanDocumentType{Code = "381",IsITU=true,    Name="Удостоверение гражданина, получившего или перенесшего лучевую болезнь и другие заболевания, связанные с катастрофой на Чернобыльской АЭС", Mask="УдостоверениеГражданинаПолучившегоЛучевуюБолезньКатастрофаНаЧернобыльскойАЭС", Priority=40});
            result.Add(new ScanDocumentType{Code="134", IsITU=true,      Name="Документ о нахождении организации на терр. зоны радиакт. загрязн. вследств. ЧАЭС", Mask="ДокументОНахожденииОрганизацииНаТеррЗоныРадиактЗагрязнВследствЧаэс",Priority=40});
            result.Add(new ScanDocumentType
                           {
                               Code = ScanDocumentType.ResidencePermitCode,
                               Name = "Вид на жительство",
                               Mask = "ВидНаЖительство",
                               Priority = 100
                           });
            result.Add(new ScanDocumentType
                               {
                                   Code = ScanDocumentType.DeathCertificateCode,
                                   Name = "Свидетельство о смерти",
                                   Mask = "СвидетельствоОСмерти",
                                   Priority = 100
                               });
            // A catch-all entry whose Priority of 999 is the largest used in this table; it is
            // added last.
            result.Add(new ScanDocumentType()
                               {
                                   Code = ScanDocumentType.AnyCode, Name = ScanDocumentType.AnyName, Mask="Другой", Priority = 999, 
                               });
            _tables.Add(typeof (ScanDocumentType), result);
        }


        /// <summary>
        /// Finds the table by exact type, so asking for IEntity or a base class returns false even
        /// though matching entities exist. On success, ConvertAll builds a new list that casts each
        /// element to T, so adding or removing items in the result does not change the stored
        /// table.
        /// </summary>
        public bool TryGet<T>(out List<T> list) where T : IEntity
        {
            // Set before the check, so the out list is never null; on a miss the caller gets an
            // empty list together with false.
            list = new List<T>();
            Type t = typeof (T);
            if (_tables.ContainsKey(t))
            {
                List<IEntity> entities = _tables[t];
                list = entities.ConvertAll<T>(p => (T) p);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Read-only view of the counter written by the keyed lookups; read it right after the call
        /// whose duplicates you want to know.
        /// </summary>
        public static int IgnoreDuplicateKeysCount { get { return m_ignoreDuplicateKeysCount; } }
        /// <summary>
        /// Create Dictionary by one entity key property
        /// </summary>
        /// <typeparam name = "Tfind">Find type if not found then false</typeparam>
        /// <typeparam name = "Ttype1">Type of Key property</typeparam>
        /// <param name = "collection">Resulting dictionary</param>
        /// <param name = "keyProp1">Key property name</param>
        /// <returns>True if success, else false</returns>
        public bool TryGet<Tfind, Ttype1>(out Dictionary<Ttype1, Tfind> collection, string keyProp1) where Tfind : IEntity
        {
            // On any false return, collection stays null, unlike the list overload, which hands
            // back an empty list.
            collection = null;
            // Reset before the early returns, so a failed call also leaves the count at zero.
            m_ignoreDuplicateKeysCount = 0;
            Type type = typeof (Tfind);
            if (!_tables.ContainsKey(type))
            {
                return false;
            }

            // The name match is exact and case-sensitive, and only public instance properties
            // count. For example, "Code" finds the Code property, but "code" does not and the
            // method returns false.
            PropertyInfo prop1 =
                type.GetProperties(BindingFlags.Public | BindingFlags.Instance).FirstOrDefault(
                    p => p.Name == keyProp1);

            if (prop1 == null)
            {
                return false;
            }

            // ContainsKey was checked above, so this indexer cannot throw KeyNotFoundException.
            List<IEntity> entities = _tables[type];
            Dictionary<Ttype1, Tfind> result = new Dictionary<Ttype1, Tfind>();
            foreach (IEntity entity in entities)
            {
                // The boxed property value is cast to Ttype1, so the type argument must match the
                // property type. A string Code needs Ttype1 string or object, and a mismatch
                // throws InvalidCastException rather than returning false. A null key makes the
                // dictionary calls below throw ArgumentNullException.
                Ttype1 key1 = (Ttype1) prop1.GetValue(entity, null);
                // The table for typeof(Tfind) is expected to hold only Tfind instances, so this
                // cast matches the reflected property's declaring type.
                Tfind value = (Tfind) entity;
                // With the default comparer, string keys match case-sensitively. Example: two
                // entities with Code "10" and the flag true leave the second one in the
                // dictionary, the count at 1 and a true result.
                if (result.ContainsKey(key1))
                {
                    // Returning here discards the partly built dictionary, so collection remains
                    // null.
                    if (!IgnoreDuplicateKeysWhenSorting) return false;
                    // Last one wins: the later entity in table order replaces the earlier one.
                    result[key1] = value;
                    m_ignoreDuplicateKeysCount++;
                }
                else
                {
                    result.Add(key1, value);
                }
            }
            collection = result;
            return true;
        }

        /// <summary>
        /// Same lookup and the same failure cases as the keyed TryGet, but a repeated key never
        /// fails. Every entity is kept in the list for its key, in table order. Example: scan types
        /// grouped by "Priority", with Ttype1 matching that property's type, give key 5 a list of
        /// three (claim, delivery, consent) and key 10 a list of two (passport, SNILS).
        /// </summary>
        public bool TryGetByGroup<Tfind, Ttype1>(out Dictionary<Ttype1, List<Tfind>> collection, string keyProp1) where Tfind : IEntity
        {
            collection = null;
            // Reset only for consistency with the other keyed lookup; grouping never overwrites,
            // so it stays zero after this call.
            m_ignoreDuplicateKeysCount = 0;
            Type type = typeof(Tfind);
            if (!_tables.ContainsKey(type))
            {
                return false;
            }

            PropertyInfo prop1 =
                type.GetProperties(BindingFlags.Public | BindingFlags.Instance).FirstOrDefault(
                    p => p.Name == keyProp1);

            if (prop1 == null)
            {
                return false;
            }

            List<IEntity> entities = _tables[type];
            Dictionary<Ttype1, List<Tfind>> result = new Dictionary<Ttype1, List<Tfind>>();
            foreach (IEntity entity in entities)
            {
                // The same exact-type cast rule as in TryGet applies: a mismatched Ttype1 throws,
                // and a null key throws from the dictionary.
                Ttype1 key1 = (Ttype1)prop1.GetValue(entity, null);
                Tfind value = (Tfind)entity;
                // The first entity seen for a key creates its list, so each list has at least one
                // element and no key maps to an empty list.
                if (!result.ContainsKey(key1))
                {
                    result[key1] = new List<Tfind>();
                }
                result[key1].Add(value);
            }
            // Assigned only after every entity is placed, so a thrown cast leaves collection null.
            collection = result;
            return true;
        }
    }
}
