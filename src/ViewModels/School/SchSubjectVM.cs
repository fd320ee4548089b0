namespace zaldeTia.ViewModels.School;

/// <summary>
/// Subject with name, optional code and display order.
/// </summary>
public class SchSubjectVM
{
    public int SubjectId { get; set; }
    public string SubjectName { get; set; } = string.Empty;
    public string? SubjectCode { get; set; }
    public int DisplayOrder { get; set; }
}
