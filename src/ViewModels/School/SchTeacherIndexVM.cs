namespace zaldeTia.ViewModels.School;

/// <summary>
/// Teacher listing row: id, name, and optional qualification, contact number and join date.
/// </summary>
public class SchTeacherIndexVM
{
    public int TeacherId { get; set; }
    public string TeacherName { get; set; } = string.Empty;
    public string? Qualification { get; set; }
    public string? ContactNo { get; set; }
    public DateTime? JoinDate { get; set; }
}
