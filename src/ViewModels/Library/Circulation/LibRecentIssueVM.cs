/*
 * One display row of an issue: member number and name, accession number, title, issue and due
 * dates, and status text.
 */
namespace zaldeTia.ViewModels.Library.Circulation;

public class LibRecentIssueVM
{
    public string MemberNo { get; set; } = string.Empty;
    public string MemberName { get; set; } = string.Empty;
    public string AccessionNumber { get; set; } = string.Empty;
    public string BookTitle { get; set; } = string.Empty;
    public DateTime IssueDate { get; set; }
    /// <summary>
    /// Unlike in the issue form, the due date here is never null.
    /// </summary>
    public DateTime DueDate { get; set; }
    public string Status { get; set; } = string.Empty;
}
