/*
 * Result for one spreadsheet row of a student import: row number, registration number, error text,
 * validity.
 */
namespace zaldeTia.ViewModels.School;

public class StudentImportPreviewRowVM
{
    public int RowNo { get; set; }
    public string RegnNo { get; set; } = string.Empty;
    public string Error { get; set; } = string.Empty;
    public bool IsValid { get; set; }
}
