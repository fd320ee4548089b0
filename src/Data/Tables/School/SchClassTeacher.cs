/*
 * Assigns a teacher to a class section for one academic year. The migration gives each of these
 * ids a Restrict foreign key.
 */
namespace zaldeTia.Data.Tables.School;

public class SchClassTeacher
{
    public int ClassTeacherId { get; set; }
    public int TeacherId { get; set; }
    public int ClassSectionId { get; set; }
    public int AcademicYearId { get; set; }
    public DateTime CreatedAt { get; set; }
    public int CreatedBy { get; set; }
    public DateTime? UpdatedAt { get; set; }
    public int? UpdatedBy { get; set; }
}
