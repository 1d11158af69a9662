namespace Legacy.Request.Domain.Entities
{
    /// <summary>
    /// Базовый класс адреса: признак заполненности и подписи к полям адреса
    /// </summary>
    public abstract class HasAddress : NotifyValue, IHasComplete
    {
        private bool _isComplete;
        private string _typeName;
        private string _typeAddress;
        private string _typeEnd;

        /// <summary>
        /// Адрес заполнен полностью
        /// </summary>
        public bool IsComplete
        {
            get { return _isComplete; }
            set
            {
                if (value == _isComplete) return;
                _isComplete = value;
                OnPropertyChanged("IsComplete");
            }
        }

        /// <summary>
        /// Чей адрес, например "заявителя"
        /// </summary>
        public virtual string TypeName
        {
            get { return _typeName; }
            set
            {
                if (value == _typeName) return;
                _typeName = value;
                OnPropertyChanged("TypeName");
            }
        }

        /// <summary>
        /// Вид адреса, например "рождения"
        /// </summary>
        public virtual string TypeAddress
        {
            get { return _typeAddress; }
            set
            {
                if (value == _typeAddress) return;
                _typeAddress = value;
                OnPropertyChanged("TypeAddress");
            }
        }

        /// <summary>
        /// Окончание подписи, например "в котором родился заявитель"
        /// </summary>
        public virtual string TypeEnd
        {
            get { return _typeEnd; }
            set
            {
                if (value == _typeEnd) return;
                _typeEnd = value;
                OnPropertyChanged("TypeEnd");
            }
        }
    }
}
