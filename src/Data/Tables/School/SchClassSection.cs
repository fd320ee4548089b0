/*
 * Pairs one class with one section. This pairing is the unit that students, class teachers and
 * subject teachers attach to.
 */
namespace zaldeTia.Data.Tables.School;

public class SchClassSection
{
    public int ClassSectionId { get; set; }
    public int ClassId { get; set; }
    public int SectionId { get; set; }
    public int DisplayOrder { get; set; }
    public bool IsActive { get; set; }
    public bool IsDeleted { get; set; }
    public SchClass SchClass { get; set; } = null!;
    public SchSection SchSection { get; set; } = null!;
}
