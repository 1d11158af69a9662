/*
 * Works out which scanned document types a pension request may carry and which required documents
 * still have no uploaded image. A single shared instance holds two rule lists: a full list, made
 * of a general rule plus rules that each act only for one pension granting code, and a simplified
 * list with one rule. A flag on each call picks the list. GetDocuments asks every rule in that
 * list for the scan types it allows from a catalogue read once from RamStorage, and Check asks
 * every rule which required documents are missing. In both cases the results of all rules are
 * merged, the first item with a given key wins, and the merged set is then ordered.
 */
namespace Legacy.Request {
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using Domain.Entities;
  using NLog;
  using Storage;
  using Storage.Entities;

  internal sealed class DocumentChecker {
    private static readonly Logger Log = LogManager.GetCurrentClassLogger();

    /// <summary>
    /// Created by the static field initializer, so the private constructor, and with it all rule
    /// construction, runs once when the type is first used.
    /// </summary>
    private static readonly DocumentChecker m_instance = new DocumentChecker();

    public static DocumentChecker Instance {
      get { return m_instance; }
    }

    /// <summary>
    /// Instance copy of the class logger. It is handed to every rule constructor; the rules shown
    /// here only store it and return it from GetLogger.
    /// </summary>
    private readonly Logger _log;
    /// <summary>
    /// Full rule set, sorted by Priority. The order matters because GetDocuments and Check keep the
    /// first item seen for each key, so an earlier rule's item wins over a later duplicate.
    /// </summary>
    private readonly IList<IRule> _conveyor;
    /// <summary>
    /// Simplified rule set with a single rule, used when the caller or the model asks for
    /// simplified processing.
    /// </summary>
    private readonly IList<IRule> _conveyorSimplified;
    /// <summary>
    /// Scan type catalogue. It stays null until the first ScanList call and is then reused by every
    /// later call.
    /// </summary>
    private List<ScanDocumentType> _scanList;

    private DocumentChecker() {
      _log = Log;
      // _log must be assigned before Build runs, because each rule copies the logger in its
      // constructor; swapping these lines would give every rule a null logger.
      _conveyor = Build();
      _conveyorSimplified = new IRule[] { new SimplifiedRule(_log) };
    }

    private IList<IRule> Build() {
      var rules = new IRule[]{
        new Default(_log),
        new Retirement_Pension(_log),
        new Disability_Pension(_log),
        new Survivor_Pension(_log),
        new Social_Invalidity_Pension(_log),
        new Social_Pension_Survivor_Pension(_log),
        new Social_Pension_For_Old_Age(_log),
      };
      // Every rule keeps the BaseRule priority of 10 and LINQ OrderBy is stable, so the declared
      // order survives and Default runs first. A rule that overrides Priority with a lower number
      // would move ahead of it and win duplicate keys.
      return rules.OrderBy(p => p.Priority).ToArray();
    }

    private List<ScanDocumentType> ScanList() {
      if (_scanList == null) {
        List<ScanDocumentType> list;
        // When storage has no ScanDocumentType collection, the error is logged and an empty list
        // is cached. Storage is not asked again, so every GetDocuments, GetOtherDocuments and
        // GetAllDocuments call then returns nothing for the life of this instance.
        if (!RamStorage.Instance.TryGet<ScanDocumentType>(out list)) {
          _log.Error("Not found 'ScanDocumentType' collection on storage");
          list = new List<ScanDocumentType>();
        }
        _scanList = list;
      }
      return _scanList;
    }

    /// <summary>
    /// Builds the list of scan types offered for a request. selected is the chosen pension
    /// granting, which gates the pension-specific rules; extradite adds the claim-related scan
    /// types. Each rule filters the same cached catalogue.
    /// </summary>
    public IEnumerable<ScanDocumentType> GetDocuments(PensionGranting selected, bool extradite, bool simplified) {
      var collection = ScanList();

      // In simplified mode only SimplifiedRule runs, and it ignores both selected and extradite.
      var rules = simplified ? _conveyorSimplified : _conveyor;
      var dictionary = new Dictionary<string, ScanDocumentType>();
      foreach (var rule in rules) {
        foreach (var item in rule.GetDocuments(selected, extradite, collection)) {
          // Duplicates are removed by Code, keeping the first. Example: with the retirement
          // pension selected, Default and Retirement_Pension both yield the passport scan type;
          // only the entry from Default, which runs first, is kept.
          if (dictionary.ContainsKey(item.Code) == false) {
            dictionary.Add(item.Code, item);
          }
        }
      }

      // ToList builds a new list, so callers never enumerate a query over the cached catalogue.
      return OrderHelper.OrderScan(dictionary.Values).ToList();
    }

    /// <summary>
    /// Returns catalogue entries whose IsITU flag is false and whose Code matches no entry of
    /// ScanDocumentType.AllCode. This comparison ignores case, unlike the exact == matching used by
    /// the rules, so a code that differs from an AllCode entry only in letter case is also
    /// excluded.
    /// </summary>
    public IEnumerable<ScanDocumentType> GetOtherDocuments() {
      return OrderHelper.OrderScan(ScanList().Where(p =>
        p.IsITU == false
        && ScanDocumentType.AllCode.Any(code => code.Equals(p.Code, StringComparison.InvariantCultureIgnoreCase)) == false
      )).ToList();
    }

