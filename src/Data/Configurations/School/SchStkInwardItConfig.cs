/*
 * Maps inward line items to sch_stkinward_it, with a two-decimal quantity and rate and remarks of
 * up to 250 characters.
 */
using zaldeTia.Data.Tables.School;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace zaldeTia.Data.Configurations.School;

public class SchStkInwardItConfig : IEntityTypeConfiguration<SchStkInwardIt>
{
    public void Configure(EntityTypeBuilder<SchStkInwardIt> builder)
    {
        builder.ToTable("sch_stkinward_it");

        builder.HasKey(x => x.InwardItId);
        builder.Property(x => x.Qty).HasPrecision(18, 2);
        builder.Property(x => x.Rate).HasPrecision(18, 2);
        builder.Property(x => x.Remarks).HasMaxLength(250);

        // Restrict stops an item from being deleted while it appears on any inward line.
        builder.HasOne(x => x.Item)
            .WithMany()
            .HasForeignKey(x => x.ItemId)
            .OnDelete(DeleteBehavior.Restrict);
    }
}
