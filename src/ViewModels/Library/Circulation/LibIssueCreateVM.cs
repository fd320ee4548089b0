/*
 * Form model for issuing a copy to a member, with dropdown lists of members and available copies.
 */
using Microsoft.AspNetCore.Mvc.Rendering;

namespace zaldeTia.ViewModels.Library.Circulation;

public class LibIssueCreateVM
{
    public int MemberId { get; set; }
    public int AccessionId { get; set; }
    public DateTime IssueDate { get; set; }
    /// <summary>
    /// Nullable, so the form may leave the due date blank.
    /// </summary>
    public DateTime? DueDate { get; set; }
    public string? Remarks { get; set; }
    public List<SelectListItem> Members { get; set; } = new();
    public List<SelectListItem> AvailableAccessions { get; set; } = new();
}