    /// <summary>
    /// The whole cached catalogue with no rule filtering, passed through the same
    /// OrderHelper.OrderScan ordering as the other lists.
    /// </summary>
    public IEnumerable<ScanDocumentType> GetAllDocuments() {
      return OrderHelper.OrderScan(ScanList()).ToList();
    }

    /// <summary>
    /// Returns the required documents that have no matching uploaded image. model.Simplified picks
    /// the rule list, so in simplified mode the pension type and ExtraditeClaim play no part.
    /// </summary>
    public IEnumerable<RequiredDocument> Check(RequestModel model) {
      var rules = model.Simplified ? _conveyorSimplified : _conveyor;
      var dictionary = new Dictionary<string, RequiredDocument>();
      foreach (var rule in rules) {
        foreach (var item in rule.Check(model)) {
          // Duplicates are removed by Name, not by code, because RequiredDocument carries no code.
          // Default and the pension rule both yield "Паспорт" when no passport image exists, and
          // only the first is kept. Two different documents given the same name would also
          // collapse into one.
          if (dictionary.ContainsKey(item.Name) == false) {
            dictionary.Add(item.Name, item);
          }
        }
      }

      // Ordered by ascending Priority, then by Name. Example: an extradited claim with nothing
      // uploaded gives the three priority 5 claim documents, ordered by their names.
      return dictionary.Values.OrderBy(p => p.Priority).ThenBy(p => p.Name).ToList();
    }

    #region types

    /// <summary>
    /// Describes one required document: the scan code looked up among the uploaded images, the name
    /// shown to the user, and the priority used to sort the result.
    /// </summary>
    private class SameDocument {
      public string Code { get; set; }
      public string Name { get; set; }
      public int Priority { get; set; }
    }

    /// <summary>
    /// Contract shared by all rules. GetDocuments filters the scan type catalogue, Check yields
    /// missing required documents, and Priority sets the rule's place in the list built by Build.
    /// </summary>
    private interface IRule {
      Int32 Priority { get; }

      Logger GetLogger();

      IEnumerable<ScanDocumentType> GetDocuments(PensionGranting selected, bool extradite, List<ScanDocumentType> list);

      IEnumerable<RequiredDocument> Check(RequestModel model);
    }

    /// <summary>
    /// Base for all rules. It supplies the default priority of 10, the pension code gate, the
    /// missing-image check, and fixed descriptions of the common required documents.
    /// </summary>
    private abstract class BaseRule : IRule {
      protected readonly Logger _log;

      protected BaseRule(Logger log) {
        _log = log;
      }

      public virtual Int32 Priority {
        get { return 10; }
      }

      public virtual Logger GetLogger() {
        return _log;
      }

      public abstract IEnumerable<ScanDocumentType> GetDocuments(PensionGranting selected, bool extradite, List<ScanDocumentType> list);

      public abstract IEnumerable<RequiredDocument> Check(RequestModel model);

      /// <summary>
      /// False when nothing is selected. Otherwise it compares code with selected.Code using
      /// string.Equals, which is an ordinal, case-sensitive match. code always comes from a
      /// PensionGranting constant in the shown calls.
      /// </summary>
      protected Boolean CanUse(PensionGranting selected, String code) {
        if (selected == null || code.Equals(selected.Code) == false) {
          return false;
        }
        return true;
      }

      /// <summary>
      /// Lazy iterator: the model's image collection is read only when the result is enumerated.
      /// Missing documents are yielded in the order of list, one per description whose code has no
      /// uploaded image.
      /// </summary>
      protected IEnumerable<RequiredDocument> Check(RequestModel model, IList<SameDocument> list) {
        var collection = model.DocumentCollection.ImagesCollection;
        foreach (var item in list) {
          foreach (var item2 in Check(collection, item.Code, item.Name, item.Priority)) {
            yield return item2;
          }
        }
      }

      /// <summary>
      /// Yields nothing when an image with exactly this code (matched with ==) exists, and
      /// otherwise yields a single RequiredDocument.
      /// </summary>
      private static IEnumerable<RequiredDocument> Check(IList<DocumentImages> collection, string code, string name, int priority) {
        // если есть
        if (collection.FirstOrDefault(p => p.Code == code) != null) {
          yield break;
        }
        // Only the priority and the name are copied; the code is dropped here, which is why the
        // outer Check has to remove duplicates by Name.
        yield return new RequiredDocument {
          Priority = priority,
          Name = name,
        };
      }

      #region same
      /// <summary>
      /// Each CanAdd helper except CanAddResidencePermit ignores model, always returns true and
      /// fills a fixed description. The priorities are: claim, delivery statement and consent 5;
      /// passport and SNILS 10; death certificate and work book 20; residence permit 30.
      /// </summary>
      protected static Boolean CanAddPassport(RequestModel model, out SameDocument sameDocument) {
        sameDocument = new SameDocument {
          Code = ScanDocumentType.PassportCode,
          Name = "Паспорт",
          Priority = 10
        };
        return true;
      }

