/*
 * Holds the applicant section of a pension request as a bindable object: claim type, citizenship,
 * birth and retirement dates, sex, SNILS, addresses, identity document, contacts, pension options
 * and dependents. The constructor sets defaults and then fills lookup lists from the shared
 * RamStorage instance, choosing default selections by writing fields directly, so no change events
 * fire for them. Each setter compares with the current value and raises PropertyChanged only on a
 * real change. Two setters have follow-up effects: SelectedClaimType recomputes ItSelf, and
 * PensionKindGranting recomputes two flags from enum bits. Validation messages come per property
 * name through the IDataErrorInfo indexer.
 */
#region

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;
using JetBrains.Annotations;
using Legacy.Request.Domain.Model;
using Legacy.Request.Storage;
using Legacy.Request.Storage.Entities;
using NLog;
using UniversalQuery.Entities.Validations;
using UniversalQuery.Framework;

#endregion

namespace Legacy.Request.Domain.Entities
{
    public sealed class MainPerson : INotifyPropertyChanged, IDataErrorInfo
    {
        /// <summary>
        /// Instance alias of the static class logger, assigned in the constructor, so both names
        /// write to the same NLog logger.
        /// </summary>
        private readonly Logger _log;
        /// <summary>
        /// Shared in-memory storage taken from RamStorage.Instance; each Build method asks it for a
        /// list of one entity type through TryGet and logs an error when the list is not there.
        /// </summary>
        private readonly RamStorage _db;
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();

        #region Свойства
        /// <summary>
        /// Readonly, so the same collection lives as long as the object and UI bindings to it stay
        /// attached; the Build methods clear and refill it instead of replacing it.
        /// </summary>
        private readonly ObservableCollection<ClaimType> _claimTypeCollection;
        public ObservableCollection<ClaimType> ClaimTypeCollection { get { return _claimTypeCollection; } }

        private ClaimType _selectedClaimType;
        public ClaimType SelectedClaimType
        {
            get { return _selectedClaimType; }
            set
            {
                // Reference comparison, so assigning a different ClaimType instance that is equal
                // in content still counts as a change and re-runs OnItSelf.
                if (ReferenceEquals(value, _selectedClaimType)) return;
                _selectedClaimType = value;
                OnPropertyChanged("SelectedClaimType");
                // Runs after the notification and derives ItSelf from the new selection; ItSelf
                // raises its own event only if its value actually changes.
                OnItSelf();
            }
        }

        private bool _itSelf;
        public bool ItSelf
        {
            get { return _itSelf; }
            set
            {
                if (value.Equals(_itSelf)) return;
                _itSelf = value;
                OnPropertyChanged("ItSelf");
            }
        }

        private bool _isCitizen;
        [PropertyName("Тип гражданства", false)]
        public bool IsCitizen
        {
            get { return _isCitizen; }
            set
            {
                if (value.Equals(_isCitizen)) return;
                _isCitizen = value;
                OnPropertyChanged("IsCitizen");
            }
        }

        private readonly ObservableCollection<Citizenship> _citizenshipCollection;
        public ObservableCollection<Citizenship> CitizenshipCollection { get { return _citizenshipCollection; } }

        /// <summary>
        /// After construction this is the list entry whose Code matches
        /// Citizenship.RussianFederationCode, or null when the list has no such entry or failed to
        /// load.
        /// </summary>
        private Citizenship _selectedFirstCitizenship;
        [PropertyName("Гражданство", false)]
        public Citizenship SelectedFirstCitizenship
        {
            get { return _selectedFirstCitizenship; }
            set
            {
                if (ReferenceEquals(value, _selectedFirstCitizenship)) return;
                _selectedFirstCitizenship = value;
                OnPropertyChanged("SelectedFirstCitizenship");
            }
        }

        private readonly ObservableCollection<Citizenship> _citizenshipSecondCollection;
        public ObservableCollection<Citizenship> CitizenshipSecondCollection { get { return _citizenshipSecondCollection; } }

        /// <summary>
        /// Defaults to the Citizenship.None placeholder that BuildCitizenshipsCollection puts at
        /// the front of the second list.
        /// </summary>
        private Citizenship _selectedSecondCitizenship;
        [PropertyName("Второе гражданство", false)]
        public Citizenship SelectedSecondCitizenship
        {
            get { return _selectedSecondCitizenship; }
            set
            {
                if (ReferenceEquals(value, _selectedSecondCitizenship)) return;
                _selectedSecondCitizenship = value;
                OnPropertyChanged("SelectedSecondCitizenship");
            }
        }
        
