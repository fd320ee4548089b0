namespace zaldeTia.ViewModels.School;

/// <summary>
/// Collection totals for one date: day name, receipt count and amount.
/// </summary>
public class SchCollectionDaySummaryVM
{
    public DateTime Date { get; set; }
    public string DayName { get; set; } = string.Empty;
    public int ReceiptCount { get; set; }
    public decimal TotalAmount { get; set; }
}
