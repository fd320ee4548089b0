/*
 * Maps returns to lib_book_return, keyed by ReturnId, with length limits on the return condition
 * and the remarks.
 */
using zaldeTia.Data.Tables.Library;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace zaldeTia.Data.Configurations.Library;

public class LibBookReturnConfig : IEntityTypeConfiguration<LibBookReturn>
{
    public void Configure(EntityTypeBuilder<LibBookReturn> builder)
    {
        builder.ToTable("lib_book_return");
        builder.HasKey(x => x.ReturnId);
        builder.Property(x => x.ConditionOnReturn).HasMaxLength(30);
        builder.Property(x => x.Remarks).HasMaxLength(500);

        // Each return points at the issue it closes. Restrict blocks deleting an issue that has a
        // return row, and WithMany allows one issue to have several return rows.
        builder.HasOne(x => x.Issue)
            .WithMany()
            .HasForeignKey(x => x.IssueId)
            .OnDelete(DeleteBehavior.Restrict);
    }
}
