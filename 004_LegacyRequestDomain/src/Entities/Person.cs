/*
 * Stores the surname, first name and patronymic, and raises a change notification for each real
 * change. GetFullName builds the display name from the three parts, and it is the only code that
 * uses System.Linq.
 */
using System.Linq;

namespace Legacy.Request.Domain.Entities
{
    /// <summary>
    /// Фамилия, имя и отчество
    /// </summary>
    public class Person : NotifyValue
    {
        private string _lastName;
        private string _firstName;
        private string _middleName;

        /// <summary>
        /// Фамилия
        /// </summary>
        [PropertyName("Фамилия", false)]
        public string LastName
        {
            get { return _lastName; }
            set
            {
                // Strings compare by value, so setting the same text again raises nothing.
                if (value == _lastName) return;
                _lastName = value;
                OnPropertyChanged("LastName");
            }
        }

        /// <summary>
        /// Имя
        /// </summary>
        [PropertyName("Имя", false)]
        public string FirstName
        {
            get { return _firstName; }
            set
            {
                if (value == _firstName) return;
                _firstName = value;
                OnPropertyChanged("FirstName");
            }
        }

        /// <summary>
        /// Отчество
        /// </summary>
        [PropertyName("Отчество", false)]
        public string MiddleName
        {
            get { return _middleName; }
            set
            {
                if (value == _middleName) return;
                _middleName = value;
                OnPropertyChanged("MiddleName");
            }
        }

        /// <summary>
        /// "Фамилия Имя Отчество": the parts that are set, single spaces.
        /// </summary>
        public string GetFullName()
        {
            // Null or blank parts are dropped and the rest are trimmed before joining. For
            // example, "  A ", null and "B" give "A B", and three blank parts give an empty
            // string.
            return string.Join(" ", new[] { LastName, FirstName, MiddleName }.Where(p => !string.IsNullOrWhiteSpace(p)).Select(p => p.Trim()));
        }
    }
}