        private Person _person;
        public Person ThePerson
        {
            get { return _person; }
            set
            {
                // Static object.Equals is null-safe and uses Person's own Equals if it overrides
                // it, so an equal but distinct Person raises no event.
                if (Equals(value, _person)) return;
                _person = value;
                OnPropertyChanged("ThePerson");
            }
        }

        /// <summary>
        /// Starts at today's date minus 60 years. IsValid checks it against Consts.MinDate and
        /// Consts.MaxDate.
        /// </summary>
        private DateTime _birthDate;
        [PropertyName("Дата рождения", false)]
        public DateTime BirthDate
        {
            get { return _birthDate; }
            set
            {
                if (value.Equals(_birthDate)) return;
                _birthDate = value;
                OnPropertyChanged("BirthDate");
            }
        }

        private DateTime? _retirementDate;
        [PropertyName("Дата выхода на пенсию", false)]
        public DateTime? RetirementDate
        {
            get { return _retirementDate; }
            set
            {
                // Both null means no change. A null value over a stored date falls through both
                // checks, so the date is cleared and the event fires.
                if(!value.HasValue && !_retirementDate.HasValue)
                    return;

                // Nullable Equals is true only when both sides have values and the values match.
                // Example: the stored date is set and the same date is assigned again, so the
                // setter returns; a different date is stored and announced.
                if (value.HasValue && value.Equals(_retirementDate)) return;
                _retirementDate = value;
                OnPropertyChanged("RetirementDate");
            }
        }
        
        private bool _isMale;
        [PropertyName("Пол", false)]
        public bool IsMale
        {
            get { return _isMale; }
            set
            {
                if (value.Equals(_isMale)) return;
                _isMale = value;
                OnPropertyChanged("IsMale");
            }
        }

        private bool _notExistsSnils;
        /// <summary>
        /// У заявителя нет и не было СНИЛС
        /// </summary>
        public bool NotExistsSnils
        {
            get { return _notExistsSnils; }
            set
            {
                if (value.Equals(_notExistsSnils)) return;
                _notExistsSnils = value;
                OnPropertyChanged("NotExistsSnils");
            }
        }
        private string _snilsNumbers;
        [PropertyName("СНИЛС", false)]
        public string SnilsNumbers
        {
            get { return _snilsNumbers; }
            set
            {
                // String == is an ordinal comparison, so null and "" count as different and
                // switching between them raises an event.
                if (value == _snilsNumbers) return;
                _snilsNumbers = value;
                OnPropertyChanged("SnilsNumbers");
            }
        }

        private EnterAddress _addressOfBirth;
        [PropertyName("Сведения о месте рождения заявителя", true)]
        public EnterAddress AddressOfBirth
        {
            get { return _addressOfBirth; }
            set
            {
                // Unlike the other setters there is no equality check, so every assignment raises
                // PropertyChanged, even with the same instance.
                _addressOfBirth = value;
                OnPropertyChanged("AddressOfBirth");
            }
        }

        private AddressOfResidence _addressOfResidence;
        [PropertyName("Сведения об адресе проживания заявителя", true)]
        public AddressOfResidence AddressOfResidence
        {
            get { return _addressOfResidence; }
            set
            {
                // Like AddressOfBirth, this notifies on every assignment, including the current
                // instance.
                _addressOfResidence = value;
                OnPropertyChanged("AddressOfResidence");
            }
        }

        /// <summary>
        /// Readonly with no setter, so the document is edited in place; changes inside it raise no
        /// PropertyChanged from this object.
        /// </summary>
        private readonly DocumentEntity _documentEntity;
        [PropertyName("Сведения о документе, удостоверяющем личность заявителя", true)]
        public DocumentEntity MainDocument { get { return _documentEntity; } }

        private string _phoneNumber;
        [PropertyName("Телефон", false)]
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

        private string _eMailAddress;
        [PropertyName("Адрес электронно почты", false)]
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

        private bool _isWorker;
        [PropertyName("В настоящее время", false)]
        public bool IsWorker
        {
            get { return _isWorker; }
            set
            {
                if (value.Equals(_isWorker)) return;
                _isWorker = value;
                OnPropertyChanged("IsWorker");
            }
        }

