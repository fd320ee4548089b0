/*
 * A school class with a display order and flags. SchClassSections starts as an empty list and is
 * never null on a new object.
 */
namespace zaldeTia.Data.Tables.School;

public class SchClass
{
    public int ClassId { get; set; }
    public string? ClassName { get; set; }
    public int DisplayOrder { get; set; }
    public bool IsActive { get; set; }
    public bool IsDeleted { get; set; }
    public ICollection<SchClassSection> SchClassSections { get; set; } = new List<SchClassSection>();
}
