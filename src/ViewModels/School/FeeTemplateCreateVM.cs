/*
 * Form model for a fee template tied to an academic year and optionally a class, with default and
 * global flags and the year and class dropdowns.
 */
using Microsoft.AspNetCore.Mvc.Rendering;

namespace zaldeTia.ViewModels.School;

public class FeeTemplateCreateVM
{
    public int FeeTemplateId { get; set; }
    public int AcademicYearId { get; set; }
    /// <summary>
    /// Nullable, so the form can bind a template with no class.
    /// </summary>
    public int? ClassId { get; set; }
    public string TemplateName { get; set; } = string.Empty;
    public string? Description { get; set; }
    public bool IsDefault { get; set; }
    public bool IsGlobal { get; set; }
    public List<SelectListItem> AcademicYearList { get; set; } = new();
    public List<SelectListItem> ClassList { get; set; } = new();
}