        private PensionKindGrantingEnum _pensionKindGranting;
        [PropertyName("Прошу", false)]
        public PensionKindGrantingEnum PensionKindGranting
        {
            get { return _pensionKindGranting; }
            set
            {
                if (value.Equals(_pensionKindGranting)) return;
                _pensionKindGranting = value;
                OnPropertyChanged("PensionKindGranting");
                // Runs after the notification and updates the two derived flags through their
                // setters, so each one notifies on its own when it flips.
                OnPensionKindGranting();
            }
        }

        private bool _wasAppointFundedPartOfLaborPensionForOldAge;
        public bool WasAppointFundedPartOfLaborPensionForOldAge
        {
            get { return _wasAppointFundedPartOfLaborPensionForOldAge; }
            set
            {
                if (value.Equals(_wasAppointFundedPartOfLaborPensionForOldAge)) return;
                _wasAppointFundedPartOfLaborPensionForOldAge = value;
                OnPropertyChanged("WasAppointFundedPartOfLaborPensionForOldAge");
            }
        }

        private bool _considerAsPartOfPension;
        public bool ConsiderAsPartOfPension
        {
            get { return _considerAsPartOfPension; }
            set
            {
                if (value.Equals(_considerAsPartOfPension)) return;
                _considerAsPartOfPension = value;
                OnPropertyChanged("ConsiderAsPartOfPension");
            }
        }

        private bool _wasAppoint;
        public bool WasAppoint
        {
            get { return _wasAppoint; }
            set
            {
                if (value.Equals(_wasAppoint)) return;
                _wasAppoint = value;
                OnPropertyChanged("WasAppoint");
            }
        }

        /// <summary>
        /// When storage supplies any entries, PensionGranting.Empty sits at index 0. No default
        /// selection is made, so SelectedPensionGranting starts null.
        /// </summary>
        private readonly ObservableCollection<PensionGranting> _pensionGrantingCollection;
        public ObservableCollection<PensionGranting> PensionGrantingCollection
        {
            get { return _pensionGrantingCollection; }
        }

        private PensionGranting _selectedPensionGranting;
        public PensionGranting SelectedPensionGranting
        {
            get { return _selectedPensionGranting; }
            set
            {
                // Static object.Equals here, not ReferenceEquals, so an equal instance from the
                // list does not count as a change.
                if (Equals(value, _selectedPensionGranting)) return;
                _selectedPensionGranting = value;
                OnPropertyChanged("SelectedPensionGranting");
            }
        }

        private bool _wasPensionGrantingOld;
        public bool WasPensionGrantingOld
        {
            get { return _wasPensionGrantingOld; }
            set
            {
                if (value == _wasPensionGrantingOld) return;
                _wasPensionGrantingOld = value; OnPropertyChanged("WasPensionGrantingOld");
            }
        }

        private bool _checkOutPensionGrantingOld;
        public bool CheckOutPensionGrantingOld
        {
            get { return _checkOutPensionGrantingOld; }
            set
            {
                if (value == _checkOutPensionGrantingOld) return;
                _checkOutPensionGrantingOld = value; OnPropertyChanged("CheckOutPensionGrantingOld");
            }
        }

        private bool _consentOnPensionGroupRecalculate;
        public bool ConsentOnPensionGroupRecalculate
        {
            get { return _consentOnPensionGroupRecalculate; }
            set
            {
                if (value == _consentOnPensionGroupRecalculate) return;
                _consentOnPensionGroupRecalculate = value; OnPropertyChanged("ConsentOnPensionGroupRecalculate");
            }
        }

        private bool _pleasePensionFSDRecalculate;
        public bool PleasePensionFSDRecalculate
        {
            get { return _pleasePensionFSDRecalculate; }
            set
            {
                if (value == _pleasePensionFSDRecalculate) return;
                _pleasePensionFSDRecalculate = value; OnPropertyChanged("PleasePensionFSDRecalculate");
            }
        }

        private bool _thereAreDependents;
        public bool ThereAreDependents
        {
            get { return _thereAreDependents; }
            set
            {
                if (value == _thereAreDependents) return;
                _thereAreDependents = value; OnPropertyChanged("ThereAreDependents");
            }
        }

