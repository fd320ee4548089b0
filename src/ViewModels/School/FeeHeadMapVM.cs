using Microsoft.AspNetCore.Mvc.Rendering;

namespace zaldeTia.ViewModels.School;

/// <summary>
/// Form model that sets one fee head's amount, mandatory flag and display order for a given
/// academic year, class and template. The head is chosen from the FeeHeads list.
/// </summary>
public class FeeHeadMapVM
{
    public int FeeStructureId { get; set; }
    public int AcademicYearId { get; set; }
    public int ClassId { get; set; }
    public int TemplateId { get; set; }
    public int FeeHeadId { get; set; }
    public decimal Amount { get; set; }
    public bool Mandatory { get; set; }
    public int DisplayOrder { get; set; }
    public List<SelectListItem> FeeHeads { get; set; } = new();
}
