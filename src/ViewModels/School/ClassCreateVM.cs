namespace zaldeTia.ViewModels.School;

/// <summary>
/// Class form fields: id, name, display order and active flag.
/// </summary>
public class ClassCreateVM
{
    public int ClassId { get; set; }
    public string ClassName { get; set; } = string.Empty;
    public int DisplayOrder { get; set; }
    public bool IsActive { get; set; }
}
