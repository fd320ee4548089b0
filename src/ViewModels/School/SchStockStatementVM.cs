namespace zaldeTia.ViewModels.School;

/// <summary>
/// One movement line of an item's stock statement, with in and out quantities and a balance
/// quantity.
/// </summary>
public class SchStockStatementVM
{
    public DateTime TxnDate { get; set; }
    public string? RefNo { get; set; }
    public decimal InQty { get; set; }
    public decimal OutQty { get; set; }
    public decimal BalanceQty { get; set; }
    public string? Remarks { get; set; }
}
