/*
 * Holds a payment recipient's bank details for an editable form and reports a validation message
 * per property. Each setter ignores a value equal to the current one; otherwise it stores the
 * value and raises PropertyChanged with the property's name. The IDataErrorInfo indexer validates
 * one property at a time. Recipient, bank name and both account numbers are required and must
 * match a pattern. BIK, INN, KPP and OKPO are optional and are checked only when filled.
 */
using System;
using System.ComponentModel;
using System.Text.RegularExpressions;
using JetBrains.Annotations;
using UniversalQuery.Entities;
using UniversalQuery.Framework;

namespace Legacy.Request.Domain.Entities
{
    /// <summary>
    /// Кредитная организация
    /// </summary>
    public class CreditInstitution : INotifyPropertyChanged, IDataErrorInfo
    {
        /// <summary>
        /// All fields start as null, so the four required properties report the "required" message
        /// until they are filled.
        /// </summary>
        private string _bankName;
        private string _recipient;
        private string _accountNumber;
        private string _correspondingAccount;
        private string _bik;
        private string _inn;
        private string _kpp;
        private string _okpo;

        /// <summary>
        /// Банк получателя
        /// </summary>
        [PropertyName("Банк получателя")]
        public string BankName
        {
            get { return _bankName; }
            set
            {
                // The static string.Equals compares ordinally and treats two nulls as equal, so
                // setting null over null raises nothing.
                if(string.Equals(value, _bankName))
                    return;
                _bankName = value;
                OnPropertyChanged("BankName");
            }
        }

        /// <summary>
        /// Получатель
        /// </summary>
        [PropertyName("Получатель")]
        public string Recipient
        {
            get { return _recipient; }
            set
            {
                if (string.Equals(value, _recipient))
                    return;
                _recipient = value;
                OnPropertyChanged("Recipient");
            }
        }

        /// <summary>
        /// Номер счета получателя
        /// </summary>
        [PropertyName("№ счета получателя")]
        public string AccountNumber
        {
            get { return _accountNumber; }
            set
            {
                if(string.Equals(value, _accountNumber))
                    return;
                _accountNumber = value;
                OnPropertyChanged("AccountNumber");
            }
        }

        /// <summary>
        /// Корреспондентский счет
        /// </summary>
        [PropertyName("Корр. счет")]
        public string CorrespondingAccount
        {
            get { return _correspondingAccount; }
            set
            {
                if (string.Equals(value, _correspondingAccount))
                    return;
                _correspondingAccount = value;
                OnPropertyChanged("CorrespondingAccount");
            }
        }

        /// <summary>
        /// БИК
        /// </summary>
        [PropertyName("БИК")]
        public string BIK
        {
            get { return _bik; }
            set
            {
                if (string.Equals(value, _bik))
                    return;
                _bik = value;
                OnPropertyChanged("BIK");
            }
        }

        /// <summary>
        /// ИНН
        /// </summary>
        [PropertyName("ИНН")]
        public string INN
        {
            get { return _inn; }
            set
            {
                if (string.Equals(value, _inn))
                    return;
                _inn = value;
                OnPropertyChanged("INN");
            }
        }

        /// <summary>
        /// КПП
        /// </summary>
        [PropertyName("КПП")]
        public string KPP
        {
            get { return _kpp; }
            set
            {
                if (string.Equals(value, _kpp))
                    return;
                _kpp = value;
                OnPropertyChanged("KPP");
            }
        }

