/*
 * The record shared by every copy of a book: title, ISBN, edition, language, year and an optional
 * category and publisher.
 */
namespace zaldeTia.Data.Tables.Library;

public class LibBookTitle
{
    public int BookTitleId { get; set; }
    public string Title { get; set; } = string.Empty;
    public string? Subtitle { get; set; }
    public string? ISBN { get; set; }
    public string? Edition { get; set; }
    public string? Language { get; set; }
    public int? PublicationYear { get; set; }
    public int? CategoryId { get; set; }
    public int? PublisherId { get; set; }
    public string? Description { get; set; }
    public bool IsActive { get; set; }
    public bool IsDeleted { get; set; }
    public DateTime? UpdatedAt { get; set; }
    public DateTime? DeletedOn { get; set; }
    public LibCategory? Category { get; set; }
    public LibPublisher? Publisher { get; set; }
    /// <summary>
    /// Starts as an empty list, so a new title can take copies or be iterated before anything is
    /// loaded; on a new object it is never null.
    /// </summary>
    public ICollection<LibBookAccession> Accessions { get; set; } = new List<LibBookAccession>();
}
