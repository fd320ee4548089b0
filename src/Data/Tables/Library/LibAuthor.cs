/*
 * A library author with remarks, active and deleted flags, and optional update and deletion
 * timestamps.
 */
namespace zaldeTia.Data.Tables.Library;

public class LibAuthor
{
    public int AuthorId { get; set; }
    public string AuthorName { get; set; } = string.Empty;
    public string? Remarks { get; set; }
    public bool IsActive { get; set; }
    public bool IsDeleted { get; set; }
    public DateTime? UpdatedAt { get; set; }
    public DateTime? DeletedOn { get; set; }
}
