/*
 * The return record for one issue, holding the return date, the condition on return and who
 * received it. Issue is null until loaded, despite its type.
 */
namespace zaldeTia.Data.Tables.Library;

public class LibBookReturn
{
    public int ReturnId { get; set; }
    public int IssueId { get; set; }
    public DateTime ReturnDate { get; set; }
    public string ConditionOnReturn { get; set; } = string.Empty;
    public int? ReceivedBy { get; set; }
    public string? Remarks { get; set; }
    public bool IsActive { get; set; }
    public bool IsDeleted { get; set; }
    public LibBookIssue Issue { get; set; } = null!;
}
