/*
 * A section name, combined with a class through SchClassSection, with a display order and flags.
 */
namespace zaldeTia.Data.Tables.School;

public class SchSection
{
    public int SectionId { get; set; }
    public string SectionName { get; set; } = string.Empty;
    public int DisplayOrder { get; set; }
    public bool IsActive { get; set; }
    public bool IsDeleted { get; set; }
}
