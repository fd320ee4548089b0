/*
 * Everything a printed fee receipt shows: company name, address, phone, registration number and
 * email; receipt number and date; the student's identity, class, section and year; template,
 * payment mode and reference; the total and one line per fee head.
 */
namespace zaldeTia.ViewModels.School;

public class StudentReceiptPrintVM
{
    public string CompanyName { get; set; } = string.Empty;
    public string CompanyAddress { get; set; } = string.Empty;
    public string CompanyPhone { get; set; } = string.Empty;
    public string CompRegnNo { get; set; } = string.Empty;
    public string CompanyEmail { get; set; } = string.Empty;
    public string ReceiptNo { get; set; } = string.Empty;
    public DateTime ReceiptDate { get; set; }
    public string RegnNo { get; set; } = string.Empty;
    public string StudentName { get; set; } = string.Empty;
    public string FatherName { get; set; } = string.Empty;
    public string FatherContact { get; set; } = string.Empty;
    public string ClassName { get; set; } = string.Empty;
    public string SectionName { get; set; } = string.Empty;
    public string AcademicYear { get; set; } = string.Empty;
    public string TemplateName { get; set; } = string.Empty;
    public string PaymentMode { get; set; } = string.Empty;
    public string PaymentReference { get; set; } = string.Empty;
    public decimal TotalAmount { get; set; }
    public List<StudentReceiptFeeItemVM> FeeItems { get; set; } = new();
}
