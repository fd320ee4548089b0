/*
 * Form fields for a fee head: name, optional description, RecurringType as free text, refundable
 * and active flags, and display order.
 */
namespace zaldeTia.ViewModels.School;

public class FeeHeadCreateVM
{
    public int FeeHeadId { get; set; }
    public string FeeHeadName { get; set; } = string.Empty;
    public string? Description { get; set; }
    public string RecurringType { get; set; } = string.Empty;
    public bool IsRefundable { get; set; }
    public int DisplayOrder { get; set; }
    public bool IsActive { get; set; }
}
