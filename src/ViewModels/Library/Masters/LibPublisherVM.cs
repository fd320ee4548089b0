namespace zaldeTia.ViewModels.Library.Masters;

/// <summary>
/// Publisher record holding id, name, optional contact info and address, and an active flag.
/// </summary>
public class LibPublisherVM
{
    public int PublisherId { get; set; }
    public string PublisherName { get; set; } = string.Empty;
    public string? ContactInfo { get; set; }
    public string? Address { get; set; }
    public bool IsActive { get; set; }
}