        /// <summary>
        /// Filled from storage as-is, with no placeholder entry and no default selection.
        /// </summary>
        private readonly ObservableCollection<DependentFromClaimer> _dependentFromClaimerCollection;
        public ObservableCollection<DependentFromClaimer> DependentFromClaimerCollection
        {
            get { return _dependentFromClaimerCollection; }
        }

        private DependentFromClaimer _selectedDependentFromClaimer;
        public DependentFromClaimer SelectedDependentFromClaimer
        {
            get { return _selectedDependentFromClaimer; }
            set
            {
                // Reference comparison, as with SelectedClaimType: only a different instance
                // counts as a change.
                if (ReferenceEquals(value, _selectedDependentFromClaimer)) return;
                _selectedDependentFromClaimer = value;
                OnPropertyChanged("SelectedDependentFromClaimer");
            }
        }

        private bool _isWarned;
        public bool IsWarned
        {
            get { return _isWarned; }
            set
            {
                if (value == _isWarned) return;
                _isWarned = value;
                OnPropertyChanged("IsWarned");
            }
        }

        /// <summary>
        /// When true, an empty PhoneNumber becomes a validation error instead of being accepted as
        /// optional.
        /// </summary>
        private bool _phoneNumberIsNotNull;
        public bool PhoneNumberIsNotNull
        {
            get { return _phoneNumberIsNotNull; }
            set
            {
                if (value == _phoneNumberIsNotNull) return;
                _phoneNumberIsNotNull = value;
                OnPropertyChanged("PhoneNumberIsNotNull");
            }
        }

        #endregion

        #region Конструктор
        public MainPerson()
        {
            _log = Log;
            _db = RamStorage.Instance;

            _claimTypeCollection = new ObservableCollection<ClaimType>();

            // The field is set directly, so no event fires for this default of true.
            _isCitizen = true;
            
            _citizenshipCollection = new ObservableCollection<Citizenship>();
            _citizenshipSecondCollection = new ObservableCollection<Citizenship>();

            _person = new Person();
            // AddYears keeps month and day where possible; from 29 February it lands on 28
            // February when the target year is not a leap year.
            _birthDate = DateTime.Today.AddYears(-60);
            _retirementDate = null;
            _isMale = true;

            // The birth address gets its label fragments and HideEnd flag here. How they are shown
            // is up to EnterAddress.
            _addressOfBirth = new EnterAddress
            {
                HideEnd = true,
                TypeName = "заявителя",
                TypeAddress = "рождения",
                TypeEnd = "в котором родился заявитель",
            };
            _addressOfResidence = new AddressOfResidence();
            _documentEntity = new DocumentEntity();
            
            // The field is written directly, bypassing the setter, so OnPensionKindGranting is
            // called next to bring the two derived flags in line with this starting kind.
            _pensionKindGranting = PensionKindGrantingEnum.Без_вида_назначения;
            OnPensionKindGranting();

            _pensionGrantingCollection = new ObservableCollection<PensionGranting>();
            _dependentFromClaimerCollection = new ObservableCollection<DependentFromClaimer>();

            // Order matters: BuildClaimTypeCollection sets _selectedClaimType without its setter,
            // so OnItSelf must run after it to derive ItSelf. If a lookup is missing, its
            // collection stays empty and its selection stays null.
            BuildCitizenshipsCollection();
            BuildClaimTypeCollection();
            OnItSelf();
            BuildPensionGrantingCollection();
            BuildDependentFromClaimerCollection();
        }
        #endregion

        #region Методы
        
        /// <summary>
        /// Заполнить коллексию с именем гражданства
        /// </summary>
        private void BuildCitizenshipsCollection()
        {
            List<Citizenship> navigationCollection;
            // On a miss the method logs and returns early, leaving both lists empty and both
            // selections at their defaults (null at construction).
            if (!_db.TryGet(out navigationCollection))
            {
                _log.Error("Not found 'Citizenship' collection on storage");
                return;
            }

            _citizenshipCollection.Clear();
            _citizenshipSecondCollection.Clear();
            // The same Citizenship instances go into both lists, so ReferenceEquals in the
            // selection setters works against either list.
            foreach (var navigation in navigationCollection)
            {
                _citizenshipCollection.Add(navigation);
                _citizenshipSecondCollection.Add(navigation);
            }

            if(_citizenshipCollection.Any())
            {
                // FirstOrDefault takes the first entry with the matching code. If none matches,
                // the existing selection is kept. The field is written directly, so no event is
                // raised.
                var russianFederation = _citizenshipCollection.FirstOrDefault(p => p.Code == Citizenship.RussianFederationCode);
                if (russianFederation != null) _selectedFirstCitizenship = russianFederation;
            }

            // The second list has the same entries as the first here. Only the second gets the
            // Citizenship.None placeholder at index 0, and it is pre-selected so "no second
            // citizenship" is the default.
            if (_citizenshipSecondCollection.Any())
            {
                _citizenshipSecondCollection.Insert(0, Citizenship.None);
                _selectedSecondCitizenship = Citizenship.None;
            }
        }

