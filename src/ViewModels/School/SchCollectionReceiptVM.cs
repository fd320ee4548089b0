namespace zaldeTia.ViewModels.School;

/// <summary>
/// One collected receipt line: ledger and batch ids, date, receipt and reference numbers, student,
/// fee head, payment mode, amount and remarks.
/// </summary>
public class SchCollectionReceiptVM
{
    public long LedgerId { get; set; }
    public DateTime TransactionDate { get; set; }
    public string? ReferenceNo { get; set; }
    /// <summary>
    /// ReceiptNo starts empty rather than null, while ReferenceNo may be null.
    /// </summary>
    public string ReceiptNo { get; set; } = string.Empty;
    public int BatchId { get; set; }
    public string StudentName { get; set; } = string.Empty;
    public string AdmissionNo { get; set; } = string.Empty;
    public string FeeHead { get; set; } = string.Empty;
    public string? PaymentMode { get; set; }
    public decimal Amount { get; set; }
    public string? Remarks { get; set; }
}
