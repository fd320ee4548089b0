/*
 * A teacher with contact and qualification details, an optional join date and an active flag.
 * Column lengths and the required name come from SchTeacherConfig.
 */
namespace zaldeTia.Data.Tables.School;

public class SchTeacher
{
    public int TeacherId { get; set; }
    public string TeacherName { get; set; } = string.Empty;
    public string? Qualification { get; set; }
    public string? SubjectSpecialization { get; set; }
    public string? ContactNo { get; set; }
    public string? EmailId { get; set; }
    public string? Address { get; set; }
    public DateTime? JoinDate { get; set; }
    public bool IsActive { get; set; }
}