        /// <summary>
        /// Заполнить коллексию с именем типа заявителя
        /// </summary>
        private void BuildClaimTypeCollection()
        {
            List<ClaimType> navigationCollection;
            // On a miss the list stays empty and _selectedClaimType stays null, which OnItSelf
            // then treats as applying on one's own behalf.
            if(!_db.TryGet(out navigationCollection))
            {
                _log.Error("Not found 'ClaimType' collection on storage");
                return;
            }

            _claimTypeCollection.Clear();
            foreach (var navigation in navigationCollection)
            {
                _claimTypeCollection.Add(navigation);
            }
            // Matched by Name against ClaimType.Self. If no entry has that name, the selection is
            // left unchanged.
            var selfClaimType = _claimTypeCollection.FirstOrDefault(p => p.Name == ClaimType.Self);
            if (selfClaimType != null)
            {
                _selectedClaimType = selfClaimType;
            }
        }

        /// <summary>
        /// A null selection yields true. Otherwise ItSelf is true only when the selected type's
        /// Name equals ClaimType.Self. Example: any other claim type sets ItSelf to false.
        /// </summary>
        private void OnItSelf()
        {
            var itSelf = true;
            if(_selectedClaimType != null)
            {
                itSelf = _selectedClaimType.Name == ClaimType.Self;
            }
            // Assigned through the property, so PropertyChanged("ItSelf") fires only when the
            // derived value differs from the current one.
            ItSelf = itSelf;
        }

        private void BuildPensionGrantingCollection()
        {
            List<PensionGranting> navigationCollection;
            if (!_db.TryGet(out navigationCollection))
            {
                _log.Error("Not found 'PensionGranting' collection on storage");
                return;
            }
            _pensionGrantingCollection.Clear();
            foreach (var navigation in navigationCollection)
            {
                _pensionGrantingCollection.Add(navigation);
            }
            // The Empty placeholder is added only to a non-empty list, so a failed or empty load
            // leaves the collection truly empty.
            if (_pensionGrantingCollection.Any())
            {
                _pensionGrantingCollection.Insert(0, PensionGranting.Empty);
            }
        }

        private void BuildDependentFromClaimerCollection()
        {
            List<DependentFromClaimer> navigationCollection;
            if (!_db.TryGet(out navigationCollection))
            {
                _log.Error("Not found 'DependentFromClaimer' collection on storage");
                return;
            }
            // Cleared before refilling, so a repeated call does not duplicate entries.
            _dependentFromClaimerCollection.Clear();
            foreach (var navigation in navigationCollection)
            {
                _dependentFromClaimerCollection.Add(navigation);
            }
        }

        private void OnPensionKindGranting()
        {
            // Bit test: the flag is true only when every bit of that enum member is set in
            // _pensionKindGranting. A kind that combines both members sets both flags; a kind with
            // neither bit set clears both.
            WasAppointFundedPartOfLaborPensionForOldAge = (_pensionKindGranting & PensionKindGrantingEnum.Выплаты_из_средств_пенсионных_накоплений) == PensionKindGrantingEnum.Выплаты_из_средств_пенсионных_накоплений;
            WasAppoint = (_pensionKindGranting & PensionKindGrantingEnum.Накопительная_пенсия_проиндексирована) == PensionKindGrantingEnum.Накопительная_пенсия_проиндексирована;
        }

        #endregion

        #region Реализация интерфейса INotifyPropertyChanged
        
        public event PropertyChangedEventHandler PropertyChanged;
        