      protected static Boolean CanAddSnils(RequestModel model, out SameDocument sameDocument) {
        sameDocument = new SameDocument {
          Code = ScanDocumentType.SnilsCode,
          Name = "СНИЛС",
          Priority = 10
        };
        return true;
      }

      protected static Boolean CanAddClaimScanData(RequestModel model, out SameDocument sameDocument) {
        sameDocument = new SameDocument {
          Code = ScanDocumentType.ClaimScan,
          Name = "Заявление о назначении пенсии",
          Priority = 5
        };
        return true;
      }

      protected static Boolean CanAddStatementAboutDeliveryOfPensionScanData(RequestModel model, out SameDocument sameDocument) {
        sameDocument = new SameDocument {
          Code = ScanDocumentType.StatementAboutDeliveryOfPensionScan,
          Name = "Заявление о доставке пенсии",
          Priority = 5
        };
        return true;
      }

      protected static Boolean CanAddConsentToProcessingOfPersonalData(RequestModel model, out SameDocument sameDocument) {
        sameDocument = new SameDocument {
          Code = ScanDocumentType.ConsentToProcessingOfPersonalData,
          Name = "Согласие на обработку персональных данных",
          Priority = 5
        };
        return true;
      }

      protected static Boolean CanAddDeathCertificate(RequestModel model, out SameDocument sameDocument) {
        sameDocument = new SameDocument {
          Code = ScanDocumentType.DeathCertificateCode,
          Name = "Свидетельство о смерти",
          Priority = 20
        };
        return true;
      }

      protected static Boolean CanAddWorkBook(RequestModel model, out SameDocument sameDocument) {
        sameDocument = new SameDocument {
          Code = ScanDocumentType.WorkBookCode,
          Name = "Трудовая книжка",
          Priority = 20
        };
        return true;
      }

      /// <summary>
      /// A residence permit is needed only when IsCitizen is true, a first citizenship is selected,
      /// and its code is not the Russian Federation code. sameDocument stays null whenever this returns
      /// false.
      /// </summary>
      protected static Boolean CanAddResidencePermit(RequestModel model, out SameDocument sameDocument) {
        sameDocument = null;
        if (!model.MainPerson.IsCitizen) {
          return false;
        }
        // проверяем гражданство
        var item = model.MainPerson.SelectedFirstCitizenship;
        if (item == null) {
          return false;
        }
        if (Citizenship.RussianFederationCode.Equals(item.Code)) {
          return false;
        }
        sameDocument = new SameDocument {
          Code = ScanDocumentType.ResidencePermitCode,
          Name = "Вид на жительство",
          Priority = 30
        };
        return true;
      }

      /// <summary>
      /// Looks for the same SnilsCode used for the applicant's own SNILS, so one uploaded SNILS
      /// image satisfies both. When it is missing, this item has its own name and so survives the
      /// Name-based merge next to "СНИЛС".
      /// </summary>
      protected static IEnumerable<RequiredDocument> NeedDeceasedSnils(RequestModel model) {
        // если есть
        if (model.DocumentCollection.ImagesCollection.Any(p => p.Code == ScanDocumentType.SnilsCode)) {
          yield break;
        }
        yield return new RequiredDocument {
          Priority = 20,
          Name = "СНИЛС умершего кормильца",
        };
      }

      /// <summary>
      /// Same pattern for the deceased's work book. It looks for WorkBookCode, so any uploaded work
      /// book image counts.
      /// </summary>
      protected static IEnumerable<RequiredDocument> NeedDeceasedWorkBook(RequestModel model) {
        // если есть
        if (model.DocumentCollection.ImagesCollection.Any(p => p.Code == ScanDocumentType.WorkBookCode)) {
          yield break;
        }
        yield return new RequiredDocument {
          Priority = 20,
          Name = "Трудовая книжка умершего кормильца",
        };
      }
      #endregion
    }

    /// <summary>
    /// Not gated by a pension code, so it runs for every non-simplified request, even when no
    /// pension is selected. Because it runs first, its items win duplicate keys.
    /// </summary>
    private sealed class Default : BaseRule {
      public Default(Logger log) : base(log) {
      }

      /// <summary>
      /// Offers passport, SNILS and AnyCode scan types for every request, and adds the claim,
      /// delivery statement and consent types when extradite is true.
      /// </summary>
      public override IEnumerable<ScanDocumentType> GetDocuments(PensionGranting selected, bool extradite, List<ScanDocumentType> list) {
        foreach (var scan in list) {
          if (extradite) {
            if (scan.Code == ScanDocumentType.ClaimScan) {
              yield return scan;
              continue;
            }
            if (scan.Code == ScanDocumentType.StatementAboutDeliveryOfPensionScan) {
              yield return scan;
              continue;
            }
            if (scan.Code == ScanDocumentType.ConsentToProcessingOfPersonalData) {
              yield return scan;
              continue;
            }
          }
          if (scan.Code == ScanDocumentType.PassportCode) {
            yield return scan;
            continue;
          }
          if (scan.Code == ScanDocumentType.SnilsCode) {
            yield return scan;
            continue;
          }
          if (scan.Code == ScanDocumentType.AnyCode) {
            yield return scan;
            continue;
          }
        }
      }

