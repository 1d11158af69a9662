/*
 * Holds a foreign address as a Russian-language text and a pre-departure address text, and
 * recomputes IsComplete whenever either one or HideEnd changes. HideEnd removes the need for the
 * pre-departure text, both for completeness and in validation. ToString falls back to the shared
 * "no address" sentinel when the Russian text is empty, and the IDataErrorInfo indexer checks
 * length and a word pattern for each text.
 */
using System;
using System.ComponentModel;
using System.Text.RegularExpressions;
using UniversalQuery.Framework;

namespace Legacy.Request.Domain.Entities
{
  /// <summary>
  /// Адрес на иностранном языке
  /// </summary>
  public sealed class ForeignAddress : HasAddress, IDataErrorInfo
  {
    public ForeignAddress()
    {
      // Starts incomplete, because both strings are still null.
      IsComplete = OnCompleted();
    }

    private string _addressStringRus;

    /// <summary>
    /// Адрес на русском языке
    /// </summary>
    [PropertyName("Адрес на русском языке", false)]
    public string AddressStringRus
    {
      get
      {
        return _addressStringRus;
      }
      set
      {
        if (value == _addressStringRus)
          return;
        _addressStringRus = value;
        OnPropertyChanged("AddressStringRus");
        IsComplete = OnCompleted();
      }
    }

    private string _addressBeforeDepartureString;

    /// <summary>
    /// Адрес до выезда за пределы Российской Федерации
    /// </summary>
    [PropertyName("Адрес до выезда за пределы Российской Федерации", false)]
    public string AddressBeforeDepartureString
    {
      get
      {
        return _addressBeforeDepartureString;
      }
      set
      {
        if (value == _addressBeforeDepartureString)
          return;
        _addressBeforeDepartureString = value;
        OnPropertyChanged("AddressBeforeDepartureString");
        IsComplete = OnCompleted();
      }
    }

    /// <summary>
    /// Adress non enter
    /// </summary>
    private bool _hideEnd;

    /// <summary>
    /// Adress non enter
    /// </summary>
    public bool HideEnd
    {
      get
      {
        return _hideEnd;
      }
      set
      {
        if (value.Equals(_hideEnd))
          return;
        _hideEnd = value;
        OnPropertyChanged("HideEnd");
        IsComplete = OnCompleted();
      }
    }

    #region HasAddress

    /// <summary>
    /// A shallow clone; every field is a string or a bool, so no object reference is shared with
    /// the source.
    /// </summary>
    public ForeignAddress Copy()
    {
      return (ForeignAddress) MemberwiseClone();
    }

    /// <summary>
    /// Example: AddressStringRus "X", pre-departure text empty and HideEnd false gives false; with
    /// HideEnd true it gives true.
    /// </summary>
    private bool OnCompleted()
    {
      var result = !string.IsNullOrEmpty(_addressStringRus);
      if (!HideEnd)
        result &= !string.IsNullOrEmpty(_addressBeforeDepartureString);
      return result;
    }

    /// <summary>
    /// Only the Russian text is shown; the pre-departure address never appears in the display
    /// string.
    /// </summary>
    public override string ToString()
    {
      var result = _addressStringRus;
      if (string.IsNullOrEmpty(result))
        return EndAddress.NoneAddress;
      return result;
    }

    #endregion

    #region IDataErrorInfo

    public string Error
    {
      get { return null; }
    }

    public string this[string propertyName]
    {
      get { return IsValid(propertyName); }
    }

    /// <summary>
    /// Each text must be non-empty, at most 1024 characters and match its pattern. A regex
    /// ArgumentException is swallowed, so it yields the same message as a failed match.
    /// </summary>
    private string IsValid(string propertyName)
    {
      switch (propertyName)
      {
        case "AddressStringRus":
          if (string.IsNullOrEmpty(AddressStringRus))
            return "Укажите место рождения заявителя на русском языке";

          if (AddressStringRus.Length < 1)
            return "Минимальная длина 1";

          if (AddressStringRus.Length > 1024)
            return "Максимальная длина 1024";
          var success = false;
          try
          {
            success = Regex.IsMatch(AddressStringRus, RegexPattern.ManyWordOnRusPattern);
          }
          catch (ArgumentException)
          {
          }

          if (!success)
            return "Укажите место рождения заявителя на русском языке";
          break;
        case "AddressBeforeDepartureString":
          // When HideEnd is set, the pre-departure text is not validated at all, in line with
          // OnCompleted.
          if (!HideEnd)
          {
            if (string.IsNullOrEmpty(AddressBeforeDepartureString))
              return "Адрес места жительства заявителя до выезда за пределы Российской Федерации";
            if (AddressBeforeDepartureString.Length < 1)
              return "Минимальная длина 1";
            if (AddressBeforeDepartureString.Length > 1024)
              return "Максимальная длина 1024";
            var isMatch = false;
            try
            {
              isMatch = Regex.IsMatch(AddressBeforeDepartureString, RegexPattern.ManyWordPattern);
            }
            catch (ArgumentException)
            {
            }

            if (!isMatch)
              return "Адрес места жительства заявителя до выезда за пределы Российской Федерации";
          }
          break;
      }

      return null;
    }

    #endregion
  }
}
