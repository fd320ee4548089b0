namespace zaldeTia.ViewModels.School;

/// <summary>
/// Display row for an academic year; its dates are non-nullable and its status is text rather than
/// a flag.
/// </summary>
public class AcademicYearIndexVM
{
    public int AcademicYearId { get; set; }
    public string AcademicYearName { get; set; } = string.Empty;
    public DateTime StartDate { get; set; }
    public DateTime EndDate { get; set; }
    public string Status { get; set; } = string.Empty;
}
