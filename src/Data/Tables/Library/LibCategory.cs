/*
 * A library book category with active and deleted flags and optional update and deletion
 * timestamps.
 */
namespace zaldeTia.Data.Tables.Library;

public class LibCategory
{
    public int CategoryId { get; set; }
    public string CategoryName { get; set; } = string.Empty;
    public bool IsActive { get; set; }
    public bool IsDeleted { get; set; }
    public DateTime? UpdatedAt { get; set; }
    public DateTime? DeletedOn { get; set; }
}
