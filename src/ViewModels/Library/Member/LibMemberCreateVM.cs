/*
 * Form model that enrols a student as a library member, with the student picked from the Students
 * dropdown.
 */
using Microsoft.AspNetCore.Mvc.Rendering;

namespace zaldeTia.ViewModels.Library.Member;

public class LibMemberCreateVM
{
    public int StudentId { get; set; }
    public string? MemberNo { get; set; }
    /// <summary>
    /// Set to today's local date when the model is constructed.
    /// </summary>
    public DateTime JoinDate { get; set; } = DateTime.Today;
    public DateTime? ValidTo { get; set; }
    public int? MaxIssueLimit { get; set; }
    public List<SelectListItem> Students { get; set; } = new();
}
