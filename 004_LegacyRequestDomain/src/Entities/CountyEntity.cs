/*
 * Keeps the citizenship choice for a bound form. It loads the country list from the in-memory
 * storage, preselects the entry whose Code is Country.RussianFederationCode, and derives
 * IsResident, HideOther and IsComplete from that selection and from the free-text OtherCountry.
 * Setting SelectedItem recomputes HideOther and then IsResident. HideOther and OtherCountry both
 * recompute IsComplete, and each real change raises PropertyChanged. Validation through
 * IDataErrorInfo checks only OtherCountry, and only while HideOther is false.
 */
namespace Legacy.Request.Domain.Entities
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;
    using System.Text.RegularExpressions;
    using JetBrains.Annotations;
    using NLog;
    using Storage;
    using Storage.Entities;

    /// <summary>
    /// Гражданство
    /// </summary>
    public sealed class CountyEntity : INotifyPropertyChanged, IDataErrorInfo
    {
        #region [.field's.]

        /// <summary>Лог</summary>
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();

        /// <summary>База данных в памяти</summary>
        private readonly RamStorage _db;

        /// <summary>Источник коллекции</summary>
        private readonly ObservableCollection<Country> _items;

        /// <summary>Выбранная страна невенец</summary>
        private Country _selectedItem;

        /// <summary>Резидент</summary>
        private bool _isResident;

        /// <summary>Не отображать выбранную страну</summary>
        private bool _hideOther;

        /// <summary>Выбранная другая страна</summary>
        private string _otherCountry;

        /// <summary>Заполнить обязательно</summary>
        private bool _completed;

        #endregion

        #region [.ctor().]

        /// <summary>ctor</summary>
        public CountyEntity()
        {
            _db = RamStorage.Instance;
            _items = new ObservableCollection<Country>();
            // The defaults are set before BuildCountryCollection, which may replace _selectedItem.
            // The derived flags are computed afterwards so that they match the final selection.
            _selectedItem = Country.Empty;
            _isResident = false;
            BuildCountryCollection();
            IsResident = OnResident();
            // _hideOther starts false, so IsComplete only becomes true here when HideOther turns
            // true. If it stays false, the setter returns early and IsComplete stays false, which
            // matches OnCompleted while OtherCountry is still null.
            HideOther = OnHideOther();
        }

        #endregion

        #region [.props.]

        public ObservableCollection<Country> Items
        {
            get
            {
                return _items;
            }
        }

        public string SelectedItemName
        {
            get
            {
              // Shows the list entry while it is a concrete country. While the "any" entry is
              // selected it shows the typed text instead.
              return HideOther ? SelectedItem.ToString() : OtherCountry;
            }
        }

        public Country SelectedItem
        {
            get
            {
                return _selectedItem;
            }
            set
            {
                // There is no equality check, so assigning the same country still raises
                // SelectedItem and reruns both derivations.
                _selectedItem = value;
                OnPropertyChanged("SelectedItem");

                // HideOther is recomputed first because its setter also refreshes IsComplete.
                HideOther = OnHideOther();
                IsResident = OnResident();
            }
        }

        public bool IsResident
        {
            get
            {
                return _isResident;
            }
            set
            {
                // Unchanged values return early, so no change event is raised.
                if (value.Equals(_isResident))
                {
                    return;
                }

                _isResident = value;
                OnPropertyChanged("IsResident");
            }
        }

        public bool HideOther
        {
            get
            {
                return _hideOther;
            }
            set
            {
                if (value.Equals(_hideOther))
                {
                    return;
                }

                _hideOther = value;
                OnPropertyChanged("HideOther");
                // IsComplete depends on HideOther, so it has to be refreshed whenever HideOther
                // changes.
                IsComplete = OnCompleted();
            }
        }

        public string OtherCountry
        {
            get
            {
                return _otherCountry;
            }
            set
            {
                if (string.Equals(value, _otherCountry))
                {
                    return;
                }

                _otherCountry = value;
                OnPropertyChanged("OtherCountry");
                IsComplete = OnCompleted();
            }
        }

        public bool IsComplete
        {
            get
            {
                return _completed;
            }
            set
            {
                if (value == _completed)
                {
                    return;
                }

                _completed = value;
                OnPropertyChanged("IsComplete");
            }
        }

        #endregion
        #region [.public method's.]

        /// <summary>Копировать экземпляр</summary>
        /// <returns>Экземпляр копии </returns>
        public CountyEntity Copy()
        {
            // MemberwiseClone copies the fields shallowly. The copy therefore shares the same
            // Items collection, storage reference and current PropertyChanged subscribers.
            return (CountyEntity)MemberwiseClone();
        }

        #endregion

        #region [.private method's.]

        /// <summary>Заполнить коллекцию Страна</summary>
        private void BuildCountryCollection()
        {
            List<Country> items;
            // If storage has no country list, the error is logged and Items stays as it was, empty
            // when called from the constructor.
            if (!_db.TryGet(out items))
            {
                Log.Error("Not found 'Country' collection on storage");
                return;
            }

            _items.Clear();
            foreach (var item in items)
            {
                _items.Add(item);
            }

            // The Russian Federation entry becomes the default selection only if the loaded list
            // contains it. Otherwise the existing selection is kept.
            var country = _items.FirstOrDefault(p =>
                p.Code == Country.RussianFederationCode);

            if (country != null)
            {
                _selectedItem = country;
            }
        }

        /// <summary>Обработать свойсто IsResident</summary>
        private bool OnResident()
        {
            // A null selection counts as resident.
            if (null == _selectedItem)
            {
                return true;
            }

            return _selectedItem.Code == Country.RussianFederationCode;
        }

        /// <summary>Обработать свойсто HideOther</summary>
        private bool OnHideOther()
        {
            // False only for the entry with Country.AnyCode, which is the case where the user must
            // type the country in OtherCountry.
            return !_selectedItem.Code.Equals(Country.AnyCode);
        }

        private bool OnCompleted()
        {
            // For example, with AnyCode selected and OtherCountry empty, this returns false.
            // Typing any text makes it true, and selecting a concrete country makes it true
            // regardless of the text.
            return HideOther || !string.IsNullOrEmpty(OtherCountry);
        }

        #endregion

        #region [.Implementation of INotifyPropertyChanged.]

        /// <summary>
        /// Событие на изменения свойства
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Вызов события на изменения свойства
        /// </summary>
        /// <param name="propertyName">Имя свойства</param>
        [NotifyPropertyChangedInvocator]
        private void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        #region [.Implementation of IDataErrorInfo.]

        public string Error
        {
            // No object-level error is reported; only the per-property indexer is used.
            get { return null; }
        }

        public string this[string propertyName]
        {
            get { return IsValid(propertyName); }
        }

        private string IsValid(string propertyName)
        {
            // The text field is only validated while it is in use, so with a concrete country
            // selected it never reports an error.
            if ("OtherCountry" == propertyName && !HideOther)
            {
                if (string.IsNullOrEmpty(OtherCountry))
                {
                    return "Поле обязательно для заполнения";
                }

                var isValid = false;
                try
                {

                    // An ArgumentException raised here leaves isValid false, so the text is
                    // reported as not being a Russian name.
                    isValid = Regex.IsMatch(OtherCountry,
                        UniversalQuery.Framework.RegexPattern.ManyWordOnRusPattern);
                }
                catch (ArgumentException)
                {
                }
                
                if (!isValid)
                {
                    return "Введите название страны на русском языке";
                }
            }

            return null;
        }

        #endregion
    }
}
