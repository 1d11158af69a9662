/*
 * Keeps one editable address, either a domestic one (local address, search, house, building,
 * apartment, postcode) or a foreign one, chosen by the country's IsResident flag. The constructor
 * builds every child object and then InitEvents subscribes to their change events. Each handler,
 * and most setters, recompute the shared IsComplete flag through OnCompleted, so the flag tracks
 * edits made anywhere in the tree. HideEnd and the Type* properties are pushed down to both child
 * addresses. ToString builds the display text, and the IDataErrorInfo indexer plus the three
 * NotifyDataErrorInfo handlers supply validation messages.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Text.RegularExpressions;
using Legacy.Request.Domain.Framework;
using UniversalQuery.Framework;
using UniversalQuery.LocalData;
using UniversalQuery.LocalData.Entities;
using UniversalQuery.LocalData.Entities.Address;
using NLog;

namespace Legacy.Request.Domain.Entities
{
  /// <summary>
  /// Базовый класс для описания регистрации, места рождения, адреса прибывания и её конечного адреса.
  /// </summary>
  public class EnterAddress : HasAddress, IEnterAddress, IDataErrorInfo
  {
    /// <summary>
    /// The new modifier hides an inherited Log member; the constructor copies this static logger
    /// into the instance field _log.
    /// </summary>
    private static new readonly Logger Log = LogManager.GetCurrentClassLogger();

    /// <summary>
    /// Builds a fresh address that keeps only the source's HideEnd and ShowSearchAddress value.
    /// Every other field starts from the constructor defaults. The nested initializer sets Value on
    /// the new instance's own NotifyValue rather than replacing it.
    /// </summary>
    public static EnterAddress Reset(EnterAddress source)
    {
      var address = new EnterAddress
      {
        HideEnd = source.HideEnd,
        ShowSearchAddress = {Value = source.ShowSearchAddress.Value}
      };
      return address;
    }

    private readonly Logger _log;
    /// <summary>
    /// Its delegate opens a local data source registry and asks whether the KLADR source exists;
    /// the task is started at the end of the constructor.
    /// </summary>
    private readonly NotifyValueTask<Boolean> _sourceExists;

    public EnterAddress()
    {
      _log = Log;
      _sourceExists = new NotifyValueTask<bool>(false, () =>
      {
        using (var dataSource = new LocalDataSourceRegistry(Log))
          return dataSource.Get<ILocalKLADRDataSource>().Exists();
      });
      _hideForeign = false;
      _country = new CountyEntity();
      // The callback recomputes IsComplete whenever the manual-entry flag is handled, because
      // OnCompleted reads IsManually.Value.
      _isManually = new NotifyValue<bool>(true, () =>
        IsComplete = OnCompleted());
      _showSearchAddress = new NotifyValue<bool>(true, null);
      // The local address and the search both receive the same ShowSearchAddress instance, so they
      // share that flag.
      _localAddress = new Address(_showSearchAddress);
      _search = new Search(_showSearchAddress);
      _houseEnitity = new NoneOrManuallyEntity();
      _buildingEnitity = new NoneOrManuallyEntity();
      _appartmentsEnitity = new NoneOrManuallyEntity();
      _foreignAddress = new ForeignAddress();
      _houseEnitity.IsManually = true;
      _appartmentsEnitity.IsManually = true;
      // This must come after _localAddress and _foreignAddress exist, because the HideEnd setter
      // writes to both of them.
      HideEnd = false; 
      // Computed only once every child object exists, since OnCompleted dereferences the country,
      // local, foreign and house/building/apartment objects.
      IsComplete = OnCompleted();
      InitEvents();
      _sourceExists.Run();
    }

    /// <summary>
    /// Wires child events to this instance. Copy calls it again so that a clone listens to its own
    /// copied children.
    /// </summary>
    private void InitEvents()
    {
      _country.PropertyChanged += this.OnCountyPropertyChanged;
      _search.PropertyChanged += OnSearchOnPropertyChanged;
      _search.SourceExists.PropertyChanged += OnSourceExistsOnPropertyChanged;
      _localAddress.PropertyChanged += OnLocalAddressPropertyChanged;
      _houseEnitity.PropertyChanged += OnHousePropertyChanged;
      _houseEnitity.NotifyDataErrorInfo += OnHouseNotifyDataErrorInfo;
      _buildingEnitity.PropertyChanged += OnBuildingPropertyChanged;
      _buildingEnitity.NotifyDataErrorInfo += OnBuildingNotifyDataErrorInfo;
      _appartmentsEnitity.PropertyChanged += OnAppartmentsPropertyChanged;
      _appartmentsEnitity.NotifyDataErrorInfo += OnAppartmentsNotifyDataErrorInfo;
      _foreignAddress.PropertyChanged += OnForeignAddressPropertyChanged;
    }

    /// <summary>
    /// Скрыть данные о адресе другого государства
    /// </summary>
    private Boolean _hideForeign;

    /// <summary>
    /// Скрыть данные о адресе другого государства
    /// </summary>
    public Boolean HideForeign
    {
      get { return _hideForeign; }
      set
      {
        if (value.Equals(_hideForeign))
          return;
        _hideForeign = value;
        OnPropertyChanged("HideForeign");
      }
    }

    /// <summary>
    /// Страна
    /// </summary>
    private CountyEntity _country;

    /// <summary>
    /// Страна
    /// </summary>
    public CountyEntity Country
    {
      get { return _country; }
      private set
      {
        _country = value;
        OnPropertyChanged("Country");
        IsComplete = OnCompleted();
      }
    }

    /// <summary>
    /// Ввод адреса вручную
    /// </summary>
    private readonly NotifyValue<bool> _isManually;

    /// <summary>
    /// Ввод адреса вручную
    /// </summary>
    public NotifyValue<bool> IsManually
    {
      get { return _isManually; }
    }

    /// <summary>
    /// Выполнять обычный или расширеный поиск
    /// </summary>
    private readonly NotifyValue<Boolean> _showSearchAddress;

    /// <summary>
    /// Выполнять обычный или расширеный поиск
    /// </summary>
    public NotifyValue<Boolean> ShowSearchAddress
    {
      get
      {
        return _showSearchAddress;
      }
    }

    /// <summary>
    /// Адрес 
    /// </summary>
    private Address _localAddress;

    /// <summary>
    /// Адрес 
    /// </summary>
    [PropertyName("Российский адрес, ввод вручную", true)]
    public Address LocalAddress
    {
      get { return _localAddress; }
      set
      {
        if (ReferenceEquals(_localAddress, value))
          return;
        _localAddress = value;
        OnPropertyChanged("LocalAddress");
        IsComplete = OnCompleted();
      }
    }

    /// <summary>
    /// Clears the five locality fields and then fills each one from the matching KLADR entity type.
    /// If the collection holds two items of the same type, the later one wins; types not listed are
    /// ignored.
    /// </summary>
    public void SetLocalAddress(IEnumerable<IKLADREntity> collection)
    {
      LocalAddress.Region = string.Empty;
      LocalAddress.Raion = string.Empty;
      LocalAddress.City = string.Empty;
      LocalAddress.Settlement = string.Empty;
      LocalAddress.Street = string.Empty;
      foreach (var item in collection)
      {
        if (item is KLADRRegion)
        {
          LocalAddress.Region = item.Name;
        }
        if (item is KLADRRaion)
        {
          LocalAddress.Raion = item.Name;
        }
        if (item is KLADRCity)
        {
          LocalAddress.City = item.Name;
        }
        if (item is KLADRSettlement)
        {
          LocalAddress.Settlement = item.Name;
        }
        if (item is KLADRStreet)
        {
          LocalAddress.Street = item.Name;
        }
      }
      // Raised once after all five fields are written, instead of once per field.
      OnPropertyChanged("LocalAddress");
    }

    private Search _search;

    public Search SearchAddress
    {
      get { return _search; }
      private set
      {
        _search = value;
        OnPropertyChanged("SearchAddress");
      }
    }

    /// <summary>
    /// Дом
    /// </summary>
    private NoneOrManuallyEntity _houseEnitity;

    /// <summary>
    /// Дом
    /// </summary>
    [PropertyName("Дом", false)]
    public NoneOrManuallyEntity HouseEnitity
    {
      get { return _houseEnitity; }
      protected set
      {
        _houseEnitity = value;
        OnPropertyChanged("HouseEnitity");
        IsComplete = OnCompleted();
      }
    }

    /// <summary>
    /// Корпус
    /// </summary>
    private NoneOrManuallyEntity _buildingEnitity;
    /// <summary>
    /// Корпус
    /// </summary>
    [PropertyName("Корпус", false)]
    public NoneOrManuallyEntity BuildingEnitity
    {
      get { return _buildingEnitity; }
      protected set
      {
        _buildingEnitity = value;
        OnPropertyChanged("BuildingEnitity");
        IsComplete = OnCompleted();
      }
    }

    /// <summary>
    /// Квартира
    /// </summary>
    private NoneOrManuallyEntity _appartmentsEnitity;
    /// <summary>
    /// Квартира
    /// </summary>
    [PropertyName("Квартира", false)]
    public NoneOrManuallyEntity AppartmentsEnitity
    {
      get { return _appartmentsEnitity; }
      protected set
      {
        _appartmentsEnitity = value;
        OnPropertyChanged("AppartmentsEnitity");
        IsComplete = OnCompleted();
      }
    }

    /// <summary>
    /// Почтовый индекс
    /// </summary>
    private string _postcode;

    /// <summary>
    /// Почтовый индекс
    /// </summary>
    [PropertyName("Почтовый индекс", false)]
    public string Postcode
    {
      get { return _postcode; }
      set
      {
        if (value == _postcode)
          return;
        _postcode = value;
        OnPropertyChanged("Postcode");
        IsComplete = OnCompleted();
      }
    }

    /// <summary>
    /// Адрес другого государства
    /// </summary>
    private ForeignAddress _foreignAddress;

    /// <summary>
    /// Адрес другого государства
    /// </summary>
    [PropertyName("Адрес другого государства, ввод вручную", true)]
    public ForeignAddress ForeignAddress
    {
      get { return _foreignAddress; }
      private set
      {
        _foreignAddress = value;

        OnPropertyChanged("ForeignAddress");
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
        // The value reaches both children before the equality check, so they are brought into line
        // even when this flag does not change.
        _localAddress.HideEnd = value;
        _foreignAddress.HideEnd = value;
        if (value.Equals(_hideEnd))
          return;
        _hideEnd = value;
        OnPropertyChanged("HideEnd");
      }
    }

    #region Type...
    public override string TypeName
    {
      get
      {
        return base.TypeName;
      }
      // Each Type* setter passes the value to the local and the foreign address first and then
      // stores it in the base.
      set
      {
        _localAddress.TypeName = value;
        _foreignAddress.TypeName = value;

        base.TypeName = value;
      }
    }

    public override string TypeAddress
    {
      get
      {
        return base.TypeAddress;
      }
      set
      {
        _localAddress.TypeAddress = value;
        _foreignAddress.TypeAddress = value;

        base.TypeAddress = value;

      }
    }

    public override string TypeEnd
    {
      get
      {
        return base.TypeEnd;
      }
      set
      {
        _localAddress.TypeEnd = value;
        _foreignAddress.TypeEnd = value;

        base.TypeEnd = value;
      }
    }




    #endregion


    /// <summary>
    /// MemberwiseClone leaves every reference shared with the source. Each child object is
    /// therefore replaced with its own Copy through the setters, which raise change notifications
    /// and recompute IsComplete on the clone. The readonly _isManually, _showSearchAddress and
    /// _sourceExists are not replaced, so the clone shares them with the source.
    /// </summary>
    public EnterAddress Copy()
    {
      var result = (EnterAddress)MemberwiseClone();
      // The setters recompute IsComplete after each assignment, so the value is final only after
      // the last one (AppartmentsEnitity), when every child is a copy.
      result.Country = this.Country.Copy();
      result.SearchAddress = this.SearchAddress.Copy();
      result.LocalAddress = this.LocalAddress.Copy();
      result.ForeignAddress = this.ForeignAddress.Copy();
      result.HouseEnitity = this.HouseEnitity.Copy();
      result.BuildingEnitity = this.BuildingEnitity.Copy();
      result.AppartmentsEnitity = this.AppartmentsEnitity.Copy();
      // Subscribes the clone's handlers to the new children; without this, edits to them would
      // never update the clone's IsComplete.
      result.InitEvents();
      return result;
    }

    /// <summary>
    /// For a resident, the text starts from the local address (empty when not manual), prefixed by
    /// the postcode, or by the country name when HideEnd is set, and followed by house, building
    /// and apartment unless HideEnd is set. For a non-resident it is just the foreign address text.
    /// Example: postcode "123456" and manual entry off gives end "" and then "123456, ", with the
    /// house parts appended.
    /// </summary>
    public override string ToString()
    {
      string end = null;
      if (this._country.IsResident)
      {
        if (this._isManually.Value)
            end = this._localAddress.ToString();
        else
           end = string.Empty; 
        
        // When the local text equals the shared "no address" sentinel, it is returned alone, with
        // no postcode or house parts.
        if (end != EndAddress.NoneAddress)
        {
          var post = (_hideEnd ? _country.SelectedItem.Name : _postcode);
          if (!string.IsNullOrEmpty(post))
            end = post + ", " + end;

          if (_hideEnd == false)
          {
            var builder = new StringBuilder(end);
            StringBuilderExtention.StringAppend(builder, _houseEnitity, "д ", null);
            StringBuilderExtention.StringAppend(builder, _buildingEnitity, "стр ", null);
            StringBuilderExtention.StringAppend(builder, _appartmentsEnitity, "кв ", null);
            end = builder.ToString();
          }
        }
      }
      else
      {
        end = _foreignAddress.ToString();
      }
      return end;
    }

    /// <summary>
    /// Only SelectedItem, IsResident and IsComplete of the country trigger a recompute; all other
    /// property names are ignored.
    /// </summary>
    private void OnCountyPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
      if (e.PropertyName == "SelectedItem")
      {
        IsComplete = OnCompleted();
      }
      if (e.PropertyName == "IsResident")
      {
        IsComplete = OnCompleted();
      }
      if (e.PropertyName == "IsComplete")
      {
        IsComplete = OnCompleted();
      }
    }

    /// <summary>
    /// For a resident, completeness requires manual entry with a complete local address. Unless
    /// HideEnd is set, it also needs a non-empty postcode and the house, building and apartment
    /// texts that are in manual mode. For a non-resident only the foreign address counts. Both
    /// branches also need the country itself to be complete.
    /// </summary>
    private bool OnCompleted()
    {
      bool result;

      if (this._country.IsResident)
      {
        // When manual entry is off, a resident address is never complete, whatever else is filled.
        result = IsManually.Value ? _localAddress.IsComplete : false;
        if (_hideEnd == false)
        {


          if (_houseEnitity.IsManually)
          {
            if (string.IsNullOrEmpty(_houseEnitity.StringValue))
              result &= false;

            // Building and apartment are checked only inside the house branch. Example: house not
            // manual, building manual and empty leaves result unchanged.
            if (_buildingEnitity.IsManually)
            {
              if (string.IsNullOrEmpty(_buildingEnitity.StringValue))
                result &= false;
            }

            if (_appartmentsEnitity.IsManually)
            {
              if (string.IsNullOrEmpty(_appartmentsEnitity.StringValue))
                result &= false;
            }
          }

          // Under HideEnd the postcode is not required, matching ToString, which then shows the
          // country name instead.
          result &= !string.IsNullOrEmpty(this._postcode);
        }
      }
      else
      {
        result = _foreignAddress.IsComplete;
      }


      result &= _country.IsComplete;
      return result;
    }

    /// <summary>
    /// Postcode goes through its setter so completeness is recomputed. EntityList repeats the
    /// SetLocalAddress mapping from the search results. ShowSearchAddress is re-raised on this
    /// object.
    /// </summary>
    private void OnSearchOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
      if (e.PropertyName == "Postcode")
      {
        Postcode = _search.Postcode;
      }
      if (e.PropertyName == "EntityList")
      {
        LocalAddress.Region = string.Empty;
        LocalAddress.Raion = string.Empty;
        LocalAddress.City = string.Empty;
        LocalAddress.Settlement = string.Empty;
        LocalAddress.Street = string.Empty;
        foreach (var item in _search.EntityList)
        {
          if (item is KLADRRegion)
          {
            LocalAddress.Region = item.Name;
          }
          if (item is KLADRRaion)
          {
            LocalAddress.Raion = item.Name;
          }
          if (item is KLADRCity)
          {
            LocalAddress.City = item.Name;
          }
          if (item is KLADRSettlement)
          {
            LocalAddress.Settlement = item.Name;
          }
          if (item is KLADRStreet)
          {
            LocalAddress.Street = item.Name;
          }
        }
        OnPropertyChanged("LocalAddress");
      }
      if (e.PropertyName == "ShowSearchAddress")
      {
        OnPropertyChanged("ShowSearchAddress");
      }
    }

    /// <summary>
    /// Only turns the local address's SourceExists on; a later false value from the search is not
    /// passed on.
    /// </summary>
    private void OnSourceExistsOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
      if (e.PropertyName == "Value")
      {
        if (this._search.SourceExists.Value)
        {
          this.LocalAddress.SourceExists = true;
        }
      }
    }

    private void OnLocalAddressPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
      if (e.PropertyName == "IsComplete")
      {
        IsComplete = OnCompleted();
      }
      if (e.PropertyName == "ShowSearchAddress")
      {
        OnPropertyChanged("ShowSearchAddress");
      }
    }

    /// <summary>
    /// Any change on the house, building or apartment entity, whatever the property name, triggers
    /// a recompute.
    /// </summary>
    private void OnHousePropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
      IsComplete = OnCompleted();
    }

    private void OnBuildingPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
      IsComplete = OnCompleted();
    }

    private void OnAppartmentsPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
      IsComplete = OnCompleted();
    }

    /// <summary>
    /// Each of these three handlers returns a message only when its entity is in manual mode and
    /// its text is empty or longer than 255 characters; otherwise it returns null.
    /// </summary>
    private string OnHouseNotifyDataErrorInfo(object sender, NotifyDataErrorInfoEventArgs e)
    {
      if (_houseEnitity.IsManually)
      {
        if (string.IsNullOrEmpty(_houseEnitity.StringValue))
          return "Укажите номер дома";
        if (_houseEnitity.StringValue.Length < 1)
          return "Минимальная длина 1";
        if (_houseEnitity.StringValue.Length > 255)
          return "Максимальная длина 255";
      }
      return null;
    }

    private string OnBuildingNotifyDataErrorInfo(object sender, NotifyDataErrorInfoEventArgs e)
    {
      if (_buildingEnitity.IsManually)
      {
        if (string.IsNullOrEmpty(_buildingEnitity.StringValue))
          return "Укажите номер корпуса";
        if (_buildingEnitity.StringValue.Length < 1)
          return "Минимальная длина 1";
        if (_buildingEnitity.StringValue.Length > 255)
          return "Максимальная длина 255";
      }
      return null;
    }

    private string OnAppartmentsNotifyDataErrorInfo(object sender, NotifyDataErrorInfoEventArgs e)
    {
      if (_appartmentsEnitity.IsManually)
      {
        if (string.IsNullOrEmpty(_appartmentsEnitity.StringValue))
          return "Укажите номер квартиры";
        if (_appartmentsEnitity.StringValue.Length < 1)
          return "Минимальная длина 1";
        if (_appartmentsEnitity.StringValue.Length > 255)
          return "Максимальная длина 255";
      }
      return null;
    }

    private void OnForeignAddressPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
      if (e.PropertyName == "IsComplete")
      {
        IsComplete = OnCompleted();
      }
    }

    #region IDataErrorInfo

    public string Error
    {
      get { return null; }
    }

    public string this[string propertyName]
    {
      get { return this.IsValid(propertyName); }
    }

    /// <summary>
    /// Postcode must be present, exactly six characters, and match the shared postcode pattern. Any
    /// other property name falls to the house/building/apartment check, which is an else-if chain:
    /// only the first entity in manual mode is examined. Example: house manual with "5" and
    /// building manual but empty gives null.
    /// </summary>
    private string IsValid(string propertyName)
    {
      switch (propertyName)
      {
        case "Postcode":
          if (string.IsNullOrEmpty(Postcode))
            return "Поле обязательно для заполнения";
          // The length is checked before the pattern, so "12345" gets the six-digit message and
          // never reaches the regex.
          if (Postcode.Length != 6)
            return "Почтовый индекс должен содержать шесть цифр";
          var success = false;
          try
          {
            // An ArgumentException from the regex is swallowed, leaving success false, so the
            // postcode is then reported with the mask message.
            success = Regex.IsMatch(Postcode, RegexPattern.PostcodePattern);
          }
          catch (System.ArgumentException)
          {
          }
          if (!success)
            return "Маска ввода [X .. XХХХХХХ], где X – цифра от 0 до 9";
          break;
        default:
          if (_houseEnitity.IsManually)
          {
            if (string.IsNullOrEmpty(_houseEnitity.StringValue))
              return "Укажите номер дома";

            if (_houseEnitity.StringValue.Length < 1)
              return "Минимальная длина 1";

            if (_houseEnitity.StringValue.Length > 255)
              return "Максимальная длина 255";
          }
          else if (_buildingEnitity.IsManually)
          {
            if (string.IsNullOrEmpty(_buildingEnitity.StringValue))
              return "Укажите номер корпуса";

            if (_buildingEnitity.StringValue.Length < 1)
              return "Минимальная длина 1";

            if (_buildingEnitity.StringValue.Length > 255)
              return "Максимальная длина 255";
          }
          else if (_appartmentsEnitity.IsManually)
          {
            if (string.IsNullOrEmpty(_appartmentsEnitity.StringValue))
              return "Укажите номер квартиры";

            if (_appartmentsEnitity.StringValue.Length < 1)
              return "Минимальная длина 1";

            if (_appartmentsEnitity.StringValue.Length > 255)
              return "Максимальная длина 255";
          }
          break;
      }


      return null;
    }
    #endregion
  }
}
