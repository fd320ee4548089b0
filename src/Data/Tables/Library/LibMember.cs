/*
 * A library borrower with a member number, type, status and validity window. StudentId is
 * optional, so a member need not be a student.
 */
namespace zaldeTia.Data.Tables.Library;

public class LibMember
{
    public int MemberId { get; set; }
    public string MemberType { get; set; } = string.Empty;
    public int? StudentId { get; set; }
    public string MemberNo { get; set; } = string.Empty;
    public string MemberName { get; set; } = string.Empty;
    public DateTime JoinDate { get; set; }
    public DateTime? ValidFrom { get; set; }
    public DateTime? ValidTo { get; set; }
    /// <summary>
    /// Nullable, so null means no per-member limit is stored.
    /// </summary>
    public int? MaxIssueLimit { get; set; }
    public string Status { get; set; } = string.Empty;
    public bool IsActive { get; set; }
    public bool IsDeleted { get; set; }
}
