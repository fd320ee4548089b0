/*
 * A link row saying which teacher teaches which subject in which class section.
 */
namespace zaldeTia.Data.Tables.School;

public class SchSubjectTeacher
{
    public int SubjectTeacherId { get; set; }
    public int TeacherId { get; set; }
    public int SubjectId { get; set; }
    public int ClassSectionId { get; set; }
}
