using System.ComponentModel;
using Legacy.Request.Domain.Framework;

namespace Legacy.Request.Domain.Entities
{
    /// <summary>
    /// Значение, которое вводится вручную или отсутствует (дом, корпус, квартира)
    /// </summary>
    public sealed class NoneOrManuallyEntity : NotifyValue, INoneOrManually, IDataErrorInfo
    {
        private bool _isManually;
        private string _stringValue;

        /// <summary>
        /// The owner checks the value: the indexer asks it through this event.
        /// </summary>
        internal event NotifyDataErrorInfoEventHandler NotifyDataErrorInfo;

        /// <summary>
        /// Вводится вручную
        /// </summary>
        public bool IsManually
        {
            get { return _isManually; }
            set
            {
                if (value == _isManually) return;
                _isManually = value;
                OnPropertyChanged("IsManually");
            }
        }

        /// <summary>
        /// Строковое значение
        /// </summary>
        public string StringValue
        {
            get { return _stringValue; }
            set
            {
                if (value == _stringValue) return;
                _stringValue = value;
                OnPropertyChanged("StringValue");
            }
        }

        /// <summary>
        /// A new instance with the same values and no subscribers.
        /// </summary>
        public NoneOrManuallyEntity Copy()
        {
            return new NoneOrManuallyEntity { _isManually = _isManually, _stringValue = _stringValue };
        }

        public string Error
        {
            get { return null; }
        }

        public string this[string propertyName]
        {
            get
            {
                var handler = NotifyDataErrorInfo;
                return handler == null ? null : handler(this, new NotifyDataErrorInfoEventArgs(propertyName));
            }
        }
    }
}
