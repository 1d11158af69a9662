/*
 * Holds the applicant's three residence addresses and two flags saying whether the temporary and
 * actual addresses are given. The constructor creates the three address objects and gives each its
 * caption through TypeName, TypeAddress and TypeEnd. The address properties have no setters, so
 * callers edit the objects in place. Each flag raises PropertyChanged only on a real change, and
 * the permanent address has no flag.
 */
namespace Legacy.Request.Domain.Entities
{
    /// <summary>
    /// Адреса места жительства: постоянный, временный и фактический
    /// </summary>
    public class AddressOfResidence : NotifyValue
    {
        /// <summary>
        /// These fields are readonly and never replaced, so a handler attached to an address object
        /// stays attached to the object the property returns.
        /// </summary>
        private readonly EnterAddress _addressOfPermanentResidence;
        private readonly EnterAddress _addressOfTemporaryResidence;
        private readonly EnterAddress _addressOfActualResidence;
        private bool _hasTemporaryResidenceAddress;
        private bool _hasActualResidenceAddress;

        public AddressOfResidence()
        {
            // The three captions share TypeName and differ in TypeAddress and TypeEnd.
            _addressOfPermanentResidence = new EnterAddress
            {
                TypeName = "заявителя",
                TypeAddress = "постоянного места жительства",
                TypeEnd = "в котором зарегистрирован заявитель",
            };
            _addressOfTemporaryResidence = new EnterAddress
            {
                TypeName = "заявителя",
                TypeAddress = "временного места жительства",
                TypeEnd = "в котором временно проживает заявитель",
            };
            _addressOfActualResidence = new EnterAddress
            {
                TypeName = "заявителя",
                TypeAddress = "фактического места жительства",
                TypeEnd = "в котором фактически проживает заявитель",
            };
        }

        /// <summary>
        /// Адрес постоянного места жительства
        /// </summary>
        [PropertyName("Адрес постоянного места жительства", true)]
        public EnterAddress AddressOfPermanentResidence
        {
            get { return _addressOfPermanentResidence; }
        }

        /// <summary>
        /// Адрес временного места жительства
        /// </summary>
        [PropertyName("Адрес временного места жительства", true)]
        public EnterAddress AddressOfTemporaryResidence
        {
            get { return _addressOfTemporaryResidence; }
        }

        /// <summary>
        /// Адрес фактического места жительства
        /// </summary>
        [PropertyName("Адрес фактического места жительства", true)]
        public EnterAddress AddressOfActualResidence
        {
            get { return _addressOfActualResidence; }
        }

        /// <summary>
        /// Есть адрес временного места жительства
        /// </summary>
        public bool HasTemporaryResidenceAddress
        {
            get { return _hasTemporaryResidenceAddress; }
            set
            {
                // Assigning the current value returns early, so no change notification is raised
                // and handlers are not run for nothing.
                if (value == _hasTemporaryResidenceAddress) return;
                _hasTemporaryResidenceAddress = value;
                OnPropertyChanged("HasTemporaryResidenceAddress");
            }
        }

        /// <summary>
        /// Есть адрес фактического места жительства
        /// </summary>
        public bool HasActualResidenceAddress
        {
            get { return _hasActualResidenceAddress; }
            set
            {
                // The same early return as the temporary flag: setting the current value raises
                // nothing.
                if (value == _hasActualResidenceAddress) return;
                _hasActualResidenceAddress = value;
                OnPropertyChanged("HasActualResidenceAddress");
            }
        }
    }
}