      /// <summary>
      /// With ExtraditeClaim set, only the three claim-related documents are required. Otherwise
      /// passport and SNILS are required. The pension rules ask for the same names, and the Name
      /// merge keeps one copy of each.
      /// </summary>
      public override IEnumerable<RequiredDocument> Check(RequestModel model) {
        // обязательные документы
        var collection = new List<SameDocument>();
        if (model.ExtraditeClaim) {
          if (CanAddClaimScanData(model, out var sameDocument)) {
            collection.Add(sameDocument);
          }
          if (CanAddStatementAboutDeliveryOfPensionScanData(model, out sameDocument)) {
            collection.Add(sameDocument);
          }
          if (CanAddConsentToProcessingOfPersonalData(model, out sameDocument)) {
            collection.Add(sameDocument);
          }
        } else {
          // паспорт
          if (CanAddPassport(model, out var sameDocument)) {
            collection.Add(sameDocument);
          }
          // снилс
          if (CanAddSnils(model, out sameDocument)) {
            collection.Add(sameDocument);
          }
        }
        // собираем
        foreach (var document in Check(model, collection)) {
          yield return document;
        }
      }
    }

    /// <summary>
    /// The only rule in simplified mode. It applies regardless of the selected pension.
    /// </summary>
    private sealed class SimplifiedRule : BaseRule {
      public SimplifiedRule(Logger log) : base(log) {
      }

      /// <summary>
      /// selected and extradite are not read: the three claim-related types, the certificate of
      /// employment and AnyCode are always offered.
      /// </summary>
      public override IEnumerable<ScanDocumentType> GetDocuments(PensionGranting selected, bool extradite, List<ScanDocumentType> list) {
        foreach (var scan in list) {
          if (scan.Code == ScanDocumentType.ClaimScan) {
            yield return scan;
            continue;
          }
          if (scan.Code == ScanDocumentType.StatementAboutDeliveryOfPensionScan) {
            yield return scan;
            continue;
          }
          if (scan.Code == ScanDocumentType.ConsentToProcessingOfPersonalData) {
            yield return scan;
            continue;
          }
          if (scan.Code == ScanDocumentType.CertificateOfEmployment) {
            yield return scan;
            continue;
          }
          if (scan.Code == ScanDocumentType.AnyCode) {
            yield return scan;
            continue;
          }
        }
      }

      /// <summary>
      /// Ignores ExtraditeClaim and the pension type: the claim, delivery statement and consent
      /// documents are always required, plus a certificate of employment at priority 30.
      /// </summary>
      public override IEnumerable<RequiredDocument> Check(RequestModel model) {
        // обязательные документы
        var collection = new List<SameDocument>();
        if (CanAddClaimScanData(model, out var sameDocument)) {
          collection.Add(sameDocument);
        }
        if (CanAddStatementAboutDeliveryOfPensionScanData(model, out sameDocument)) {
          collection.Add(sameDocument);
        }
        if (CanAddConsentToProcessingOfPersonalData(model, out sameDocument)) {
          collection.Add(sameDocument);
        }
        collection.Add(new SameDocument {
          Code = ScanDocumentType.CertificateOfEmployment,
          Name = "Справка с места работы",
          Priority = 30
        });
        // собираем
        foreach (var document in Check(model, collection)) {
          yield return document;
        }
      }
    }

    /// <summary>
    /// Rule for the Retirement_Pension_Code pension granting.
    /// </summary>
    private sealed class Retirement_Pension : BaseRule {
      public Retirement_Pension(Logger log) : base(log) {
      }

      public override IEnumerable<ScanDocumentType> GetDocuments(PensionGranting selected, bool extradite, List<ScanDocumentType> list) {
        // Yields nothing unless the selected pension granting has exactly this code.
        if (CanUse(selected, PensionGranting.Retirement_Pension_Code) == false) {
          yield break;
        }
        foreach (var scan in list) {
          // When extradite is true, the claim-related types are offered in addition to the
          // identity and record types below, not instead of them.
          if (extradite) {
            if (scan.Code == ScanDocumentType.ClaimScan) {
              yield return scan;
              continue;
            }
            if (scan.Code == ScanDocumentType.StatementAboutDeliveryOfPensionScan) {
              yield return scan;
              continue;
            }
            if (scan.Code == ScanDocumentType.ConsentToProcessingOfPersonalData) {
              yield return scan;
              continue;
            }
          }
          if (scan.Code == ScanDocumentType.PassportCode) {
            yield return scan;
            continue;
          }
          if (scan.Code == ScanDocumentType.SnilsCode) {
            yield return scan;
            continue;
          }
          if (scan.Code == ScanDocumentType.MilitaryIDCode) {
            yield return scan;
            continue;
          }
          if (scan.Code == ScanDocumentType.ResidencePermitCode) {
            yield return scan;
            continue;
          }
          if (scan.Code == ScanDocumentType.WorkBookCode) {
            yield return scan;
            continue;
          }
          if (scan.Code == ScanDocumentType.CertificateOfMarriageCode) {
            yield return scan;
            continue;
          }
          if (scan.Code == ScanDocumentType.DocumentsOfEducationalInstitutionCode) {
            yield return scan;
            continue;
          }
          if (scan.Code == ScanDocumentType.BirthCertificateCode) {
            yield return scan;
            continue;
          }
          if (scan.Code == ScanDocumentType.AnyCode) {
            yield return scan;
            continue;
          }
        }
      }

