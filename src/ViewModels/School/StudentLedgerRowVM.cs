/*
 * One line of a student's ledger with date, academic year, template and description, its debit or
 * credit, and the paid-against and pending figures shown beside it.
 */
namespace zaldeTia.ViewModels.School;

public class StudentLedgerRowVM
{
    public long StudentLedgerId { get; set; }
    public DateTime TxnDate { get; set; }
    public string AcademicYear { get; set; } = string.Empty;
    public string TemplateName { get; set; } = string.Empty;
    public string? Description { get; set; }
    public decimal Debit { get; set; }
    public decimal Credit { get; set; }
    public decimal PaidAgainst { get; set; }
    public decimal PendingAmount { get; set; }
}