        [NotifyPropertyChangedInvocator]
        public void OnPropertyChanged(string propertyName)
        {
            // Copying the delegate to a local first means a handler removed between the null check
            // and the call cannot cause a NullReferenceException.
            var handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        #region Реализация интерфейса IDataErrorInfo

        /// <summary>
        /// Always null: no object-level error is reported, only per-property messages through the
        /// indexer.
        /// </summary>
        public string Error { get { return null; } }

        public string this[string propertyName]
        {
            // Returns null for a valid value or for any property IsValid does not check; otherwise
            // returns the message to show.
            get { return IsValid(propertyName); }
        }

        private string IsValid(string propertyName)
        {
            // Only BirthDate, RetirementDate, SnilsNumbers, PhoneNumber and EMailAddress are
            // checked. Every other name, such as the citizenships or addresses, returns null.
            switch (propertyName)
            {
                case "BirthDate":
                    // Both bounds are inclusive; the message shows the range formatted with
                    // Format.DateFormat.
                    if (BirthDate < Consts.MinDate || BirthDate > Consts.MaxDate)
                        return string.Format("Укажите дату рождения между [{0} .. {1}]", Consts.MinDate.ToString(Format.DateFormat), Consts.MaxDate.ToString(Format.DateFormat));
                    break;

                case "RetirementDate":
                    // Null is an error, so a freshly constructed object, whose retirement date
                    // starts null, reports this message until a date is entered.
                    if (RetirementDate == null)
                        return string.Format("Укажите дату выхода на пенсию");
                    // Lifted comparisons against a non-null value; a retirement date equal to the
                    // birth date or to Consts.MaxRetirementDate passes.
                    if (RetirementDate < BirthDate || RetirementDate > Consts.MaxRetirementDate)
                        return string.Format("Укажите дату выхода на пенсию между [{0} .. {1}]", BirthDate.ToString(Format.DateFormat), Consts.MaxRetirementDate.ToString(Format.DateFormat));
                    break;

                case "SnilsNumbers":
                {
                    // Checks run in order and stop at the first failure: required, then the input
                    // mask, then parsing, then the check digits.
                    if (string.IsNullOrEmpty(SnilsNumbers))
                        return "Поле обязательно для заполнения";
                    if (!SnilsHelper.IsMatch(SnilsNumbers))
                        return "Маска ввода ХХХ-ХХХ-ХХХ YY, где X – цифра от 0 до 9, YY - контрольная сумма";
                    bool hasError;
                    // TryValid returning false means the number could not be parsed; this is
                    // logged and reported apart from a wrong checksum, which comes back through
                    // hasError.
                    if (!SnilsHelper.TryValid(SnilsNumbers, out hasError))
                    {                            
                            _log.Error("Failed to parse SNILS");
                            return "Неудалось разобрать СНИЛС";
                    }
                    if (hasError)
                        return "Контрольное число СНИЛС ошибочно";
                }
                    break;

                case "PhoneNumber":
                    // Phone is optional: an empty value passes unless PhoneNumberIsNotNull is set.
                    if (!string.IsNullOrEmpty(PhoneNumber))
                    {
                        bool isMatch = false;
                        try
                        {
                            // Regex.IsMatch throws ArgumentException for a pattern it cannot
                            // parse. That is caught, isMatch stays false and the mask message is
                            // returned.
                            isMatch = Regex.IsMatch(PhoneNumber, RegexPattern.PhoneNumbersPattern);
                        }
                        catch (ArgumentException)
                        {
                        }
                        if (!isMatch)
                            return "Маска ввода Х (ХХХ) ХХХ-ХХ-ХХ, где X – цифра от 0 до 9";
                    }
                    else if (PhoneNumberIsNotNull)
                    {
                        return "Необходимо указать номер телефона";
                    }
                    break;

                case "EMailAddress":
                    // Email is optional: an empty value passes. A non-empty one must match
                    // RegexPattern.EMailAddressPattern, with the same handling of
                    // ArgumentException as for the phone.
                    if (!string.IsNullOrEmpty(EMailAddress))
                    {
                        bool isMatch = false;
                        try
                        {
                            isMatch = Regex.IsMatch(EMailAddress, RegexPattern.EMailAddressPattern);
                        }
                        catch (ArgumentException)
                        {
                        }
                        if (!isMatch)
                            return "Маска ввода WWW(W)@WWW(W).WW(W), где W – буква или цифра от 0 до 9";
                    }
                    break;
            }
            // Null signals no error for this property to the IDataErrorInfo consumer.
            return null;
        }
        #endregion
    }
}
