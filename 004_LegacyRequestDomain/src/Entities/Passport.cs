/*
 * Passport is a LegalDocument whose base constructor receives the date twenty years before today.
 * It adds a change-notifying division code that validation requires to be non-empty, and every
 * other property is left to the base validation.
 */
using System;

namespace Legacy.Request.Domain.Entities
{
    public class Passport : LegalDocument
    {
        public Passport(): base(DateTime.Today.AddYears(-20))
        {
        }

        private string _divCode;
        /// <summary>
        /// Код подразделения
        /// </summary>
        [PropertyName("Код подразделения", false)]
        public string DivCode
        {
            get { return _divCode; }
            set
            {
                if (value == _divCode) return;
                _divCode = value;
                OnPropertyChanged("DivCode");
            }
        }

        protected override string IsValid(string propertyName)
        {
            // Only emptiness is checked here, so any non-empty text passes.
            if (propertyName == "DivCode" && string.IsNullOrEmpty(DivCode))
                return "Поле обязательно для заполнения";

            return base.IsValid(propertyName);
        } 
    }
}
