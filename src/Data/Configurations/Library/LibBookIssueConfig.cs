/*
 * Maps loans to lib_book_issue. Each row ties one member to one accession and carries a status,
 * remarks and a fine amount.
 */
using zaldeTia.Data.Tables.Library;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace zaldeTia.Data.Configurations.Library;

public class LibBookIssueConfig : IEntityTypeConfiguration<LibBookIssue>
{
    public void Configure(EntityTypeBuilder<LibBookIssue> builder)
    {
        builder.ToTable("lib_book_issue");
        builder.HasKey(x => x.IssueId);
        builder.Property(x => x.Status).HasMaxLength(30);
        builder.Property(x => x.Remarks).HasMaxLength(500);
        // The fine keeps two decimals with precision 18,2.
        builder.Property(x => x.FineAmount).HasPrecision(18, 2);

        // Restrict on both links means a member or an accession that has issue rows cannot be
        // deleted, so loan history is never left pointing at a missing row.
        builder.HasOne(x => x.Member)
            .WithMany()
            .HasForeignKey(x => x.MemberId)
            .OnDelete(DeleteBehavior.Restrict);

        builder.HasOne(x => x.Accession)
            .WithMany()
            .HasForeignKey(x => x.AccessionId)
            .OnDelete(DeleteBehavior.Restrict);
    }
}
