/*
 * Outstanding report by class and section: the chosen class and section, their dropdowns, and one
 * group per section.
 */
using Microsoft.AspNetCore.Mvc.Rendering;

namespace zaldeTia.ViewModels.School;

public class StudentOutstandingClassWithSectionVm
{
    public int? ClassId { get; set; }
    public int? SectionId { get; set; }
    public SelectList? ClassList { get; set; }
    public SelectList? SectionList { get; set; }
    public List<SectionGroupVm> Groups { get; set; } = new();
}
