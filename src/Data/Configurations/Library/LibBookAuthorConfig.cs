/*
 * Maps the book-to-author join table lib_book_author. Its composite key of BookTitleId and
 * AuthorId allows each pairing only once.
 */
using zaldeTia.Data.Tables.Library;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace zaldeTia.Data.Configurations.Library;

public class LibBookAuthorConfig : IEntityTypeConfiguration<LibBookAuthor>
{
    public void Configure(EntityTypeBuilder<LibBookAuthor> builder)
    {
        builder.ToTable("lib_book_author");
        builder.HasKey(x => new { x.BookTitleId, x.AuthorId });

        builder.HasOne<LibAuthor>()
            .WithMany()
            .HasForeignKey(x => x.AuthorId)
            .OnDelete(DeleteBehavior.Restrict);

        // Deleting a title cascades to its author links, while an author still linked to any title
        // cannot be deleted.
        builder.HasOne<LibBookTitle>()
            .WithMany()
            .HasForeignKey(x => x.BookTitleId)
            .OnDelete(DeleteBehavior.Cascade);
    }
}
