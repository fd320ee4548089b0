/*
 * One line of a fee template: the amount charged for one fee head, whether it is mandatory, and
 * its order within the template.
 */
namespace zaldeTia.Data.Tables.School;

public class SchFeeStructure
{
    public int FeeStructureId { get; set; }
    public int TemplateId { get; set; }
    public int FeeHeadId { get; set; }
    public decimal Amount { get; set; }
    public bool IsMandatory { get; set; }
    public int DisplayOrder { get; set; }
    public bool IsActive { get; set; }
    public DateTime CreatedAt { get; set; }
    public DateTime? UpdatedAt { get; set; }
    public SchFeeHead SchFeeHead { get; set; } = null!;
}
