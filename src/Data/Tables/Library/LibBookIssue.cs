namespace zaldeTia.Data.Tables.Library;

/// <summary>
/// The loan of one book copy to one member. It records issue, due and optional return dates, a
/// status string, a fine amount and an overdue day count.
/// </summary>
public class LibBookIssue
{
    public int IssueId { get; set; }
    public int AccessionId { get; set; }
    public int MemberId { get; set; }
    public DateTime IssueDate { get; set; }
    public DateTime DueDate { get; set; }
    public DateTime? ReturnDate { get; set; }
    public int? IssuedBy { get; set; }
    public string Status { get; set; } = string.Empty;
    public string? Remarks { get; set; }
    /// <summary>
    /// FineAmount and TotalDaysOverdue are stored values; nothing in this type computes them from
    /// the dates.
    /// </summary>
    public decimal FineAmount { get; set; }
    public int TotalDaysOverdue { get; set; }
    public bool IsActive { get; set; }
    public bool IsDeleted { get; set; }
    public DateTime? UpdatedAt { get; set; }
    public LibMember Member { get; set; } = null!;
    public LibBookAccession Accession { get; set; } = null!;
}