      /// <summary>
      /// Required documents for a retirement pension. Nothing is yielded when the selected pension
      /// granting has another code.
      /// </summary>
      public override IEnumerable<RequiredDocument> Check(RequestModel model) {
        // тип пенсии
        var pensionGranting = model.MainPerson.SelectedPensionGranting;
        // The same test that CanUse performs: null, or a code that does not match, ends the
        // sequence.
        if (pensionGranting == null || PensionGranting.Retirement_Pension_Code.Equals(pensionGranting.Code) == false) {
          yield break;
        }
        // обязательные документы
        var collection = new List<SameDocument>();
        // An extradited claim needs only the three claim-related documents. Passport, SNILS, work
        // book and residence permit are required only when the claim is not extradited.
        if (model.ExtraditeClaim) {
          if (CanAddClaimScanData(model, out var sameDocument)) {
            collection.Add(sameDocument);
          }
          if (CanAddStatementAboutDeliveryOfPensionScanData(model, out sameDocument)) {
            collection.Add(sameDocument);
          }
          if (CanAddConsentToProcessingOfPersonalData(model, out sameDocument)) {
            collection.Add(sameDocument);
          }
        } else {
          // паспорт
          if (CanAddPassport(model, out var sameDocument)) {
            collection.Add(sameDocument);
          }
          // снилс
          if (CanAddSnils(model, out sameDocument)) {
            collection.Add(sameDocument);
          }
          // справка о трудовой деятельности
          if (CanAddWorkBook(model, out sameDocument)) {
            collection.Add(sameDocument);
          }
          // ВНЖ
          if (CanAddResidencePermit(model, out sameDocument)) {
            collection.Add(sameDocument);
          }
        }
        // собираем
        foreach (var document in Check(model, collection)) {
          yield return document;
        }
      }
    }

    /// <summary>
    /// Rule for the Disability_Pension_Code pension granting.
    /// </summary>
    private sealed class Disability_Pension : BaseRule {
      public Disability_Pension(Logger log) : base(log) {
      }

      public override IEnumerable<ScanDocumentType> GetDocuments(PensionGranting selected, bool extradite, List<ScanDocumentType> list) {
        if (CanUse(selected, PensionGranting.Disability_Pension_Code) == false) {
          yield break;
        }
        foreach (var scan in list) {
          // Unlike the other pension rules, the identity and record types sit in the else branch,
          // so with extradite this rule offers only the claim-related types and AnyCode. Passport
          // and SNILS are still offered in that case, because Default adds them for every request.
          if (extradite) {
            if (scan.Code == ScanDocumentType.ClaimScan) {
              yield return scan;
              continue;
            }
            if (scan.Code == ScanDocumentType.StatementAboutDeliveryOfPensionScan) {
              yield return scan;
              continue;
            }
            if (scan.Code == ScanDocumentType.ConsentToProcessingOfPersonalData) {
              yield return scan;
              continue;
            }
          } else {
            if (scan.Code == ScanDocumentType.PassportCode) {
              yield return scan;
              continue;
            }
            if (scan.Code == ScanDocumentType.SnilsCode) {
              yield return scan;
              continue;
            }
            if (scan.Code == ScanDocumentType.MilitaryIDCode) {
              yield return scan;
              continue;
            }
            if (scan.Code == ScanDocumentType.ResidencePermitCode) {
              yield return scan;
              continue;
            }
            if (scan.Code == ScanDocumentType.WorkBookCode) {
              yield return scan;
              continue;
            }
            // Any catalogue entry flagged IsITU is offered whatever its code, but only when the
            // claim is not extradited.
            if (scan.IsITU) {
              yield return scan;
              continue;
            }
            if (scan.Code == ScanDocumentType.CertificateOfMarriageCode) {
              yield return scan;
              continue;
            }
            if (scan.Code == ScanDocumentType.DocumentsOfEducationalInstitutionCode) {
              yield return scan;
              continue;
            }
            if (scan.Code == ScanDocumentType.BirthCertificateCode) {
              yield return scan;
              continue;
            }
          }
          // Outside the if/else, so AnyCode is offered in both modes.
          if (scan.Code == ScanDocumentType.AnyCode) {
            yield return scan;
            continue;
          }
        }
      }

