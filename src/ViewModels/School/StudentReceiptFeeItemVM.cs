/*
 * One fee head and its amount printed on a receipt.
 */
namespace zaldeTia.ViewModels.School;

public class StudentReceiptFeeItemVM
{
    public string FeeHeadName { get; set; } = string.Empty;
    public decimal Amount { get; set; }
}
