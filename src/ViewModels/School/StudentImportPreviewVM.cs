/*
 * Preview of a student import, one entry per spreadsheet row.
 */
namespace zaldeTia.ViewModels.School;

public class StudentImportPreviewVM
{
    public List<StudentImportPreviewRowVM> Rows { get; set; } = new();
}
