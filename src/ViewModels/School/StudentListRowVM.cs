/*
 * One student in the list: registration number, name, gender, father's name and contact, class,
 * section and status, all strings defaulting to empty rather than null.
 */
namespace zaldeTia.ViewModels.School;

public class StudentListRowVM
{
    public int StudentId { get; set; }
    public string RegnNo { get; set; } = string.Empty;
    public string StudentName { get; set; } = string.Empty;
    public string Gender { get; set; } = string.Empty;
    public string FatherName { get; set; } = string.Empty;
    public string FatherContact { get; set; } = string.Empty;
    public string ClassName { get; set; } = string.Empty;
    public string SectionName { get; set; } = string.Empty;
    public string Status { get; set; } = string.Empty;
}