        /// <summary>
        /// ОКПО
        /// </summary>
        [PropertyName("ОКПО")]
        public string OKPO
        {
            get { return _okpo; }
            set
            {
                if (string.Equals(value, _okpo))
                    return;
                _okpo = value;
                OnPropertyChanged("OKPO");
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

        /// <summary>
        /// This is the entry point for bindings that ask for per-property errors. A null result
        /// means the property is valid.
        /// </summary>
        public string this[string propertyName]
        {
            get { return IsValid(propertyName); }
        }

        private string IsValid(string propertyName)
        {
           
            // Case labels must match the property names exactly. A name that is not listed,
            // including one for a renamed property, falls through to the final null and counts as
            // valid.
            switch (propertyName)
            {
                case "Recipient":
                    // Null and empty values are both rejected here. A whitespace-only value passes
                    // this check and is left to the pattern.
                    if (string.IsNullOrEmpty(Recipient))
                        return "Поле обязательно для заполнения";
                    // Regex.IsMatch throws ArgumentException, or its subclass
                    // ArgumentNullException, when the pattern cannot be parsed or is null. Such a
                    // failure is reported with the same message as a mismatch instead of
                    // propagating to the binding.
                    try
                    {
                        // Recipient and BankName are both checked against ManyWordOnRusPattern;
                        // only their messages differ.
                        if (!Regex.IsMatch(Recipient, RegexPattern.ManyWordOnRusPattern))
                            return "Укажите Фамилия Имя Отчество на русском языке";
                    }
                    catch (ArgumentException)
                    {
                        return "Укажите Фамилия Имя Отчество на русском языке";
                    }
                    break;
                case "AccountNumber":
                    if (string.IsNullOrEmpty(AccountNumber))
                        return "Поле обязательно для заполнения";
                    try
                    {
                        // AccountNumber and CorrespondingAccount share BankAccountPattern, so a
                        // value accepted for one is accepted for the other.
                        if (!Regex.IsMatch(AccountNumber, RegexPattern.BankAccountPattern))
                            return "Введите 20-и значный банковский счёт";
                    }
                    catch (ArgumentException)
                    {
                        return "Введите 20-и значный банковский счёт";
                    }
                    break;
                case "BankName":
                    if (string.IsNullOrEmpty(BankName))
                        return "Поле обязательно для заполнения";
                    try
                    {
                        if (!Regex.IsMatch(BankName, RegexPattern.ManyWordOnRusPattern))
                            return "Укажите Банк получателя на русском языке";
                    }
                    catch (ArgumentException)
                    {
                        return "Укажите Банк получателя на русском языке";
                    }
                    break;
                case "CorrespondingAccount":
                    if (string.IsNullOrEmpty(CorrespondingAccount))
                        return "Поле обязательно для заполнения";
                    try
                    {
                        if (!Regex.IsMatch(CorrespondingAccount, RegexPattern.BankAccountPattern))
                            return "Укажите корреспондентский счет";
                    }
                    catch (ArgumentException)
                    {
                        return "Укажите корреспондентский счет";
                    }
                    break;
                case "BIK":
                    // From here on the fields are optional: an empty value is valid, and only a
                    // filled value that fails its pattern is reported. For example, an empty BIK
                    // returns null, while a filled BIK that does not match BIKPattern returns
                    // "Укажите БИК Банка".
                    if (string.IsNullOrEmpty(BIK))
                        return null;
                    try
                    {
                        if (!Regex.IsMatch(BIK, RegexPattern.BIKPattern))
                            return "Укажите БИК Банка";
                    }
                    catch (ArgumentException)
                    {
                        return "Укажите БИК Банка";
                    }
                    break;
                case "INN":
                    if (string.IsNullOrEmpty(INN))
                        return null;
                    try
                    {
                        if (!Regex.IsMatch(INN, RegexPattern.INNPattern))
                            return "Укажите ИНН Банка";
                    }
                    catch (ArgumentException)
                    {
                        return "Укажите ИНН Банка";
                    }
                    break;
                case "KPP":
                    if (string.IsNullOrEmpty(KPP))
                        return null;
                    try
                    {
                        if (!Regex.IsMatch(KPP, RegexPattern.KPPPattern))
                            return "Укажите КПП Банка";
                    }
                    catch (ArgumentException)
                    {
                        return "Укажите КПП Банка";
                    }
                    break;
                case "OKPO":
                    if (string.IsNullOrEmpty(OKPO))
                        return null;
                    try
                    {
                        if (!Regex.IsMatch(OKPO, RegexPattern.OKPOPattern))
                            return "Укажите ОКПО Банка";
                    }
                    catch (ArgumentException)
                    {
                        return "Укажите ОКПО Банка";
                    }
                    break;
            }
            // This is reached by every valid value and by any property name without a case.
            return null;
        }
        #endregion
        #endregion
    }
}
