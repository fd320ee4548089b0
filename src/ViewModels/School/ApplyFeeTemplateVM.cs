/*
 * Form model for applying a fee template to one class, or with ApplyAllClasses to all classes, of
 * an academic year. It carries an OverwriteExisting choice and dropdown lists for year, class and
 * template.
 */
using Microsoft.AspNetCore.Mvc.Rendering;

namespace zaldeTia.ViewModels.School;

public class ApplyFeeTemplateVM
{
    /// <summary>
    /// Selected ids are nullable, so an empty selection binds as null.
    /// </summary>
    public int? AcademicYearId { get; set; }
    public int? ClassId { get; set; }
    public int? TemplateId { get; set; }
    public bool ApplyAllClasses { get; set; }
    public bool OverwriteExisting { get; set; }
    public List<SelectListItem> AcademicYears { get; set; } = new();
    public List<SelectListItem> Classes { get; set; } = new();
    public List<SelectListItem> FeeTemplates { get; set; } = new();
}
