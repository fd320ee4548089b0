/*
 * Form model for returning an issued copy, chosen by IssueId from the OpenIssues list, with return
 * date, condition and remarks.
 */
using Microsoft.AspNetCore.Mvc.Rendering;

namespace zaldeTia.ViewModels.Library.Circulation;

public class LibReturnVM
{
    public int IssueId { get; set; }
    public DateTime ReturnDate { get; set; }
    public string? ConditionOnReturn { get; set; }
    public string? Remarks { get; set; }
    public List<SelectListItem> OpenIssues { get; set; } = new();
}
