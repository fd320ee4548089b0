/*
 * Maps book titles to lib_book_title, capping the title, subtitle, ISBN, edition, language and
 * description lengths. It links each title to one category and one publisher.
 */
using zaldeTia.Data.Tables.Library;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace zaldeTia.Data.Configurations.Library;

public class LibBookTitleConfig : IEntityTypeConfiguration<LibBookTitle>
{
    public void Configure(EntityTypeBuilder<LibBookTitle> builder)
    {
        builder.ToTable("lib_book_title");
        builder.HasKey(x => x.BookTitleId);
        builder.Property(x => x.Title).HasMaxLength(300);
        builder.Property(x => x.Subtitle).HasMaxLength(300);
        // Twenty characters fit a 13-digit ISBN together with its hyphens.
        builder.Property(x => x.ISBN).HasMaxLength(20);
        builder.Property(x => x.Edition).HasMaxLength(50);
        builder.Property(x => x.Language).HasMaxLength(50);
        builder.Property(x => x.Description).HasMaxLength(1000);

        // Restrict on both links stops a category or publisher from being deleted while any title
        // uses it.
        builder.HasOne(x => x.Category)
            .WithMany()
            .HasForeignKey(x => x.CategoryId)
            .OnDelete(DeleteBehavior.Restrict);

        builder.HasOne(x => x.Publisher)
            .WithMany()
            .HasForeignKey(x => x.PublisherId)
            .OnDelete(DeleteBehavior.Restrict);
    }
}
