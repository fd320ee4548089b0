/*
 * A student's full ledger: identity, class and section, opening debit and credit, the rows, and
 * debit, credit and balance totals; in the tests a 1,500.00 debit with 400.00 received shows
 * 1,100.00.
 */
namespace zaldeTia.ViewModels.School;

public class StudentLedgerVM
{
    public int StudentId { get; set; }
    public string? RegnNo { get; set; }
    public string? StudentName { get; set; }
    public string ClassName { get; set; } = string.Empty;
    public string SectionName { get; set; } = string.Empty;
    public decimal OpeningDebit { get; set; }
    public decimal OpeningCredit { get; set; }
    public List<StudentLedgerRowVM> Rows { get; set; } = new();
    public decimal TotalDebit { get; set; }
    public decimal TotalCredit { get; set; }
    public decimal Balance { get; set; }
}
