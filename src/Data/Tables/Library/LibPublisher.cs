/*
 * A book publisher with optional contact details and address, active and deleted flags, and
 * optional update and deletion timestamps.
 */
namespace zaldeTia.Data.Tables.Library;

public class LibPublisher
{
    public int PublisherId { get; set; }
    public string PublisherName { get; set; } = string.Empty;
    public string? ContactInfo { get; set; }
    public string? Address { get; set; }
    public bool IsActive { get; set; }
    public bool IsDeleted { get; set; }
    public DateTime? UpdatedAt { get; set; }
    public DateTime? DeletedOn { get; set; }
}
