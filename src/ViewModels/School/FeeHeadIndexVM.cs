/*
 * Fee head listing row; unlike in the create form, RecurringType here is nullable.
 */
namespace zaldeTia.ViewModels.School;

public class FeeHeadIndexVM
{
    public int FeeHeadId { get; set; }
    public string FeeHeadName { get; set; } = string.Empty;
    public bool IsRefundable { get; set; }
    public string? RecurringType { get; set; }
    public int DisplayOrder { get; set; }
}
