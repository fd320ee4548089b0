/*
 * Carries the uploaded spreadsheet for a student import; null when none posted.
 */
namespace zaldeTia.ViewModels.School;

public class StudentImportVM
{
    public IFormFile? ExcelFile { get; set; }
}
