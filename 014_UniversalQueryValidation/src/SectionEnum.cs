/*
 * Enumerates the form sections and processing stages to which a validation message can be
 * attached. Each main member carries a Display attribute whose Description is a readable section
 * name; MsgList.Add stores the result of EnumHelper.Description for the member in a message's
 * Section field, and Sort orders messages by it. Regions group the members into the older form
 * layout, the newer one, the simplified one, ZIP checks, import-file checks and other checks, each
 * with its own numeric range. The last region only adds second names for values defined above.
 */
namespace UniversalQuery.Validation
{
    public enum SectionEnum
    {
        /// <summary>
        /// Unknown is 0, so it is also the value of default(SectionEnum) and of any unset field of
        /// this type.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Description = "Неизвестный")]
        Unknown,
        #region Старый
        [System.ComponentModel.DataAnnotations.Display(Description = "Блок 1. Общие данные формы")]
        Section1=1000,
        [System.ComponentModel.DataAnnotations.Display(Description = "Блок 2. Выбор территориального органа Пенсионного фонда Российской Федерации, в который подается заявление")]
        Section2=2000,
        [System.ComponentModel.DataAnnotations.Display(Description = "Блок 3. Способ обращения")]
        Section3=3000,
        [System.ComponentModel.DataAnnotations.Display(Description = "Блок 4. Принадлежность к гражданству")]
        Section4=4000,
        [System.ComponentModel.DataAnnotations.Display(Description = "Блок 5. Данные заявителя")]
        Section5=5000,
        [System.ComponentModel.DataAnnotations.Display(Description = "Блок 6. Сведения о месте рождения заявителя")]
        Section6=6000,
        [System.ComponentModel.DataAnnotations.Display(Description = "Блок 6.1 Сведения о месте рождения заявителя – форма ввода")]
        Section61=6100,
        [System.ComponentModel.DataAnnotations.Display(Description = "Блок 6.1.1 Сведения о месте рождения заявителя – ввод из справочника КЛАДР")]
        Section611 = 6110,
        [System.ComponentModel.DataAnnotations.Display(Description = "Блок 6.1.2 Сведения о месте рождения заявителя – ввод вручную")]
        Section612 = 6120,
        [System.ComponentModel.DataAnnotations.Display(Description = "Блок 6.1.3 Сведения о месте рождения заявителя – ввод вручную")]
        Section613 = 6130,
        [System.ComponentModel.DataAnnotations.Display(Description = "Блок 7. Сведения об адресе проживания заявителя")]
        Section7=7000,
        [System.ComponentModel.DataAnnotations.Display(Description = "Блок 7.1 Сведения об адресе проживания заявителя в РФ")]
        Section71=7100,
        [System.ComponentModel.DataAnnotations.Display(Description = "Блок 7.1.1 Адресный блок заявителя, проживающего в РФ")]
        Section711 = 7110,
        [System.ComponentModel.DataAnnotations.Display(Description = "Блок 7.1.1.1 Адресный блок заявителя, проживающего в РФ – ввод из КЛАДР")]
        Section7111 = 7111,
        [System.ComponentModel.DataAnnotations.Display(Description = "Блок 7.1.1.2 Адресный блок заявителя, проживающего в РФ – ввод вручную")]
        Section7112 = 7112,
        [System.ComponentModel.DataAnnotations.Display(Description = "Блок 7.2 Сведения об адресе проживания заявителя за пределами РФ")]
        Section72=7200,
        [System.ComponentModel.DataAnnotations.Display(Description = "Блок 7.2.1. Сведения об адресе проживания заявителя за пределами РФ – форма ввода")]
        Section721=7210,
        [System.ComponentModel.DataAnnotations.Display(Description = "Блок 8. Сведения о документе, удостоверяющем личность заявителя")]
        Section8=8000,
        #endregion

