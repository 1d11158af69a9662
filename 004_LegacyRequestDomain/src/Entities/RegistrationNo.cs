/*
 * Holds a registration number that notifies bindings when it changes and validates itself through
 * IDataErrorInfo. A check of Code requires a value that matches RegistrationNoPattern. Its leading
 * digits must also exist in a local data source, which is opened anew for each check. Any other
 * property name passes.
 */
using System;
using System.ComponentModel;
using System.Text.RegularExpressions;
using JetBrains.Annotations;
using NLog;
using UniversalQuery.Framework;
using UniversalQuery.LocalData;

namespace Legacy.Request.Domain.Entities
{
	public class RegistrationNo : INotifyPropertyChanged, IDataErrorInfo
	{
		private static readonly Logger Log = LogManager.GetCurrentClassLogger();
		private string _code;

		public RegistrationNo()
		{

		}

		[PropertyName("Регистрационный номер", false)]
		public string Code
		{
			get { return _code; }
			set
			{
				// Assigning the same string raises no notification.
				if (value == _code) return;
				_code = value;
				OnPropertyChanged("Code");
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;

		[NotifyPropertyChangedInvocator]
		protected virtual void OnPropertyChanged(string propertyName)
		{
			PropertyChangedEventHandler handler = PropertyChanged;
			if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
		}

		public string Error
		{
			// Always null, so errors are reported only per property through the indexer.
			get { return null; }
		}

		public string this[string propertyName]
		{
			get { return IsValid(propertyName); }
		}

		private string IsValid(string propertyName)
		{
			switch (propertyName)
			{
				case "Code":
					if (string.IsNullOrEmpty(Code))
					{
						return "Поле обязательно для заполнения";
					}
					// An ArgumentException from the regex leaves valid false, so it is reported as
					// a mask error rather than thrown.
					bool valid = false;
					try
					{
						valid = Regex.IsMatch(Code, RegexPattern.RegistrationNoPattern);
					}
					catch (ArgumentException)
					{
					}
					if (!valid)
					{
						return "Маска ввода ХХХ-ХХХ-ХХХХХXX, где X – цифра от 0 до 9";
					}
					// At most six characters are kept after RegexHelper.ReplaceNotNumbers removes
					// its matches: 1234567890 becomes the key 123456, and a shorter result is used
					// whole.
					var numbers = RegexHelper.ReplaceNotNumbers.Replace(Code, "");
					if (numbers.Length > 6)
					{
						numbers = numbers.Substring(0, 6);
					}
					// The registry is disposed right after the lookup, so every validation call
					// opens and releases its own.
					using (var registry = new LocalDataSourceRegistry(Log))
					{
						var localCLDIDataSource = registry.Get<ILocalCLDIDataSource>();
						if (!localCLDIDataSource.Exists(numbers))
						{
							return string.Format("Использован не допустимый код для организации: {0}...", numbers);
						}
					}
					break;
			}
			return null;
		}
	}
}
