/*
 * Maps stock inward headers to sch_stkinward, with length limits on the invoice number, supplier
 * name and remarks.
 */
using zaldeTia.Data.Tables.School;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace zaldeTia.Data.Configurations.School;

public class SchStkInwardConfig : IEntityTypeConfiguration<SchStkInward>
{
    public void Configure(EntityTypeBuilder<SchStkInward> builder)
    {
        builder.ToTable("sch_stkinward");

        builder.HasKey(x => x.InwardId);
        builder.Property(x => x.InvNo).HasMaxLength(50);
        builder.Property(x => x.SupplierName).HasMaxLength(200);
        builder.Property(x => x.Remarks).HasMaxLength(500);

        // The header owns its Items: deleting an inward row cascades to its item lines through
        // InwardId. This link is configured only from the header's side.
        builder.HasMany(x => x.Items)
            .WithOne(x => x.Inward)
            .HasForeignKey(x => x.InwardId)
            .OnDelete(DeleteBehavior.Cascade);
    }
}
