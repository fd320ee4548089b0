/*
 * One debit or credit movement on a student's account for an academic year, optionally tied to a
 * fee template or a receipt.
 */
namespace zaldeTia.Data.Tables.School;

public class SchStudentLedger
{
    public long StudentLedgerId { get; set; }
    public int StudentId { get; set; }
    public int AcademicYearId { get; set; }
    public int? TemplateId { get; set; }
    public DateTime TransactionDate { get; set; }
    public decimal DebitAmount { get; set; }
    public decimal CreditAmount { get; set; }
    public string? ReferenceNo { get; set; }
    public string? Description { get; set; }
    public long? RefStudentLedgerId { get; set; }
    public int? ReceiptId { get; set; }
    public bool IsActive { get; set; } = true;
    /// <summary>
    /// Rows with IsDeleted true are left out of the outstanding sum. A live row with debit 1000 and
    /// credit 0 adds 1000 to it.
    /// </summary>
    public bool IsDeleted { get; set; }
    public int? CreatedBy { get; set; }
    public DateTime? CreatedAt { get; set; }
    public int? UpdatedBy { get; set; }
    public DateTime? UpdatedAt { get; set; }
    public SchStudent SchStudent { get; set; } = null!;
    public SchFeeTemplate? SchFeeTemplate { get; set; }
    public SchReceipt? SchReceipt { get; set; }
}
