/*
 * Holds how a pension is to be delivered. Three flags choose between a credit institution, a
 * federal postal service or another organization, and each choice has its own details object.
 * Turning one flag on turns the other two off through their setters, which raise their own
 * notifications. Turning a flag off does not turn another on, so all three can end up false. The
 * details objects are created up front and the flags never touch them, so data entered for one
 * method is kept while another is selected.
 */
using System.ComponentModel;
using JetBrains.Annotations;
using NLog;
using UniversalQuery.Entities;

namespace Legacy.Request.Domain.Entities
{
    /// <summary>
    /// Метод доставки пенсии
    /// </summary>
    public class Delivery : INotifyPropertyChanged, IDataErrorInfo
    {
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();

        private bool _showCreditInstitution;
        private bool _showFederalPostalService;
        private bool _showOtherOrganizations;
        private CreditInstitution _creditInstitution;
        private FederalPostalService _federalPostalService;
        private OtherOrganizations _otherOrganizations;

        /// <summary>
        /// Конструктор
        /// </summary>
        public Delivery()
        {
            // The credit institution is the default choice.
            _showCreditInstitution = true;
            _showFederalPostalService = false;
            _showOtherOrganizations = false;
            _creditInstitution = new CreditInstitution();
            _federalPostalService = new FederalPostalService();
            _otherOrganizations = new OtherOrganizations();
        }

        /// <summary>
        /// 1.	Кредитная организация
        /// </summary>
        public bool ShowCreditInstitution
        {
            get { return _showCreditInstitution; }
            set
            {
                // The equality guard also ends the cascade. The nested setters are only ever
                // called with false, which turns nothing else on, so the calls never recurse back
                // into this setter.
                if(value.Equals(_showCreditInstitution))
                    return;
                _showCreditInstitution = value;
                OnPropertyChanged("ShowCreditInstitution");
                if (_showCreditInstitution)
                {
                    ShowFederalPostalService = false;
                    ShowOtherOrganizations = false;                    
                }
            }
        }

        /// <summary>
        /// 2.	Федеральная организация почтовой связи
        /// </summary>
        public bool ShowFederalPostalService
        {
            get { return _showFederalPostalService; }
            set
            {
                if (value.Equals(_showFederalPostalService))
                    return;
                _showFederalPostalService = value;
                OnPropertyChanged("ShowFederalPostalService");
                // Example: with the credit institution selected, setting this to true raises
                // ShowFederalPostalService and then ShowCreditInstitution. It raises nothing for
                // ShowOtherOrganizations, because that flag is already false.
                if (_showFederalPostalService)
                {
                    ShowCreditInstitution = false;
                    ShowOtherOrganizations = false;
                }
            }
        }

        /// <summary>
        /// 3.	Иная организация
        /// </summary>
        public bool ShowOtherOrganizations
        {
            get { return _showOtherOrganizations; }
            set
            {
                if (value.Equals(_showOtherOrganizations))
                    return;
                _showOtherOrganizations = value;
                OnPropertyChanged("ShowOtherOrganizations");
                if (_showOtherOrganizations)
                {
                    ShowCreditInstitution = false;
                    ShowFederalPostalService = false;                    
                }
            }
        }

        /// <summary>
        /// Кредитная организация
        /// </summary>
        public CreditInstitution CreditInstitution
        {
            get { return _creditInstitution; }
            set
            {
                // There is no equality check, so assigning the same object still notifies, and
                // null is stored as given.
                _creditInstitution = value;
                OnPropertyChanged("CreditInstitution");
            }
        }

        /// <summary>
        /// Федеральная организация почтовой связи
        /// </summary>
        public FederalPostalService FederalPostalService
        {
            get { return _federalPostalService; }
            set
            {
                _federalPostalService = value;
                OnPropertyChanged("FederalPostalService");
            }
        }

        /// <summary>
        /// Иные организации
        /// </summary>
        public OtherOrganizations OtherOrganizations
        {
            get { return _otherOrganizations; }
            set
            {
                _otherOrganizations = value;
                OnPropertyChanged("OtherOrganizations");
            }
        }

        #region Implementation of INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Оповещает об изменении свойства
        /// </summary>
        /// <param name="propertyName">свойство</param>
        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }

        #region IDataErrorInfo implementation

        public string Error { get { return null; } }

        public string this[string propertyName]
        {
            get { return IsValid(propertyName); }
        }

        /// <summary>
        /// Always returns null. Delivery reports no errors of its own and does not combine the
        /// errors of its details objects.
        /// </summary>
        private string IsValid(string propertyName)
        {
            return null;
        }
        #endregion
        #endregion
    }
}
