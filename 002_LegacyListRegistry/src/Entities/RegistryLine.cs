using System;
using UniversalQuery.Entities.Validations;
using UniversalQuery.LocalData;
using UniversalQuery.LocalData.Entities.CLDI;
using UniversalQuery.Validation;

namespace Legacy.ListRegistry.Entities
{
	[Obsolete("TODO 2016-01-18 jsmith: Заменить на UniversalQuery.Entities.Registry.RegistryItem")]
	public class RegistryLine
	{
		#region Fields

		private static readonly NLog.Logger Log = NLog.LogManager.GetCurrentClassLogger();

		private const string NotFoundField = "В строке: {0} отсутствует обязательное поле: {1}";
		private const string NotTrueSnils = "В строке: {0} поле: {1} Неудалось разобрать СНИЛС: {2}";
		private const string NotTrueChecksum = "В строке: {0} поле: {1} СНИЛС: {2} - не верная контрольная сумма";
		private const string NotSupportedField = "В строке: {0} поле: {1} имеет не верный формат";
		private const string NotSupportedReRa = "В строке: {0} поля: {1} содержат не допустимые значения: {2} {3}";

		private const string Strange_DATA_PENS_2_BIRTHDAY =
			"В строке: {0} дата выхода на пенсию: {1} должна быть больше чем дата рождения: {2}";

		#endregion

		public RegistryLine() {}

		/// <summary>
		/// Фамилия
		/// </summary>
		public string FAM { get; set; }

		/// <summary>
		/// Имя
		/// </summary>
		public string IM { get; set; }

		/// <summary>
		/// Отчество
		/// </summary>
		public string OT { get; set; }

		/// <summary>
		/// Дата рождения
		/// </summary>
		public DateTime BIRTHDAY { get; set; }

		/// <summary>
		/// Пол (м/ж)
		/// </summary>
		public string SEX { get; set; }

		/// <summary>
		/// СНИЛС застрахованного лица
		/// </summary>
		public string SNILS { get; set; }

		/// <summary>
		/// Индекс адреса проживания застрахованного лица
		/// </summary>
		public string A_INDEX { get; set; }

		/// <summary>
		/// Код субъекта Российской Федерации (префикс, в соответствии с ФИАС)
		/// </summary>
		public string A_REGION { get; set; }

		/// <summary>
		/// Код района (префикс, в соответствии с ФИАС)
		/// </summary>
		public string A_RN { get; set; }

		/// <summary>
		/// Район проживания
		/// </summary>
		public string A_RAYON { get; set; }

		/// <summary>
		/// Населенный пункт проживания
		/// </summary>
		public string A_NAS { get; set; }

		/// <summary>
		/// Улица проживания
		/// </summary>
		public string A_STREET { get; set; }

		/// <summary>
		/// Номер дома проживания
		/// </summary>
		public string A_DOM { get; set; }

		/// <summary>
		/// Номер корпуса (строения) проживания
		/// </summary>
		public string A_KORP { get; set; }

		/// <summary>
		/// Номер корпуса (строения) проживания
		/// </summary>
		public string A_STROEN { get; set; }

		/// <summary>
		/// Номер квартиры проживания
		/// </summary>
		public string A_KV { get; set; }

		/// <summary>
		/// Основание для назначения/перерасчета пенсии в соответствии с Законом № 400-ФЗ
		/// </summary>
		public string OSNOV { get; set; }

		/// <summary>
		/// Дата наступления страхового случая - дата достижения общеустановленного пенсионного возраста и/или подачи заявления о назначении
		/// страховой пенсии
		/// </summary>
		public DateTime DATA_PENS { get; set; }

		/// <summary>
		/// Комментарий
		/// </summary>
		public string PRIM { get; set; }

		/// <summary>
		/// Признак исключения записи из последующих формируемых Реестров
		/// </summary>
		public string DEL { get; set; }

