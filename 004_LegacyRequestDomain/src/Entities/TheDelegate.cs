/*
 * Models a representative: a category loaded from storage decides whether organization or trustee
 * details apply. The constructor fills the category list from RamStorage and creates the nested
 * address, person, document and attorney parts. It then calls OnOrganizationOrTrustee, so the
 * flags start false with nothing selected. Each new selection recomputes IsOrganization, IsTrustee
 * and Show. IDataErrorInfo validation uses those flags, requiring an organization name only for
 * organizations and checking phone and e-mail only when they are filled.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Text.RegularExpressions;
using JetBrains.Annotations;
using Legacy.Request.Storage;
using Legacy.Request.Storage.Entities;
using NLog;
using UniversalQuery.Framework;

namespace Legacy.Request.Domain.Entities
{
	/// <summary>
	/// Представитель
	/// </summary>
	public sealed class TheDelegate : INotifyPropertyChanged, IDataErrorInfo
	{
		private static readonly Logger Log = LogManager.GetCurrentClassLogger();
		private readonly RamStorage _db;
		private bool _show;
		private readonly ObservableCollection<CategoryDelegateType> _categoryDelegateTypeCollection;
		private CategoryDelegateType _selectedCategoryDelegateType;
		private bool _isOrganization;
		private string _organizationName;
		private readonly EnterAddress _legalAddress;
		private bool _isTrustee;
		private Person _person;
		private readonly AddressOfResidence _addressOfResidence;
		private readonly DocumentEntity _documentEntity;
		private readonly Attorney _attorney;
		private string _phoneNumber;
		private string _eMailAddress;

		public TheDelegate()
		{
			// Must be set before BuildCategoryDelegateTypeCollection reads from it.
			_db = RamStorage.Instance;
			_categoryDelegateTypeCollection = new ObservableCollection<CategoryDelegateType>();
			// The legal address is entered with HideForeign set to true.
			_legalAddress = new EnterAddress {HideForeign = true};
			_person = new Person();
			_addressOfResidence = new AddressOfResidence();
			_documentEntity = new DocumentEntity();
			_attorney = new Attorney();
			BuildCategoryDelegateTypeCollection();
			// Called with no category selected, so IsOrganization, IsTrustee and Show are all set
			// to false.
			OnOrganizationOrTrustee();
		}

		/// <summary>
		/// Отображать
		/// </summary>
		public bool Show
		{
			get { return _show; }
			set
			{
				if (value.Equals(_show)) return;
				_show = value;
				OnPropertyChanged("Show");
			}
		}

		/// <summary>
		/// Категории представителя
		/// </summary>
		public ObservableCollection<CategoryDelegateType> CategoryDelegateTypeCollection
		{
			get { return _categoryDelegateTypeCollection; }
		}

		/// <summary>
		/// Выбранный тип категорий представителя
		/// </summary>
		public CategoryDelegateType SelectedCategoryDelegateType
		{
			get { return _selectedCategoryDelegateType; }
			set
			{
				// Comparison is by reference, so a different instance with equal contents is still
				// taken as a new selection.
				if (ReferenceEquals(value, _selectedCategoryDelegateType)) return;
				_selectedCategoryDelegateType = value;
				OnPropertyChanged("SelectedCategoryDelegateType");
				// The selection is announced first, then the dependent flags are recomputed from
				// it.
				OnOrganizationOrTrustee();
			}
		}

		/// <summary>
		/// Является ли выбранный тип категории представителя организацией
		/// </summary>
		public bool IsOrganization
		{
			get { return _isOrganization; }
			set
			{
				if (value.Equals(_isOrganization)) return;
				_isOrganization = value;
				OnPropertyChanged("IsOrganization");
			}
		}

		/// <summary>
		/// Если организация
		/// </summary>
		public string OrganizationName
		{
			get { return _organizationName; }
			set
			{
				// object.Equals handles a null on either side.
				if (Equals(value, _organizationName)) return;
				_organizationName = value;
				OnPropertyChanged("OrganizationName");
			}
		}

		/// <summary>
		/// Адрес организации в соответсвии с Едином Государственным Реестром
		/// </summary>
		public EnterAddress LegalAddress
		{
			get { return _legalAddress; }
		}

		/// <summary>
		/// Является ли выбранный тип категории представителя подставным лицом
		/// </summary>
		public bool IsTrustee
		{
			get { return _isTrustee; }
			set
			{
				if (value.Equals(_isTrustee)) return;
				_isTrustee = value;
				OnPropertyChanged("IsTrustee");
			}
		}

		public Person ThePerson
		{
			get { return _person; }
			set
			{
				// Unlike the read-only nested parts, the person can be replaced as a whole.
				if (Equals(value, _person)) return;
				_person = value;
				OnPropertyChanged("ThePerson");
			}
		}

		public AddressOfResidence AddressOfResidence
		{
			get { return _addressOfResidence; }
		}

		public DocumentEntity TheDocument
		{
			get { return _documentEntity; }
		}

		public Attorney TheAttorney
		{
			get { return _attorney; }
		}

		public string PhoneNumber
		{
			get { return _phoneNumber; }
			set
			{
				if (value == _phoneNumber) return;
				_phoneNumber = value;
				OnPropertyChanged("PhoneNumber");
			}
		}

		/// <summary>
		/// Адрес электронной почты
		/// </summary>
		public string EMailAddress
		{
			get { return _eMailAddress; }
			set
			{
				if (value == _eMailAddress) return;
				_eMailAddress = value;
				OnPropertyChanged("EMailAddress");
			}
		}

		private void OnOrganizationOrTrustee()
		{
			var isOrganization = false;
			var isTrustee = false;
			var show = false;
			if (_selectedCategoryDelegateType != null)
			{
				var code = _selectedCategoryDelegateType.Code;
				isOrganization = code == CategoryDelegateType.OrganizationCode;
				// Any non-null category is exactly one of the two: a code equal to
				// OrganizationCode gives organization, and any other code gives trustee. So show
				// is true whenever a category is selected.
				isTrustee = code != CategoryDelegateType.OrganizationCode;
				show = isOrganization | isTrustee;
			}
			// Each setter raises its notification only when its value actually changes.
			IsOrganization = isOrganization;
			IsTrustee = isTrustee;
			Show = show;
		}

		private void BuildCategoryDelegateTypeCollection()
		{
			var errorMessage = "Not found 'CategoryDelegateType' collection on storage";
			List<CategoryDelegateType> categoryDelegateTypes;
			// If storage has no list, the error is logged and the collection stays empty, so no
			// category can be selected.
			if (!_db.TryGet(out categoryDelegateTypes))
			{
				Log.Error(errorMessage);
				return;
			}
			// Cleared before filling so a repeated call does not duplicate entries.
			_categoryDelegateTypeCollection.Clear();
			foreach (var categoryType in categoryDelegateTypes)
			{
				_categoryDelegateTypeCollection.Add(categoryType);
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;

		[NotifyPropertyChangedInvocator]
		private void OnPropertyChanged(string propertyName)
		{
			PropertyChangedEventHandler handler = PropertyChanged;
			if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
		}

		public string Error
		{
			get { return null; }
		}

		public string this[string propertyName]
		{
			get { return IsValid(propertyName); }
		}

		private string IsValid(string propertyName)
		{
			switch (propertyName)
			{
				case "SelectedCategoryDelegateType":
					// Empty while no category is chosen, which is also the starting state.
					if (SelectedCategoryDelegateType == null)
					{
						return "Укажите категорию представителя";
					}
					break;

				case "OrganizationName":
					// Skipped entirely for trustees, so the name is then never required.
					if (IsOrganization)
					{
						if (string.IsNullOrEmpty(OrganizationName))
						{
							return "Поле обязательно для заполнения";
						}
						if (OrganizationName.Length < 1)
						{
							return "Минимальная длина 1";
						}
						// A 256-character name is rejected, while 255 passes.
						if (OrganizationName.Length > 255)
						{
							return "Максимальная длина 255";
						}
					}
					break;

				case "PhoneNumber":
					// Phone number is optional: an empty value passes, and only a filled one must
					// match PhoneNumbersPattern.
					if (!string.IsNullOrEmpty(PhoneNumber))
					{
						var valid = false;
						// An ArgumentException from the regex leaves valid false and yields the
						// mask message.
						try
						{
							valid = Regex.IsMatch(PhoneNumber, RegexPattern.PhoneNumbersPattern);
						}
						catch (ArgumentException)
						{
						}
						if (!valid)
						{
							return "Маска ввода Х (ХХХ) ХХХ-ХХ-ХХ, где X – цифра от 0 до 9";
						}
					}
					break;

				case "EMailAddress":
					// E-mail is optional in the same way, and a filled value must match
					// EMailAddressPattern.
					if (!string.IsNullOrEmpty(EMailAddress))
					{
						var valid = false;
						try
						{
							valid = Regex.IsMatch(EMailAddress, RegexPattern.EMailAddressPattern);
						}
						catch (ArgumentException)
						{
						}
						if (!valid)
						{
							return "Маска ввода WWW(W)@WWW(W).WW(W), где W – буква или цифра от 0 до 9";
						}
					}
					break;
			}
			// Unlisted property names and passing values report no error.
			return null;
		}
	}
}
