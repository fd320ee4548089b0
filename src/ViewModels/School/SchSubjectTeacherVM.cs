using Microsoft.AspNetCore.Mvc.Rendering;

namespace zaldeTia.ViewModels.School;

/// <summary>
/// Form model linking a teacher to a subject in a class section, each picked from its own dropdown
/// list.
/// </summary>
public class SchSubjectTeacherVM
{
    public int TeacherId { get; set; }
    public int SubjectId { get; set; }
    public int ClassSectionId { get; set; }
    public List<SelectListItem> Teachers { get; set; } = new();
    public List<SelectListItem> Subjects { get; set; } = new();
    public List<SelectListItem> ClassSections { get; set; } = new();
}
