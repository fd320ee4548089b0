/*
 * An academic year with an optional name, start and end dates and an active flag.
 */
namespace zaldeTia.Data.Tables.School;

public class SchAcademicYear
{
    public int AcademicYearId { get; set; }
    public string? AcademicYearName { get; set; }
    public DateTime StartDate { get; set; }
    public DateTime EndDate { get; set; }
    public bool IsActive { get; set; }
}
