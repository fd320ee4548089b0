/*
 * Returns students' outstanding balances for one class and section.
 */
using zaldeTia.ViewModels.School;

namespace zaldeTia.Services.School.Reports;

public interface IOutstandingReportService
{
    Task<List<StudentOutstandingVm>> GetStudentOutstandingAsync(int classId, int sectionId);
}
