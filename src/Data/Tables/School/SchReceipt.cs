/*
 * A fee receipt for one student, with number, date, total, payment mode and reference; ledger rows
 * point to it.
 */
namespace zaldeTia.Data.Tables.School;

public class SchReceipt
{
    public int ReceiptId { get; set; }
    public string ReceiptNo { get; set; } = string.Empty;
    public int StudentId { get; set; }
    public DateTime ReceiptDate { get; set; }
    public decimal TotalAmount { get; set; }
    public string? PaymentMode { get; set; }
    public string? ReferenceNo { get; set; }
}
