using System;
using System.ComponentModel;

namespace Legacy.Request.Domain.Entities
{
  /// <summary>
  /// Базовый класс для описания регистрации, места рождения, адреса прибывания и её конечного адреса.
  /// </summary>
  public abstract class EndAddress : HasAddress, IDataErrorInfo
  {
    /// <summary>
    /// Marker text for an unfilled address. EnterAddress.ToString compares against it and
    /// ForeignAddress.ToString returns it.
    /// </summary>
    internal static readonly String NoneAddress = "адрес не указан";

    /// <summary>
    /// Скрыть данные об адресе
    /// </summary>
    private Boolean _hideEnd;

    protected EndAddress()
    {
    }

    /// <summary>
    /// Скрыть данные об адресе
    /// </summary>
    public virtual Boolean HideEnd
    {
      get { return _hideEnd; }
      set
      {
        // Raises HideEnd only on an actual change.
        if (value.Equals(_hideEnd))
          return;
        _hideEnd = value;
        OnPropertyChanged("HideEnd");
      }
    }

    /// <summary>
    /// Полно ли заполнен адрес (True = полностью)
    /// </summary>
    private Boolean _completed;

    /// <summary>
    /// Указывает, заполнен ли адрес
    /// </summary>
    protected virtual Boolean OnCompleted()
    {
      // By default the address counts as complete; subclasses narrow this.
      return true;
    }

    public override String ToString()
    {
      return "";
    }

    #region IDataErrorInfo

    public string Error
    {
      get { return null; }
    }

    /// <summary>
    /// Validation per property for data binding; null means the field is valid.
    /// </summary>
    public string this[string propertyName]
    {
      get { return this.IsValid(propertyName); }
    }


    protected virtual string IsValid(string propertyName)
    {
      return null;
    }
    #endregion
  }
}
