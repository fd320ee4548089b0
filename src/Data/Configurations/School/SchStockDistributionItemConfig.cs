/*
 * Maps distribution lines to sch_stkdistribution_it. Each line gives a two-decimal quantity of one
 * item within one distribution.
 */
using zaldeTia.Data.Tables.School;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace zaldeTia.Data.Configurations.School;

public class SchStockDistributionItemConfig : IEntityTypeConfiguration<SchStockDistributionItem>
{
    public void Configure(EntityTypeBuilder<SchStockDistributionItem> builder)
    {
        builder.ToTable("sch_stkdistribution_it");

        builder.HasKey(x => x.StockDistributionItemId);
        builder.Property(x => x.Quantity).HasPrecision(18, 2);

        // Deleting a distribution cascades to its lines, but an item used on any line cannot be
        // deleted.
        builder.HasOne(x => x.StockDistribution)
            .WithMany()
            .HasForeignKey(x => x.StockDistributionId)
            .OnDelete(DeleteBehavior.Cascade);

        builder.HasOne(x => x.Item)
            .WithMany()
            .HasForeignKey(x => x.ItemId)
            .OnDelete(DeleteBehavior.Restrict);
    }
}
