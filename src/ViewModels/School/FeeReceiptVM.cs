/*
 * Form model for recording a fee receipt for a student against a ledger entry, with the student,
 * class, section and template names carried for display.
 */
namespace zaldeTia.ViewModels.School;

public class FeeReceiptVM
{
    public int StudentId { get; set; }
    /// <summary>
    /// The ledger id is a long, while the other ids here are ints.
    /// </summary>
    public long LedgerId { get; set; }
    public int AcademicYearId { get; set; }
    public int TemplateId { get; set; }
    public decimal Amount { get; set; }
    public bool AmountReadonly { get; set; }
    public DateTime ReceiptDate { get; set; }
    /// <summary>
    /// Payment mode and reference are optional strings with no fixed set of values in this model.
    /// </summary>
    public string? PaymentMode { get; set; }
    public string? ReferenceNo { get; set; }
    public string? RegnNo { get; set; }
    public string? StudentName { get; set; }
    public string? ClassName { get; set; }
    public string? SectionName { get; set; }
    public string? TemplateName { get; set; }
}
