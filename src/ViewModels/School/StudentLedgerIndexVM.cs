/*
 * One student in the ledger list: registration number, name, father's contact and balance.
 */
namespace zaldeTia.ViewModels.School;

public class StudentLedgerIndexVM
{
    public int StudentId { get; set; }
    public string? RegnNo { get; set; }
    public string? StudentName { get; set; }
    public string? FatherContact { get; set; }
    public decimal Balance { get; set; }
}
