/*
 * Describes an organization record with DataAnnotations display names and validation, plus a
 * helper that hyphenates a twelve-character code. The ID pattern accepts twelve digits with
 * optional hyphens after the third and sixth, so 123456789012, 123-456-789012 and 123456-789012
 * all pass. Successor uses the same pattern but also allows an empty string. Info, Chief and
 * Contacts normalize in their setters, so the StringLength limits apply to the trimmed text.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace UniversalQuery.Data.Entities
{
  public class Organization
  {
    /// <summary>
    /// Backing fields hold the normalized values written by the setters below.
    /// </summary>
    private string _chief;
    private string _contacts;
    private string _info;

    /// <summary> OID </summary>
    [Display(Name = "Код организации")]
    [Required(AllowEmptyStrings = false, ErrorMessage = "Необходимо указать код организации")]
    [RegularExpression("^\\d{3}-?\\d{3}-?\\d{6}$", ErrorMessage = "Код организации состоит из 12 цифр")]
    public string ID { get; set; }

    /// <summary> UNTIL </summary>
    [Display(Name = "Окончание действия")]
    public DateTime? Until { get; set; }

    /// <summary> SUCCESSOR </summary>
    [Display(Name = "Новый код организации")]
    [RegularExpression("^(|\\d{3}-?\\d{3}-?\\d{6})$", ErrorMessage = "Код организации состоит из 12 цифр")]
    public string Successor { get; set; }

    /// <summary> SHORT_NAME </summary>
    [Display(Name = "Краткое наименование")]
    [Required(AllowEmptyStrings = false, ErrorMessage = "Необходимо указать краткое наименование организации")]
    [StringLength(1024, MinimumLength = 1)]
    public string ShortName { get; set; }

    /// <summary> FULLNAME </summary>
    [Display(Name = "Полное наименование")]
    [Required(AllowEmptyStrings = false, ErrorMessage = "Необходимо указать полное наименование организации")]
    public string FullName { get; set; }

    /// <summary> INFO </summary>
    [Display(Name = "Дополнительная информация")]
    public string Info
    {
      get
      {
        return _info;
      }
      set
      {
        // Null or whitespace-only input is stored as null and anything else is trimmed; for
        // example, "  Main office  " becomes "Main office".
        _info = string.IsNullOrWhiteSpace(value) ? null : value.Trim();
      }
    }

    /// <summary> CHIEF </summary>
    [Display(Name = "ФИО Руководителя")]
    [StringLength(128)]
    public string Chief
    {
      get
      {
        return _chief;
      }
      set
      {
        _chief = string.IsNullOrWhiteSpace(value) ? null : value.Trim();
      }
    }

    /// <summary> CONTACTS </summary>
    [Display(Name = "Реквизиты контактного лица")]
    [StringLength(1024)]
    public string Contacts
    {
      get
      {
        return _contacts;
      }
      set
      {
        _contacts = string.IsNullOrWhiteSpace(value) ? null : value.Trim();
      }
    }

    /// <summary> STATUS </summary>
    [Display(Name = "Состояние")]
    public int Status { get; set; }

    /// <summary> CLOSED </summary>
    [Display(Name = "Закрыта")]
    public int Closed { get; set; }

    /// <summary> NEWBLE </summary>
    public string NEWBLE { get; set; }

    /// <summary> REG </summary>
    [Display(Name = "Регион")]
    public string Reg { get; set; }

    /// <summary> RAI </summary>
    [Display(Name = "Район")]
    public string Rai { get; set; }

    /// <summary> RNAME </summary>
    [Display(Name = "Название района")]
    public string RName { get; set; }

    /// <summary> NUMBER_OF_AGREEMENT </summary>
    [Display(Name = "Номер соглашение")]
    public string AgreementNumber { get; set; }

    /// <summary> DATE_OF_AGREEMENT </summary>
    [Display(Name = "Дата заключения соглашения")]
    public DateTime? AgreementDate { get; set; }

    /// <summary>
    /// Hyphenates only strings of exactly 12 characters, without checking that they are digits;
    /// null, empty and other lengths come back unchanged. Example: 123456789012 becomes
    /// 123-456-789012, while an already hyphenated 14-character code is returned as is.
    /// </summary>
    public static string FormatCode(string code)
    {
      if (string.IsNullOrEmpty(code) || code.Length != 12)
        return code;
      return string.Format("{0}-{1}-{2}", code.Substring(0, 3), code.Substring(3, 3), code.Substring(6, 6));
    }
  }
}
