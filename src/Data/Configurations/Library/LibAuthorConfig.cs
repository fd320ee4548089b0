/*
 * Maps authors to lib_author, keyed by AuthorId. It sets only length limits, 200 characters for
 * the name and 500 for remarks, and neither field is marked required here.
 */
using zaldeTia.Data.Tables.Library;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace zaldeTia.Data.Configurations.Library;

public class LibAuthorConfig : IEntityTypeConfiguration<LibAuthor>
{
    public void Configure(EntityTypeBuilder<LibAuthor> builder)
    {
        builder.ToTable("lib_author");
        builder.HasKey(x => x.AuthorId);
        builder.Property(x => x.AuthorName).HasMaxLength(200);
        builder.Property(x => x.Remarks).HasMaxLength(500);
    }
}