      /// <summary>
      /// Same required-document rules as the retirement pension, gated on Disability_Pension_Code.
      /// </summary>
      public override IEnumerable<RequiredDocument> Check(RequestModel model) {
        // тип пенсии
        var pensionGranting = model.MainPerson.SelectedPensionGranting;
        if (CanUse(pensionGranting, PensionGranting.Disability_Pension_Code) == false) {
          yield break;
        }
        // обязательные документы
        var collection = new List<SameDocument>();
        if (model.ExtraditeClaim) {
          if (CanAddClaimScanData(model, out var sameDocument)) {
            collection.Add(sameDocument);
          }
          if (CanAddStatementAboutDeliveryOfPensionScanData(model, out sameDocument)) {
            collection.Add(sameDocument);
          }
          if (CanAddConsentToProcessingOfPersonalData(model, out sameDocument)) {
            collection.Add(sameDocument);
          }
        } else {
          // паспорт
          if (CanAddPassport(model, out var sameDocument)) {
            collection.Add(sameDocument);
          }
          // снилс
          if (CanAddSnils(model, out sameDocument)) {
            collection.Add(sameDocument);
          }
          // справка о трудовой деятельности
          if (CanAddWorkBook(model, out sameDocument)) {
            collection.Add(sameDocument);
          }
          // ВНЖ
          if (CanAddResidencePermit(model, out sameDocument)) {
            collection.Add(sameDocument);
          }
        }
        // собираем
        foreach (var document in Check(model, collection)) {
          yield return document;
        }
      }
    }

    /// <summary>
    /// Rule for the Survivor_Pension_Code pension granting.
    /// </summary>
    private sealed class Survivor_Pension : BaseRule {
      public Survivor_Pension(Logger log) : base(log) {
      }

      /// <summary>
      /// The offered scan types are the common identity types plus residence permit, work book,
      /// marriage, education, birth and military ID, with the claim types added when extradite is
      /// true.
      /// </summary>
      public override IEnumerable<ScanDocumentType> GetDocuments(PensionGranting selected, bool extradite, List<ScanDocumentType> list) {
        if (CanUse(selected, PensionGranting.Survivor_Pension_Code) == false) {
          yield break;
        }
        foreach (var scan in list) {
          if (extradite) {
            if (scan.Code == ScanDocumentType.ClaimScan) {
              yield return scan;
              continue;
            }
            if (scan.Code == ScanDocumentType.StatementAboutDeliveryOfPensionScan) {
              yield return scan;
              continue;
            }
            if (scan.Code == ScanDocumentType.ConsentToProcessingOfPersonalData) {
              yield return scan;
              continue;
            }
          }
          if (scan.Code == ScanDocumentType.PassportCode) {
            yield return scan;
            continue;
          }
          if (scan.Code == ScanDocumentType.SnilsCode) {
            yield return scan;
            continue;
          }
          if (scan.Code == ScanDocumentType.ResidencePermitCode) {
            yield return scan;
            continue;
          }
          if (scan.Code == ScanDocumentType.WorkBookCode) {
            yield return scan;
            continue;
          }
          if (scan.Code == ScanDocumentType.CertificateOfMarriageCode) {
            yield return scan;
            continue;
          }
          if (scan.Code == ScanDocumentType.DocumentsOfEducationalInstitutionCode) {
            yield return scan;
            continue;
          }
          if (scan.Code == ScanDocumentType.BirthCertificateCode) {
            yield return scan;
            continue;
          }
          if (scan.Code == ScanDocumentType.MilitaryIDCode) {
            yield return scan;
            continue;
          }
          if (scan.Code == ScanDocumentType.AnyCode) {
            yield return scan;
            continue;
          }
        }
      }

      /// <summary>
      /// Besides the applicant's documents, it requires a death certificate and, after those, the
      /// deceased's SNILS and work book.
      /// </summary>
      public override IEnumerable<RequiredDocument> Check(RequestModel model) {
        // тип пенсии
        var pensionGranting = model.MainPerson.SelectedPensionGranting;
        if (CanUse(pensionGranting, PensionGranting.Survivor_Pension_Code) == false) {
          yield break;
        }
        // обязательные документы
        var collection = new List<SameDocument>();
        if (model.ExtraditeClaim) {
          if (CanAddClaimScanData(model, out var sameDocument)) {
            collection.Add(sameDocument);
          }
          if (CanAddStatementAboutDeliveryOfPensionScanData(model, out sameDocument)) {
            collection.Add(sameDocument);
          }
          if (CanAddConsentToProcessingOfPersonalData(model, out sameDocument)) {
            collection.Add(sameDocument);
          }
        } else {
          // паспорт
          if (CanAddPassport(model, out var sameDocument)) {
            collection.Add(sameDocument);
          }
          // снилс
          if (CanAddSnils(model, out sameDocument)) {
            collection.Add(sameDocument);
          }
          // свидетельство о смерти
          if (CanAddDeathCertificate(model, out sameDocument)) {
            collection.Add(sameDocument);
          }
          // ВНЖ
          if (CanAddResidencePermit(model, out sameDocument)) {
            collection.Add(sameDocument);
          }
        }
        // собираем
        foreach (var document in Check(model, collection)) {
          yield return document;
        }
        // The deceased's documents are required only when the claim is not extradited, and they
        // come after the applicant's. Example: with only a passport image uploaded, this yields
        // SNILS, the death certificate, the deceased's SNILS and the deceased's work book. After
        // the merge and sort, SNILS at priority 10 comes first and the three priority 20 items
        // follow, ordered by name.
        if (model.ExtraditeClaim == false) {
          // данные умершего
          // СНИЛС умершего
          foreach (var document in NeedDeceasedSnils(model)) {
            yield return document;
          }
          // трудовая умершего
          foreach (var document in NeedDeceasedWorkBook(model)) {
            yield return document;
          }
        }
      }
    }

