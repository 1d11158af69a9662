/*
 * Holds the state of a request form for data binding: two mutually exclusive flags, the creation
 * date, the region and district selection, the registration number, the main person, the delegate,
 * the delivery, the document images and the signature bytes. Setters raise PropertyChanged only
 * when they get a different value. The model also listens to its own events and to the main
 * person. A flag change makes the main person re-announce its pension granting choice, and that
 * announcement rebuilds the document collection from the choice and both flags. Name edits refresh
 * the delivery recipient. Static helpers build file and folder names with placeholder text for
 * missing parts, a constants class lists code values, and an extension sorts scan document types.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using JetBrains.Annotations;
using Legacy.Request.Domain;
using Legacy.Request.Domain.Entities;
using Legacy.Request.Domain.Model;
using Legacy.Request.Entities;
using Legacy.Request.Storage.Entities;
using NLog;
using UniversalQuery.LocalData.Entities.CLDI;

// ReSharper disable once CheckNamespace
namespace Legacy.Request {
  internal static class OrderHelper {
    /// <summary>
    /// Sorts by Priority ascending and breaks ties by Name with the default string comparer; like
    /// any LINQ ordering, nothing is sorted until the result is enumerated.
    /// </summary>
    public static IEnumerable<ScanDocumentType> OrderScan(this IEnumerable<ScanDocumentType> collection) {
      return collection
        .OrderBy(p => p.Priority)
        .ThenBy(p => p.Name);
    }
  }

  /// <summary>
  ///   Обязательные документы
  /// </summary>
  public class RequiredDocument {
    /// <summary>
    ///   Приоритет документа
    /// </summary>
    public int Priority { get; set; }

    /// <summary>
    ///   Наименование (текст) документа
    /// </summary>
    public string? Name { get; set; }
  }

  /// <summary>
  ///   Класс модели данных формы запроса
  /// </summary>
  public class RequestModel : INotifyPropertyChanged, IDataErrorInfo {
    private static readonly Logger Log = LogManager.GetCurrentClassLogger();
    /// <summary>
    /// Per-instance reference to the shared class logger, assigned in the constructor and used by
    /// validation.
    /// </summary>
    private readonly Logger _log;

    /// <summary>
    /// Backing fields for the two exclusive flags; they are read directly when the document
    /// collection is rebuilt, so they must be updated before any notification fires.
    /// </summary>
    private bool _extraditeClaim;
    private bool _simplified;

    private DateTime _creationDate;
    private CLDIVision _cldiVision;
    private RegistrationNo _registrationNo;
    private MainPerson _mainPerson;
    private TheDelegate _theDelegate;
    /// <summary>
    /// Holds only the user's own delivery choice; the Deliver getter ORs in both flags, so this may
    /// be false while Deliver reads true.
    /// </summary>
    private bool _deliver;
    private Delivery _delivery;
    private DocumentImagesCollection _documentCollection;

    /// <summary>
    /// Signature arrays are compared by reference in their setters, so assigning a new array with
    /// identical bytes still raises a change.
    /// </summary>
    private byte[]? _sign;
    private byte[]? _p7s;

    /// <summary>
    ///   Имя файла
    /// </summary>
    /// <param name="request">
    ///   Экземпляр заявления
    /// </param>
    /// <returns>
    ///   Имя файла
    /// </returns>
    public static string GetFileName(RequestModel request) {
      // A null request yields a fixed name without touching any other member.
      if (request == null)
        return "Запрос";

      // Date part uses underscores, day first, then month and four-digit year.
      var creationDate = request.CreationDate.ToString("dd_MM_yyyy");

      var registrationNo = "xxx-xxx-xxxxxx";
      if (!string.IsNullOrEmpty(request.RegistrationNo.Code))
        registrationNo = request.RegistrationNo.Code;

      var cldiRegion = "xxx";
      // A region that is null or equal to CLDIRegion.Empty counts as unselected and keeps the
      // placeholder.
      if (request.CLDIVision.SelectedRegion != null && !CLDIRegion.Empty.Equals(request.CLDIVision.SelectedRegion)) {
        var code = request.CLDIVision.SelectedRegion.Code;
        // Pads short codes to three characters: "7" becomes "007" and "42" becomes "042"; codes of
        // length three or more, and an empty code, are left as they are.
        if (code.Length == 1)
          code = "00" + code;
        else
          if (code.Length == 2)
            code = "0" + code;

        cldiRegion = code;
      }

      var cldiRaion = "xxx";
      // Same unselected test and three-character padding as the region, applied to the district.
      if (request.CLDIVision.SelectedRaion != null && !CLDIRaion.Empty.Equals(request.CLDIVision.SelectedRaion)) {
        var code = request.CLDIVision.SelectedRaion.Code;
        if (code.Length == 1)
          code = "00" + code;
        else
          if (code.Length == 2)
            code = "0" + code;

        cldiRaion = code;
      }

      // Spaces in the SNILS become hyphens, so "12 34" becomes "12-34"; an empty value is replaced
      // by the placeholder.
      var snils = string.IsNullOrEmpty(request.MainPerson.SnilsNumbers) ? "xxx-xxx-xxx-xx" : request.MainPerson.SnilsNumbers.Replace(" ", "-");
      // The five parts fill Consts.FileNamePattern in this order: date, registration number,
      // region, district, SNILS.
      return string.Format(Consts.FileNamePattern, creationDate, registrationNo, cldiRegion, cldiRaion, snils);
    }


    /// <summary>
    ///   Имя каталога
    /// </summary>
    /// <param name="request">
    ///   Экземпляр заявления
    /// </param>
    /// <returns>
    ///   Имя каталога
    /// </returns>
    public static string GetFolderName(RequestModel? request) {
      // The null-conditional makes a null request fall through to the placeholder, and the same
      // space-to-hyphen rule keeps the folder name equal to the SNILS part of the file name.
      if (!string.IsNullOrEmpty(request?.MainPerson.SnilsNumbers))
        return request.MainPerson.SnilsNumbers.Replace(" ", "-");

      return "xxx-xxx-xxx-xx";
    }


    /// <summary>
    ///   Конструктор
    /// </summary>
    public RequestModel() {
      _log = Log;

      // The creation date defaults to the current local time; validation later checks it against
      // Consts bounds.
      _creationDate = DateTime.Now;

      _cldiVision = new CLDIVision();
      _registrationNo = new RegistrationNo();

      _mainPerson = new MainPerson();
      _theDelegate = new TheDelegate();

      _documentCollection = new DocumentImagesCollection();

      _deliver = false;
      _delivery = new Delivery();

      // The default claim type is the entry named ClaimType.Self, or null if the collection has
      // none.
      _mainPerson.SelectedClaimType = _mainPerson.ClaimTypeCollection.FirstOrDefault(p => p.Name == ClaimType.Self);
      _theDelegate.SelectedCategoryDelegateType = _theDelegate.CategoryDelegateTypeCollection.FirstOrDefault(p => p.Code == CategoryDelegateType.OrganizationCode);

      // Must run after _mainPerson is assigned, because it subscribes to that instance and its
      // ThePerson.
      InitEvents();
    }

    /// <summary>
    ///   Инициализация событий
    /// </summary>
    private void InitEvents() {
      // The model subscribes to its own event, so the flag setters reach their dependent updates
      // through OnRequestModelOnPropertyChanged.
      PropertyChanged += OnRequestModelOnPropertyChanged;

      _mainPerson.PropertyChanged += OnMainPersonOnPropertyChanged;
      _mainPerson.ThePerson.PropertyChanged += OnMainPerson_ThePersonOnPropertyChanged;
    }

    /// <summary>
    ///   Обработчик
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void OnRequestModelOnPropertyChanged(object? sender, PropertyChangedEventArgs e) {
      if (e.PropertyName == "ExtraditeClaim") {
        // Re-raising SelectedPensionGranting routes into OnMainPersonOnPropertyChanged, which
        // rebuilds the documents with the new flag value.
        _mainPerson.OnPropertyChanged("SelectedPensionGranting");
      }

      if (e.PropertyName == "Simplified") {
        // The phone number requirement follows Simplified, and PhoneNumber is re-raised so
        // anything bound to it re-evaluates.
        _mainPerson.PhoneNumberIsNotNull = Simplified;

        _mainPerson.OnPropertyChanged("PhoneNumber");
        _mainPerson.OnPropertyChanged("SelectedPensionGranting");
      }
    }

    /// <summary>
    ///   Обработчик
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void OnMainPersonOnPropertyChanged(object? sender, PropertyChangedEventArgs e) {
      if (e.PropertyName == "SelectedPensionGranting") {
        // Build reads the flag fields, which are already updated when this runs, so the rebuilt
        // list matches the current flags.
        _documentCollection.Build(_mainPerson.SelectedPensionGranting, _extraditeClaim, _simplified);
      }
    }

    private void OnMainPerson_ThePersonOnPropertyChanged(object? sender, PropertyChangedEventArgs e) {
      // Any of the three name parts changing rewrites the credit institution recipient as the full
      // name; other person properties are ignored.
      if (e.PropertyName == "LastName") {
        _delivery.CreditInstitution.Recipient = _mainPerson.ThePerson.GetFullName();
      }
      else
        if (e.PropertyName == "FirstName") {
        _delivery.CreditInstitution.Recipient = _mainPerson.ThePerson.GetFullName();
      }
      else
        if (e.PropertyName == "MiddleName") {
        _delivery.CreditInstitution.Recipient = _mainPerson.ThePerson.GetFullName();
      }
    }


    /// <summary>
    ///   Упрощённое заявление (без документов)
    /// </summary>
    /// <remarks>
    ///   Имя необходимо для value привязки в модели представления.
    /// </remarks>
    [PropertyName("Заявление без документов", false)]
    public bool Simplified {
      get { return _simplified; }
      set {
        if (Equals(value, _simplified)) return;
        _simplified = value;

        OnPropertyChanged("Simplified");
        // Deliver is re-raised because its getter depends on this flag.
        OnPropertyChanged("Deliver");

        // Enforces exclusivity. If ExtraditeClaim was true, setting this to true first rebuilds
        // the documents with both flags true, and then clearing ExtraditeClaim triggers a second
        // rebuild. The recursion stops because setting false never touches the other flag.
        if (_simplified)
          ExtraditeClaim = false;
      }
    }


    /// <summary>
    ///   Сформировать заявление о выдаче пенсии (новое обращение по тому же пенсионному делу)
    /// </summary>
    [PropertyName("Сформировать заявление о выдачи пенсии", false)]
    public bool ExtraditeClaim {
      get { return _extraditeClaim; }
      set {
        if (Equals(value, _extraditeClaim)) return;
        _extraditeClaim = value;

        OnPropertyChanged("ExtraditeClaim");
        OnPropertyChanged("Deliver");

        // Mirror of the rule in Simplified: turning this on clears Simplified, while turning it
        // off changes nothing else.
        if (_extraditeClaim)
          Simplified = false;
      }
    }


    /// <summary>
    ///   Дата создания
    /// </summary>
    /// <remarks>
    ///   Имя необходимо для привязки в модели представления.
    /// </remarks>
    [PropertyName("Дата создания", false)]
    public DateTime CreationDate {
      get { return _creationDate; }
      set {
        if (Equals(value, _creationDate)) {
          return;
        }

        _creationDate = value;
        OnPropertyChanged("CreationDate");
      }
    }


    /// <summary>
    ///   Общая информация
    /// </summary>
    public CLDIVision CLDIVision {
      get { return _cldiVision; }
      set {
        if (Equals(value, _cldiVision)) return;
        _cldiVision = value;
        OnPropertyChanged("CLDIVision");
      }
    }


    /// <summary>
    ///   Регистрационный Номер пенсионного дела
    /// </summary>
    public RegistrationNo RegistrationNo {
      get { return _registrationNo; }
      set {
        if (Equals(value, _registrationNo)) return;
        _registrationNo = value;
        OnPropertyChanged("RegistrationNo");
      }
    }


    /// <summary>
    ///   Информация о главном лице
    /// </summary>
    public MainPerson MainPerson {
      get { return _mainPerson; }
      set {
        if (Equals(value, _mainPerson)) return;
        // The handlers move to the new person, so documents and the recipient follow it.
        _mainPerson.PropertyChanged -= OnMainPersonOnPropertyChanged;
        _mainPerson.ThePerson.PropertyChanged -= OnMainPerson_ThePersonOnPropertyChanged;
        _mainPerson = value;
        _mainPerson.PropertyChanged += OnMainPersonOnPropertyChanged;
        _mainPerson.ThePerson.PropertyChanged += OnMainPerson_ThePersonOnPropertyChanged;
        OnPropertyChanged("MainPerson");
      }
    }


    /// <summary>
    ///   Информация о представителе
    /// </summary>
    public TheDelegate TheDelegate {
      get { return _theDelegate; }
      set {
        if (Equals(value, _theDelegate)) return;
        _theDelegate = value;
        OnPropertyChanged("TheDelegate");
      }
    }


    public DocumentImagesCollection DocumentCollection {
      get { return _documentCollection; }
      set {
        if (Equals(value, _documentCollection)) {
          return;
        }

        _documentCollection = value;
        OnPropertyChanged("DocumentCollection");
      }
    }


    /// <summary>
    ///   Доставить документы
    /// </summary>
    public bool Deliver {
      // Reads true if any of the three is set; for example, _deliver false with Simplified true
      // gives true.
      get { return _deliver || _simplified || _extraditeClaim; }
      set {
        // Compares against the stored choice, not the getter result, so setting true while a flag
        // forces true still passes this check.
        if (Equals(value, _deliver)) {
          return;
        }

        // While either flag is set, writes are ignored and _deliver keeps its earlier value, which
        // shows again once both flags are cleared.
        if (_simplified || _extraditeClaim) {
          return;
        }

        _deliver = value;
        OnPropertyChanged("Deliver");
      }
    }


    /// <summary>
    ///   Информация о доставке
    /// </summary>
    public Delivery Delivery {
      get { return _delivery; }
      set {
        if (Equals(value, _delivery)) {
          return;
        }

        _delivery = value;
        OnPropertyChanged("Delivery");
      }
    }


    /// <summary>
    ///   Подпись (сертификат)
    /// </summary>
    public byte[]? Sign {
      get { return _sign; }
      set {
        if (value == _sign) return;
        _sign = value;
        OnPropertyChanged("Sign");
      }
    }


    /// <summary>
    ///   Подпись (цифровая)
    /// </summary>
    public byte[]? P7s {
      get { return _p7s; }
      set {
        if (value == _p7s) return;

        _p7s = value;
        OnPropertyChanged("P7s");
      }
    }


    #region Реализация интерфейсов (INotifyPropertyChanged, IDataErrorInfo)
    /// <summary>
    ///   Событие - свойство изменено
    /// </summary>
    public event PropertyChangedEventHandler? PropertyChanged;


    /// <summary>
    ///   Метод - свойство изменено
    /// </summary>
    /// <param name="propertyName"></param>
    [NotifyPropertyChangedInvocator]
    public virtual void OnPropertyChanged(string propertyName) {
      // Always has at least the model's own handler after construction, so every notification also
      // passes through OnRequestModelOnPropertyChanged.
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }


    public string Error {
      get { return null; }
    }

    /// <summary>
    ///   Валидация свойств ключевого ресурса
    /// </summary>
    /// <param name="propertyName">Имя свойства для валидации</param>
    /// <returns>null если свойство прошло валидацию, иначе возвращается сообщение об ошибке</returns>
    public string? this[string propertyName] {
      // Delegates to IsValid, which checks only CreationDate and returns null for every other
      // property name.
      get { return IsValid(propertyName); }
    }
    #endregion


    /// <summary>
    ///   Метод - валидация свойства
    /// </summary>
    /// <param name="propertyName">Имя свойства</param>
    /// <returns>Сообщение об ошибке</returns>
    private string? IsValid(string propertyName) {
      if (propertyName == "CreationDate") {
        var creationDateMin = Consts.MinCreationDate;
        var creationDateMax = Consts.MaxCreationDate;
        var creationDate = CreationDate;

        // Both bounds are inclusive; a date outside them is logged at debug level and reported
        // with bounds formatted by Format.DateFormat.
        if (creationDate < creationDateMin || creationDate > creationDateMax) {
          _log.Debug("[WARN] CreationDate: {0} < {1} || {0} > {2}", creationDate, creationDateMin, creationDateMax);
          return String.Format("Дата создания документа должна быть между [{0} .. {1}]", creationDateMin.ToString(Format.DateFormat), creationDateMax.ToString(Format.DateFormat));
        }
      }

      return null;
    }

    /// <summary>
    ///   Функция очистки
    /// </summary>
    public void Clear() {
      // Empties only the document collection; the flags, people, delivery and signatures keep
      // their values.
      _documentCollection.Clear();
    }
  }


  /// <summary>
  /// Code values held as static readonly fields, so they are read at run time rather than compiled
  /// into callers.
  /// </summary>
  public static class RequestModelCheckerConst {
    public static readonly int CitizenshipType_IsCitizen = 0;
    public static readonly int CitizenshipType_IsNotCitizen = 1;

    /// <summary>
    /// Gender codes are single Cyrillic letters, compared as strings.
    /// </summary>
    public static readonly string Gender_IsMan = "М";
    public static readonly string Gender_IsWoman = "Ж";


    public static readonly string SNILS_Exists = "0";
    public static readonly string SNILS_Notexists = "1";


    public static readonly int TypeEnterAddress_KLADR = 1; // ClaimerIsRFCitizenControl. Устанавливается в позицию (ПОЛУЧАТЕЛЬ ЗАЯВЛЕНИЯ ЯВЛЯЕТСЯ ГРАЖДАНИНОМ РФ? = ДА)
    public static readonly int TypeEnterAddress_LocalAddress = 2; // TypeEnterAddressRFControl. Устанавливается в позицию (ПОЛЯ ЗАПОЛНЯЮТСЯ ВРУЧНУЮ)
    public static readonly int TypeEnterAddress_Foreign = 3; // ClaimerIsRFCitizenControl. Устанавливается в позицию (ПОЛУЧАТЕЛЬ ЗАЯВЛЕНИЯ ЯВЛЯЕТСЯ ГРАЖДАНИНОМ РФ? = НЕТ)



    public static readonly int IsntWorker = 0;
    public static readonly int IsWorker = 1;

    public static readonly int IsntConsider = 0;
    public static readonly int IsConsider = 1;

    public static readonly int WasntPension = 0;
    public static readonly int WasPension = 1;


    public static readonly string Disable = "0";
    public static readonly string Enable = "1";


    public static readonly string Yes = "Да";
    public static readonly string No = "Нет";


    /// <summary>
    /// Delivery type codes run from 0 to 3, with 0 meaning no delivery.
    /// </summary>
    public static readonly int Type_Statement_Of_Delivery_None = 0;
    public static readonly int Type_Statement_Of_Delivery_CreditInstitution = 1;
    public static readonly int Type_Statement_Of_Delivery_FederalPostalService = 2;
    public static readonly int Type_Statement_Of_Delivery_OtherOrganizations = 3;

    /// <summary>
    /// Kept as the string "true", not a bool, so comparisons against it are text comparisons.
    /// </summary>
    public static readonly String IsSimplified = "true";
  }
}
