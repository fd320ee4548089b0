/*
 * Pairs a book title with an author, by their ids only.
 */
namespace zaldeTia.Data.Tables.Library;

public class LibBookAuthor
{
    public int BookTitleId { get; set; }
    public int AuthorId { get; set; }
}
