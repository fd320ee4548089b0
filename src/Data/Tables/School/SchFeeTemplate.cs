/*
 * A set of fee lines for an academic year. It is tied to one class, or to no class when ClassId is
 * null. IsDefault and IsGlobal are separate flags.
 */
namespace zaldeTia.Data.Tables.School;

public class SchFeeTemplate
{
    public int FeeTemplateId { get; set; }
    public int AcademicYearId { get; set; }
    public int? ClassId { get; set; }
    public string TemplateName { get; set; } = string.Empty;
    public string? Description { get; set; }
    public bool IsDefault { get; set; }
    public bool IsGlobal { get; set; }
    public bool IsActive { get; set; }
    public DateTime CreatedAt { get; set; }
    public DateTime? UpdatedAt { get; set; }
    public SchClass? SchClass { get; set; }
}
