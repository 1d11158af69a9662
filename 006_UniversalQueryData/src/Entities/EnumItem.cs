/*
 * Describes one claim type with DataAnnotations display names and validation. The four text fields
 * are required and must be 1 to 128 characters; with AllowEmptyStrings false they reject null,
 * empty and whitespace-only values. DURATION is nullable and may be left unset, while
 * DURATION_INFO and DURATION_WARN default to 0. None of the three numbers has a range check.
 */
using System.ComponentModel.DataAnnotations;

namespace UniversalQuery.Data.Entities
{
  /// <summary>
  /// The attributes act only when a validator such as Validator.TryValidateObject or model binding
  /// runs; assigning properties directly enforces nothing.
  /// </summary>
  public class EnumItem
  {
    /// <summary> DISABLED </summary>
    [Display(Name = "Заблокирован")]
    public bool DISABLED { get; set; }

    /// <summary> CLAIM_TYPE </summary>
    [Display(Name = "Тип услуги")]
    [Required(AllowEmptyStrings = false, ErrorMessage = "Необходимо указать тип услуги")]
    [StringLength(128, MinimumLength = 1)]
    public string CLAIM_TYPE { get; set; }

    /// <summary> CLAIM_METHOD_CODE </summary>
    [Display(Name = "Код услуги")]
    [Required(AllowEmptyStrings = false, ErrorMessage = "Необходимо указать код услуги")]
    [StringLength(128, MinimumLength = 1)]
    public string CLAIM_METHOD_CODE { get; set; }

    /// <summary> NAME </summary>
    [Display(Name = "Название")]
    [Required(AllowEmptyStrings = false, ErrorMessage = "Необходимо указать название услуги")]
    [StringLength(128, MinimumLength = 1)]
    public string NAME { get; set; }

    /// <summary> SHORT_NAME </summary>
    [Display(Name = "Сокращенное название")]
    [Required(AllowEmptyStrings = false, ErrorMessage = "Необходимо указать сокращенное название услуги")]
    [StringLength(128, MinimumLength = 1)]
    public string SHORT_NAME { get; set; }

    /// <summary> DURATION </summary>
    [Display(Name = "Длительность (дней)")]
    public int? DURATION { get; set; }

    /// <summary> DURATION_INFO </summary>
    [Display(Name = "Напоминать за (дней)")]
    public int DURATION_INFO { get; set; }

    /// <summary> DURATION_WARN </summary>
    [Display(Name = "Предупреждать за (дней)")]
    public int DURATION_WARN { get; set; }
  }
}