    /// <summary>
    /// Rule for the Social_Invalidity_Pension_Code pension granting.
    /// </summary>
    private sealed class Social_Invalidity_Pension : BaseRule {
      public Social_Invalidity_Pension(Logger log) : base(log) {
      }

      public override IEnumerable<ScanDocumentType> GetDocuments(PensionGranting selected, bool extradite, List<ScanDocumentType> list) {
        if (CanUse(selected, PensionGranting.Social_Invalidity_Pension_Code) == false) {
          yield break;
        }
        foreach (var scan in list) {
          if (extradite) {
            if (scan.Code == ScanDocumentType.ClaimScan) {
              yield return scan;
              continue;
            }
            if (scan.Code == ScanDocumentType.StatementAboutDeliveryOfPensionScan) {
              yield return scan;
              continue;
            }
            if (scan.Code == ScanDocumentType.ConsentToProcessingOfPersonalData) {
              yield return scan;
              continue;
            }
          }
          if (scan.Code == ScanDocumentType.PassportCode) {
            yield return scan;
            continue;
          }
          if (scan.Code == ScanDocumentType.SnilsCode) {
            yield return scan;
            continue;
          }
          if (scan.Code == ScanDocumentType.ResidencePermitCode) {
            yield return scan;
            continue;
          }
          // Here IsITU entries are offered whether or not the claim is extradited, because this
          // check is outside the extradite branch.
          if (scan.IsITU) {
            yield return scan;
            continue;
          }
          if (scan.Code == ScanDocumentType.AnyCode) {
            yield return scan;
            continue;
          }
        }
      }

      /// <summary>
      /// Requires passport, SNILS and, where it applies, the residence permit, or only the
      /// claim-related documents when the claim is extradited.
      /// </summary>
      public override IEnumerable<RequiredDocument> Check(RequestModel model) {
        // тип пенсии
        var pensionGranting = model.MainPerson.SelectedPensionGranting;
        if (CanUse(pensionGranting, PensionGranting.Social_Invalidity_Pension_Code) == false) {
          yield break;
        }
        // обязательные документы
        var collection = new List<SameDocument>();
        if (model.ExtraditeClaim) {
          if (CanAddClaimScanData(model, out var sameDocument)) {
            collection.Add(sameDocument);
          }
          if (CanAddStatementAboutDeliveryOfPensionScanData(model, out sameDocument)) {
            collection.Add(sameDocument);
          }
          if (CanAddConsentToProcessingOfPersonalData(model, out sameDocument)) {
            collection.Add(sameDocument);
          }
        } else {
          // паспорт
          if (CanAddPassport(model, out var sameDocument)) {
            collection.Add(sameDocument);
          }
          // снилс
          if (CanAddSnils(model, out sameDocument)) {
            collection.Add(sameDocument);
          }
          // ВНЖ
          if (CanAddResidencePermit(model, out sameDocument)) {
            collection.Add(sameDocument);
          }
        }
        // собираем
        foreach (var document in Check(model, collection)) {
          yield return document;
        }
      }
    }

    /// <summary>
    /// Rule for the Social_Pension_Survivor_Pension_Code pension granting. It offers death
    /// certificate and education scan types along with the identity types.
    /// </summary>
    private sealed class Social_Pension_Survivor_Pension : BaseRule {
      public Social_Pension_Survivor_Pension(Logger log) : base(log) {
      }

      public override IEnumerable<ScanDocumentType> GetDocuments(PensionGranting selected, bool extradite, List<ScanDocumentType> list) {
        if (CanUse(selected, PensionGranting.Social_Pension_Survivor_Pension_Code) == false) {
          yield break;
        }
        foreach (var scan in list) {
          if (extradite) {
            if (scan.Code == ScanDocumentType.ClaimScan) {
              yield return scan;
              continue;
            }
            if (scan.Code == ScanDocumentType.StatementAboutDeliveryOfPensionScan) {
              yield return scan;
              continue;
            }
            if (scan.Code == ScanDocumentType.ConsentToProcessingOfPersonalData) {
              yield return scan;
              continue;
            }
          }
          if (scan.Code == ScanDocumentType.PassportCode) {
            yield return scan;
            continue;
          }
          if (scan.Code == ScanDocumentType.SnilsCode) {
            yield return scan;
            continue;
          }
          if (scan.Code == ScanDocumentType.ResidencePermitCode) {
            yield return scan;
            continue;
          }
          if (scan.Code == ScanDocumentType.DeathCertificateCode) {
            yield return scan;
            continue;
          }
          if (scan.Code == ScanDocumentType.DocumentsOfEducationalInstitutionCode) {
            yield return scan;
            continue;
          }
          if (scan.Code == ScanDocumentType.AnyCode) {
            yield return scan;
            continue;
          }
        }
      }

