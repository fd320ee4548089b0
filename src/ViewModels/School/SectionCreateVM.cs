namespace zaldeTia.ViewModels.School;

/// <summary>
/// Section form fields with no id: name, display order and active flag.
/// </summary>
public class SectionCreateVM
{
    public string SectionName { get; set; } = string.Empty;
    public int DisplayOrder { get; set; }
    public bool IsActive { get; set; }
}
