/*
 * Holds an address as five strings (region, district, city, settlement, street) on top of the
 * fields inherited from EndAddress, and raises property-change notifications as they change. Each
 * address-part setter ignores an unchanged value, raises a notification and then recomputes
 * IsComplete through OnCompleted, so completeness follows the latest values. IsValid gives
 * per-property error messages whose rules mirror OnCompleted: a region is needed unless the city
 * passes IsMagicCity, and a city or a settlement is needed unless the region passes IsMagicRegion.
 * ToString joins the parts into one line, and OnPrev sets a flag shared with whoever supplied the
 * NotifyValue.
 */
using System.Text;
using System.Xml.Serialization;
using Legacy.Request.Domain.Framework;
using UniversalQuery.LocalData.Entities;

namespace Legacy.Request.Domain.Entities
{
    /// <summary>
    /// Адрес.
    /// </summary>
    public sealed class Address : EndAddress
    {
        #region Поля класса

        /// <summary>
        /// Регион.
        /// </summary>
        string _region;
        /// <summary>
        /// Район.
        /// </summary>
        string _raion;
        /// <summary>
        /// Город.
        /// </summary>
        string _city;
        /// <summary>
        /// Населенный пункт.
        /// </summary>
        string _settlement;
        /// <summary>
        /// Улица.
        /// </summary>
        string _street;

        /// <summary>
        /// Backing field for SourceExists; unlike the address parts, changing it does not recompute
        /// IsComplete.
        /// </summary>
        bool _sourceExists;

        /// <summary>
        /// Supplied by the caller, so OnPrev changes a value the caller also sees; copies made by
        /// Copy refer to the same instance.
        /// </summary>
        readonly NotifyValue<bool> _showSearchAddress;

        #endregion

        #region Конструктор

        /// <summary>
        /// Инициализирует объект.
        /// </summary>
        public Address(NotifyValue<bool> showSearchAddress)
        {         
            _showSearchAddress = showSearchAddress;

            _sourceExists = false;

            // Sets IsComplete from the still-empty fields so the property holds a value before any
            // setter runs.
            IsComplete = OnCompleted();
        }
        #endregion

        #region Свойства класса
        public bool SourceExists
        {
            get
            {
                return _sourceExists;
            }
            set
            {
                // The equal-value early return keeps repeated assignments from raising
                // notifications.
                if (value == _sourceExists)
                    return;

                _sourceExists = value;

                OnPropertyChanged("SourceExists");
            }
        }

        /// <summary>
        /// Регион.
        /// </summary>
        [PropertyName("Регион", false)]
        public string Region 
        {
            get 
            {
                return _region;
            }
            set
            {
                if (value == _region)
                    return;

                _region = value;

                OnPropertyChanged("Region");

                IsComplete = OnCompleted();
            }
        }

        /// <summary>
        /// Район.
        /// </summary>
        [PropertyName("Район", false)]
        public string Raion
        {
            get
            {
                return _raion;
            }
            set
            {
                if (value == _raion)
                    return;

                _raion = value;

                OnPropertyChanged("Raion");

                IsComplete = OnCompleted();
            }
        }

        /// <summary>
        /// Город.
        /// </summary>
        [PropertyName("Город", false)]
        public string City
        {
            get
            {
                return _city;
            }
            set
            {
                if (value == _city)
                    return;

                _city = value;

                OnPropertyChanged("City");
                // In IsValid, City and Settlement each decide whether the other is required, so
                // both names are raised and a listener re-reads the errors for both.
                OnPropertyChanged("Settlement");

                IsComplete = OnCompleted();
            }
        }

        /// <summary>
        /// Населенный пункт.
        /// </summary>
        [PropertyName("Населенный пункт", false)]
        public string Settlement
        {
            get
            {
                return _settlement;
            }
            set
            {
                if (value == _settlement)
                    return;

                _settlement = value;

                OnPropertyChanged("Settlement");
                // Mirrors the City setter, because the two fields' rules depend on each other.
                OnPropertyChanged("City");

                IsComplete = OnCompleted();
            }
        }

        /// <summary>
        /// Улица.
        /// </summary>
        [PropertyName("Улица", false)]
        public string Street
        {
            get
            {
                return _street;
            }
            set
            {
                if (value == _street)
                    return;

                _street = value;

                OnPropertyChanged("Street");

                IsComplete = OnCompleted();
            }
        }

        /// <summary>
        /// Адрес пуст.
        /// </summary>
        public bool IsEmpty
        {
            // Checks only the five parts declared here, so an address with only inherited values
            // set still reports empty.
            get
            {
                if (!string.IsNullOrEmpty(_region))
                    return false;
                if (!string.IsNullOrEmpty(_raion))
                    return false;
                if (!string.IsNullOrEmpty(_city))
                    return false;
                if (!string.IsNullOrEmpty(_settlement))
                    return false;
                if (!string.IsNullOrEmpty(_street))
                    return false;

                return true;
            }
        }
        #endregion

        #region Методы класса

        public void OnPrev()
        {
            _showSearchAddress.Value = true;

            // The notification uses the name ShowSearchAddress, so listeners bound to that name
            // re-read it after the shared flag is set.
            OnPropertyChanged("ShowSearchAddress");
        }

