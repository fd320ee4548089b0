/*
 * One page of the student ledger list with page position and search text.
 */
namespace zaldeTia.ViewModels.School;

public class StudentLedgerIndexPageVM
{
    public List<StudentLedgerIndexVM> Students { get; set; } = new();
    public int CurrentPage { get; set; }
    public int TotalPages { get; set; }
    public string? Search { get; set; }
}
