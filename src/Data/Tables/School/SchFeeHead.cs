/*
 * A named fee component that SchFeeStructure lines refer to, with a refundable flag, free-text
 * RecurringType, display order and flags.
 */
namespace zaldeTia.Data.Tables.School;

public class SchFeeHead
{
    public int FeeHeadId { get; set; }
    public string FeeHeadName { get; set; } = string.Empty;
    public string? Description { get; set; }
    public bool IsRefundable { get; set; }
    public string? RecurringType { get; set; }
    public int DisplayOrder { get; set; }
    public bool IsActive { get; set; }
    public bool IsDeleted { get; set; }
}
