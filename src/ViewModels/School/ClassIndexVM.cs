namespace zaldeTia.ViewModels.School;

/// <summary>
/// Class listing row whose status is given as text.
/// </summary>
public class ClassIndexVM
{
    public int ClassId { get; set; }
    public string ClassName { get; set; } = string.Empty;
    public string Status { get; set; } = string.Empty;
}
