namespace zaldeTia.ViewModels.School;

/// <summary>
/// Collection totals for one month, given as year, month number and name, with receipt count and
/// amount.
/// </summary>
public class SchCollectionMonthSummaryVM
{
    public int Year { get; set; }
    public int Month { get; set; }
    public string MonthName { get; set; } = string.Empty;
    public int ReceiptCount { get; set; }
    public decimal TotalAmount { get; set; }
}
