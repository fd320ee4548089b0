/*
 * Fee collection page for one student: identity, class and section, opening debit and credit,
 * debit and credit totals, and the ledger rows payments are taken against.
 */
namespace zaldeTia.ViewModels.School;

public class StudentFeeCollectionIndexVM
{
    public int StudentId { get; set; }
    public string RegnNo { get; set; } = string.Empty;
    public string StudentName { get; set; } = string.Empty;
    public string ClassName { get; set; } = string.Empty;
    public string SectionName { get; set; } = string.Empty;
    public decimal OpDr { get; set; }
    public decimal OpCr { get; set; }
    public decimal TotalDebits { get; set; }
    public decimal TotalCredits { get; set; }
    public List<StudentLedgerRowVM> LedgerRows { get; set; } = new();
}