      /// <summary>
      /// Requires a death certificate like Survivor_Pension, but does not add the deceased's SNILS
      /// or work book.
      /// </summary>
      public override IEnumerable<RequiredDocument> Check(RequestModel model) {
        // тип пенсии
        var pensionGranting = model.MainPerson.SelectedPensionGranting;
        if (CanUse(pensionGranting, PensionGranting.Social_Pension_Survivor_Pension_Code) == false) {
          yield break;
        }
        // обязательные документы
        var collection = new List<SameDocument>();
        if (model.ExtraditeClaim) {
          if (CanAddClaimScanData(model, out var sameDocument)) {
            collection.Add(sameDocument);
          }
          if (CanAddStatementAboutDeliveryOfPensionScanData(model, out sameDocument)) {
            collection.Add(sameDocument);
          }
          if (CanAddConsentToProcessingOfPersonalData(model, out sameDocument)) {
            collection.Add(sameDocument);
          }
        } else {
          // паспорт
          if (CanAddPassport(model, out var sameDocument)) {
            collection.Add(sameDocument);
          }
          // снилс
          if (CanAddSnils(model, out sameDocument)) {
            collection.Add(sameDocument);
          }
          // свидетельство о смерти
          if (CanAddDeathCertificate(model, out sameDocument)) {
            collection.Add(sameDocument);
          }
          // ВНЖ
          if (CanAddResidencePermit(model, out sameDocument)) {
            collection.Add(sameDocument);
          }
        }
        // собираем
        foreach (var document in Check(model, collection)) {
          yield return document;
        }
      }
    }

    /// <summary>
    /// Rule for the Social_Pension_For_Old_Age_Code pension granting, with the narrowest scan list:
    /// identity types, residence permit and AnyCode, plus claim types when extradite is true.
    /// </summary>
    private sealed class Social_Pension_For_Old_Age : BaseRule {
      public Social_Pension_For_Old_Age(Logger log) : base(log) {
      }

      public override IEnumerable<ScanDocumentType> GetDocuments(PensionGranting selected, bool extradite, List<ScanDocumentType> list) {
        if (CanUse(selected, PensionGranting.Social_Pension_For_Old_Age_Code) == false) {
          yield break;
        }
        foreach (var scan in list) {
          if (extradite) {
            if (scan.Code == ScanDocumentType.ClaimScan) {
              yield return scan;
              continue;
            }
            if (scan.Code == ScanDocumentType.StatementAboutDeliveryOfPensionScan) {
              yield return scan;
              continue;
            }
            if (scan.Code == ScanDocumentType.ConsentToProcessingOfPersonalData) {
              yield return scan;
              continue;
            }
          }
          if (scan.Code == ScanDocumentType.PassportCode) {
            yield return scan;
            continue;
          }
          if (scan.Code == ScanDocumentType.SnilsCode) {
            yield return scan;
            continue;
          }
          if (scan.Code == ScanDocumentType.ResidencePermitCode) {
            yield return scan;
            continue;
          }
          if (scan.Code == ScanDocumentType.AnyCode) {
            yield return scan;
            continue;
          }
        }
      }

      /// <summary>
      /// Requires passport, SNILS and, where it applies, the residence permit, or only the
      /// claim-related documents when the claim is extradited.
      /// </summary>
      public override IEnumerable<RequiredDocument> Check(RequestModel model) {
        // тип пенсии
        var pensionGranting = model.MainPerson.SelectedPensionGranting;
        if (CanUse(pensionGranting, PensionGranting.Social_Pension_For_Old_Age_Code) == false) {
          yield break;
        }
        // обязательные документы
        var collection = new List<SameDocument>();
        if (model.ExtraditeClaim) {
          if (CanAddClaimScanData(model, out var sameDocument)) {
            collection.Add(sameDocument);
          }
          if (CanAddStatementAboutDeliveryOfPensionScanData(model, out sameDocument)) {
            collection.Add(sameDocument);
          }
          if (CanAddConsentToProcessingOfPersonalData(model, out sameDocument)) {
            collection.Add(sameDocument);
          }
        } else {
          // паспорт
          if (CanAddPassport(model, out var sameDocument)) {
            collection.Add(sameDocument);
          }
          // снилс
          if (CanAddSnils(model, out sameDocument)) {
            collection.Add(sameDocument);
          }
          // ВНЖ
          if (CanAddResidencePermit(model, out sameDocument)) {
            collection.Add(sameDocument);
          }
        }
        // собираем
        foreach (var document in Check(model, collection)) {
          yield return document;
        }
      }
    }
    #endregion
  }
}
