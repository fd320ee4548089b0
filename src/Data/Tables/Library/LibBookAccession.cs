/*
 * One physical copy of a book title, identified by AccessionNumber. It also holds optional barcode
 * and QR values, cost, condition, status and a shelf location.
 */
namespace zaldeTia.Data.Tables.Library;

public class LibBookAccession
{
    public int AccessionId { get; set; }
    public int BookTitleId { get; set; }
    public string AccessionNumber { get; set; } = string.Empty;
    public string? BarcodeValue { get; set; }
    public string? QrValue { get; set; }
    public DateTime? AcquisitionDate { get; set; }
    public decimal? PurchaseCost { get; set; }
    public string Condition { get; set; } = string.Empty;
    public string Status { get; set; } = string.Empty;
    public int? LocationId { get; set; }
    public string? Notes { get; set; }
    public bool IsActive { get; set; }
    public bool IsDeleted { get; set; }
    public DateTime? UpdatedAt { get; set; }
    /// <summary>
    /// BookTitle is declared non-null but holds null until it is loaded. Location is optional
    /// because LocationId is nullable.
    /// </summary>
    public LibBookTitle BookTitle { get; set; } = null!;
    public LibLocation? Location { get; set; }
}
