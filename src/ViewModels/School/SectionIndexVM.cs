/*
 * One row of the section list: id, name, display order and status text.
 */
namespace zaldeTia.ViewModels.School;

public class SectionIndexVM
{
    public int SectionId { get; set; }
    public string SectionName { get; set; } = string.Empty;
    public int DisplayOrder { get; set; }
    public string Status { get; set; } = string.Empty;
}
