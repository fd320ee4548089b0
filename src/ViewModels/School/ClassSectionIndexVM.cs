namespace zaldeTia.ViewModels.School;

/// <summary>
/// Class-section listing row that shows class and section names in place of ids, with display order
/// and status text.
/// </summary>
public class ClassSectionIndexVM
{
    public int ClassSectionId { get; set; }
    public string ClassName { get; set; } = string.Empty;
    public string SectionName { get; set; } = string.Empty;
    public int DisplayOrder { get; set; }
    public string Status { get; set; } = string.Empty;
}