		[Obsolete]
		public void Verify(int no, MsgList list)
		{
			if (string.IsNullOrEmpty(FAM)) {
				list.Add(SectionEnum.ListRegistryError, string.Format(NotFoundField, no, "FAM"));
			}

			if (string.IsNullOrEmpty(IM)) {
				list.Add(SectionEnum.ListRegistryError, string.Format(NotFoundField, no, "IM"));
			}

			// An unset DateTime stays DateTime.MinValue, which serves as "missing".
			if (BIRTHDAY == DateTime.MinValue) {
				list.Add(SectionEnum.ListRegistryError, string.Format(NotFoundField, no, "BIRTHDAY"));
			}

			if (string.IsNullOrEmpty(SNILS)) {
				list.Add(SectionEnum.ListRegistryError, string.Format(NotFoundField, no, "SNILS"));
			} else {
				bool notvalid;
				// False means the value could not be parsed. notvalid means it parsed but the
				// checksum failed. Both go to StructError.
				if (!SnilsHelper.TryValid(SNILS, out notvalid)) {
					list.Add(SectionEnum.StructError, string.Format(NotTrueSnils, no, "SNILS", SNILS));
				} else if (notvalid) {
					list.Add(SectionEnum.StructError, string.Format(NotTrueChecksum, no, "SNILS", SNILS));
				}
			}

			// Can overwrite A_REGION and A_RAYON on this record.
			VerifyReRa(no, list);

			if (DATA_PENS == DateTime.MinValue) {
				list.Add(SectionEnum.ListRegistryError, string.Format(NotFoundField, no, "DATA_PENS"));
			}

			// Only a warning. It also fires on equal dates, and when DATA_PENS is missing but
			// BIRTHDAY is set.
			if (DATA_PENS <= BIRTHDAY) {
				list.Add(SectionEnum.StrangeValueInField, string.Format(Strange_DATA_PENS_2_BIRTHDAY, no, DATA_PENS, BIRTHDAY));
			}
		}

		#region Functions

		private void VerifyReRa(int no, MsgList list)
		{
			ReRaItem reRa;
			// The postal-index lookup runs on every call, even when the region is given. reRa is
			// null when the index is not found.
			using (var registry = new UniversalQuery.LocalData.LocalDataSourceRegistry(Log)) {
				var db = registry.Get<UniversalQuery.LocalData.ILocalLocationDataSource>();
				reRa = db.FindFirst(A_INDEX);
			}

			if (string.IsNullOrEmpty(A_REGION)) {
				if (reRa == null) {
					list.Add(SectionEnum.ListRegistryError, string.Format(NotFoundField, no, "A_REGION"));
					return;
				}

				// Zero-pads to three digits: Reg 7 gives 1007 and then "007", Reg 45 gives "045".
				// The district goes to A_RAYON, not A_RN.
				A_REGION = (1000 + reRa.Reg).ToString().Substring(1, 3);
				A_RAYON = (1000 + reRa.Rai).ToString().Substring(1, 3);
			} else {
				bool hasError = false;

				int region;
				int district = 0;
				// On a parse failure region stays 0, so the branch for 60 and 87 is skipped.
				if (!int.TryParse(A_REGION, out region)) {
					if (!string.IsNullOrEmpty(A_REGION)) {
						list.Add(SectionEnum.ListRegistryFormat, string.Format(NotSupportedField, no, "A_REGION"));
					}
					hasError = true;
				}

				//Москва, Санкт-Петербургу
				if (region == 60 || region == 87) {
					if (string.IsNullOrEmpty(A_RAYON)) {
						if (reRa == null) {
							list.Add(SectionEnum.ListRegistryError, string.Format(NotFoundField, no, "A_RAYON"));
							hasError = true;
						} else {
							// The looked-up pair replaces both codes, so the check below uses the
							// values derived from the index.
							region = reRa.Reg;
							district = reRa.Rai;

							A_REGION = (1000 + reRa.Reg).ToString().Substring(1, 3);
							A_RAYON = (1000 + reRa.Rai).ToString().Substring(1, 3);
						}
					} else if (!int.TryParse(A_RAYON, out district)) {
						if (!string.IsNullOrEmpty(A_RAYON)) {
							list.Add(SectionEnum.ListRegistryFormat, string.Format(NotSupportedField, no, "A_RAYON"));
						}
						hasError = true;
					}

					// Runs only when both codes were parsed or derived.
					if (!hasError) {
						using (var registry = new UniversalQuery.LocalData.LocalDataSourceRegistry(Log)) {
							var db = registry.Get<UniversalQuery.LocalData.ILocalCLDIDataSource>();

							string reraCode = UniversalQuery.LocalData.Entities.CLDI.ReRaItem.GetCode(region, district);
							if (!db.Exists(reraCode)) {
								list.Add(SectionEnum.ListRegistryFormat, string.Format(NotSupportedReRa, no, "A_REGION и A_RAYON", A_REGION, A_RAYON));
							}
						}
					}
				} else {
					//Если указан код района, проверяем его на корректность формата
					if (!string.IsNullOrEmpty(A_RAYON) && !int.TryParse(A_RAYON, out district)) {
						list.Add(SectionEnum.ListRegistryFormat, string.Format(NotSupportedField, no, "A_RAYON"));
						list.Add(SectionEnum.ListRegistryFormat, string.Format(NotSupportedReRa, no, "A_REGION и A_RAYON", A_REGION, A_RAYON));
					}
				}
			}
		}

		#endregion
	}
}