        #region Новый
        /// <summary>
        /// In the new layout, Block1, Block2 and Block10 to Block12 use 100000 plus the block
        /// number times 1000, e.g. Block11 = 100000 + 11*1000 = 111000, while Block3 to Block9 use
        /// 10000 plus the number times 100, e.g. Block5 = 10500.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Description = "1. Сведения об организации")]
        Block1 = 101000,
        [System.ComponentModel.DataAnnotations.Display(Description = "2. Выбор территориального органа Пенсионного фонда Российской Федерации, в который подается заявление")]
        Block2 = 102000,
        [System.ComponentModel.DataAnnotations.Display(Description = "3. Сведения о гражданине")]
        Block3 = 10300,
        [System.ComponentModel.DataAnnotations.Display(Description = "4. Принадлежность к гражданству")]
        Block4 = 10400,
        [System.ComponentModel.DataAnnotations.Display(Description = "5. Сведения об адресах гражданина")]
        Block5 = 10500,
        [System.ComponentModel.DataAnnotations.Display(Description = "6. Контактные данные гражданина")]
        Block6 = 10600,
        [System.ComponentModel.DataAnnotations.Display(Description = "7. Сведения о документе, удостоверяющем личность гражданина")]
        Block7 = 10700,
        [System.ComponentModel.DataAnnotations.Display(Description = "8. Сведения о месте рождения гражданина")]
        Block8 = 10800,
        [System.ComponentModel.DataAnnotations.Display(Description = "9. Уточняющие сведения о заявителе")]
        Block9 = 10900,
        [System.ComponentModel.DataAnnotations.Display(Description = "10. Сведения об иждивенцах")]
        Block10 = 110000,
        [System.ComponentModel.DataAnnotations.Display(Description = "11. Прошу назначить")]
        Block11 = 111000,
        [System.ComponentModel.DataAnnotations.Display(Description = "12. Сведения о назначении пенсии по другому основанию или от другого ведомства")]
        Block12 = 112000,
        #endregion

        #region Упрощенный
        /// <summary>
        /// ScanFiles and Delivery sit in the two-digit range, while the simplified blocks follow
        /// 200000 + N*1000, e.g. SimplBlock3 = 203000.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Description = "Документы")]
        ScanFiles = 20,
        [System.ComponentModel.DataAnnotations.Display(Description = "Заявление о доставке пенсии")]
        Delivery = 21,
        [System.ComponentModel.DataAnnotations.Display(Description = "Блок 1. Общие данные")]
        SimplBlock1 = 201000,
        [System.ComponentModel.DataAnnotations.Display(Description = "Блок 2. Выбор территориального органа Пенсионного фонда Российской Федерации")]
        SimplBlock2 = 202000,
        [System.ComponentModel.DataAnnotations.Display(Description = "Блок 3. Данные заявителя")]
        SimplBlock3 = 203000,
        [System.ComponentModel.DataAnnotations.Display(Description = "Блок 4. Копии отсканированных документов")]
        SimplBlock4 = 204000,
        #endregion

        #region ZipValidation
        /// <summary>
        /// OpenZipFile is 32 and OpenFile 48; the last region also reaches them as Archive and
        /// File.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Description = "Открытие ZIP архива")]
        OpenZipFile = 32,
        [System.ComponentModel.DataAnnotations.Display(Description = "")]
        OpenFile = 48,
        #endregion

        #region ProcessingImportFiles
        /// <summary>
        /// Import-file checks take 16000 to 16020. C# lets two members share a value, so a new
        /// member that reuses a number by accident becomes indistinguishable from the existing one.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Description = "В названии файла содержится не существующий регион-район")]
        DBF_NOT_FOUND_ReRa = 16000,
        [System.ComponentModel.DataAnnotations.Display(Description = "Чтение строк из файла списка")]
        DBF_Failed2Line = 16001,
        [System.ComponentModel.DataAnnotations.Display(Description = "Проверка наличия обязательного поля")]
        Missing_Required_Field = 16002,
        [System.ComponentModel.DataAnnotations.Display(Description = "Не верный формат поля")]
        NotSupported_Field = 16003,
        [System.ComponentModel.DataAnnotations.Display(Description = "Странное отношение между связанными полями")]
        StrangeValueInField = 16010,
        [System.ComponentModel.DataAnnotations.Display(Description = "Ошибка при работе с базой данных")]
        FailedWhenWorkingWithDatabase = 16020,
        #endregion

        #region Прочее
        /// <summary>
        /// NotTrueSnils = 64 is also reachable as StructError.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Description = "Проверка СНИЛС")]
        NotTrueSnils=64,
        #endregion

        #region Имена, под которыми разделы указаны в вызовах (без Display: описание берется у основного имени)
        /// <summary>
        /// Each alias has the same numeric value as the member it names, so None, Undefined and
        /// Unknown are one value at runtime: None == Unknown is true, and ToString on that value
        /// returns one of the names, with no guarantee which.
        /// </summary>
        None = Unknown,
        Undefined = Unknown,
        OK_21 = Delivery,
        Archive = OpenZipFile,
        File = OpenFile,
        ListRegistryError = Missing_Required_Field,
        ListRegistryFormat = NotSupported_Field,
        StructError = NotTrueSnils,
        /// <summary>
        /// Claimer_6111 and Claimer_6112 take the values 7111 and 7112, and Claimer_6113 takes
        /// 7210, the value of Section721.
        /// </summary>
        Claimer_6111 = Section7111,
        Claimer_6112 = Section7112,
        Claimer_6113 = Section721,
        #endregion
    }
}