        /// <summary>
        /// Создает копию объекта.
        /// </summary>
        public Address Copy()
        {
            // MemberwiseClone is shallow: the strings are immutable, so the copy's parts change
            // independently, but _showSearchAddress and any reference fields of the base are
            // shared with the original.
            return ((Address)MemberwiseClone());
        }

        protected override bool OnCompleted()
        {
            // Complete when (magic city or non-empty region) and (magic region or a city or a
            // settlement) and the base agrees; for example, region "X" with empty city and
            // settlement "Y" passes both local tests and leaves the result to the base, while an
            // empty region with a non-magic city fails.
            return ((UniversalQuery.LocalData.Entities.Address.KLADRCity.IsMagicCity(_city) || !string.IsNullOrEmpty(_region)) && (UniversalQuery.LocalData.Entities.Address.KLADRRegion.IsMagicRegion(_region) || !string.IsNullOrEmpty(_city) || (string.IsNullOrEmpty(_city) && !string.IsNullOrEmpty(_settlement))) && base.OnCompleted());
        }

        /// <summary>
        /// Возвращает строковое представление Адреса.
        /// </summary>
        /// <returns>Строковое представление Адреса.</returns>
        public override string ToString()
        {
            var builder = new StringBuilder();

            // Each part goes to the StringAppend extension with its matching EmptyName, in fixed
            // order from region to street, followed by the base text.
            builder.StringAppend(_region, UniversalQuery.LocalData.Entities.Address.KLADRRegion.EmptyName);
            builder.StringAppend(_raion, UniversalQuery.LocalData.Entities.Address.KLADRRaion.EmptyName);
            builder.StringAppend(_city, UniversalQuery.LocalData.Entities.Address.KLADRCity.EmptyName);
            builder.StringAppend(_settlement, UniversalQuery.LocalData.Entities.Address.KLADRSettlement.EmptyName);
            // HideEnd leaves the street out, matching IsValid, which skips the street checks in
            // the same case.
            if (!HideEnd)
                builder.StringAppend(_street, UniversalQuery.LocalData.Entities.Address.KLADRStreet.EmptyName);
            builder.StringAppend(base.ToString(), null);

            string result = builder.ToString();

            // When the builder is empty, the fixed NoneAddress text is returned instead of an
            // empty string.
            if (string.IsNullOrEmpty(result))
                return EndAddress.NoneAddress;
            return result;
        }

        /// <summary>
        /// Returns an error message for the named property; when the local rules find nothing, the
        /// result comes from the base class.
        /// </summary>
        protected override string IsValid(string propertyName)
        {
            switch (propertyName)
            {
                case "Region":
                    {
                        if (string.IsNullOrEmpty(Region))
                        {
                            // An empty region is accepted only when the city passes IsMagicCity,
                            // the same condition as the first part of OnCompleted.
                            if (!UniversalQuery.LocalData.Entities.Address.KLADRCity.IsMagicCity(City))
                                return "Укажите регион";
                        }
                        else 
                        {
                            if (Region.Length < 1)
                                return "Минимальная длина 1";

                            // All address parts share the same 255-character upper limit.
                            if (Region.Length > 255)
                                return "Максимальная длина 255";
                        }
                    }
                    break;

                case "Raion":
                    {
                        // The district is optional, so an empty value returns no error at once,
                        // without consulting the base.
                        if (string.IsNullOrEmpty(Raion))
                            return null;
                        if (Raion.Length < 1)
                            return "Минимальная длина 1";

                        if (Raion.Length > 255)
                            return "Максимальная длина 255";
                    }
                    break;

                case "City":
                    {
                        // A city is required only when the region is not magic and no settlement
                        // is given; region "X" with settlement "Y" and an empty city yields no
                        // City error.
                        if (!UniversalQuery.LocalData.Entities.Address.KLADRRegion.IsMagicRegion(Region) && string.IsNullOrEmpty(Settlement))
                        {
                            if (string.IsNullOrEmpty(City))
                                return "Укажите город";

                            if (City.Length < 1)
                                return "Минимальная длина 1";

                            if (City.Length > 255)
                                return "Максимальная длина 255";
                        }
                    }
                    break;

                case "Settlement":
                    {
                        // Mirror of the City rule: a settlement is required only when the region
                        // is not magic and the city is empty.
                        if (!UniversalQuery.LocalData.Entities.Address.KLADRRegion.IsMagicRegion(Region)&& string.IsNullOrEmpty(City))
                        {
                            if (string.IsNullOrEmpty(Settlement))
                                return "Укажите населенный пункт";

                            if (Settlement.Length < 1)
                                return "Минимальная длина 1";

                            if (Settlement.Length > 255)
                                return "Максимальная длина 255";
                        }
                    }
                    break;

                case "Street":
                    {
                        // Breaking here, rather than returning, still lets the base rules for the
                        // property run.
                        if (HideEnd || string.IsNullOrEmpty(Street))
                            break;
                        if (Street.Length < 1)
                            return "Минимальная длина 1";

                        if (Street.Length > 255)
                            return "Максимальная длина 255";
                    }
                    break;
            }

            // Every break path ends here, so base rules still apply after the local ones pass, and
            // property names not handled in the switch go straight to the base.
            return base.IsValid(propertyName);
        }

        #endregion
    }
}
