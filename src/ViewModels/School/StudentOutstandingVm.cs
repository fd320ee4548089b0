/*
 * One student's outstanding amount with admission number, name and section.
 */
namespace zaldeTia.ViewModels.School;

public class StudentOutstandingVm
{
    public string? AdmissionNo { get; set; }
    public string StudentName { get; set; } = string.Empty;
    public string SectionName { get; set; } = string.Empty;
    public decimal Outstanding { get; set; }
}
