/*
 * Attorney is a LegalDocument with a change-notifying Name; IsValid reports a message when Name is
 * empty or longer than 255 characters, and leaves every other property, and a valid Name, to the
 * base validation.
 */
namespace Legacy.Request.Domain.Entities
{
    public class Attorney : LegalDocument
    {
        internal Attorney() {}

        private string _name;
        public string Name
        {
            get { return _name; }
            set
            {
                if (value == _name) return;
                _name = value;
                OnPropertyChanged("Name");
            }
        }

        protected override string IsValid(string propertyName)
        {
            if (propertyName == "Name")
            {
                if (string.IsNullOrEmpty(Name))
                    return "Поле обязательно для заполнения";

                if (Name.Length < 1)
                    return "Минимальная длина 1";

                // For example, a 256-character name gets the maximum-length message, and a
                // 255-character name passes.
                if (Name.Length > 255)
                    return "Максимальная длина 255";
            }

            return base.IsValid(propertyName);
        }
    }
}
