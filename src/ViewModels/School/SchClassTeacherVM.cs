/*
 * Form model that assigns a teacher to a class section for an academic year, with a dropdown list
 * for each of the three choices.
 */
using Microsoft.AspNetCore.Mvc.Rendering;

namespace zaldeTia.ViewModels.School;

public class SchClassTeacherVM
{
    public int ClassTeacherId { get; set; }
    public int TeacherId { get; set; }
    public int ClassSectionId { get; set; }
    public int AcademicYearId { get; set; }
    public List<SelectListItem> Teachers { get; set; } = new();
    public List<SelectListItem> ClassSections { get; set; } = new();
    public List<SelectListItem> AcademicYears { get; set; } = new();
}
