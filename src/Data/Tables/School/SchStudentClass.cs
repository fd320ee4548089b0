/*
 * Places a student in a class section for an academic year. IsCurrent marks the placement that the
 * outstanding-report function joins on.
 */
namespace zaldeTia.Data.Tables.School;

public class SchStudentClass
{
    public int StudentClassId { get; set; }
    public int StudentId { get; set; }
    public int ClassSectionId { get; set; }
    public int AcademicYearId { get; set; }
    public bool IsCurrent { get; set; }
    public bool IsActive { get; set; } = true;
    public DateTime? CreatedAt { get; set; }
    public SchStudent SchStudent { get; set; } = null!;
    public SchClassSection SchClassSection { get; set; } = null!;
}
