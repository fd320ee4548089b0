/*
 * Filter and result model for the fee structure page: selected year, class and template, their
 * dropdowns, the matching rows and their total amount.
 */
using Microsoft.AspNetCore.Mvc.Rendering;

namespace zaldeTia.ViewModels.School;

public class FeeStructureIndexVM
{
    public int? AcademicYearId { get; set; }
    public int? ClassId { get; set; }
    public int? TemplateId { get; set; }
    public List<SelectListItem> AcademicYears { get; set; } = new();
    public List<SelectListItem> Classes { get; set; } = new();
    public List<SelectListItem> Templates { get; set; } = new();
    public List<FeeStructureRowVM> FeeStructures { get; set; } = new();
    public decimal TotalAmount { get; set; }
    /// <summary>
    /// True only when a template is selected, whatever the year or class; for example, a chosen
    /// year and class with no template still hides the grid.
    /// </summary>
    public bool ShowGrid => TemplateId.HasValue;
}
