/*
 * One fee head line in a fee structure, with amount, mandatory and active flags, and display
 * order.
 */
namespace zaldeTia.ViewModels.School;

public class FeeStructureRowVM
{
    public int FeeStructureId { get; set; }
    public int FeeHeadId { get; set; }
    public string FeeHeadName { get; set; } = string.Empty;
    public decimal Amount { get; set; }
    public bool IsMandatory { get; set; }
    public int DisplayOrder { get; set; }
    public bool IsActive { get; set; }
}
